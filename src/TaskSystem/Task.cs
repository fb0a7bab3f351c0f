/*
 * Abstract pooled task that an updater or a parent task advances once per frame through
 * ITaskInternal.Update. The first update binds that updater and parent and starts the task; later
 * updates must come from the same pair, or the task errors. Subclasses put their logic in OnUpdate
 * and end it with Success, Fail, Error or Restart; each ending path fires the stop events once
 * while the task is alive. Despawning aborts the task, resets it and marks it Invalid, and a
 * despawn-lock counter held during each update tells the pool whether despawn may happen at once.
 */
using System;
using UnityEngine;
using Utility.Events;
using Utility.PoolSystem;

// ReSharper disable InconsistentNaming

namespace Utility.TaskSystem
{
    /// <summary>
    /// 过场任务
    /// </summary>
    public abstract class Task : IPoolItem, ITaskInternal, IPoolDespawnLock
    {
        public string Name { get; set; }
        public Guid Id { get; private set; }
        public TaskStatus Status { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// NotStarted counts as alive, so Success, Fail, Abort and Error still act on a task that
        /// has never been updated.
        /// </summary>
        public bool IsAlive => Status is TaskStatus.Running or TaskStatus.NotStarted;
        public bool IsFailed => Status == TaskStatus.Failed;
        public bool IsSucceed => Status == TaskStatus.Succeed;
        /// <summary>
        /// NotStarted, Running and Invalid are not ends; Invalid is set only by despawn.
        /// </summary>
        public bool IsEnd => Status is TaskStatus.Succeed or TaskStatus.Failed or TaskStatus.Aborted or TaskStatus.Error;
        public bool DebugLog { get; set; }

        public virtual bool CanRestart => true;
        /// <summary>
        /// True before the first update binds both references and again after despawn clears them.
        /// </summary>
        public bool IsFree => TaskUpdater == null && UpperTask == null;
        public float Progress
        {
            get => m_progress;
            // Values are clamped into 0..1, so setting 1.5 stores 1 and setting -0.2 stores 0.
            protected set => m_progress = Mathf.Clamp01(value);
        }

        public TaskUpdater TaskUpdater { get; private set; }
        public Task UpperTask { get; private set; }

        public struct UpdateContext
        {
            public TaskUpdater updater;
            public Task upperTask;
            public float dt;
        }

        public enum TaskStatus
        {
            NotStarted = 0,
            Running = 1,
            Succeed = 2,
            Failed = 3,
            Aborted = 4,
            Error = 5,
            Invalid = 6,
        }

        private float m_progress;
        #region 销毁锁

        private int m_despawnLock;
        private void ClearEvents()
        {
            E_OnStart.Clear();
            E_OnSuccess.Clear();
            E_OnStop.Clear();
        }
        /// <summary>
        /// Update raises the counter and releases it in a finally block, so zero means no update of
        /// this task is in progress.
        /// </summary>
        bool IPoolDespawnLock.CanDespawnImmediately => m_despawnLock == 0;
        public void AddDespawnLock()
        {
            m_despawnLock++;
        }
        public void RemoveDespawnLock()
        {
            m_despawnLock--;
        }
        #endregion
        
        #region 生命周期事件
        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
        }
        protected virtual void OnSpawn(PoolEventContext context)
        {
            // Each spawn gives a new Id and, by default, the runtime class name as Name.
            Name = GetType().Name;
            Id = Guid.NewGuid();
            Status = TaskStatus.NotStarted;
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            // Invalid is only set by a completed despawn, so a second despawn skips the teardown.
            if (Status == TaskStatus.Invalid)
            {
                Debug.LogWarning($"Task is despawned in invalid state: {this}");
                return;
            }
            OnDespawn(context);
        }
        protected virtual void OnDespawn(PoolEventContext context)
        {
            // Abort runs before ClearEvents, so listeners of a still-alive task get the stop event
            // before they are removed.
            Abort();
            OnReset();
            Name = null;
            Status = TaskStatus.Invalid;
            // Forces the counter to zero whatever locks were left unreleased.
            m_despawnLock = 0;
            Id = default;
            ClearEvents();
            TaskUpdater = null;
            UpperTask = null;
            DebugLog = false;
        }
        protected virtual void OnReset() 
        {
            TimeDataUtility.Reset(TimeData);
            Progress = 0;
            Message = null;
        } 

        protected virtual void OnStart(){}
        protected virtual void OnEnd(){}

        protected virtual void OnRestart()
        {
            // NotStarted is alive again, so after a restart Update stops skipping the task.
            Status = TaskStatus.NotStarted;
        }

        private void Start()
        {
            // OnStart and E_OnStart run only from NotStarted, and Running is set after them, so
            // OnStart still sees NotStarted.
            if (Status == TaskStatus.NotStarted)
            {
                if (DebugLog)
                    Debug.Log($"任务[{Name}]: 开始");
                OnStart();
                E_OnStart.Invoke(new EventContext(this));
                Status = TaskStatus.Running;
            }
        }

