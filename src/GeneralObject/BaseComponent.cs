/*
 * Declares a marker attribute for fields and properties, and a data-component base whose generic
 * form exposes the owning object already cast to the chosen GeneralObject type.
 */
using System;
using Utility.PoolSystem;
using Utility.UpdaterSystem;
using Debug = UnityEngine.Debug;
namespace Utility.GeneralObject
{
    /// <summary>
    /// 组件特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ComponentAttribute : Attribute { }


    /// <summary>
    /// 将组件数据存储为数据类的方法比手动创建数据类并管理数据更安全,由于组件数据的生命周期
    /// 仅限管理他的组件和他本身,所以相当于实现了数据的局部性,使得更容易追踪数据的读写并减少了
    /// bug
    /// </summary>
    public class C_BaseData : GeneralObject.BaseComponent
    {

    }

    /// <summary>
    /// 将组件数据存储为数据类的方法比手动创建数据类并管理数据更安全,由于组件数据的生命周期
    /// 仅限管理他的组件和他本身,所以相当于实现了数据的局部性,使得更容易追踪数据的读写并减少了
    /// bug
    /// </summary>
    public class C_BaseData<TObject> : C_BaseData where TObject : GeneralObject
    {
        /// <summary>
        /// The cast throws InvalidCastException when the owner is some other GeneralObject type.
        /// </summary>
        public new TObject Obj => (TObject)base.Obj;
    }
}
