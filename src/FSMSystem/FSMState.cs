/*
 * Tree node of an FSM that holds its own activation flag, a count of active children, per-state
 * time data, attached scripts and a task updater. The owning FSM drives it through the
 * IFSMStateInternal methods, and each such callback runs the state's own virtual hook first and
 * then every script in insertion order. While active, it updates its scripts, then each child,
 * then its tasks, then the late-update hooks. Leaving the state resets this runtime data unless
 * ResetOnExit is overridden to false.
 */
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.TreeModel;
using Utility.UpdaterSystem;
using System;

namespace Utility.FSMSystem
{
    public class FSMState : TreeNode_OrderedDict<FSMState>, IUpdatable, IFSMStateInternal
    {
        public FSM FSM { get; protected set; }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Maintained by the children themselves: each child adds one on enter and subtracts one on
        /// exit, so it counts direct children only, not all descendants.
        /// </summary>
        public int ActiveChildCount { get; private set; }

        public bool IsAnyChildActive => ActiveChildCount > 0;

        /// <summary>
        /// True for the deepest active states, e.g. with Root and Root/A active, A is top-active
        /// and Root is not.
        /// </summary>
        public bool IsTopActive => IsActive && ActiveChildCount == 0;

        private float m_timeScale = 1;
        public float TimeScale
        {
            get => m_timeScale;
            set => m_timeScale = value.Clamp(0);
        }

        public TimeData TimeData { get; } = new TimeData();

        private readonly List<FSMStateScript> m_scripts = new List<FSMStateScript>();

        /// <summary>
        /// When true, exiting clears time data, time scale, tasks and script state, so re-entering
        /// starts fresh.
        /// </summary>
        protected virtual bool ResetOnExit => true;

        #region Callback

        protected virtual void OnEnter(FSMTransitionContext context) { }

        protected virtual void OnExit(FSMTransitionContext context) { }

        protected virtual void OnSignal(FSMSignalContext context) { }

        protected virtual void OnSignalBack(FSMSignalContext context) { }

        protected virtual void OnTransitionStart(FSMTransitionContext context) { }

        protected virtual void OnTransitionEnd(FSMTransitionContext context) { }

        protected virtual void OnUpdate(UpdateContext context) { }

        protected virtual void OnLateUpdate(UpdateContext context) { }

