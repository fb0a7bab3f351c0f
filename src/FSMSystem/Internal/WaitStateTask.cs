using Utility.PoolSystem;
using Utility.TaskSystem;

namespace Utility.FSMSystem.Internal
{
    /// <summary>
    /// If waitIfInState is true, succeeds once the target has been seen active and is inactive
    /// again. If false, succeeds once it is active.
    /// </summary>
    public class WaitStateTask : Task
    {
        private FSMState m_target;
        private bool m_waitIfInState;
        private bool m_seenInState;



        public static WaitStateTask Spawn(FSMState target, bool waitIfInState)
        {
            WaitStateTask task = SimplePools.Spawn<WaitStateTask>();
            task.m_target = target;
            task.m_waitIfInState = waitIfInState;
            return task;
        }
        protected override void OnUpdate(UpdateContext context)
        {
            if (m_target.IsActive)
            { 
                m_seenInState = true;
                if(!m_waitIfInState)
                    Success();
            }
            else
            {
                if(m_waitIfInState && m_seenInState)
                    Success();
            }
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);

            // Reset so a pooled task does not keep its old target alive.
            m_target = null;
            m_waitIfInState = false;
            m_seenInState = false;
        }
    }
}
