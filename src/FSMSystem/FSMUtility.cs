/*
 * Extension helpers for building and driving a hierarchical state machine. The builders add child
 * states and state scripts and return either the parent or the new object for chaining. Each
 * transition helper spawns an FSMTransition carrying an optional param, adds exit and enter steps
 * to it, and hands it to DoTransition. The configuration helpers attach scripts for default active
 * children, tasks added on enter, and reactions when a state runs out of tasks. The task helpers
 * enter a state and return a pooled task that waits on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.TreeModel;

namespace Utility.FSMSystem
{
    // 会产生闲置的，手动管理的FSM对象。
    public static class FSMUtility
    {
        // spawn&despawn
        public static TFSM SpawnFSM<TFSM>(string name = null) where TFSM : FSM
        {
            // Delegates to FSM.Spawn and passes the optional name through unchanged.
            return FSM.Spawn<TFSM>(name);
        }
        public static FSM SpawnFSM(string name = null)
        {
            // The non-generic form is the generic one with TFSM fixed to FSM.
            return SpawnFSM<FSM>(name);
        }



        // new state as child
        // 因为child会随着state despawn而despawn，而且state.AddChild会把child.Parent设为state，所以可免去手动管理。因而可以在扩展方法里创建它们。
        public static TFSMState AddChild<TFSMState>
            (this TFSMState state, string key, FSMState child) where TFSMState : FSMState
        {
            // Returns the parent, not the child, so several AddChild calls can be chained on one
            // state.
            state.AddChild(key, child);
            return state;
        }
        public static FSMState AddNewChild
            (this FSMState state, string key)
        {
            // The child comes from the parent's own FSM. Unlike AddChild, the new child is
            // returned, so further calls configure it.
            FSMState child = state.FSM.NewState();

            state.AddChild(key, child);
            return child;
        }
        public static TFSMState AddNewChild<TFSMState>
            (this FSMState state, string key) where TFSMState : FSMState
        {
            // Same as AddNewChild, except the FSM creates the child as TFSMState and it is
            // returned typed.
            TFSMState child = state.FSM.NewState<TFSMState>();

            state.AddChild(key, child);
            return child;
        }
        public static FSMState AddNewSChild<TFSMStateScript>
            (this FSMState state, string key) where TFSMStateScript : FSMStateScript
        {
            // The scripted variants create the child through NewState_Scripted for the script
            // type, then attach and return it like AddNewChild.
            FSMState child = state.FSM.NewState_Scripted<TFSMStateScript>();

            state.AddChild(key, child);
            return child;
        }
        public static TFSMState AddNewSChild<TFSMState, TFSMStateScript>
            (this FSMState state, string key)
            where TFSMState : FSMState
            where TFSMStateScript : FSMStateScript
        {
            TFSMState child = state.FSM.NewState_Scripted<TFSMState, TFSMStateScript>();

            state.AddChild(key, child);
            return child;
        }



        // state scripts
        /// <summary>
        /// 只允许FSMState使用的CanAddToState方式
        /// </summary>
        public static FSMStateScript AddNewScript
            (this FSMState state, Type scriptType)
        {
            // The script is spawned from a runtime Type and then attached. The script is returned
            // rather than the state.
            FSMStateScript script = FSMStateScript.Spawn(scriptType);

            state.AddScripts(script);
            return script;
        }
        public static TStateScript AddNewScript<TStateScript>
            (this FSMState state) where TStateScript : FSMStateScript
        {
            // Typed form of AddNewScript. It returns the new script so its properties can be set
            // inline.
            TStateScript script = FSMStateScript.Spawn<TStateScript>();

            state.AddScripts(script);
            return script;
        }
        public static FSMState AddScripts
            (this FSMState state, params FSMStateScript[] scripts)
        {
            // Scripts are attached one at a time in array order. An empty array leaves the state
            // unchanged, and the state is still returned.
            for (int i = 0; i < scripts.Length; i++)
            {
                state.AddScripts(scripts[i]);
            }
            return state;
        }
        public static FSMState AddScripts<TScript0>
            (this FSMState state)
            where TScript0 : FSMStateScript
        {
            TScript0 script0 = FSMStateScript.Spawn<TScript0>();

            // Returns the state, not the script, so these overloads chain like AddChild.
            return state.AddScripts(script0);
        }
        public static FSMState AddScripts<TScript0, TScript1>
            (this FSMState state)
            where TScript0 : FSMStateScript
            where TScript1 : FSMStateScript
        {
            // Each script is spawned first. All of them are then added in type-argument order
            // through the params overload.
            TScript0 script0 = FSMStateScript.Spawn<TScript0>();
            TScript1 script1 = FSMStateScript.Spawn<TScript1>();

            return state.AddScripts(script0, script1);
        }
        public static FSMState AddScripts<TScript0, TScript1, TScript2>
            (this FSMState state)
            where TScript0 : FSMStateScript
            where TScript1 : FSMStateScript
            where TScript2 : FSMStateScript
        {
            TScript0 script0 = FSMStateScript.Spawn<TScript0>();
            TScript1 script1 = FSMStateScript.Spawn<TScript1>();
            TScript2 script2 = FSMStateScript.Spawn<TScript2>();

            return state.AddScripts(script0, script1, script2);
        }
        public static FSMState AddScripts<TScript0, TScript1, TScript2, TScript3>
            (this FSMState state)
            where TScript0 : FSMStateScript
            where TScript1 : FSMStateScript
            where TScript2 : FSMStateScript
            where TScript3 : FSMStateScript
        {
            TScript0 script0 = FSMStateScript.Spawn<TScript0>();
            TScript1 script1 = FSMStateScript.Spawn<TScript1>();
            TScript2 script2 = FSMStateScript.Spawn<TScript2>();
            TScript3 script3 = FSMStateScript.Spawn<TScript3>();

            return state.AddScripts(script0, script1, script2, script3);
        }



        // transition
        public static void EnterState(this FSM fsm, FSMState target, object param = null)
        {
            // The param travels with the transition. One enter step is added for target, and the
            // whole transition is run at once.
            FSMTransition trans = FSMTransition.Spawn(fsm, param);

            trans.AddEnterStep(target);
            fsm.DoTransition(trans);
        }
        public static void ExitState(this FSM fsm, FSMState target, object param = null)
        {
            // Same shape as EnterState, with a single exit step instead.
            FSMTransition trans = FSMTransition.Spawn(fsm, param);

            trans.AddExitStep(target);
            fsm.DoTransition(trans);
        }
        public static void EnterFSM(this FSM fsm, object param = null)
        {
            EnterState(fsm, fsm.Root, param);
        }
        public static void ExitFSM(this FSM fsm, object param = null)
        {
            // Exiting an inactive root is skipped, so calling ExitFSM twice in a row runs only one
            // transition.
            if (fsm.Root.IsActive)
                ExitState(fsm, fsm.Root, param);
        }
        public static void ExitSubStates(this FSM fsm, FSMState target, object param = null)
        {
            FSMTransition trans = FSMTransition.Spawn(fsm, param);

            // Once any child is active, every child gets an exit step, not only the active ones.
            // With no child active, the transition still runs with no steps.
            if (target.IsAnyChildActive)
            {
                for (int i = 0; i < target.ChildCount; i++)
                {
                    trans.AddExitStep(target.GetChild(i));
                }
            }
            fsm.DoTransition(trans);
        }
        public static void ReenterState(this FSM fsm, FSMState target, object param = null)
        {
            FSMTransition trans = FSMTransition.Spawn(fsm, param);

            // Exit is added before enter, so the state is left and entered again within one
            // transition. An inactive target gets an empty transition instead.
            if (target.IsActive)
            { 
                trans.AddExitStep(target);
                trans.AddEnterStep(target);
            }
            fsm.DoTransition(trans);
        }
        // nodeFrom must be the ancestor of nodeTo
        public static void EnterToState(this FSM fsm, FSMState from, FSMState to, object param = null)
        {
            // When from is not an ancestor of to, nothing is spawned and no transition runs.
            if (from.IsAncestorOf(to))
            {
                FSMTransition trans = FSMTransition.Spawn(fsm, param);

                trans.AddEnterStep(to);
                fsm.DoTransition(trans);
            }
        }
        // nodeFrom must be the descendant of nodeTo
        public static void ExitToState(this FSM fsm, FSMState from, FSMState to, object param = null)
        {
            // When from is not a descendant of to, nothing happens. Otherwise the exit step goes
            // to the state that GetTopChildOfAncestor returns for to, rather than to from itself.
            if (from.IsDescendantOf(to))
            {
                FSMTransition trans = FSMTransition.Spawn(fsm, param);
                FSMState target = from.GetTopChildOfAncestor<FSMState>(to);

                trans.AddExitStep(target);
                fsm.DoTransition(trans);
            }
        }
        public static void MoveToState(this FSM fsm, FSMState from, FSMState to, object param = null)
        {
            // There is no ancestry check here. The exit step for the branch found from the pivot
            // comes first, then the enter step for to, both in one transition.
            FSMTransition trans = FSMTransition.Spawn(fsm, param);
            FSMState pivot = from.GetPivotNodeTo<FSMState>(to);
            FSMState target = from.GetTopChildOfAncestor<FSMState>(pivot);

            trans.AddExitStep(target);
            trans.AddEnterStep(to);
            fsm.DoTransition(trans);
        }

        // calling transition via state
        public static void Enter(this FSMState state, object param = null)
        {
            // These state-based forms forward to the FSM-based ones, using the state's own FSM.
            EnterState(state.FSM, state, param);
        }
        public static void Exit(this FSMState state, object param = null)
        {
            ExitState(state.FSM, state, param);
        }
        public static void ExitSubStates(this FSMState state, object param = null)
        {
            ExitSubStates(state.FSM, state, param);
        }
        public static void Reenter(this FSMState state, object param = null)
        {
            ReenterState(state.FSM, state, param);
        }
        public static void EnterTo(this FSMState from, FSMState to, object param = null)
        {
            EnterToState(from.FSM, from, to, param);
        }
        public static void ExitTo(this FSMState from, FSMState to, object param = null)
        {
            ExitToState(from.FSM, from, to, param);
        }
        public static void MoveTo(this FSMState from, FSMState to, object param = null)
        {
            MoveToState(from.FSM, from, to, param);
        }



        // additional configs
        // get & if null then add new one
        public static FSMStateScript GetOrAddNew
            (this FSMState state, Type scriptType)
        {
            // Returns the existing script of that type when GetScript finds one. Only otherwise is
            // a new one spawned and attached, so repeated calls share one script.
            return state.GetScript(scriptType) ?? state.AddNewScript(scriptType);
        }
        public static TFSMStateScript GetOrAddNew<TFSMStateScript>
            (this FSMState state) where TFSMStateScript : FSMStateScript
        {
            // The cast matches because both the lookup and the spawn use typeof(TFSMStateScript).
            return (TFSMStateScript)state.GetOrAddNew(typeof(TFSMStateScript));
        }


        /// <summary>
        /// Each call spawns a separate SS_DefaultActiveChild rather than reusing one, unlike
        /// Set_AsDefaultActive.
        /// </summary>
        public static FSMState SetDefaultActiveChild
        (this FSMState state, FSMState target)
        {
            state.AddNewScript<SS_DefaultActiveChild>()   // OK for distinct scripts
                .DefaultActiveChildList.Add(target);
            return state;
        }
        public static FSMState SetDefaultActiveChild
            (this FSMState state, params FSMState[] target)
        {
            // Same as the single-target form, with every listed state added to one new script.
            state.AddNewScript<SS_DefaultActiveChild>()   // OK for distinct scripts
                .DefaultActiveChildList.AddRangeOrNull(target);
            return state;
        }
        /// <summary>
        /// default就是说parent的默认激活的child状态，parent转换结束且处于最顶层激活时就自动进入它。
        /// setting时，如果state指向的parent已有DefaultActiveChild脚本，就会使用现有的来set target，如果没有，就会被spawn出来。
        /// </summary>
        public static FSMState Set_AsDefaultActive(this FSMState state)
        {
            // Appends to the parent's single shared script. Calling this on siblings B and then C
            // makes the parent enter B, then C.
            state.Parent.GetOrAddNew<SS_DefaultActiveChild>().DefaultActiveChildList.Add(state);
            return state;
        }


        // SS_AddTasksOnEnter
        public static FSMState Set_AddTasksOnEnter(this FSMState state, Func<Task> taskGetter)
        {
            // All Set_AddTasksOnEnter overloads share one SS_AddTasksOnEnter per state and append
            // to its lists, so getters accumulate across calls.
            state.GetOrAddNew<SS_AddTasksOnEnter>().TaskGetters.Add(taskGetter);
            return state;
        }
        public static FSMState Set_AddTasksOnEnter(this FSMState state, params Func<Task>[] taskGetters)
        {
            state.GetOrAddNew<SS_AddTasksOnEnter>().TaskGetters.AddRangeOrNull(taskGetters);
            return state;
        }
        public static FSMState Set_AddTasksOnEnter(this FSMState state, Func<FSMTransitionContext, Task> taskGetter)
        {
            // Context getters receive the transition context when the state is entered.
            state.GetOrAddNew<SS_AddTasksOnEnter>().ContextTaskGetters.Add(taskGetter);
            return state;
        }
        public static FSMState Set_AddTasksOnEnter(this FSMState state, params Func<FSMTransitionContext, Task>[] taskGetters)
        {
            state.GetOrAddNew<SS_AddTasksOnEnter>().ContextTaskGetters.AddRangeOrNull(taskGetters);
            return state;
        }
        public static FSMState Set_AddTasksOnEnter(this FSMState state, Func<IEnumerator> coFuncGetter)
        {
            // Coroutine getters are stored as functions and handed to AddNewTask on each enter.
            state.GetOrAddNew<SS_AddTasksOnEnter>().CoFuncGetters.Add(coFuncGetter);
            return state;
        }
        public static FSMState Set_AddTasksOnEnter(this FSMState state, params Func<IEnumerator>[] coFuncGetters)
        {
            state.GetOrAddNew<SS_AddTasksOnEnter>().CoFuncGetters.AddRangeOrNull(coFuncGetters);
            return state;
        }


        // OnTasksEnd
        public static FSMState Set_OnTasksEnd_Exit(this FSMState state)
        {
            // The state exits itself once its tasks run out.
            state.AddNewScript<SS_OnTasksEnd_Exit>().Target = state;
            return state;
        }
        public static FSMState Set_OnTasksEnd_Exit(this FSMState state, FSMState targetAncestor)
        {
            // If targetAncestor is not an ancestor of state, the state is left unchanged and no
            // script is added.
            if (targetAncestor.IsAncestorOf(state))
                state.AddNewScript<SS_OnTasksEnd_Exit>().Target = targetAncestor;
            return state;
        }
        public static FSMState Set_OnTasksEnd_ExitTo(this FSMState state, FSMState target)
        {
            // Unlike Set_OnTasksEnd_Exit, the target is not checked here. When the tasks end, it
            // is used to exit from this state toward it.
            state.AddNewScript<SS_OnTasksEnd_ExitTo>().Target = target;
            return state;
        }
        public static FSMState Set_OnTasksEnd_MoveTo(this FSMState state, FSMState target)
        {
            // When the tasks end, the state moves to target. A null target makes the script do
            // nothing.
            state.AddNewScript<SS_OnTasksEnd_MoveTo>().Target = target;
            return state;
        }
        public static FSMState Set_OnTasksEnd_Reenter(this FSMState state)
        {
            // CanAddToState throws when the state already holds an SS_OnTasksEnd script.
            state.AddScripts<SS_OnTasksEnd_Reenter>();
            return state;
        }
        public static FSMState Set_OnTasksEnd_ExitFSM(this FSMState state)
        {
            // When this state's tasks run out, the whole FSM is exited through its root.
            state.AddScripts<SS_OnTasksEnd_ExitFSM>();
            return state;
        }


        // tasks of state
        public static Task GetTask_EnterAndWaitExit(this FSM fsm, FSMState target, object param = null)
        {
            // The state is entered first. The task then succeeds once the target has been active
            // and is no longer.
            target.Enter(param);
            return Internal.WaitStateTask.Spawn(target, true);
        }
        public static Task GetTask_EnterAndWaitChildExit(this FSMState state, FSMState descendant, object param = null)
        {
            // A state that is not a descendant is not entered, and the caller receives null
            // instead of a task.
            if (descendant.IsDescendantOf(state))
            {
                descendant.Enter(param);
                return Internal.WaitStateTask.Spawn(descendant,true);
            }
            return null;
        }
    }
}
