/*
 * Source of random numbers, each sample returned as a double.
 */
using System;

namespace Utility.Random
{
    public interface IRandomSource
    {
        double Sample();
    }
}
