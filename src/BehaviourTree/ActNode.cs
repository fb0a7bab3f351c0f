using System;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 进行动作的节点，完全执行用户传入的Action动作
    /// </summary>
    [HideFromCreateMenu]
    public class ActNode : LeafNode
    {
        private Action<DataBoard> action;
        public ActNode(Action<DataBoard> action)
        {
            this.action = action;
        }

        protected override Status OnUpdate()
        {
            // The action always reports Success; a thrown exception propagates out of Update.
            action.Invoke(DataBoard);
            return Status.Success;
        }
    }
}
