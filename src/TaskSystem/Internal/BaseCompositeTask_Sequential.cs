/*
 * Runs subtasks one after another. Each tick, BaseSequentialTask walks the list, records subtasks
 * that have ended, updates only the first one still alive, then stops. BaseRandomSequentialTask
 * shuffles the list when it starts, so the order can change per run. Each concrete class decides
 * the outcome from the recorded counts: all ended, all succeeded with failure on the first
 * failure, or any succeeded with failure only when all failed.
 */
using Utility.Random;

namespace Utility.TaskSystem.Internal
{
    /// <summary> 串行执行复合任务，基类 </summary>
    public abstract class BaseSequentialTask : CompositeTask
    {
        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            for (int i = 0; i < tasks.Count; i++)
            {
                var subTask = tasks[i];
                if (subTask.IsAlive)
                {
                    // Only one subtask is updated per tick; if it ends during this update, the
                    // next one is not reached until the following tick.
                    UpdateSubTask(subTask, context);
                    RecordSubtask(subTask);
                    // Returning here leaves later subtasks untouched this tick.
                    return;
                }
                else if (subTask.IsEnd)
                {
                    // Ended subtasks ahead of the running one are passed to RecordSubtask on every
                    // tick; subtasks that are neither alive nor ended are passed over.
                    RecordSubtask(subTask);
                }
            }
        }
    }

    /// <summary> 串行执行复合任务，基类 </summary>
    public abstract class BaseRandomSequentialTask : BaseSequentialTask
    {
        protected override void OnStart()
        {
            base.OnStart();
            // Shuffles the subtask list in place after the base start, so the order stays fixed
            // during a run and is drawn again each time OnStart runs.
            SystemRandom.Inst.Shuffle(tasks, 0, -1);
        }
    }

    /// <summary> 串行执行的复合任务 </summary>
    public class SequentialTask : BaseSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static SequentialTask Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<SequentialTask>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已结束的子任务总数等于这个任务的任务集的任务总数，就认为这个任务已结束
            if (EndCount == Count)
            {
                // Success here does not depend on how the subtasks ended; a sequence of three
                // failed subtasks still succeeds.
                Success();
                return;
            }
        }
    }

    /// <summary> 串行执行的复合任务 </summary>
    public class SequentialTask_AllSuccess : BaseSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static SequentialTask_AllSuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<SequentialTask_AllSuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已成功的子任务数量等于任务总数，认为该任务已成功
            if (SuccessCount == Count)
            {
                Success();
                return;
            }
            // 如果出现失败的子任务，认为该任务已失败
            else if (FailCount > 0)
            {
                // Because subtasks run in order, the first failure ends the sequence and the
                // remaining subtasks never run.
                Fail();
                return;
            }
        }
    }

    /// <summary> 串行执行的复合任务 </summary>
    public class SequentialTask_AnySuccess : BaseSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static SequentialTask_AnySuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<SequentialTask_AnySuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已成功的子任务数量超过0，认为该任务成功
            if (SuccessCount > 0)
            {
                // The first success ends the sequence; e.g. if the second of four succeeds, the
                // last two never run.
                Success();
                return;
            }
            // 如果失败子任务个数等于任务数，就认为这个任务失败了
            else if (FailCount == Count)
            {
                // Reaching this means every subtask was tried and each one failed.
                Fail();
                return;
            }
        }
    }

    /// <summary> 随机串行执行的复合任务 </summary>
    public class RandomSequentialTask : BaseRandomSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static RandomSequentialTask Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<RandomSequentialTask>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已结束的子任务总数等于这个任务的任务集的任务总数，就认为这个任务已结束
            if (EndCount == Count)
            {
                // Same rule as SequentialTask, applied to the shuffled order.
                Success();
                return;
            }
        }
    }

    /// <summary> 随机串行执行的复合任务 </summary>
    public class RandomSequentialTask_AllSuccess : BaseRandomSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static RandomSequentialTask_AllSuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<RandomSequentialTask_AllSuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已成功的子任务数量等于任务总数，认为该任务已成功
            if (SuccessCount == Count)
            {
                Success();
                return;
            }
            // 如果出现失败的子任务，认为该任务已失败
            else if (FailCount > 0)
            {
                // The shuffle decides which subtasks get to run before a failure stops the rest.
                Fail();
                return;
            }
        }
    }

    /// <summary> 随机串行执行的复合任务 </summary>
    public class RandomSequentialTask_AnySuccess : BaseRandomSequentialTask
    {
        /// <summary> 生成此类的实例 </summary>
        public static RandomSequentialTask_AnySuccess Spawn()
        {
            return Utility.PoolSystem.SimplePools.Spawn<RandomSequentialTask_AnySuccess>(null);
        }

        protected override void OnUpdate(UpdateContext context)
        {
            base.OnUpdate(context);
            // 如果已成功的子任务数量超过0，认为该任务成功
            if (SuccessCount > 0)
            {
                // Which subtask succeeds first depends on the shuffle, so the set of subtasks that
                // run can differ between runs.
                Success();
                return;
            }
            // 如果失败子任务个数等于任务数，就认为这个任务失败了
            else if (FailCount == Count)
            {
                Fail();
                return;
            }
        }
    }
}
