/*
 * Runs a hierarchical state machine whose states form a pooled tree under Root, and several states
 * may be active at once. A transition is a list of enter and exit steps. DoTransition wraps those
 * steps in transition-start and transition-end notifications to the active states, enters missing
 * ancestors first and exits active descendants first. Transitions requested during a running
 * transition, a signal broadcast or an update tick are queued and run one after another once the
 * lock is released. Children can only be added while State is Construct, which ends on Finish or
 * the first DoTransition, and when Root goes inactive the machine resets its time, queue and
 * debugger.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.TreeModel;
using Utility.UpdaterSystem;

namespace Utility.FSMSystem
{
    public class FSM : BaseTree_Dict<FSMState>, IUpdatable
    {
        /// <summary>
        /// Takes an instance from SimplePools rather than constructing one; a null name falls back
        /// to the concrete type name, e.g. Spawn&lt;DoorFSM&gt;() gets Name "DoorFSM".
        /// </summary>
        public static TFSM Spawn<TFSM>(string name = null) where TFSM : FSM
        {
            var fsm = SimplePools.Spawn<TFSM>();
            fsm.Name = name ?? typeof(TFSM).Name;
            return fsm;
        }

        #region Interface
        public string Name { get; set; }

        public object Obj { get; set; }

        /// <summary>
        /// When AutoFSMContext is true, this is set to the param of the transition that enters Root
        /// and cleared when Root exits.
        /// </summary>
        public object FSMContext { get; set; }

        new public FSMState Root => base.Root;
        #endregion

        #region Property

        private float m_timeScale = 1;
        public float TimeScale
        {
            get => m_timeScale;
            set => m_timeScale = value.Clamp(0);
        }

        public TimeData TimeData { get; } = new TimeData();

        public bool IsInFSM => Root.IsActive;

        public virtual bool DebugMode => false;
        /// <summary>
        /// Null unless DebugMode is true; the debugger is created on first access and then kept, so
        /// every Debugger?. call does nothing in normal mode.
        /// </summary>
        protected FSMDebugger Debugger => DebugMode ? m_debugger ?? (m_debugger = CreateDebugger()) : null;

        /// <summary>
        /// Moves from Inactive to Construct on spawn, from Construct to Active on Finish, and back
        /// to Inactive on despawn; FSMState.CanAddChild only accepts children while it is
        /// Construct.
        /// </summary>
        public FSMStates State { get; private set; } = FSMStates.Inactive;
        #endregion

        #region Variable
        /// <summary>
        /// Holds every state entered and not yet exited; it is cleared on despawn.
        /// </summary>
        private readonly HashSet<FSMState> m_activeStates = new HashSet<FSMState>();

        /// <summary>
        /// Transitions requested while m_transitionLocked is set are run in FIFO order by
        /// UnlockTransition, or dropped by OnReset.
        /// </summary>
        private readonly Queue<FSMTransition> m_transitionQueue = new Queue<FSMTransition>();
        /// <summary>
        /// Set for the length of a transition, an update tick and an outermost signal broadcast.
        /// </summary>
        private bool m_transitionLocked;

        private FSMDebugger m_debugger;
        #endregion

        #region Callback

        /// <summary>
        /// When true, entering Root stores the transition param in FSMContext and exiting Root
        /// clears it; override to false to manage FSMContext by hand.
        /// </summary>
        protected virtual bool AutoFSMContext => true;

        protected virtual void OnConstruct()
        {
        }

        protected virtual void OnSignal(FSMSignalContext context)
        {
        }

        protected virtual void OnSignalBack(FSMSignalContext context)
        {
        }

        protected virtual void OnUpdate(UpdateContext context)
        {
        }

        protected virtual void OnEnterState(FSMTransitionContext context)
        {
        }

        protected virtual void OnExitState(FSMTransitionContext context)
        {
        }

        protected virtual void OnExitFSM(FSMTransitionContext context)
        {
        }

        protected virtual void OnEnterFSM(FSMTransitionContext context)
        {
        }

        protected virtual void OnTransitionStart(FSMTransitionContext context)
        {

        }

        protected virtual void OnTransitionEnd(FSMTransitionContext context)
        {
        }

        /// <summary>
        /// Runs on despawn and after any transition that leaves Root inactive; it clears the
        /// pending queue, so queued transitions never run after the machine exits.
        /// </summary>
        protected virtual void OnReset()
        {
            TimeScale = 1;
            TimeDataUtility.Reset(TimeData);
            m_transitionLocked = false;
            ClearTransitionQueue();
            m_debugger?.Reset();
        }

        #endregion

        #region Debug

        /// <summary>
        /// Created only in DebugMode; besides prefixing log lines with the FSM name, it caps how
        /// many DoTransition calls one update tick may make.
        /// </summary>
        public class FSMDebugger
        {
            public FSMDebugger(FSM fsm)
            {
                m_fsm = fsm;
            }

            private FSM m_fsm;

            /// <summary>
            /// Per-tick limit, e.g. with 100 the 101st DoTransition call since the last tick logs a
            /// warning and that transition is skipped.
            /// </summary>
            public int maxTransitionsPerUpdate = 100;
            private int m_currentUpdateTransitionCount;

            public void Log(string msg)
            {
                UnityEngine.Debug.Log("[" + m_fsm.Name + "]" + msg);
            }

            public void Warning(string msg)
            {
                UnityEngine.Debug.LogWarning("[" + m_fsm.Name + "]" + msg);
            }

            public void Error(string msg)
            {
                UnityEngine.Debug.LogError("[" + m_fsm.Name + "]" + msg);
            }

            public void Reset()
            {
                m_currentUpdateTransitionCount = 0;
            }

            public void OnUpdate(UpdateContext context)
            {
                // Called at the start of every FSM update tick, so the count covers calls made
                // since the previous tick.
                m_currentUpdateTransitionCount = 0;
            }

            public void OnEnterState(FSMTransitionContext context)
            {
            }

            /// <summary>
            /// Returns false once the count passes the limit; every DoTransition call adds one,
            /// including the later run of a queued transition.
            /// </summary>
            public bool CountTransition()
            {
                ++m_currentUpdateTransitionCount;
                if (m_currentUpdateTransitionCount > maxTransitionsPerUpdate)
                {
                    Warning($"Transition in update exceed {maxTransitionsPerUpdate}");
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Override to supply a derived debugger; the Debugger property calls this lazily.
        /// </summary>
        protected virtual FSMDebugger CreateDebugger()
        {
            return new FSMDebugger(this);
        }
        #endregion

        #region Create
        /// <summary>
        /// Each spawn starts in Construct so that OnConstruct can build the state tree before
        /// Finish fixes it.
        /// </summary>
        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            State = FSMStates.Construct;
            OnConstruct();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            OnReset();
            Obj = null;
            State = FSMStates.Inactive;
            m_activeStates.Clear();
        }

        /// <summary>
        /// Binds the root to this machine so that FSMState.CanAddChild can check State.
        /// </summary>
        protected override FSMState CreateRoot()
        {
            var state = base.CreateRoot();
            state.Init(this);
            return state;
        }

        /// <summary>
        /// Spawns a state and binds it to this FSM but does not attach it to the tree; the caller
        /// adds it as a child, which is only accepted during Construct. stateType must derive from
        /// FSMState or the cast throws.
        /// </summary>
        public FSMState NewState(Type stateType)
        {
            var state = (FSMState)SimplePools.Spawn(stateType);
            state.Init(this);
            return state;
        }

        public TFSMState NewState<TFSMState>() where TFSMState : FSMState
        {
            return (TFSMState)NewState(typeof(TFSMState));
        }

        public FSMState NewState()
        {
            return NewState(typeof(FSMState));
        }

        /// <summary>
        /// Creates a plain FSMState and attaches scripts of the given type through
        /// FSMUtility.AddScripts.
        /// </summary>
        public FSMState NewState_Scripted<TFSMStateScript>() where TFSMStateScript : FSMStateScript
        {
            var state = NewState();
            FSMUtility.AddScripts<TFSMStateScript>(state);
            return state;
        }

        public TFSMState NewState_Scripted<TFSMState, TFSMStateScript>()
            where TFSMState : FSMState
            where TFSMStateScript : FSMStateScript
        {
            var state = NewState<TFSMState>();
            FSMUtility.AddScripts<TFSMStateScript>(state);
            return state;
        }

        /// <summary>
        /// Ends construction; in any other State it does nothing, and DoTransition calls it as
        /// well.
        /// </summary>
        public void Finish()
        {
            if (State == FSMStates.Construct)
            {
                State = FSMStates.Active;
            }
        }
        #endregion

        #region IUpdatable
        /// <summary>
        /// Tells the updater to keep this FSM only while Root is active.
        /// </summary>
        bool IUpdatable.KeepUpdate => Root.IsActive;
        float IUpdatable.TimeScale => m_timeScale;
        TimeData IUpdatable.TimeData => TimeData;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        /// <summary>
        /// Transitions started by OnUpdate, or by any state during the tree update, are queued and
        /// run only when UnlockTransition drains the queue after the whole tree has ticked.
        /// </summary>
        void IUpdatable.OnUpdate(UpdateContext context)
        {
            // Resets the per-tick transition counter before anything can transition.
            Debugger?.OnUpdate(context);

            LockTransition();
            OnUpdate(context);
            context.Update(Root);
            UnlockTransition();
        }
        #endregion

        #region Signal
        /// <summary>
        /// Broadcasts depth-first from target: each active state gets the forward signal before its
        /// children and the back signal after them, with the FSM hook before the state's own. An
        /// inactive state stops the broadcast for its whole subtree. Example: with Root, A and A's
        /// child B active, the order is forward Root, A, B, then back B, A, Root.
        /// </summary>
        public void SendSignal(FSMState target, string signal, object param = null)
        {
            void Send(FSMState state)
            {
                if (!state.IsActive) return;
                var ctx = FSMSignalContext.NewSignal(target, state, signal, param);
                OnSignal(ctx);
                ((IFSMStateInternal)state).OnSignal(ctx);
                // ChildCount is read once, so children added or removed by a handler are not
                // reflected in this pass.
                for (int i = 0, length = state.ChildCount; i < length; i++)
                {
                    Send(state.GetChild(i));
                }
                ctx = FSMSignalContext.NewSignalBack(target, state, signal, param);
                OnSignalBack(ctx);
                ((IFSMStateInternal)state).OnSignalBack(ctx);
            }

            // A lock already held by a running transition or update is kept.
            var locked = m_transitionLocked;
            LockTransition();
            Send(target);
            // Only the outermost holder unlocks, which also runs any transition that signal
            // handlers queued.
            if (!locked) UnlockTransition();
        }

        public void SendSignal(string signal, object param = null)
        {
            SendSignal(Root, signal, param);
        }
        #endregion

        #region Transition
        private void LockTransition()
        {
            m_transitionLocked = true;
        }

        /// <summary>
        /// Runs one queued transition; that run locks and then ends in another UnlockTransition, so
        /// the queue drains one transition at a time in enqueue order.
        /// </summary>
        private void UnlockTransition()
        {
            m_transitionLocked = false;
            if (m_transitionQueue.Count > 0)
            {
                DoTransition(m_transitionQueue.Dequeue());
            }
        }

        private void ClearTransitionQueue()
        {
            SimplePools.ClearQueue(m_transitionQueue);
        }

        /// <summary>
        /// Every step target must belong to this FSM, or an exception is thrown mid-transition
        /// after the earlier steps have run. The transition is despawned once it runs, so callers
        /// must not touch it afterwards; a transition that arrives while locked is queued and
        /// despawned when it later runs.
        /// </summary>
        public void DoTransition(FSMTransition transition)
        {
            void AssertState(FSMState state)
            {
                if (state == null || state.FSM != this)
                {
                    throw new Exception("Invalid state");
                }
            }

            // Notifies active states top-down; inactive subtrees are skipped.
            void StartState(FSMState state, FSMTransitionStep step)
            {
                if (state.IsActive)
                {
                    ((IFSMStateInternal)state).OnTransitionStart(FSMTransitionContext.New(step, state));
                    for (int i = 0, length = state.ChildCount; i < length; i++)
                    {
                        StartState(state.GetChild(i), step);
                    }
                }
            }

            void EndState(FSMState state, FSMTransitionStep step)
            {
                if (state.IsActive)
                {
                    ((IFSMStateInternal)state).OnTransitionEnd(FSMTransitionContext.New(step, state));
                    for (int i = 0, length = state.ChildCount; i < length; i++)
                    {
                        EndState(state.GetChild(i), step);
                    }
                }
            }

            // The FSM-wide start and end hooks get a null state and run before any state's hook.
            void Start()
            {
                var startStep = transition.StartStep;
                OnTransitionStart(FSMTransitionContext.New(startStep, null));
                StartState(Root, startStep);
            }

            // End notifies the states active after the steps, so a newly entered state gets
            // OnTransitionEnd but no OnTransitionStart, and an exited state gets the reverse.
            void End()
            {
                var endStep = transition.EndStep;
                OnTransitionEnd(FSMTransitionContext.New(endStep, null));
                EndState(Root, endStep);
            }

            void DoStep(FSMTransitionStep step)
            {
                // Enters missing ancestors first, so entering Root/A/B on an idle machine enters
                // Root, then A, then B. An already active state is left as is, and active siblings
                // are not exited.
                void Enter(FSMState state)
                {
                    if (state.IsActive)
                    {
                        return;
                    }

                    if (state.Parent != null)
                    {
                        Enter(state.Parent);
                    }

                    Debugger?.Log("Enter: " + TreeUtility.GetPath(this, state));
                    m_activeStates.Add(state);

                    var context = FSMTransitionContext.New(step, state);
                    // Root's enter sets FSMContext before OnEnterFSM so the hook can read it.
                    if (state == Root)
                    {
                        if (AutoFSMContext)
                        {
                            FSMContext = transition.Param;
                        }
                        OnEnterFSM(context);
                    }

                    OnEnterState(context);
                    ((IFSMStateInternal)state).OnEnter(context);
                }

                // Exits active descendants before the state itself, deepest first, so a parent's
                // OnExit sees its children already inactive; exiting a child leaves its parents
                // active.
                void Exit(FSMState state)
                {
                    if (!state.IsActive)
                    {
                        return;
                    }

                    if (state.IsAnyChildActive)
                    {
                        for (int i = 0, length = state.ChildCount; i < length; i++)
                        {
                            Exit(state.GetChild(i));
                        }
                    }

                    Debugger?.Log("Exit: " + TreeUtility.GetPath(this, state));
                    m_activeStates.Remove(state);

                    var context = FSMTransitionContext.New(step, state);
                    OnExitState(context);
                    ((IFSMStateInternal)state).OnExit(context);
                    // Root's exit runs OnExitFSM after the state callbacks and then clears
                    // FSMContext.
                    if (state == Root)
                    {
                        OnExitFSM(context);
                        if (AutoFSMContext)
                        {
                            FSMContext = null;
                        }
                    }
                }

                switch (step.type)
                {
                    case FSMTransitionStepTypes.Enter:
                        Enter(step.target);
                        break;
                    case FSMTransitionStepTypes.Exit:
                        Exit(step.target);
                        break;
                }
            }

            // Any transition request, even a null one, ends construction.
            Finish();
            if (transition == null) return;
            if (DebugMode && Debugger.CountTransition() == false) return;

            // Queued transitions keep their steps and later run against the tree as it is at that
            // time.
            if (m_transitionLocked)
            {
                m_transitionQueue.Enqueue(transition);
                return;
            }

            LockTransition();

            Start();
            for (int i = 0, length = transition.Steps.Count; i < length; i++)
            {
                var step = transition.Steps[i];
                AssertState(step.target);
                DoStep(step);
            }
            End();
            transition.Despawn();
            // If the steps exited Root, the machine resets, which clears the lock and discards
            // queued transitions.
            if (!Root.IsActive)
            {
                OnReset();
            }

            UnlockTransition();
        }
        #endregion
    }

    /// <summary>
    /// Typed views over Obj and FSMContext; a stored value of another type makes the getter's cast
    /// throw.
    /// </summary>
    public class FSM<TObj, TContext> : FSM
    {
        new public TObj Obj => (TObj)base.Obj;

        new public TContext FSMContext { get => (TContext)base.FSMContext; set => base.FSMContext = value; }
    }
}
