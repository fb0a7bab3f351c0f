/*
 * Decorator that tests its condition on every tick, even while the child is Running. When the
 * condition is false it reports Failure without updating the child.
 */
using System;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 用来进行条件判断的节点，判断成功则运行子节点的update函数，若失败则返回失败
    /// </summary>
    [HideFromCreateMenu]
    public class IfNode : DecoratorNode
    {
        private Func<DataBoard, bool> condition;

        public IfNode(Func<DataBoard, bool> condition)
        {
            this.condition = condition;
        }

        protected override Status OnUpdate()
        {
            if (condition.Invoke(DataBoard))
            {
                return ChildNode.Update();
            }
            return Status.Failure;
        }
    }
}
