/*
 * Describes one delivery of a broadcast signal to one state: SourceState is the state the
 * broadcast started from, State is the receiver, and IsForward separates the top-down pass from
 * the bottom-up signal-back pass.
 */
namespace Utility.FSMSystem
{
    public struct FSMSignalContext
    {
        public static FSMSignalContext NewSignal(FSMState source, FSMState state, string signal, object param)
        {
            return new FSMSignalContext
            {
                IsForward = true,
                SourceState = source,
                State = state,
                Signal = signal,
                Param = param,
            };
        }

        public static FSMSignalContext NewSignalBack(FSMState source, FSMState state, string signal, object param)
        {
            return new FSMSignalContext
            {
                IsForward = false,
                SourceState = source,
                State = state,
                Signal = signal,
                Param = param,
            };
        }

        /// <summary>
        /// True for the pass before the receiver's children and false for the pass after them.
        /// </summary>
        public bool IsForward { get; private set; }

        public FSMState SourceState { get; private set; }

        public FSMState State { get; private set; }

        public string Signal { get; private set; }

        public object Param { get; private set; }
    }
}