        private void InvokeOnEnd()
        {
            EventContext ec = new EventContext(this);
            // E_OnSuccess fires only for Succeed; E_OnStop fires for every ending status, then
            // OnEnd runs.
            if (Status == TaskStatus.Succeed)
            {
                E_OnSuccess.Invoke(ec);
            }
            E_OnStop.Invoke(ec);
            OnEnd();
        }
        protected void Restart()
        {
            // No status check is made, so a running or ended task can be restarted; progress,
            // message and time are reset before OnRestart.
            if (CanRestart)
            {
                if (DebugLog)
                    Debug.Log($"任务[{Name}]: 重新开始");
                OnReset();
                OnRestart();
            }
            else throw new Exception($"[{Name}]Task cannot restart");
        }

        protected void Success()
        {
            // The IsAlive guard turns repeated end calls into no-ops, so end events fire once per
            // run.
            if (IsAlive)
            {
                Progress = 1f;
                Status = TaskStatus.Succeed;
                InvokeOnEnd();
                if (DebugLog)
                    Debug.Log($"任务[{Name}]: 成功");
            }
        }

        protected void Fail()
        {
            if (IsAlive)
            {
                // Like Success, Fail forces progress to 1, while Abort leaves progress unchanged.
                Progress = 1f;
                Status = TaskStatus.Failed;
                InvokeOnEnd();
                if (DebugLog)
                    Debug.Log($"任务[{Name}]: 失败");
            }
        }
        void ITaskInternal.Abort()
        {
            Abort();
        }
        public void Abort()
        {
            if (IsAlive)
            {
                Status = TaskStatus.Aborted;
                InvokeOnEnd();
                if (DebugLog)
                    Debug.Log($"任务[{Name}]: 放弃");
            }
        }

        protected void Error(string msg)
        {
            if (IsAlive)
            {
                // Message and the Error status are set before the events, so listeners see them; a
                // task that is not alive throws nothing.
                Message = msg;
                Status = TaskStatus.Error;

                // 先执行End方法 再抛出异常
                InvokeOnEnd();
                throw new Exception(msg);
            }
        }
        protected void ErrorInSubTask(Task subTask)
        {
            Error($"error in subtask: {subTask}");
        }
        void ITaskInternal.Despawn()
        {
            SimplePools.Despawn(this);
        }
        void ITaskInternal.Update(UpdateContext context)
        {
            // An ended task is skipped without advancing its time.
            if(!IsAlive) return;

            // update time 
            ((ITimeDataInternal)TimeData).Update(context.dt, 1);

            // spawn lock
            AddDespawnLock();
            // The lock covers OnUpdate, so a despawn requested inside it sees a nonzero counter.
            try
            {
                // 首次update
                if (TimeData.Frames == 1)
                {
                    UpperTask = context.upperTask;
                    TaskUpdater = context.updater;
                    Start();
                }

                // 参数检查
                if (context.updater != TaskUpdater)
                    Error("Different updater");
                if (context.upperTask != UpperTask)
                    Error("Different upper task");

                // 在此刻执行OnUpdate
                try
                {
                    OnUpdate(context);
                }
                catch (Exception e)
                {
                    // Writes the exception to the console and rethrows it unchanged.
                    Console.WriteLine(e);
                    throw;
                }
            }
            finally
            {
                // spawn lock, released also when the update throws
                RemoveDespawnLock();
            }
        }

        /// <summary>
        /// Restart is protected, so a subclass can call it on another Task instance only through
        /// this helper.
        /// </summary>
        protected void RestartTarget(Task target)
        {
            target.Restart();
        }
        /// <summary>
        /// 在这里编写你的逻辑，执行任务
        /// </summary>
        protected abstract void OnUpdate(UpdateContext context);
        public struct EventContext
        {
            /// <summary>
            /// The task that raised the event.
            /// </summary>
            public Task task;
            public EventContext(Task task)
            {
                this.task = task;
            }
        }
        #endregion
        /// <summary>
        /// 时间信息
        /// </summary>
        public TimeData TimeData { get; } = new TimeData();
        /// <summary>
        ///  任务开始时事件
        /// </summary>
        public EventX<EventContext> E_OnStart { get; } = new EventX<EventContext>("Task_OnStart");

        /// <summary>
        /// 任务成功时事件
        /// </summary>
        public EventX<EventContext> E_OnSuccess { get; } = new EventX<EventContext>("Task_OnSuccess");

        /// <summary>
        /// 任务结束时事件
        /// </summary>
        public EventX<EventContext> E_OnStop { get; } = new EventX<EventContext>("Task_OnStop");
    }
}
