/*
 * Advances its own TimeData and then updates a list of IUpdatable targets, each on a time step
 * scaled by that target's TimeScale. A root Updater is driven by Update(dt). An Updater placed in
 * another's target list is driven by the parent through UpdateTarget, which advances the child's
 * TimeData and then calls its OnUpdate, reaching InternalUpdate. Nesting therefore multiplies
 * scales down the tree. Frames reaching 1 marks the first frame, so OnStart hooks run after time
 * is advanced, and run again after ResetTime.
 */
using System.Collections.Generic;

namespace Utility.UpdaterSystem
{
    public class Updater : IUpdatable
    {
        public string Name { get; set; }

        #region Data
        
        public int Frames => TimeData.Frames;
        
        public float Time => TimeData.Time;
        
        public float DeltaTime => TimeData.DeltaTime;
        
        public float UnscaledTime => TimeData.UnscaledTime;
        
        public float UnscaledDeltaTime => TimeData.UnscaledDeltaTime;

        private float m_timeScale = 1;
        public float TimeScale { get => m_timeScale; set => m_timeScale = value.NonNegative(); }
        
        public ITimeScaleSource TimeScaleSource { get; set; }
        
        public UpdatableList TargetList { get; } = new UpdatableList();
        
        public TimeData TimeData { get; } = new TimeData();
        
        #endregion
        
        public bool Active { get; set; } = true;

        public Updater()
        {
        }

        public Updater(string name) : this()
        {
            Name = name;
        }

        private UpdateContext CreateContext(float dt)
        {
            return new UpdateContext()
            {
                updater = this,
                dt = dt
            };
        }

        #region IUpdatable

        bool IUpdatable.KeepUpdate => Active;
        /// <summary>
        /// A parent Updater and the standalone Update(dt) both apply this scale.
        /// </summary>
        float IUpdatable.TimeScale => m_timeScale * (TimeScaleSource?.TimeScale ?? 1f);
        TimeData IUpdatable.TimeData => TimeData;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            // 父级调用更新
            InternalUpdate(context.dt);
        }

        #endregion

        /// <summary>
        /// Reads timing only from TimeData, so the caller must advance TimeData first; that is what
        /// makes Frames 1 on the first call.
        /// </summary>
        private void InternalUpdate(float dt)
        {
            if (Frames == 1)
            {
                OnStart();
            }
            OnUpdate();

            // update target
            UpdateTarget(TargetList);
        }

        // virtual

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        #region Method

        /// <summary>
        /// 派生 UpdateContext（忽略派生对象的 TimeScale 设置）
        /// </summary>
        public UpdateContext UpdateContext => CreateContext(DeltaTime);

        /// <summary>
        /// 使用当前时间数据更新派生对象
        /// </summary>
        /// <param name="obj"></param>
        public void UpdateTarget(IUpdatable obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj.KeepUpdate)
            {
                // Example: a parent DeltaTime of 0.2 and a target scale of 0.5 after Clamp give
                // the target a context dt of 0.1, and advance its TimeData by 0.2 unscaled and 0.1
                // scaled.
                var timeScale = obj.TimeScale.Clamp(0f);
                var updateContext = CreateContext(DeltaTime * timeScale);
                
                // Targets without TimeData never get OnStart here, only OnUpdate each frame.
                if (obj.TimeData != null)
                {
                    // The target's time is advanced before OnStart and OnUpdate, so both see its
                    // first-frame values.
                    TimeDataUtility.Update(obj.TimeData, DeltaTime, timeScale);
                    if (obj.TimeData.Frames == 1)
                    {
                        obj.OnStart(updateContext); // 一般为初始化相关数据或动画播放对象
                    }
                }
                obj.OnUpdate(updateContext); // 正常的更新
            }
        }

        public void UpdateTargets(IEnumerable<IUpdatable> objs)
        {
            if (objs == null)
            {
                return;
            }

            // An IList is walked by index, which avoids an enumerator.
            if (objs is IList<IUpdatable> list)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    UpdateTarget(list[i]);
                }
            }
            else
            {
                foreach (var x in objs)
                {
                    UpdateTarget(x);
                }
            }
        }

        public void Update(float dt)
        {
            // An inactive Updater neither advances time nor updates its targets; under a parent,
            // KeepUpdate has the same effect.
            if (!Active)
            {
                return;
            }
            
            TimeDataUtility.Update(TimeData, dt, ((IUpdatable)this).TimeScale);

            InternalUpdate(dt);
        }
        
        public virtual void ResetTime()
        {
            TimeDataUtility.Reset(TimeData);
            // TimeScaleSource is kept here; only Clear removes it, along with the targets.
            m_timeScale = 1;
        }
        
        public virtual void Clear()
        {
            ResetTime();
            
            TargetList.Clear();
            TimeScaleSource = null;
        }

        #endregion
    }
}
