/*
 * Seven rounding modes, with None as the zero default value.
 */
namespace Utility
{
    public enum RoundTypes
    {
        None = 0,
        MidPoint = 1,
        Ceil = 2,
        Floor = 3,
        MidPointAbs = 4,
        CeilAbs = 5,
        FloorAbs = 6
    }
}
