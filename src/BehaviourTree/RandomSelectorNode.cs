/*
 * Random-order versions of the selector and sequence. Each holds perm, a list of child indices,
 * and permIndex, a position in that list. On each fresh start the list is rebuilt if the child
 * count changed, then reshuffled with the DataBoard as random source. Ticks walk the list like the
 * ordered nodes do, resuming at the same position while Running.
 */
using Utility.Random;
using System.Collections.Generic;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 按照随机顺序执行所有子节点直到某个子节点返回成功。如果所有子节点都失败，则自身返回失败。如果有子节点返回运行中，则立刻返回运行中。
    /// <para>UtilityAI可以使用该节点的变体-RandomWeightedSelector</para>
    /// </summary>
    public class RandomSelectorNode : CompositeNode
    {
        private List<int> perm = new List<int>();
        private int permIndex;

        protected override bool OnStart()
        {
            //构建随机节点索引
            if (perm.Count != childNodes.Count)
            {
                // Rebuilding whenever the count changes keeps every stored index within
                // childNodes.
                perm.Clear();
                for (int i = 0; i < childNodes.Count; i++)
                    perm.Add(i);
            }
            // Runs on every fresh start but not while Running, so a resumed run keeps its order.
            RandomExtension.Shuffle(DataBoard, perm, 0, -1);
            return true;
        }

        protected override Status OnUpdate()
        {
            //类似SelectorNode
            while (permIndex < childNodes.Count)
            {
                // For example, with perm [2,0,1], child 2 fails and permIndex moves to 1, so child
                // 0 runs in the same tick. If child 0 returns Running, the next tick resumes at
                // child 0.
                int childIndex = perm[permIndex];
                switch (childNodes[childIndex].Update())
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure:
                        permIndex++;
                        break;
                    case Status.Running:
                        return Status.Running;
                    case Status.Error:
                        return Status.Error;
                }
            }
            return Status.Failure;
        }
        protected override void OnReset()
        {
            base.OnReset();
            // Returns to the start of the permutation; the next OnStart reshuffles it.
            permIndex = 0;
        }
    }

    /// <summary>
    /// 按照随机顺序依次执行所有子节点，如果某个子节点返回失败，则自身也返回失败。如果有子节点返回运行中，则也时刻返回运行中。
    /// </summary>
    public class RandomSequenceNode : CompositeNode
    {
        private List<int> perm = new List<int>();
        private int permIndex;

        protected override bool OnStart()
        {
            //构建随机节点索引
            if (perm.Count != childNodes.Count)
            {
                perm.Clear();
                for (int i = 0; i < childNodes.Count; i++)
                    perm.Add(i);
            }
            RandomExtension.Shuffle(DataBoard, perm, 0, -1);
            return true;
        }

        protected override Status OnUpdate()
        {
            //类似SequenceNode
            while (permIndex < childNodes.Count)
            {
                //随机顺序找子节点
                switch (childNodes[perm[permIndex]].Update())
                {
                    case Status.Success:
                        // A success moves straight on to the next child in the same tick.
                        permIndex++;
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
            permIndex = 0;
        }
    }
}
