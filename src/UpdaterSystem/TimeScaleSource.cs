/*
 * A shared scale, starting at 1, that Updater multiplies into its own TimeScale.
 */
namespace Utility.UpdaterSystem
{
    public class TimeScaleSource : ITimeScaleSource
    {
        private float m_timeScale = 1f;
        public float TimeScale { get => m_timeScale; set => m_timeScale = value.NonNegative(); }
    }
}
