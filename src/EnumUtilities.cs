/*
 * Two small enums: axes X, Y and Z as 0 to 2, and three clamp modes.
 */
namespace Utility
{
    public enum Axis3D
    {
        X = 0,
        Y = 1,
        Z = 2
    }

    public enum ClampTypes
    {
        Trim = 0,
        Periodic = 1,
        PingPong = 2
    }
}
