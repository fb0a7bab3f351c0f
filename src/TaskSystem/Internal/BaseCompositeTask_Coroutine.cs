/*
 * Drives a C# iterator as a task. Each tick CoroutineTask first advances its own Updater, then
 * pulls values from the enumerator until one yields work, runs that work as a subtask and, when
 * the subtask ends, moves straight on to the next yield in the same tick. Yielded tasks and nested
 * enumerators become subtasks that this task later despawns; TaskCmd values wait, fail or succeed;
 * strings are logged; running off the end of the iterator succeeds. RepeatableCoroutineTask
 * rebuilds the enumerator from a factory on every start, while SimpleCoroutineTask wraps a single
 * enumerator and refuses to restart.
 */
using System.Collections;
using Utility.PoolSystem;
using Utility.UpdaterSystem;
using UnityEngine;

namespace Utility.TaskSystem.Internal
{
    public abstract class CoroutineTask : Task
    {
        /// <summary>
        /// Set by the subclasses and cleared to null on despawn.
        /// </summary>
        protected IEnumerator coFunc;
        /// <summary>
        /// Holds IUpdatable targets registered through UpdateTarget; it is advanced before the
        /// coroutine each tick and cleared on reset.
        /// </summary>
        private readonly Updater m_updater = new Updater();
        /// <summary>
        /// The most recently ended subtask; it stays undespawned until the next subtask ends or the
        /// task resets.
        /// </summary>
        private Task m_lastSubTask;
        /// <summary>
        /// The subtask currently being waited on; null means the enumerator must be advanced to
        /// find the next one.
        /// </summary>
        private Task m_curSubTask;

        private void UpdateCoroutine(UpdateContext context)
        {
            // True only when a subtask is ready to update; false means this tick is over, either
            // through a Wait command or because this task has ended.
            if (TryMoveNext())
            {
                UpdateSubtask();
                // Checked right after the update, so a subtask that finished within this update is
                // handled now rather than next tick.
                if (m_curSubTask.IsEnd)
                {
                    ((ITaskInternal)m_lastSubTask)?.Despawn();
                    // The previously ended subtask was despawned just above, so at most one ended
                    // subtask is held at a time.
                    m_lastSubTask = m_curSubTask;
                    m_curSubTask = null;
                    switch (m_lastSubTask.Status)
                    {
                        case TaskStatus.Succeed:
                        case TaskStatus.Failed:
                        case TaskStatus.Aborted:
                            // Normal endings chain into the next yield in the same tick, so
                            // several subtasks that finish at once can all complete in one update;
                            // the chain stops once this task is no longer alive.
                            if (IsAlive)
                            {
                                UpdateCoroutine(context);
                            }
                            break;
                        case TaskStatus.Error:
                            // An Error status goes to ErrorInSubTask instead of continuing the
                            // coroutine.
                            ErrorInSubTask(m_lastSubTask);
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }

            bool TryMoveNext()
            {
                // Loops so that null yields and log strings cost no tick: the enumerator keeps
                // advancing until it yields work, a command or runs out.
                while (m_curSubTask is null)
                {
                    if (!coFunc.MoveNext())
                    {
                        // Running out of yields is success.
                        Success();
                        return false;
                    }
                    switch (coFunc.Current)
                    {
                        case null:
                            break;
                        case Task task:
                            m_curSubTask = task;
                            return true;
                        case IEnumerator enumerator:
                            // A nested enumerator is wrapped in a pooled SimpleCoroutineTask,
                            // which this task later despawns like any other subtask.
                            m_curSubTask = SimpleCoroutineTask.Spawn(enumerator);
                            return true;
                        case TaskCmd cmd:
                            switch (cmd.Type)
                            {
                                case TaskCmdTypes.Wait:
                                    // Wait leaves m_curSubTask null, so the next tick resumes by
                                    // advancing the enumerator again.
                                    return false;
                                case TaskCmdTypes.Fail:
                                    Fail();
                                    return false;
                                case TaskCmdTypes.Success:
                                    Success();
                                    return false;
                                default:
                                    throw new System.NotSupportedException($"Invalid TaskCmdType: {cmd.Type}");
                            }
                        case string str:
                            Debug.Log($"任务[{Name}]{str}");
                            break;
                        case YieldInstruction instruction:
                            // Unity yield instructions such as WaitForSeconds are rejected; only
                            // the cases listed here can be yielded.
                            throw new System.NotSupportedException($"Does not support YieldInstruction: {instruction}");
                        default:
                            throw new System.InvalidOperationException($"Cannot run: {coFunc.Current}");
                    }
                }
                return true;
            }

            void UpdateSubtask()
            {
                // The subtask gets this task as its upper task but shares the caller's dt and
                // updater.
                var subContext = new UpdateContext()
                {
                    dt = context.dt,
                    updater = context.updater,
                    upperTask = this
                };
                ((ITaskInternal)m_curSubTask).Update(subContext);
            }
        }

        protected override void OnUpdate(UpdateContext context)
        {
            // Registered updatables advance before the coroutine step, so the step sees their
            // state for this tick.
            m_updater.Update(context.dt);
            UpdateCoroutine(context);
        }

        protected override void OnReset()
        {
            // After the base reset, both held subtasks are despawned and dropped and the updater
            // emptied, so the next run starts with no subtask.
            base.OnReset();
            ((ITaskInternal)m_lastSubTask)?.Despawn();
            m_lastSubTask = null;
            ((ITaskInternal)m_curSubTask)?.Despawn();
            m_curSubTask = null;
            m_updater.Clear();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            coFunc = null;
        }

        /// <summary>
        /// Adds an IUpdatable to this task's own updater, which is advanced by dt on every update
        /// of this task.
        /// </summary>
        public void UpdateTarget(IUpdatable updatable)
        {
            m_updater.UpdateTarget(updatable);
        }
    }

    public class RepeatableCoroutineTask : CoroutineTask
    {
        /// <summary>
        /// Invoked on every start to obtain a fresh enumerator.
        /// </summary>
        private System.Func<IEnumerator> m_coFuncGetter;

        public static RepeatableCoroutineTask Spawn(System.Func<IEnumerator> coFuncGetter)
        {
            // A null factory gives null instead of a pooled task.
            if (coFuncGetter is null) return null;
            var result = SimplePools.Spawn<RepeatableCoroutineTask>(null);
            result.m_coFuncGetter = coFuncGetter;
            return result;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Each start builds a new enumerator, so a restart replays the coroutine from its
            // beginning.
            coFunc = m_coFuncGetter.Invoke();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_coFuncGetter = null;
        }
    }

    public class SimpleCoroutineTask : CoroutineTask
    {
        public static SimpleCoroutineTask Spawn(IEnumerator coFunc)
        {
            // A null enumerator gives null instead of a pooled task.
            if (coFunc is null) return null;
            var result = SimplePools.Spawn<SimpleCoroutineTask>(null);
            result.coFunc = coFunc;
            return result;
        }

        /// <summary>
        /// The single enumerator is consumed as it runs and cannot be rebuilt, so restarting is
        /// refused.
        /// </summary>
        public override bool CanRestart => false;
    }
}
