/*
 * State script that, on every enter of its state, adds tasks built from stored getters. Plain
 * getters come first, then ones given the transition context, then coroutine functions.
 * FSMUtility.Set_AddTasksOnEnter fills the lists, and despawn empties them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Utility.PoolSystem;
using Utility.TaskSystem;

namespace Utility.FSMSystem
{
    public class SS_AddTasksOnEnter : FSMStateScript
    {
        public List<Func<Task>> TaskGetters { get; } = new List<Func<Task>>(2);
        public List<Func<FSMTransitionContext, Task>> ContextTaskGetters { get; } = new List<Func<FSMTransitionContext, Task>>(1);
        public List<Func<IEnumerator>> CoFuncGetters { get; } = new List<Func<IEnumerator>>(2);



        // state
        public override void OnEnter(FSMTransitionContext context)
        {
            base.OnEnter(context);

            for (int i = 0; i < TaskGetters.Count; i++)
            {
                // A null getter passes null to AddTask rather than being skipped.
                State.AddTask(TaskGetters[i]?.Invoke());
            }
            for (int i = 0; i < ContextTaskGetters.Count; i++)
            {
                State.AddTask(ContextTaskGetters[i]?.Invoke(context));
            }
            for (int i = 0; i < CoFuncGetters.Count; i++)
            {
                // Coroutine getters are passed uninvoked; AddNewTask receives the function itself.
                State.AddNewTask(CoFuncGetters[i]);
            }
        }



        // pooling
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);

            TaskGetters.Clear();
            ContextTaskGetters.Clear();
            CoFuncGetters.Clear();
        }
    }
}
