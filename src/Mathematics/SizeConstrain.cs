namespace Utility.Mathematics
{
    /// <summary>
    /// One slot's size limits for MathUtility.Divide: max may be infinity, and a slot without a
    /// preferred size has null there.
    /// </summary>
    public struct SizeConstrain
    {
        public float min;
        public float max;
        public float? preferred;

        public SizeConstrain(float min = 0, float max = float.PositiveInfinity, float? preferred = null)
        {
            this.min = min;
            this.max = max;
            this.preferred = preferred;
        }
    }
}
