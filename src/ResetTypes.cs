/*
 * Eight ways to reset a value, with Auto as the zero default.
 */
namespace Utility
{
    public enum ResetTypes
    {
        Auto = 0,
        IReset = 1,
        ICollectionClear = 2,
        SetDefault = 3,
        SetArrayItemDefault = 4,
        CallReset = 5,
        CallClear = 6,
        Despawn = 7,
    }
}
