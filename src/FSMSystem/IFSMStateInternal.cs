/*
 * State callbacks: two take a signal context, forward and back, and four take a transition context
 * for enter, exit, start and end.
 */
namespace Utility.FSMSystem
{
    public interface IFSMStateInternal
    {
        void OnSignal(FSMSignalContext context);
        void OnSignalBack(FSMSignalContext context);
        void OnEnter(FSMTransitionContext context);
        void OnExit(FSMTransitionContext context);
        void OnTransitionStart(FSMTransitionContext context);
        void OnTransitionEnd(FSMTransitionContext context);

    }
}
