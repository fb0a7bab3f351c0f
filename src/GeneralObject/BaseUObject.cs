/*
 * Unity-side behaviour that a pooled GeneralObject binds to through Init. It resets itself on
 * Awake and again on pool despawn; on despawn it also drops its Obj link, so a reused instance
 * stays unbound until Init is called again. The generic subclass only retypes Obj by casting the
 * stored base reference.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.GeneralObject
{
    /// <summary>
    /// 通用对象的Unity代理类,用于处理Unity的相关逻辑
    /// SimplePool池化
    /// </summary>
    public abstract class BaseUObject : MonoBehaviour, IPoolItem, IReset
    {
        public GeneralObject Obj { get; private set; }

        public virtual void Init(GeneralObject obj)
        {
            Obj = obj;
        }

        /// <summary>
        /// Reset runs on Awake, so a newly created behaviour starts in the same state as one
        /// returned to the pool.
        /// </summary>
        protected void Awake()
        {
            Reset();
        }

        protected virtual void Start()
        {
        }

        #region IPoolItem

        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            OnDespawn(context);
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
            Obj = null;
            Reset();
        }

        #endregion

        #region Reset

        public void Reset()
        {
            ResetUtility.Reset(this);
        }

        #endregion
    }

    /// <summary>
    /// 泛型代理类
    /// </summary>
    public abstract class BaseUObject<TObj> : BaseUObject where TObj : GeneralObject
    {
        /// <summary>
        /// The cast runs on each read: it throws InvalidCastException if Init received an object
        /// that is not a TObj, and it yields null while unbound.
        /// </summary>
        public new TObj Obj => (TObj) base.Obj;
    }
}
