/*
 * Waits for another task to finish and copies that task's progress meanwhile.
 */
using System;

namespace Utility.TaskSystem.Internal
{
    public class WaitTaskDoneTask : Task
    {
        Task m_targetTask;
        /// <summary>
        /// Id captured at spawn; if the same object later reports another Id, it is treated as a
        /// different task and the wait ends.
        /// </summary>
        Guid m_taskId;

        public static WaitTaskDoneTask Spawn(Task targetTask)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<WaitTaskDoneTask>(null);
            task.m_targetTask = targetTask;
            task.m_taskId = targetTask?.Id ?? default;
            return task;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // With no target, progress is 1 and the wait succeeds on the first update.
            Progress = m_targetTask?.Progress ?? 1;
            if (m_targetTask == null || !m_targetTask.IsAlive || m_targetTask.Id != m_taskId)
            {
                Success();
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_targetTask = null;
            m_taskId = default(Guid);
        }
    }
}
