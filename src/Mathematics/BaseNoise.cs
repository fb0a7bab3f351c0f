namespace Utility.Mathematics
{
    /// <summary>
    /// Base of the lattice noises: holds a seeded permutation of 0..255, stored twice so that
    /// lookups past 255 need no wrapping, and the public sampling calls that each dimension's
    /// override serves.
    /// </summary>
    public abstract class BaseNoise
    {
        protected readonly int[] perm = new int[512];

        protected BaseNoise() : this(new System.Random().Next())
        {
        }

        protected BaseNoise(int seed)
        {
            var random = new System.Random(seed);
            for (var i = 0; i < 256; i++) perm[i] = i;
            for (var i = 255; i > 0; i--)
            {
                var j = random.Next(i + 1);
                (perm[i], perm[j]) = (perm[j], perm[i]);
            }

            for (var i = 0; i < 256; i++) perm[i + 256] = perm[i];
        }

        protected static int FastFloor(float x)
        {
            var i = (int)x;
            return x < i ? i - 1 : i;
        }

        public float Sample(float x) => Sample1D(x);
        public float Sample(float x, float y) => Sample2D(x, y);
        public float Sample(float x, float y, float z) => Sample3D(x, y, z);
        public float Sample(float x, float y, float z, float w) => Sample4D(x, y, z, w);

        protected abstract float Sample1D(float x);
        protected abstract float Sample2D(float x, float y);
        protected abstract float Sample3D(float x, float y, float z);
        protected abstract float Sample4D(float x, float y, float z, float w);
    }
}
