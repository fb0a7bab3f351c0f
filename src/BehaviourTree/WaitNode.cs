/*
 * Leaf that reports Running until the board's Time reaches a deadline set on start, then Success.
 * Started at Time 3 with a 1.5 wait, it succeeds once Time reaches 4.5.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// 计时节点，时间没到则返回running，到达后返回success
    /// </summary>
    public class WaitNode : LeafNode
    {
        private float waitTime;
        private float targetTime = -1f;

        public WaitNode(float waitTime)
        {
            this.waitTime = waitTime < 0 ? 0f : waitTime;
        }

        protected override bool OnStart()
        {
            targetTime = DataBoard.Time + waitTime;
            return true;
        }

        protected override Status OnUpdate()
        {
            if (DataBoard.Time < targetTime)
                return Status.Running;
            return Status.Success;
        }

        protected override void OnReset()
        {
            base.OnReset();
            targetTime = -1f;
        }
    }
}
