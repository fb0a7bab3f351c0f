namespace Utility.BehaviourTree
{
    /// <summary>
    /// 始终失败节点
    /// </summary>
    public class AlwaysFailNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            // The child's result is discarded; an errored child still sets this node to Error
            // afterwards.
            ChildNode.Update();
            return Status.Failure;
        }
    }
}
