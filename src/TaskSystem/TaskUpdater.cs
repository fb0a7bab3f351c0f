/*
 * Runs a queue of tasks once per update tick. OnUpdate puts this updater and the tick's dt into a
 * Task.UpdateContext and updates each task through ITaskInternal, then cleans the list. Cleaning
 * treats tasks whose IsAlive is false as dirty and despawns them. Add and AddNew queue tasks, and
 * Clear despawns every queued task at once.
 */
using Utility.DataStructure;
using Utility.UpdaterSystem;

namespace Utility.TaskSystem
{
    public class TaskUpdater : IUpdatable
    {
        private readonly TaskList m_list = new TaskList();

        /// <summary>
        /// The updater always asks to keep updating, runs at a time scale of 1 and supplies no
        /// TimeData of its own.
        /// </summary>
        bool IUpdatable.KeepUpdate => true;
        float IUpdatable.TimeScale => 1;
        TimeData IUpdatable.TimeData => null;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            if(m_list.Count <= 0)
                return;

            var taskContext = new Task.UpdateContext()
            {
                updater = this,
                dt = context.dt,
            };

            for (int i = 0; i < m_list.Count; ++i)
            {
                ((ITaskInternal)m_list[i]).Update(taskContext);
            }
            // Cleanup runs only after every task has had its update for this tick.
            m_list.CleanUp();
        }


        public int Count => m_list.Count;

        public void Clear()
        {
            for (int i = 0; i < m_list.Count; ++i)
            {
                ((ITaskInternal)m_list[i])?.Despawn();
            }
            m_list.Clear();
        }

        public Task Add(Task task)
        {
            // A null task is ignored and null is returned. Duplicates are not checked, so the same
            // task can be queued twice.
            if(task == null)
                return null;

            m_list.Add(task);
            return task;
        }

        public Task AddNew(System.Func<System.Collections.IEnumerator> coFuncGetter)
        {
            return Add(Tasks.New(coFuncGetter));
        }

        private class TaskList : BaseCleanableList<Task>
        {
            protected override bool ItemIsDirty(Task item)
            {
                return false == item.IsAlive;
            }

            protected override void OnItemCleaned(Task item)
            {
                ((ITaskInternal)item)?.Despawn();
            }
        }
    }
}
