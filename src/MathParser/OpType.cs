/*
 * Bit flags for operation categories; the values are powers of two, so kinds can be combined.
 */
using System;
namespace Utility.MathParser
{
    [Flags]
    public enum OpType
    {
        None = 0,
        Logic = 1,
        Algo = 2,
        Str = 4
    }
}
