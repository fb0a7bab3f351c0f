/*
 * Runs a set of subtasks side by side inside one composite task. Each tick, BaseParallelTask
 * updates every subtask that is still alive, passes every subtask to RecordSubtask and averages
 * their progress. The three concrete classes then read the resulting counts to decide whether the
 * composite succeeds, fails or keeps running. Instances come from SimplePools through each class's
 * static Spawn.
 */
namespace Utility.TaskSystem.Internal
{
    /// <summary> 并行执行复合任务，基类 </summary>
    public abstract class BaseParallelTask : CompositeTask
    {
        protected override void OnUpdate(UpdateContext context)
        {
            // The base composite update runs before any subtask is touched.
            base.OnUpdate(context);
            float wholeProgress = 0f;
            for (int i = 0; i < tasks.Count; i++)
            {
                var subTask = tasks[i];
                if (subTask.IsAlive)
                {
                    // Every alive subtask gets one update in the same tick, in list order;
                    // subtasks that have ended are only recorded.
                    UpdateSubTask(subTask, context);
                }
                RecordSubtask(subTask);
                wholeProgress += subTask.Progress;
            }

            // Progress is the sum of subtask progress divided by Count, e.g. three subtasks at 1,
            // 0.5 and 0 give 1.5 / 3 = 0.5.
            Progress = wholeProgress / Count;
        }
    }

    /// <summary> 并行执行复合任务 </summary>
    public class ParallelTask : BaseParallelTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static ParallelTask Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<ParallelTask>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已结束的子任务总数等于这个任务的任务集的任务总数，就认为这个任务已结束
            if (EndCount == Count)
            {
                // Ends as success once every subtask has ended, whether those subtasks succeeded
                // or failed.
                Success();
                return;
            }
        }
    }

    /// <summary> 并行执行复合任务 </summary>
    public class ParallelTask_AllSuccess : BaseParallelTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static ParallelTask_AllSuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<ParallelTask_AllSuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果子任务判定成功的总数等于这个任务的任务集的任务总数，就认为这个任务成功了
            if (SuccessCount == Count)
            {
                Success();
                return;
            }
            // 如果有任何一个子任务失败了，就认为这个任务失败了
            else if (FailCount > 0)
            {
                // Success is tested first, so failure only applies while not all have succeeded;
                // the first failed subtask fails the whole task even while others still run, e.g.
                // with 3 subtasks, 1 success plus 1 failure ends it at once.
                Fail();
                return;
            }
        }
    }

    /// <summary> 并行执行复合任务 </summary>
    public class ParallelTask_AnySuccess : BaseParallelTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static ParallelTask_AnySuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<ParallelTask_AnySuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果有任何一个子任务判定成功，就认为这个任务成功了
            if (SuccessCount > 0)
            {
                Success();
                return;
            }
            // 如果失败子任务个数等于任务数，就认为这个任务失败了
            else if (FailCount == Count)
            {
                // Failure needs every subtask failed; e.g. with 3 subtasks, 2 failures and 1 still
                // running keep the task alive.
                Fail();
                return;
            }
        }
    }
}
