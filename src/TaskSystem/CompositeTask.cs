/*
 * Base for tasks that own a list of child tasks and carry them through the parent's lifecycle. A
 * subclass advances a child with UpdateSubTask, which makes this composite the child's upperTask,
 * and then passes the child to RecordSubtask to tally its outcome into EndCount, SuccessCount and
 * FailCount. OnUpdate and OnReset zero those tallies, so they describe only what was recorded
 * since then. Ending aborts each child, restarting restarts each one through RestartTarget, and
 * despawning returns each child to its pool and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.TaskSystem
{
    public abstract class CompositeTask : Task
    {
        /// <summary>
        /// Children in the order they were added. Add never inserts null, but the loops below still
        /// guard each entry with a null check.
        /// </summary>
        protected List<Task> tasks = new List<Task>();

        public int Count => tasks.Count;

        protected int EndCount { get;private set; }
        protected int SuccessCount { get;private set; }
        protected int FailCount { get;private set; }

        /// <summary>
        /// Ending the composite aborts every child it still holds, so no child keeps running after
        /// its parent is done.
        /// </summary>
        protected override void OnEnd()
        {
            base.OnEnd();

            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i]?.Abort();
            }
        }
        /// <summary>
        /// Each child is despawned before the list is cleared, so a pooled composite comes back
        /// with no children.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);

            for (int i = 0; i < tasks.Count; i++)
            {
                ((ITaskInternal)tasks[i])?.Despawn();
            }
            tasks.Clear();
        }

        /// <summary>
        /// Reset zeroes the tallies only; the children stay in the list.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            ClearSubtaskRecord();
        }
        protected override void OnRestart()
        {
            base.OnRestart();

            for (int i = 0; i < tasks.Count; i++)
            {
                RestartTarget(tasks[i]);
            }
        }
        /// <summary>
        /// The base update only zeroes the tallies. A subclass updates and records its children
        /// after this runs, so the counts cover the current pass.
        /// </summary>
        protected override void OnUpdate(UpdateContext context)
        {
            ClearSubtaskRecord();
        }
        /// <summary>
        /// Builds a fresh context that copies dt and updater but names this composite as upperTask,
        /// so the child sees its direct parent rather than the caller's parent.
        /// </summary>
        protected void UpdateSubTask(Task subtask, UpdateContext context)
        {
            var ctxt = new UpdateContext
            {
                dt = context.dt,
                updater = context.updater,
                upperTask = this,
            };
            ((ITaskInternal)subtask).Update(ctxt);
        }

        /// <summary>
        /// Returns its argument, null included, so a caller can add a task and keep a reference to
        /// it in one expression.
        /// </summary>
        public Task Add(Task task)
        {
            if (task!=null)
            {
                tasks.Add(task);
            }
            return task;
        }
        public Task AddNew(Func<IEnumerator> coFuncGetter)
        {
            return Add(Tasks.New(coFuncGetter));
        }

        protected void ClearSubtaskRecord()
        {
            EndCount = 0;
            SuccessCount = 0;
            FailCount = 0;
        }
        /// <summary>
        /// Succeeded and failed children are counted, and an aborted or errored child counts as
        /// failed; any other status leaves the counters unchanged.
        /// </summary>
        protected void RecordSubtask(Task task)
        {
            var status = task.Status;
            // Example: after two succeeded children and one aborted child are recorded, EndCount
            // is 3, SuccessCount is 2 and FailCount is 1.
            switch (status)
            {
                case TaskStatus.Succeed:
                    EndCount++;
                    SuccessCount++;
                    break;
                case TaskStatus.Failed:
                case TaskStatus.Aborted:
                case TaskStatus.Error:
                    EndCount++;
                    FailCount++;
                    break;
            }
        }
    }
}
