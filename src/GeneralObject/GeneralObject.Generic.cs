/*
 * Adds a self-typed layer so components of a concrete GeneralObject subclass see their owner as
 * that subclass rather than the base type.
 */
using System;
using Object = UnityEngine.Object;

namespace Utility.GeneralObject
{
    /// <summary>
    /// 泛型通用对象
    /// 注意，子对象必须将TObject设置为自己
    /// </summary>
    public abstract class GeneralObject<TObject> : GeneralObject where TObject : GeneralObject<TObject>
    {
        public abstract class BaseComponent : GeneralObject.BaseComponent
        {
            public new TObject Obj => (TObject) base.Obj;

            protected sealed override void OnCreate(GeneralObject obj)
            {
                base.OnCreate(obj);
                // This cast throws InvalidCastException if the component is attached to an object
                // of another type.
                OnCreate((TObject) obj);
            }

            protected virtual void OnCreate(TObject obj)
            {
            }
        }
    }
}
