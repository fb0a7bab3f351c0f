/*
 * Pooled, component-based object with a global Guid registry. On its first spawn it builds its
 * component set once: members marked with ComponentAttribute are found through GeneralObjectMeta,
 * plus any added in the Before/After init hooks, and later spawns reuse that set. Each spawn
 * registers the object under an Id and forwards the spawn event to every component. Each despawn
 * resets the object and its components, returns temporary components to the pool and unregisters
 * the Id. Updates run the start hooks on the first frame and then drive only the components
 * flagged as needing updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Utility.GeneralObject.Internal;
using Utility.PoolSystem;
using Utility.UpdaterSystem;
using Utility.SettingSystem;
using Object = UnityEngine.Object;

namespace Utility.GeneralObject
{
    /// <summary>
    /// 组件化通用对象
    /// </summary>
    public abstract class GeneralObject : IPoolItem, IUpdatable, IGuid, IReset
    {
        /// <summary>
        /// Set on the first pool spawn, so component discovery, OnCreate and the initial Reset run
        /// once per instance and not on every reuse.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// The single C_SettingLogic found among attribute-declared components, or null; GetSetting
        /// reads it.
        /// </summary>
        private C_SettingLogic m_cSettingLogic;

        #region Static Retrieval

        /// <summary>
        /// Registry of spawned objects by Id. Entries are added in OnSpawn and removed in
        /// OnDespawn, so a despawned object is no longer found here.
        /// </summary>
        private static readonly Dictionary<Guid, GeneralObject> Dict = new Dictionary<Guid, GeneralObject>();

        public static bool Contains(Guid id)
        {
            return Dict.ContainsKey(id);
        }

        public static GeneralObject Get(Guid id)
        {
            return Dict.TryGetValue(id);
        }

        public static T Get<T>(Guid id) where T : GeneralObject
        {
            // A direct cast, which throws InvalidCastException when the registered object is not a
            // T.
            return (T) Get(id);
        }

        #endregion

        #region Reset

        void IReset.Reset()
        {
            Reset();
        }

        /// <summary>
        /// Resets this object's own state through ResetUtility, then its TimeData, then every
        /// component in m_components, including temporary ones still attached.
        /// </summary>
        protected void Reset()
        {
            ResetUtility.Reset(this);

            ((ITimeDataInternal) TimeData).Reset();

            ResetAllComponents();
        }

        #endregion
        

        #region Backing

        /// <summary>
        /// Taken from the spawn context's Guid parameter or freshly generated; set back to
        /// Guid.Empty on despawn.
        /// </summary>
        public Guid Id { get; private set; }

        public virtual string Name => GetType().Name;
        
        /// <summary>
        /// Per-object timing handed to the updater through IUpdatable.TimeData; its Frames value
        /// decides when OnStart fires.
        /// </summary>
        protected TimeData TimeData { get; } = new TimeData();

        #endregion

        #region Object Life-Cycle

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
        }

        [OnReset]
        protected virtual void OnReset()
        {
        }

        #endregion

        #region IPoolItem

        public void Despawn()
        {
            SimplePools.Despawn(this);
        }

        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            // First spawn only. Components exist before OnCreate runs, so OnCreate can use them,
            // and Reset runs last so the object starts from the reset state.
            if (!m_initialized)
            {
                m_initialized = true;

                InitInternalComponents();

                OnCreate();

                Reset();
            }

            // A Guid passed in the spawn context becomes the Id; otherwise a new one is generated.
            Id = context.TryGetParam<Guid>(out var id) ? id : Guid.NewGuid();
            // Dictionary.Add throws ArgumentException if another registered object already holds
            // this Guid.
            Dict.Add(Id, this);
            
            // The object's own OnSpawn runs before its components' OnSpawn, which follow in the
            // order the components were added.
            OnSpawn(context);
            
            for (var i = 0; i < m_components.Count; i++)
            {
                var component = m_components[i];
                component.OnSpawn(context);
            }
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            // Despawn order: reset the object and all components, remove temporary components,
            // notify the remaining persistent components, then the object, and finally unregister
            // the Id.
            Reset();

            // Temporary components leave m_components here, so only persistent ones receive
            // OnDespawn in the loop below.
            DespawnTempComponents();

            for (var i = 0; i < m_components.Count; i++)
            {
                var component = m_components[i];
                component.OnDespawn(context);
            }

            OnDespawn(context);

            Dict.Remove(Id);
            // Id goes back to Guid.Empty, so a pooled instance carries no stale identity.
            Id = default;
        }

        #endregion

        #region Update & OnStart

        //自设置
        bool IUpdatable.KeepUpdate => KeepUpdate;
        /// <summary>
        /// Every BaseComponent also reports its owner's TimeScale, so an override here applies to
        /// the object's components too.
        /// </summary>
        float IUpdatable.TimeScale => TimeScale;

        TimeData IUpdatable.TimeData => TimeData;

        void IUpdatable.OnStart(UpdateContext context)
        {
            OnStart(context);
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            OnUpdate(context);
        }

        protected virtual bool KeepUpdate => true;
        protected virtual float TimeScale => 1f;
        
        protected virtual void OnStart(UpdateContext context) { }

        /// <summary>
        /// The base implementation fires the start hooks and all component updates, so an override
        /// that skips it loses both.
        /// </summary>
        protected virtual void OnUpdate(UpdateContext context)
        {
            // When TimeData.Frames equals 1, the object's OnStart runs, then each component's
            // OnObjStart in add order. This is separate from the IUpdatable.OnStart(context) hook.
            if (TimeData.Frames == 1)
            {
                OnStart();

                for (var i = 0; i < m_components.Count; i++)
                {
                    m_components[i].OnObjStart();
                }
            }

            for (var i = 0; i < m_components_update.Count; i++)
            {
                // The cast holds because needUpdate is only set for BaseComponent subclasses,
                // which implement IUpdatable, or for types that implement IUpdatable directly.
                context.Update((IUpdatable) m_components_update[i]);
            }
        }

        #endregion

        #region InternalComponents

        /// <summary>
        /// All attached components in add order; the lists below are filtered copies chosen from
        /// each component's ComponentData.
        /// </summary>
        private readonly List<IComponent> m_components = new List<IComponent>();
        /// <summary>
        /// Only these components are visible to GetComponent and GetComponents.
        /// </summary>
        private readonly List<IComponent> m_components_public = new List<IComponent>();
        /// <summary>
        /// Components whose type overrides OnUpdate or implements IUpdatable, as decided by
        /// ComponentTypeMeta.
        /// </summary>
        private readonly List<IComponent> m_components_update = new List<IComponent>();
        /// <summary>
        /// Components added by AddTempComponent; the list is emptied on each despawn.
        /// </summary>
        private readonly List<IComponent> m_components_temp = new List<IComponent>();
        /// <summary>
        /// Flags recorded per component when it is added; removal reads them to know which lists to
        /// update.
        /// </summary>
        private readonly Dictionary<IComponent, ComponentData> m_componentsData = new Dictionary<IComponent, ComponentData>();

        /// <summary>
        /// True only while InitInternalComponents runs, which is the window in which
        /// AddPersistComponent is allowed.
        /// </summary>
        private bool m_canAddPersistComponent;

        /// <summary>
        /// 方便外部获取
        /// </summary>
        protected ReadOnlyCollection<IComponent> Components { get; private set; }

        /// <summary>
        /// Both wrappers stay null until InitInternalComponents assigns them on the first spawn.
        /// </summary>
        protected ReadOnlyCollection<IComponent> Components_Update { get; private set; }

        private void InitInternalComponents()
        {
            m_canAddPersistComponent = true;
            
            // Components added in this hook come before the attribute-declared ones in
            // m_components, so they spawn, start and update first; those added in
            // AfterInitInternalComponents come after.
            BeforeInitInternalComponents();
            
            var meta = GeneralObjectMeta.GetMeta(this);
            Components = m_components.ToReadOnly();
            Components_Update = m_components_update.ToReadOnly();

            foreach (var memberMeta in meta.componentMetas.Values)
            {
                // The field or property is read through reflection and must already hold an
                // instance, for example from an initializer or the constructor, or
                // GetComponentObject throws.
                var component = (IComponent) memberMeta.GetComponentObject(this);
                //目前对componentMeta的name等的获取无法感知如果一个物体多次AddObject(会造成相同的name,特性无法正常初始化)
                AddComponentInternal(component, memberMeta.name, memberMeta.isPublic, false);

                // Only attribute-declared components are checked; a second C_SettingLogic among
                // them aborts initialization.
                if (component is C_SettingLogic c_SettingLogic)
                {
                    if (m_cSettingLogic != null)
                    {
                        throw new Exception("More than 1 SettingComponent exist");
                    }
                    m_cSettingLogic = c_SettingLogic;
                }
            }
            
            AfterInitInternalComponents();
            
            // From here on AddPersistComponent throws, including in OnCreate and on later spawns.
            m_canAddPersistComponent = false;
        }

        protected virtual void BeforeInitInternalComponents() { }

        protected virtual void AfterInitInternalComponents() { }

        protected virtual void OnAddComponent(IComponent component) { }

        protected virtual void OnRemoveComponent(IComponent component) { }

        private void AddComponentInternal(IComponent component, string name, bool isPublic, bool isTemp)
        {
            // The update flag comes from the component's type, cached by GeneralObjectMeta, and
            // not from the caller.
            var componentMetaData = GeneralObjectMeta.GetComponentMeta(component);
            var data = new ComponentData(name, isPublic, componentMetaData.isUpdateActive, isTemp);
            m_components.Add(component);
            // Dictionary.Add throws ArgumentException if this instance is already attached.
            m_componentsData.Add(component, data);

            if (data.isPublic)
            {
                m_components_public.Add(component);
            }

            if (data.needUpdate)
            {
                m_components_update.Add(component);
            }

            if (data.isTemp)
            {
                m_components_temp.Add(component);
            }

            // The component learns its owner and name first, so its OnCreate can use Obj; the
            // object's OnAddComponent hook runs after that.
            component.OnAddToObject(this, name);
            OnAddComponent(component);
        }

        /// <summary>
        /// Leaves m_components_temp alone; callers handle that list themselves.
        /// </summary>
        private void RemoveComponentInternal(IComponent component, ComponentData data)
        {
            OnRemoveComponent(component);

            m_components.Remove(component);
            m_componentsData.Remove(component);

            if (data.isPublic)
            {
                m_components_public.Remove(component);
            }

            if (data.needUpdate)
            {
                m_components_update.Remove(component);
            }

            // The component is returned to SimplePools only after it has left every list.
            SimplePools.Despawn(component);
        }

        protected void SetComponentActive(IComponent component, bool active)
        {
            // Ownership is checked by reference against the component's Obj.
            if (!ReferenceEquals(component.Obj, this))
            {
                throw new Exception("不能设置不属于自身的组件");
            }

            component.IsActive = active;
        }

        /// <summary>
        /// 尽量在BeforeInitComponents或AfterInitComponents内使用,该方法用于添加持久化组件
        /// </summary>
        protected IComponent AddPersistComponent(IComponent component, string name, bool isPublic)
        {
            // The flag is only true during the first spawn's initialization, so a call from
            // OnCreate, OnSpawn or any later point throws.
            if (!m_canAddPersistComponent)
            {
                throw new Exception("can only AddComponent in PreInitComponents or PostInitComponents");
            }

            AddComponentInternal(component, name, isPublic, false);

            return component;
        }

        protected T AddPersistComponent<T>(string name, bool isPublic) where T : class, IComponent
        {
            // The instance comes from SimplePools rather than a constructor.
            T component = SimplePools.Spawn<T>();
            AddPersistComponent(component, name, isPublic);

            return component;
        }

        protected IComponent AddTempComponent(IComponent component, string name, bool isPublic)
        {
            // Allowed at any time; the component stays attached until RemoveTempComponent is
            // called or this object is next despawned.
            AddComponentInternal(component, name, isPublic, true);

            return component;
        }

        protected T AddTempComponent<T>(string name, bool isPublic) where T : class, IComponent
        {
            T component = SimplePools.Spawn<T>();
            AddTempComponent(component, name, isPublic);

            return component;
        }

        /// <summary>
        /// 尽量避免此方法,因为可能多个组件的引用会冲突,释放时出现问题(都调用了OnDespawn)
        /// </summary>
        protected bool RemoveTempComponent(IComponent component)
        {
            // Returns false for a component not attached to this object; an attached persistent
            // component throws instead.
            if (!m_componentsData.TryGetValue(component, out var data))
            {
                return false;
            }

            if (!data.isTemp)
            {
                throw new Exception($"can only remove temp component: {component}");
            }

            RemoveComponentInternal(component, data);
            // Removed from the temp list here because RemoveComponentInternal does not touch that
            // list.
            m_components_temp.Remove(component);

            return true;
        }

        private void DespawnTempComponents()
        {
            // RemoveComponentInternal does not change m_components_temp, so the indices stay valid
            // during the loop; the list is cleared once at the end.
            for (var i = 0; i < m_components_temp.Count; i++)
            {
                var component = m_components_temp[i];
                var data = m_componentsData[component];
                RemoveComponentInternal(component, data);
            }

            m_components_temp.Clear();
        }

        /// <summary>
        /// Linear search of public components only. It returns the first one in add order that is
        /// an instance of the type, with subclasses and interfaces matching, or null.
        /// </summary>
        public IComponent GetComponent(Type componentType)
        {
            foreach (var component in m_components_public)
            {
                if (componentType.IsInstanceOfType(component))
                {
                    return component;
                }
            }

            return null;
        }

        public TComponent GetComponent<TComponent>() where TComponent : IComponent
        {
            // Casts the non-generic result; the result is null when nothing matches.
            return (TComponent) GetComponent(typeof(TComponent));
        }

        /// <summary>
        /// Appends matches to result without clearing it first.
        /// </summary>
        public void GetComponents(Type componentType, ICollection<IComponent> result)
        {
            for (var i = 0; i < m_components_public.Count; i++)
            {
                var component = m_components_public[i];
                if (componentType.IsInstanceOfType(component))
                {
                    result.Add(component);
                }
            }
        }

        public void GetComponents<TComponent>(ICollection<TComponent> result) where TComponent : IComponent
        {
            for (var i = 0; i < m_components_public.Count; i++)
            {
                var component = m_components_public[i];
                if (component is TComponent t)
                {
                    result.Add(t);
                }
            }
        }

        /// <summary>
        /// Covers persistent components and any temporary ones still attached.
        /// </summary>
        protected void ResetAllComponents()
        {
            for (var i = 0; i < m_components.Count; i++)
            {
                var component = m_components[i];
                component.Reset();
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Empty hooks tagged with the standard serialization callback attributes, so a serializer
        /// that honours them calls these around serialization and deserialization.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        protected virtual void OnSerializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
        }

        [System.Runtime.Serialization.OnSerialized]
        protected virtual void OnSerializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
        }

        [System.Runtime.Serialization.OnDeserializing]
        protected virtual void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected virtual void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
        }

        #endregion

        //Setting
        
        protected Setting GetSetting()
        {
            // Null when no C_SettingLogic was declared as a component.
            return m_cSettingLogic?.Setting;
        }

        #region ComponentData

        /// <summary>
        /// Records how a component was attached; removal reads the same flags, so it undoes exactly
        /// the list memberships chosen at add time.
        /// </summary>
        public readonly struct ComponentData
        {
            public readonly string name;
            public readonly bool isPublic;
            public readonly bool needUpdate;
            public readonly bool isTemp;

            public ComponentData(string name, bool isPublic, bool needUpdate, bool isTemp)
            {
                this.name = name;
                this.isPublic = isPublic;
                this.needUpdate = needUpdate;
                this.isTemp = isTemp;
            }
        }

        #endregion

        #region ComponentPrototypes

        /// <summary>
        /// Contract every component meets: it is pooled and resettable, and it is told its owner
        /// and name when attached.
        /// </summary>
        public interface IComponent : IReset, IPoolItem
        {
            GeneralObject Obj { get; }
            string Name { get; }
            void OnAddToObject(GeneralObject obj, string name);
            void OnObjStart();
            bool IsActive { get; set; }
        }

        /// <summary>
        /// Default component: it is active while spawned and reports its owner's TimeScale to the
        /// updater.
        /// </summary>
        public abstract class BaseComponent : IComponent, IReset, IPoolItem, IUpdatable
        {
            public string Name { get; private set; }
            /// <summary>
            /// Reads the owner's Id, which is Guid.Empty while the owner is not spawned.
            /// </summary>
            protected Guid Id => Obj.Id;
            public GeneralObject Obj { get; private set; }
            public bool IsActive { get; protected set; }

            /// <summary>
            /// Called from AddComponentInternal; OnCreate runs on each attach, after Obj and Name
            /// are set.
            /// </summary>
            void IComponent.OnAddToObject(GeneralObject obj, string name)
            {
                Obj = obj;
                Name = name;
                OnCreate(obj);
            }

            void IPoolItem.OnSpawn(PoolEventContext context)
            {
                // IsActive becomes true before the component's OnSpawn and false only after its
                // OnDespawn, so both hooks see the component as active.
                IsActive = true;
                OnSpawn(context);
            }

            void IPoolItem.OnDespawn(PoolEventContext context)
            {
                OnDespawn(context);
                IsActive = false;
            }

            void IComponent.OnObjStart()
            {
                OnObjStart();
            }

            #region IComponentMethods

            //自动管理生命周期等属性

            bool IComponent.IsActive
            {
                get => IsActive;
                set => IsActive = value;
            }

            #endregion

            #region Reset

            void IReset.Reset()
            {
                ResetUtility.Reset(this);
            }

            #endregion

            #region LifeCycle

            protected virtual void OnCreate(GeneralObject obj)
            {
            }

            protected virtual void OnSpawn(PoolEventContext context)
            {
            }

            protected virtual void OnObjStart()
            {
            }

            protected virtual void OnDespawn(PoolEventContext context)
            {
            }

            [OnReset]
            protected virtual void OnReset()
            {
            }

            #endregion

            #region Update

            protected virtual void OnStart(UpdateContext context)
            {
            }

            protected virtual void OnUpdate(UpdateContext context)
            {
            }

            /// <summary>
            /// An inactive component, for example one switched off through SetComponentActive,
            /// reports KeepUpdate as false.
            /// </summary>
            bool IUpdatable.KeepUpdate => IsActive;
            float IUpdatable.TimeScale => Obj.TimeScale;
            /// <summary>
            /// Components have no timing data of their own.
            /// </summary>
            TimeData IUpdatable.TimeData => null;

            void IUpdatable.OnStart(UpdateContext context)
            {
                OnStart(context);
            }

            void IUpdatable.OnUpdate(UpdateContext context)
            {
                OnUpdate(context);
            }

            #endregion
        }

        #endregion
    }
}
