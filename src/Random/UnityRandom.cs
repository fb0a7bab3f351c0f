/*
 * Adapts Unity's global random generator to IRandomSource through one shared instance.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Utility.Random
{
    public class UnityRandom : IRandomSource
    {
        private static UnityRandom? inst_;
        public static UnityRandom Inst => inst_ ??= new UnityRandom();

        private UnityRandom() { }

        double IRandomSource.Sample()
        {
            float num;
            // UnityEngine.Random.value can return exactly 1; redrawing keeps Sample within [0, 1).
            do
            {
                num = UnityEngine.Random.value;
            }
            while (num == 1f);
            return num;
        }
    }
}
