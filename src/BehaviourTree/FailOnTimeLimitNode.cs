/*
 * Two decorators that bound how long a child may stay Running. On a fresh start they set a
 * deadline of the board's Time plus the wait. Each tick they update the child and pass on any
 * finished result. Once Time reaches the deadline with the child still Running, they report
 * Failure or Success instead.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// 计时节点，时间没到则返回子节点的结果或Running，到达后返回Failure
    /// </summary>
    public class FailOnTimeLimitNode : DecoratorNode
    {
        private float waitTime;
        private float targetTime = -1f;

        public FailOnTimeLimitNode(float waitTime)
        {
            // Negative waits become 0, so the node times out on its first tick if the child is
            // still Running.
            this.waitTime = waitTime < 0 ? 0f : waitTime;
        }

        protected override bool OnStart()
        {
            targetTime = DataBoard.Time + waitTime;
            return true;
        }

        protected override Status OnUpdate()
        {
            Status state = ChildNode.Update();
            switch (state)
            {
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                    return Status.Failure;
                case Status.Error:
                    return Status.Error;
            }
            // For example, starting at Time 10 with a wait of 2 gives a deadline of 12. A child
            // still Running at Time 12 makes this Failure, and the reset on the next tick resets
            // the child too.
            if (DataBoard.Time >= targetTime)
                return Status.Failure;
            return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            targetTime = -1f;
        }
    }

    /// <summary>
    /// 计时节点，时间没到则返回子节点的结果或Running，到达后返回Success
    /// </summary>
    public class SuccessOnTimeLimitNode : DecoratorNode
    {
        private float waitTime;
        private float targetTime = -1f;

        public SuccessOnTimeLimitNode(float waitTime)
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
            Status state = ChildNode.Update();
            switch (state)
            {
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                    return Status.Failure;
                case Status.Error:
                    return Status.Error;
            }
            if (DataBoard.Time >= targetTime)
                return Status.Success;
            return Status.Running;
        }

        protected override void OnReset()
        {
            base.OnReset();
            targetTime = -1f;
        }
    }
}
