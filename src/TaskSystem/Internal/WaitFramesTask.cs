/*
 * Waits until TimeData.Frames passes a set count, reporting Frames / (count + 1) as progress.
 */
namespace Utility.TaskSystem.Internal
{
    public class WaitFramesTask : Task
    {
        private int m_frames;

        public static WaitFramesTask Spawn(int frames)
        {
            var task = Utility.PoolSystem.SimplePools.Spawn<WaitFramesTask>(null);
            task.m_frames = frames;
            return task;
        }

        protected override void OnUpdate(UpdateContext context)
        {
            Progress = (float)(TimeData.Frames) / (m_frames + 1);
            // Strictly greater: with m_frames 2 the task succeeds when Frames is 3, the same
            // update in which progress reads 3 / 3 = 1.
            if (TimeData.Frames > m_frames)
            {
                Success();
            }
        }

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            m_frames = 0;
        }
    }
}
