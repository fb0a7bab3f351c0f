/*
 * Runs every unfinished child once per tick and records each one's latest status in statusDict. A
 * subclass then folds those statuses into one result. Finished children keep their result until
 * this node resets and clears the dictionary. The sequence variant needs all children to succeed;
 * the selector variant needs one.
 */
using System.Collections.Generic;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// 并行节点，功能为同时运行所有孩子节点
    /// </summary>
    public abstract class ParallelNode : CompositeNode
    {
        protected Dictionary<BTNode, Status> statusDict = new Dictionary<BTNode, Status>();

        protected abstract Status CheckChildNodeResults();

        protected override Status OnUpdate()
        {
            // Done children are skipped because calling Update on them would reset and restart
            // them.
            foreach (BTNode node in childNodes)
            {
                //不对已经done的节点更新，也可以使用overide来控制节点的循环行为
                if (!node.IsDone)
                    statusDict[node] = node.Update();
            }
            return CheckChildNodeResults();
        }

        protected override void OnReset()
        {
            base.OnReset();
            statusDict.Clear();
        }
    }

    //相比传统的Sequence，此节点并行执行所有子节点, 只有在所有子节点均返回成功时，返回成功; 有一个错误返回错误; 有一个失败返回失败
    public class ParalleSequenceNode : ParallelNode
    {
        protected override Status CheckChildNodeResults()
        {
            int successCount = 0;
            foreach (BTNode node in childNodes)
            {
                // Every child has an entry here, since all start unfinished after a reset and are
                // updated on the first tick.
                switch (statusDict[node])
                {
                    case Status.Success://次节点可以暂时忽略
                        successCount++;
                        break;
                    case Status.Failure:
                        // The first Failure or Error in list order decides the result.
                        // OnPostUpdate still makes the node Error if any child errored.
                        return Status.Failure;
                    case Status.Error:
                        return Status.Error;
                }
            }
            // For example, three children with two Success and one Running give Running.
            if (successCount == childNodes.Count)//所有节点都成功
                return Status.Success;
            return Status.Running;
        }
    }

    //相比传统的Selector，此节点并行执行所有子节点，只要有一个节点返回成功，就返回成功; 有一个错误就返回错误; 都失败就才返回失败
    public class ParralleSelectorNode : ParallelNode
    {
        protected override Status CheckChildNodeResults()
        {
            int failureCount = 0;
            foreach (var node in childNodes)
            {
                switch (statusDict[node])
                {
                    case Status.Success:
                        return Status.Success;
                    case Status.Failure://次节点可以暂时忽略
                        failureCount++;
                        break;
                    case Status.Error:
                        return Status.Error;
                }
            }
            if (failureCount == childNodes.Count)//所有节点都失败
                return Status.Failure;
            return Status.Running;
        }
    }
}
