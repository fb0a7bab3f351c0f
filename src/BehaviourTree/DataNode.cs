/*
 * Decorator that passes its child's result through and gives its subtree its own board. A null
 * board inherits the parent's.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// 为下游节点管理DataBoard的节点，如果没有设置的话默认沿用上游的DataBoard
    /// </summary>
    [HideFromCreateMenu]
    public class DataNode : DecoratorNode
    {
        public DataNode(DataBoard databoard = null)
        {
            DataBoard = databoard;
        }

        protected override Status OnUpdate()
        {
            return ChildNode.Update();
        }
    }
}
