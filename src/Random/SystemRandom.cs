using System;

namespace Utility.Random
{
    public class SystemRandom : IRandomSource
    {
        private static SystemRandom? inst_;
        public static SystemRandom Inst => inst_ ??= new SystemRandom();

        private System.Random? m_rnd;
        private int m_seed;
        public int Seed
        {
            get => m_seed;
            set
            {
                // Rebuilds the generator only when the seed changes or none exists yet, so setting
                // the same seed again does not restart the sequence.
                if (m_rnd == null || m_seed != value)
                {
                    m_seed = value;
                    Reset();
                }
            }
        }

        public SystemRandom()
        {
            // we need to assign it to Seed to ensure Reset is executed
            Seed = (int)System.DateTime.Now.Ticks;
        }
        public SystemRandom(int seed)
        {
            // we need to assign it to Seed to ensure Reset is executed
            Seed = seed;
        }

        /// <summary>
        /// Restarts the sequence from the current seed, so the same seed gives the same values
        /// again.
        /// </summary>
        public void Reset()
        {
            m_rnd = new System.Random(Seed);
        }

        double IRandomSource.Sample()
        {
            return m_rnd!.NextDouble();
        }
    }
}
