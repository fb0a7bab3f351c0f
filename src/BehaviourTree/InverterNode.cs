/*
 * Swaps the child's Success and Failure and passes Running through. Any other child status, such
 * as Error or Inactive, becomes Error.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// 反转节点，取反状态
    /// </summary>
    public class InverterNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                case Status.Failure:
                    return Status.Success;
                case Status.Success:
                    return Status.Failure;
                case Status.Running:
                    return Status.Running;
            }
            return Status.Error;
        }
    }
}
