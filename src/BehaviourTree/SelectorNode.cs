/*
 * Ordered selector and sequence. Each keeps currIndex, the child to run, across ticks, so a
 * Running child is resumed without rerunning earlier ones. A selector moves on when a child fails
 * and stops on the first success. A sequence moves on when a child succeeds and stops on the first
 * failure. Reset sets currIndex back to 0.
 */
namespace Utility.BehaviourTree
{
    /// <summary>
    /// Select节点，按顺序执行子节点，直到有一个子节点返回Sucess。若都为Failure则返回Failure。
    /// <para>有一个为Running即返回为Running</para>
    /// </summary>
    public class SelectorNode : CompositeNode
    {
        private int currIndex;
        protected override Status OnUpdate()
        {
            while (currIndex < childNodes.Count)
            {
                BTNode node = childNodes[currIndex];

                switch (node.Update())
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure:
                        // The next child runs in the same tick. For example, if A fails and B
                        // returns Running, the result is Running with currIndex 1.
                        currIndex++;
                        break;
                    case Status.Running:
                        return Status.Running;
                    case Status.Error:
                        return Status.Error;
                }
            }
            // Reached only after every child failed; an empty list never gets here because
            // OnPreUpdate errors first.
            return Status.Failure;
        }

        protected override void OnReset()
        {
            base.OnReset();
            currIndex = 0;
        }
    }

    /// <summary>
    /// Sequence节点，按顺序执行子节点，直到有一个子节点返回Failure。若都返回Success则返回Success。
    /// <para>有一个为Running即返回为Running</para>
    /// </summary>
    public class SequenceNode : CompositeNode
    {
        private int currIndex;

        protected override string GetShowName()
        {
            // Shown as Seq rather than Sequence.
            return "Seq";
        }

        protected override Status OnUpdate()
        {
            while (currIndex < childNodes.Count)
            {
                BTNode node = childNodes[currIndex];

                switch (node.Update())
                {
                    case Status.Success:
                        currIndex++;
                        break;
                    case Status.Failure:
                        return Status.Failure;
                    case Status.Running:
                        return Status.Running;
                    case Status.Error:
                        return Status.Error;
                }
            }

            return Status.Success;
        }

        protected override void OnReset()
        {
            base.OnReset();
            currIndex = 0;
        }
    }
}
