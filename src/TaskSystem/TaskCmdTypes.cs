/*
 * Three task commands; Wait is zero and so is the default value.
 */
namespace Utility.TaskSystem
{
    public enum TaskCmdTypes
    {
        Wait = 0,
        Fail = 1,
        Success = 2
    }
}
