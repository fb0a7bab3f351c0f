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
            // With no board given, a fresh empty board is created, so children do not see the
            // parent's board.
            DataBoard = databoard ?? new DataBoard();
        }

        protected override Status OnUpdate()
        {
            return ChildNode.Update();
        }
    }
}
