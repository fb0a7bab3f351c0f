/*
 * Leaf whose status is whatever the caller's function returns for the board. A returned Inactive
 * is turned into Error by BTNode.
 */
using System;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 任务节点，运行用户传入的状态表达式，根据用户提供的来决定节点的状态
    /// </summary>
    [HideFromCreateMenu]
    public class TaskNode : LeafNode
    {
        private Func<DataBoard, Status> func;
        public TaskNode(Func<DataBoard, Status> func)
        {
            this.func = func;
        }

        protected override Status OnUpdate()
        {
            return func.Invoke(DataBoard);
        }
    }
}
