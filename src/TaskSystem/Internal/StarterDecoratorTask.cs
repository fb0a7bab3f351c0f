/*
 * Decorators that hold back a target task until a start condition holds. While the target has not
 * started, StarterDecoratorTask checks StartCondition each tick and does nothing while it is
 * false. After that the target is updated every tick and its progress copied; success passes
 * through, while failure, abort or error become failure. DelayStartTask compares TimeData.Time
 * with a delay, and StartUntilTask uses a callback.
 */
namespace Utility.TaskSystem.Internal
{
    public abstract class StarterDecoratorTask : DecoratorTask
    {
        protected override void OnUpdate(UpdateContext context)
        {
            // The condition is checked only while the target is NotStarted; once the target has
            // moved on, it is not checked again.
            if (TargetTask.Status == TaskStatus.NotStarted
                && !StartCondition(context))
            {
                return;
            }
            UpdateTargetTask(context);
            Progress = TargetTask.Progress;
            // Any other status leaves this task running for another tick.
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

        protected abstract bool StartCondition(UpdateContext context);
    }

    public class DelayStartTask : StarterDecoratorTask
    {
        private float m_delay = 0;

        public static DelayStartTask Spawn(Task target, float delay)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<DelayStartTask>(null);
            task.Init(target);
            task.m_delay = delay;
            return task;
        }

        /// <summary>
        /// The stored delay is compared directly against TimeData.Time rather than added to a value
        /// taken at spawn.
        /// </summary>
        protected override bool StartCondition(UpdateContext context) => TimeData.Time >= m_delay;

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_delay = 0;
        }
    }

    public class StartUntilTask : StarterDecoratorTask
    {
        private System.Func<bool> m_condition;
        private bool m_startOnTrue = true;

        public static StartUntilTask Spawn(Task target, System.Func<bool> condition, bool startOnTrue)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<StartUntilTask>(null);
            task.Init(target);
            task.m_condition = condition;
            task.m_startOnTrue = startOnTrue;
            return task;
        }

        protected override bool StartCondition(UpdateContext context)
        {
            // A null condition lets the target start on the first update.
            if (m_condition != null)
            {
                // With m_startOnTrue the target starts once the callback returns true, otherwise
                // once it returns false; the callback runs on each check.
                return m_startOnTrue ? m_condition() : !m_condition();
            }
            else
            {
                return true;
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_condition = null;
            m_startOnTrue = true;
        }
    }
}
