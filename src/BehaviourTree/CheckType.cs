/*
 * Names five comparison kinds with fixed numeric values, from equality to less-or-equal.
 */
namespace Utility.BehaviourTree
{
    public enum CheckType
    {
        Equal = 0,
        Greater = 1,
        GreaterEqual = 2,
        Less = 3,
        LessEqual = 4
    }
}
