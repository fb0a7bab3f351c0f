/*
 * Waits until TimeData.Time reaches a duration and reports their ratio as progress.
 */
namespace Utility.TaskSystem.Internal
{
    public class WaitTimeTask : Task
    {
        float m_duration;

        public static WaitTimeTask Spawn(float t)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<WaitTimeTask>(null);
            task.m_duration = t;
            return task;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // e.g. a duration of 2 with TimeData.Time at 0.5 gives progress 0.25; success comes
            // once the time reaches 2.
            Progress = TimeData.Time / m_duration;
            if (TimeData.Time >= m_duration)
            {
                Success();
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_duration = 0;
        }
    }
}
