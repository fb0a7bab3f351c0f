/*
 * Waits on a callback each update and succeeds on the first call whose result ends the wait.
 */
namespace Utility.TaskSystem.Internal
{
    public class WaitOnConditionTask : Task
    {
        System.Func<bool> m_condition;
        /// <summary>
        /// When true, the task waits while the condition is true and succeeds on the first false;
        /// when false, it waits for the first true.
        /// </summary>
        bool m_waitOnTrue;

        public static WaitOnConditionTask Spawn(System.Func<bool> condition, bool waitOnTrue)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<WaitOnConditionTask>(null);
            task.m_condition = condition;
            task.m_waitOnTrue = waitOnTrue;
            return task;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // The callback is invoked once per update; progress is never set by this task.
            if (m_condition.Invoke())
            {
                if (!m_waitOnTrue)
                {
                    Success();
                }
            }
            else
            {
                if (m_waitOnTrue)
                {
                    Success();
                }
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_condition = null;
            m_waitOnTrue = false;
        }
    }
}
