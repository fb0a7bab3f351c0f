/*
 * Pooled, ordered list of enter and exit steps that FSM.DoTransition executes in order, together
 * with a param that the transition contexts expose. Build it with Spawn and the Add methods and
 * hand it to DoTransition once; it is despawned after it runs.
 */
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TreeModel;
using System;
using System.Collections.ObjectModel;

namespace Utility.FSMSystem
{
    public class FSMTransition : PoolItem
    {
        public static FSMTransition Spawn(FSM fsm, object param = null)
        {
            var transition = SimplePools.Spawn<FSMTransition>();
            transition.FSM = fsm;
            transition.Param = param;
            return transition;
        }

        public void Despawn()
        {
            SimplePools.Despawn(this);
        }

        /// <summary>
        /// Read-only view created once from m_steps in the constructor; DoTransition reads the
        /// steps through it.
        /// </summary>
        public ReadOnlyCollection<FSMTransitionStep> Steps { get; }

        private readonly List<FSMTransitionStep> m_steps = new List<FSMTransitionStep>();

        public FSM FSM { get; private set; }

        public object Param { get; private set; }

        protected FSMTransition()
        {
            Steps = m_steps.ToReadOnly();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            FSM = null;
            m_steps.Clear();
            Param = null;
        }

        /// <summary>
        /// Start and End are synthetic steps with no target and index -1, and each access builds a
        /// fresh one.
        /// </summary>
        public FSMTransitionStep StartStep => new FSMTransitionStep
        {
            transition = this,
            index = -1,
            target = null,
            type = FSMTransitionStepTypes.Start
        };

        public FSMTransitionStep EndStep => new FSMTransitionStep
        {
            transition = this,
            index = -1,
            target = null,
            type = FSMTransitionStepTypes.End
        };

        #region Steps

        /// <summary>
        /// Null is ignored, and index records the position: AddExitStep(A) followed by
        /// AddEnterStep(B) gives indices 0 and 1, and DoTransition exits A before entering B.
        /// </summary>
        public void AddEnterStep(FSMState state)
        {
            if (state == null) return;
            var step = new FSMTransitionStep
            {
                transition = this,
                index = m_steps.Count,
                target = state,
                type = FSMTransitionStepTypes.Enter
            };
            m_steps.Add(step);
        }

        public void AddExitStep(FSMState state)
        {
            if (state == null) return;
            var step = new FSMTransitionStep
            {
                transition = this,
                index = m_steps.Count,
                target = state,
                type = FSMTransitionStepTypes.Exit
            };
            m_steps.Add(step);
        }
        #endregion
    }
}
