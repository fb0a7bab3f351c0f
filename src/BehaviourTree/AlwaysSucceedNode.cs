namespace Utility.BehaviourTree
{
    /// <summary>
    /// 始终被标记为成功节点
    /// </summary>
    public class AlwaysSucceedNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            // The child's result is discarded; an errored child still turns this node into Error
            // afterwards.
            ChildNode.Update();
            return Status.Success;
        }
    }
}
