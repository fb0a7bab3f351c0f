/*
 * Decorators that rerun a single target task. RepeaterDecorateTask updates the target each tick,
 * counts how it ended and hands control to OnTargetTaskEnd. RepeatTask restarts the target until
 * it has ended a fixed number of times. RepeatOnConditionTask asks a condition after each ending
 * whether to restart or succeed. The counters are cleared on reset.
 */
namespace Utility.TaskSystem.Internal
{
    public abstract class RepeaterDecorateTask : DecoratorTask
    {
        /// <summary>
        /// Counts every ending, including aborted or error ones, which are not counted in
        /// SuccessCount or FailedCount.
        /// </summary>
        protected int EndCount { get; private set; }
        protected int SuccessCount { get; private set; }
        protected int FailedCount { get; private set; }

        protected override void OnReset()
        {
            base.OnReset();
            EndCount = 0;
            SuccessCount = 0;
            FailedCount = 0;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            UpdateTargetTask(context);
            if (TargetTask.IsEnd)
            {
                ++EndCount;
                switch (TargetTask.Status)
                {
                    case TaskStatus.Succeed:
                        ++SuccessCount;
                        break;
                    case TaskStatus.Failed:
                        ++FailedCount;
                        break;
                }
                // Called in the same tick the target ends, so a restart happens without an idle
                // tick.
                OnTargetTaskEnd();
            }
        }

        protected abstract void OnTargetTaskEnd();
    }

    public class RepeatTask : RepeaterDecorateTask
    {
        protected int count;

        public static RepeatTask Spawn(Task target, int count)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<RepeatTask>(null);
            task.Init(target);
            // Negative counts are clamped to 0.
            task.count = System.Math.Max(count, 0);
            return task;
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            count = 0;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // A count of 0 succeeds on the first update without ever updating the target.
            if (count <= 0)
            {
                Success();
                return;
            }
            base.OnUpdate(context);
            // Adds finished runs to the current run's progress, e.g. count 3, one finished run and
            // the target at 0.5 give (0.5 + 1) / 3 = 0.5.
            Progress = (TargetTask.Progress + EndCount) / count;
        }

        protected override void OnTargetTaskEnd()
        {
            // Every ending counts whatever its status, so the task succeeds after count endings
            // even if all runs failed.
            if (EndCount < count)
            {
                RestartTarget(TargetTask);
            }
            else
            {
                Success();
            }
        }
    }

    public class RepeatOnConditionTask : RepeaterDecorateTask
    {
        private System.Func<bool> m_condition;
        private bool m_repeatOnTrue;

        public static RepeatOnConditionTask Spawn(Task target, System.Func<bool> condition, bool repeatOnTrue)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<RepeatOnConditionTask>(null);
            task.Init(target);
            // A null condition is rejected with ArgumentNullException.
            task.m_condition = condition ?? throw new System.ArgumentNullException("condition");
            task.m_repeatOnTrue = repeatOnTrue;
            return task;
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_condition = null;
            m_repeatOnTrue = false;
        }

        protected override void OnTargetTaskEnd()
        {
            // The condition is read only after the target ends, so the target always runs at least
            // once before it is consulted.
            var cond = m_condition();
            // With m_repeatOnTrue the target repeats while the condition holds; otherwise it
            // repeats until the condition holds. Both exits end in success.
            if (m_repeatOnTrue)
            {
                if (cond)
                {
                    RestartTarget(TargetTask);
                    return;
                }
                else
                {
                    Success();
                    return;
                }
            }
            else
            {
                if (cond)
                {
                    Success();
                    return;
                }
                else
                {
                    RestartTarget(TargetTask);
                    return;
                }
            }
        }
    }
}
