using UnityEngine;


namespace Utility
{
    /// <summary>
    /// 对象拓展
    /// </summary>
    public static class ObjectEX
    {
        /// <summary>
        /// 对象是否为空
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">对象</param>
        /// <param name="objRef">对象引用</param>
        /// <returns>为空的真值</returns>
        public static bool IsNull<T>(this T obj, out T objRef) where T : class { objRef = obj; return obj is Object o ? o == null : obj == null; }
        /// <summary>
        /// 对象不为空
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">对象</param>
        /// <param name="objRef">对象引用</param>
        /// <returns>不为空的真值</returns>
        public static bool NotNull<T>(this T obj, out T objRef) where T : class { objRef = obj; return obj is Object o ? o != null : obj != null; }
        /// <summary>
        /// 获取对象并返回
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">对象</param>
        /// <param name="objRef">对象引用</param>
        /// <returns>对象</returns>
        public static T Ref<T>(this T obj, out T objRef) { objRef = obj; return obj; }
    }
}
