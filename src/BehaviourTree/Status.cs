/*
 * Lists five node result states with explicit values; Success is zero, so it is the default.
 */
namespace Utility.BehaviourTree
{
    public enum Status
    {
        Success = 0,
        Failure = 1,
        Running = 2,
        Inactive = 3,
        Error = 4
    }
}
