/*
 * Passed to every enter, exit and transition hook; State is null for the FSM-wide start and end
 * hooks.
 */
namespace Utility.FSMSystem
{
    public struct FSMTransitionContext
    {
        public static FSMTransitionContext New(FSMTransitionStep step, FSMState state)
        {
            return new FSMTransitionContext
            {
                Transition = step.transition,
                Step = step,
                State = state,
            };
        }

        public FSMTransition Transition { get; private set; }

        public FSMTransitionStep Step { get; private set; }

        public FSMState State { get; private set; }

        /// <summary>
        /// Read live from the transition, which is despawned after it runs, so a stored context
        /// loses its param afterwards.
        /// </summary>
        public object Param => Transition.Param;
    }
}
