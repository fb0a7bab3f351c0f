/*
 * Value record of one transition step: its transition, index, target state and step kind.
 */
namespace Utility.FSMSystem
{
    public struct FSMTransitionStep
    {
        public FSMTransition transition;
        public int index;
        public FSMState target;
        public FSMTransitionStepTypes type;
    }
}
