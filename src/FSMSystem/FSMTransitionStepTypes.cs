/*
 * Four step kinds of a transition, Enter, Exit, Start and End, numbered zero to three.
 */
namespace Utility.FSMSystem
{
    public enum FSMTransitionStepTypes {Enter = 0, Exit = 1, Start = 2, End = 3}
}
