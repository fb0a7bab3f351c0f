/*
 * Decorators that can cut a target task short. Each tick, StoperDecoratorTask first asks
 * StopCondition; if it holds, the task ends as success or failure according to stopAsSuccess,
 * without updating the target again. Otherwise the target is updated, its progress copied and its
 * end mapped to success or failure. TimeLimitTask stops when TimeData.Time reaches a set value,
 * and StopIfTask stops on a callback.
 */
namespace Utility.TaskSystem.Internal
{
    public abstract class StoperDecoratorTask : DecoratorTask
    {
        /// <summary>
        /// Defaults to false, so a stop counts as failure unless Init sets it; reset to false on
        /// despawn.
        /// </summary>
        private bool stopAsSuccess;

        protected override void OnUpdate(UpdateContext context)
        {
            // Checked before the target update, so a target that would finish this tick still
            // loses to a stop condition that holds now.
            if (StopCondition(context))
            {
                if (stopAsSuccess)
                {
                    Success();
                    return;
                }
                else
                {
                    Fail();
                    return;
                }
            }

            UpdateTargetTask(context);
            Progress = TargetTask.Progress;
            // Succeed passes through; Failed, Aborted and Error all become plain failure; other
            // statuses keep running.
            switch (TargetTask.Status)
            {
                case TaskStatus.Succeed:
                    Success();
                    break;
                case TaskStatus.Failed:
                case TaskStatus.Aborted:
                case TaskStatus.Error:
                    Fail();
                    break;
            }
        }

        protected abstract bool StopCondition(UpdateContext context);

        /// <summary>
        /// Subclasses use this instead of the one-argument Init so stopAsSuccess is set together
        /// with the target.
        /// </summary>
        protected void Init(Task target, bool stopAsSuccess)
        {
            Init(target);
            this.stopAsSuccess = stopAsSuccess;
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            stopAsSuccess = false;
        }
    }

    public class TimeLimitTask : StoperDecoratorTask
    {
        private float m_targetTime = 0;

        public static TimeLimitTask Spawn(Task target, float timeLimit, bool stopAsSuccess)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<TimeLimitTask>(null);
            task.Init(target, stopAsSuccess);
            task.m_targetTime = timeLimit;
            return task;
        }

        /// <summary>
        /// m_targetTime is compared directly against TimeData.Time, e.g. a limit of 5 stops once
        /// TimeData.Time is 5 or more.
        /// </summary>
        protected override bool StopCondition(UpdateContext context) => TimeData.Time >= m_targetTime;

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_targetTime = 0;
        }
    }

    public class StopIfTask : StoperDecoratorTask
    {
        private System.Func<bool> m_condition;
        private bool m_stopIfTrue = true;

        public static StopIfTask Spawn(Task target, System.Func<bool> condition, bool stopIfTrue, bool stopAsSuccess)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<StopIfTask>(null);
            task.Init(target, stopAsSuccess);
            task.m_condition = condition;
            task.m_stopIfTrue = stopIfTrue;
            return task;
        }

        protected override bool StopCondition(UpdateContext context)
        {
            if (m_condition != null)
            {
                // m_stopIfTrue chooses whether a true or a false result stops the target; the
                // callback runs once per update.
                return m_stopIfTrue ? m_condition() : !m_condition();
            }
            else
            {
                // A null condition never stops the target.
                return false;
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_condition = null;
            m_stopIfTrue = true;
        }
    }
}
