/*
 * Pooled behaviour object attached to a state; it receives the same enter, exit, signal,
 * transition and update callbacks as the state, right after the state's own hooks. It binds to the
 * first state that enters with it and keeps that binding until despawned, and a later state
 * entering with it does not rebind it.
 */
using System;
using Utility.PoolSystem;
using Utility.UpdaterSystem;

namespace Utility.FSMSystem
{
    public class FSMStateScript : DisposablePoolItem
    {
        /// <summary>
        /// Protected so that instances come from Spawn and the pools.
        /// </summary>
        protected FSMStateScript() { }

        public static T Spawn<T>() where T : FSMStateScript
        {
            return SimplePools.Spawn<T>();
        }

        public static FSMStateScript Spawn(Type scriptType)
        {
            return (FSMStateScript)SimplePools.Spawn(scriptType);
        }

        #region Property
        /// <summary>
        /// Null until the owning state is first entered; FSM and the other shortcuts dereference
        /// it.
        /// </summary>
        protected FSMState State { get; private set; }

        protected FSM FSM => State.FSM;

        protected bool IsActive => State.IsActive;

        protected bool IsTopActive => State.IsTopActive;

        protected bool IsAnyChildActive => State.IsAnyChildActive;

        protected int ActiveChildCount => State.ActiveChildCount;

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            State = null;
            Reset();
        }
        #endregion

        #region Callback
        /// <summary>
        /// Binds only once and ignores later calls, so OnInit runs once per spawn.
        /// </summary>
        public void Init(FSMState state)
        {
            if (State != null) return;
            State = state;
            OnInit();
        }

        public virtual bool CanAddToState(FSMState state)
        {
            return true;
        }

        public virtual void OnInit() { }

        /// <summary>
        /// Called when the owning state resets and on despawn.
        /// </summary>
        public virtual void Reset() { }

        public virtual void OnEnter(FSMTransitionContext context) { }

        public virtual void OnExit(FSMTransitionContext context) { }

        public virtual void OnSignal(FSMSignalContext context) { }

        public virtual void OnSignalBack(FSMSignalContext context) { }

        public virtual void OnTransitionStart(FSMTransitionContext context) { }

        public virtual void OnTransitionEnd(FSMTransitionContext context) { }

        public virtual void OnUpdate(UpdateContext context) { }

        public virtual void OnLateUpdate(UpdateContext context) { }
        #endregion
    }

    public class FSMStateScript<TFSM> : FSMStateScript where TFSM : FSM
    {
        new protected TFSM FSM => (TFSM)base.FSM;
    }
}
