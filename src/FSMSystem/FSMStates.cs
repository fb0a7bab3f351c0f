/*
 * Three lifecycle states; Construct is zero, so a default value reads as Construct.
 */
namespace Utility.FSMSystem
{
    public enum FSMStates
    {
        Construct = 0,
        Inactive = 1,
        Active = 2
    }
}
