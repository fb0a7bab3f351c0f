/*
 * Decorators that rerun one child. Each tick updates the child once, and a finished child resets
 * itself on its next Update, so it starts over on the following tick. RepeaterNode counts finished
 * runs, success and failure alike. UntilFail and UntilSuccess stop on the first Failure or Success
 * respectively and report Success.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// Repeater节点。不断重复执行子节点直到执行次数达到count，count小于0则一直重复。
    /// <para>注意：Repeater定义不同，可以不检查子节点是否成功，只要正常运行过就重复执行，由于其在子节点返回Running就返回Running，也需要对子节点的成功失败状态做出其他的响应处理</para>
    /// </summary>
    public class RepeaterNode : DecoratorNode
    {
        private int count;
        private int runCount;
        public RepeaterNode(int count)
        {
            this.count = count;
        }
        protected override Status OnUpdate()
        {
            Status childStatus = ChildNode.Update();
            // A child Error is not counted and gives Running here, but DecoratorNode.OnPostUpdate
            // turns the node to Error.
            switch (childStatus)
            {
                case Status.Success:
                case Status.Failure:
                    runCount++;//运行了一次计数
                    break;
                case Status.Running:
                    break;
            }
            // A negative count never ends. With count 3 and a child finishing every tick, the node
            // gives Running, Running, Success. Count 0 still runs the child once.
            if (this.count >= 0 && runCount >= this.count)
                return Status.Success;
            return Status.Running;
        }
        protected override void OnReset()
        {
            base.OnReset();
            runCount = 0;
        }
    }

    /// <summary>
    /// Repeat节点直到子节点失败，本质是重复执行子节点，若失败则整个停止，通常跟RandomSelect搭配使用
    /// </summary>
    public class UntilFailNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            Status childStatus = ChildNode.Update();
            switch (childStatus)
            {
                case Status.Failure:
                    return Status.Success;
                case Status.Success:
                case Status.Running:
                    return Status.Running;
                default:
                    // Error or Inactive from the child become Error.
                    return Status.Error;
            }
        }
    }

    /// <summary>
    /// Repeat节点直到子节点成功，本质是重复执行子节点，若成功则整个停止，通常跟RandomSelect搭配使用
    /// </summary>
    public class UntilSuccessNode : DecoratorNode
    {
        protected override Status OnUpdate()
        {
            switch (ChildNode.Update())
            {
                case Status.Success:
                    return Status.Success;
                case Status.Failure:
                case Status.Running:
                    return Status.Running;
                default:
                    return Status.Error;
            }
        }
    }
}
