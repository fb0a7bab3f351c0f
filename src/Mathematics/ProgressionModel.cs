namespace Utility.Mathematics
{
    /// <summary>
    /// A progression curve y(x) over x in [0, 1], rising from y(0) = 0 to y(1) = 1; a tween applies
    /// its rise step by step.
    /// </summary>
    public abstract class ProgressionModel
    {
        /// <summary>
        /// The curve's rise over the step from progress - dx to progress.
        /// </summary>
        public abstract float GetDeltaValue(float progress, float dx);
    }

    public static class ProgressionModels
    {
        /// <summary>
        /// y = x: every step rises by its own width.
        /// </summary>
        public static ProgressionModel Linear { get; } = new LinearModel();

        private class LinearModel : ProgressionModel
        {
            public override float GetDeltaValue(float progress, float dx) => dx;
        }
    }
}