        /// <summary>
        /// Runs on exit when ResetOnExit is true and again on despawn; the task updater is cleared
        /// and every script's Reset is called.
        /// </summary>
        protected virtual void OnReset()
        {
            IsActive = false;
            ActiveChildCount = 0;
            TimeDataUtility.Reset(TimeData);
            m_timeScale = 1;
            m_taskUpdater.Clear();
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].Reset();
            }
        }
        #endregion

        #region Create
        public void Init(FSM fsm)
        {
            FSM = fsm;
        }

        /// <summary>
        /// Throws once the bound FSM has left Construct, so the tree is fixed after Finish; a state
        /// not yet bound to an FSM accepts children at any time.
        /// </summary>
        protected override bool CanAddChild(FSMState child, string key)
        {
            if (FSM != null && FSM.State != FSMStates.Construct)
            {
                throw new Exception("Cannot construct");
            }
            return base.CanAddChild(child, key);
        }
        #endregion

        #region Scripts

        protected void RemoveAllScripts()
        {
            SimplePools.ClearCollection(m_scripts);
        }

        /// <summary>
        /// Ignores null scripts and scripts whose CanAddToState refuses this state, and returns
        /// this for chaining; the same instance can be added twice.
        /// </summary>
        public FSMState AddScripts(FSMStateScript script)
        {
            if (script != null && script.CanAddToState(this))
            {
                m_scripts.Add(script);
            }
            return this;
        }

        /// <summary>
        /// Matches with IsInstanceOfType, so scripts of derived types are counted too.
        /// </summary>
        public int GetScriptsCount(Type scriptType)
        {
            var count = 0;
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                var s = m_scripts[i];
                if (scriptType.IsInstanceOfType(s))
                {
                    ++count;
                }
            }
            return count;
        }

        public int GetScriptsCount<TFSMStateScript>() where TFSMStateScript : FSMStateScript
        {
            return GetScriptsCount(typeof(TFSMStateScript));
        }

        /// <summary>
        /// Returns the first match in insertion order, or null.
        /// </summary>
        public FSMStateScript GetScript(Type scriptType)
        {
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                var s = m_scripts[i];
                if (scriptType.IsInstanceOfType(s))
                {
                    return s;
                }
            }
            return null;
        }

        public TFSMStateScript GetScript<TFSMStateScript>() where TFSMStateScript : FSMStateScript
        {
            return (TFSMStateScript)GetScript(typeof(TFSMStateScript));
        }

        /// <summary>
        /// Appends to result without clearing it first.
        /// </summary>
        public void GetScripts(Type scriptType, ICollection<FSMStateScript> result)
        {
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                var s = m_scripts[i];
                if (scriptType.IsInstanceOfType(s))
                {
                    result.Add(s);
                }
            }
        }

        public void GetScripts<TFSMStateScript>(ICollection<TFSMStateScript> result) where TFSMStateScript : FSMStateScript
        {
            var targetType = typeof(TFSMStateScript);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                var s = m_scripts[i];
                if (targetType.IsInstanceOfType(s))
                {
                    result.Add((TFSMStateScript)s);
                }
            }
        }
        #endregion

        #region Task
        private readonly TaskUpdater m_taskUpdater = new TaskUpdater();
        public int TaskCount => m_taskUpdater.Count;

        /// <summary>
        /// A null task is ignored and returned as null.
        /// </summary>
        public Task AddTask(Task task)
        {
            if (task != null)
            {
                m_taskUpdater.Add(task);
            }
            return task;
        }

        public Task AddNewTask(Func<System.Collections.IEnumerator> coFuncGetter)
        {
            return m_taskUpdater.AddNew(coFuncGetter);
        }
        #endregion

        /// <summary>
        /// Unbinds the FSM before OnReset so the pooled state can later serve another machine;
        /// scripts are removed through SimplePools.ClearCollection.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            FSM = null;
            OnReset();
            RemoveAllScripts();
        }

        void IFSMStateInternal.OnSignal(FSMSignalContext context)
        {
            OnSignal(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnSignal(context);
            }
        }

        void IFSMStateInternal.OnSignalBack(FSMSignalContext context)
        {
            OnSignalBack(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnSignalBack(context);
            }
        }

        /// <summary>
        /// The parent's count is raised before any hook runs, so the parent's IsAnyChildActive is
        /// already true inside the child's OnEnter. Scripts are bound on every enter, but Init
        /// ignores every binding after the first.
        /// </summary>
        void IFSMStateInternal.OnEnter(FSMTransitionContext context)
        {
            if (Parent != null)
            {
                ++Parent.ActiveChildCount;
            }

            IsActive = true;
            OnEnter(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                var script = m_scripts[i];
                script.Init(this);
                script.OnEnter(context);
            }
        }

        /// <summary>
        /// IsActive is already false when OnExit runs, and the reset, if any, comes after every
        /// script has seen OnExit.
        /// </summary>
        void IFSMStateInternal.OnExit(FSMTransitionContext context)
        {
            IsActive = false;
            if (Parent != null)
            {
                --Parent.ActiveChildCount;
            }

            OnExit(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnExit(context);
            }
            if (ResetOnExit)
            {
                OnReset();
            }
        }

        void IFSMStateInternal.OnTransitionStart(FSMTransitionContext context)
        {
            OnTransitionStart(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnTransitionStart(context);
            }
        }

        void IFSMStateInternal.OnTransitionEnd(FSMTransitionContext context)
        {
            OnTransitionEnd(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnTransitionEnd(context);
            }
        }

        #region IUpdatable
        bool IUpdatable.KeepUpdate => IsActive;
        float IUpdatable.TimeScale => m_timeScale;
        TimeData IUpdatable.TimeData => TimeData;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        /// <summary>
        /// Children are visited in childDict order and handed to context.Update, each reporting its
        /// IsActive as KeepUpdate; tasks tick after the children, and the late hooks run after the
        /// tasks.
        /// </summary>
        void IUpdatable.OnUpdate(UpdateContext context)
        {
            OnUpdate(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnUpdate(context);
            }

            foreach (var state in childDict.Values)
            {
                context.Update((FSMState)state);
            }
            context.Update(m_taskUpdater);

            OnLateUpdate(context);
            for (int i = 0, length = m_scripts.Count; i < length; i++)
            {
                m_scripts[i].OnLateUpdate(context);
            }
        }
        #endregion
    }
}
