/*
 * State script that enters its state's listed entries one after another. The list holds (state,
 * param) pairs, by default the children present at OnInit with no param, and NextIndex resets on
 * enter. Each time a transition ends with the state top active, MoveState enters the next usable
 * entry. Once the list is used up, it exits the state.
 */
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.FSMSystem
{
    public class SS_ChildSequence : FSMStateScript
    {
        public List<(FSMState state, object param)> StateList { get; } = new List<(FSMState state, object param)>(4);
        public int NextIndex { get; protected set; }



        // state
        public override void OnInit()
        {
            base.OnInit();
            InitStateList();
        }
        public override void OnEnter(FSMTransitionContext context)
        {
            base.OnEnter(context);
            NextIndex = 0;
        }
        public override void OnTransitionEnd(FSMTransitionContext context)
        {
            base.OnTransitionEnd(context);

            if(IsTopActive)
                MoveState();
        }
        public override void Reset()
        {
            base.Reset();
            NextIndex = 0;
        }

        

        private void MoveState()
        {
            int index = NextIndex;

            if (StateList.ContainsIndex(index))
            {
                // NextIndex moves past an entry before the entry is tried, so an entry is never
                // tried twice in one pass. Example: with [A, null, B], the first call enters A
                // (NextIndex 1). A later call skips null and enters B (NextIndex 3). The next call
                // finds index 3 out of range and calls OnListEnd.
                NextIndex++;
                var entry = StateList[index];

                if (entry.state != null && CanEnterState(index, entry.state))
                {
                    EnterState(index, entry.state, entry.param);
                }
                else
                {
                    MoveState();
                }
            }
            else
            {
                OnListEnd();
            }
        }
        protected virtual void InitStateList()
        {
            for (int i = 0; i < State.ChildCount; i++)
            {
                AddToList(State.GetChild(i), null);
            }
        }
        protected virtual bool CanEnterState(int index, FSMState state)
        {
            return true;
        }
        protected virtual void EnterState(int index, FSMState state, object param)
        {
            State.EnterTo(state, param);
        }
        protected virtual void OnListEnd()
        {
            State.Exit(null);
        }
        public void AddToList(FSMState state, object param = null)
        {
            StateList.Add((state, param));
        }



        // pooling
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            StateList.Clear();
        }
    }
}
