/*
 * State scripts that react when their state has no tasks left. The base class calls OnTasksEnd
 * from late update whenever TaskCount is zero. The subclasses exit the state or an ancestor, exit
 * toward a target, move to a target, reenter the state, or exit the whole FSM. CanAddToState
 * refuses a second such script on one state.
 */
using System;
using Utility.PoolSystem;
using Utility.UpdaterSystem;

namespace Utility.FSMSystem
{
    /// <summary>
    /// 因为脚本state的task最后变空，所以往脚本state添加task无效了，所以如果需要脚本state在task变空后进入另一个脚本state，就需要有这个脚本。
    /// </summary>
    public abstract class SS_OnTasksEnd : FSMStateScript
    {
        protected abstract void OnTasksEnd();



        public override void OnLateUpdate(UpdateContext context)
        {
            base.OnLateUpdate(context);

            // The check repeats every late update, so OnTasksEnd runs again on each update where
            // the count is still zero.
            if (State.TaskCount == 0)
                OnTasksEnd();
        }
        public override bool CanAddToState(FSMState state)
        {
            // Throws when the state already holds an SS_OnTasksEnd.
            if (state.GetScriptsCount<SS_OnTasksEnd>() > 0)
                throw new Exception("Cannot have multiple OnTaskEnd scripts");
            return base.CanAddToState(state);
        }
    }

    public class SS_OnTasksEnd_Exit : SS_OnTasksEnd
    {
        public FSMState Target { get; set; }

        protected override void OnTasksEnd()
        {
            Target.Exit(null);
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Target = null;
        }
    }
    public class SS_OnTasksEnd_Exit<TFSM> : SS_OnTasksEnd_Exit where TFSM : FSM
    {
        /// <summary>
        /// new hides the base FSM behind a typed cast, so an FSM of another type throws
        /// InvalidCastException on access.
        /// </summary>
        protected new TFSM FSM => (TFSM)base.FSM;
    }
    public class SS_OnTasksEnd_Exit<TFSM, TObj> : SS_OnTasksEnd_Exit<TFSM>
        where TFSM : FSM
    {
        /// <summary>
        /// Obj is cast from the FSM's Obj on each access.
        /// </summary>
        protected TObj Obj => (TObj)FSM.Obj;
    }

    public class SS_OnTasksEnd_ExitTo : SS_OnTasksEnd
    {
        public FSMState Target { get; set; }

        protected override void OnTasksEnd()
        {
            State.ExitTo(Target);
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Target = null;
        }
    }
    public class SS_OnTasksEnd_MoveTo : SS_OnTasksEnd
    {
        public FSMState Target { get; set; }

        protected override void OnTasksEnd()
        {
            // With a null Target, running out of tasks does nothing for this script.
            if (Target != null)
                State.MoveTo(Target);
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Target = null;
        }
    }
    public class SS_OnTasksEnd_Reenter : SS_OnTasksEnd
    {
        protected override void OnTasksEnd()
        {
            State.Reenter();
        }
    }
    public class SS_OnTasksEnd_ExitFSM : SS_OnTasksEnd
    {
        protected override void OnTasksEnd()
        {
            State.FSM.ExitFSM();
        }
    }
}
