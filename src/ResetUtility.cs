/*
 * Resets an object by reflection: each field or property carrying [Reset] gets an action chosen by
 * its declared or inferred reset type, and each [OnReset] method is called after those actions.
 * The actions are built once per runtime type into a Meta cached in MetaDict; a Meta composes its
 * base type's Meta first, so base members reset before derived ones. Misused attributes throw
 * while a type's Meta is built, which happens on that type's first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utility.PoolSystem;

namespace Utility
{
public static class ResetUtility
{
    private static readonly Dictionary<Type, Meta> MetaDict = new Dictionary<Type, Meta>();

    /// <summary>
    /// Registered types, matched along with their subclasses and generic definitions, pick
    /// CallClear or CallReset under Auto; a type's choice is fixed once its Meta is built, so
    /// entries must be added before that.
    /// </summary>
    public static HashSet<Type> AutoCallClearTypes { get; } = new HashSet<Type>();
    public static HashSet<Type> AutoCallResetTypes { get; } = new HashSet<Type>();

    static ResetUtility()
    {
        // Queue and Stack have Clear but do not implement ICollection<T>, so without these entries
        // Auto would fall back to SetDefault for them.
        AutoCallClearTypes.Add(typeof(Queue));
        AutoCallClearTypes.Add(typeof(Queue<>));
        AutoCallClearTypes.Add(typeof(Stack));
        AutoCallClearTypes.Add(typeof(Stack<>));
    }

    private static Meta GetMeta(Type type)
    {
        if (!MetaDict.TryGetValue(type, out var meta))
        {
            meta = new Meta(type);
            MetaDict[type] = meta;
        }
        return meta;
    }

    public static void Reset(IReset obj)
    {
        if (obj == null)
            return;
        // The runtime type is used, so a derived object gets its own members and those of every
        // base class.
        GetMeta(obj.GetType()).ResetTarget(obj);
    }

    public class Meta
    {
        public Type classType;
        /// <summary>
        /// Per-member actions for members declared on classType only; base members are reached
        /// through the base Meta.
        /// </summary>
        private readonly Action<object>[] m_resetActions_value;
        private readonly Action<object> m_resetAction_value;
        private readonly Action<object> m_resetAction_method;

        private const BindingFlags flag = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public Meta(Type classType)
        {
            this.classType = classType;

            // DeclaredOnly keeps each member in the Meta of the class declaring it, which is how
            // private fields of base classes are still covered.
            var fields = classType.GetFields(flag)
                .NotNull(f => GetResetAction(f, f.FieldType, f.GetValue));
            var properties = classType.GetProperties(flag)
                .NotNull(p => GetResetAction(p, p.PropertyType, p.GetValue));

            m_resetActions_value = fields
                .Concat(properties)
                .ToArray();
            // m_resetActions_value must be filled first because CreateInvokeResetMethod reads its
            // length to decide what to compose.
            m_resetAction_value = CreateInvokeResetMethod();
            m_resetAction_method = CreateInvokeOnResetMethods();
        }

        public void ResetTarget(object obj)
        {
            // Member resets run before OnReset methods, so those methods see members already
            // reset; a null delegate means nothing to do at that stage.
            m_resetAction_value?.Invoke(obj);
            m_resetAction_method?.Invoke(obj);
        }

        private Exception CreateException(MemberInfo member, string msg)
        {
            return new Exception($"ResetAttribute in class [{classType.Name}] on [{member.Name}]: {msg}");
        }

        private Action<object> GetResetAction(MemberInfo m, Type memberType, Func<object, object> getMember)
        {
            var att = m.GetCustomAttribute<ResetAttribute>();
            if (att == null)
                return null;

            var resetType = GetResetType(att.resetType, memberType);
            switch (resetType)
            {
                case ResetTypes.IReset:
                    if (!memberType.HasInterface<IReset>())
                        throw CreateException(m, "is not IReset");

                    // A struct member is read as a boxed copy; Reset changes the box, and writing
                    // it back is what updates the member.
                    if (memberType.IsValueType)
                    {
                        object DoIResetOnValue(object obj)
                        {
                            var value = (IReset)getMember(obj);
                            value.Reset();
                            return value;
                        }

                        if (m is FieldInfo f)
                            return obj => f.SetValue(obj, DoIResetOnValue(obj));
                        if (m is PropertyInfo p)
                            return obj => p.SetValue(obj, DoIResetOnValue(obj));
                    }
                    // Reference members that hold null are skipped.
                    return obj => ((IReset)getMember(obj))?.Reset();
                case ResetTypes.ICollectionClear:
                    // The interface method comes from the first closed ICollection<T> found, so
                    // List<int> yields ICollection<int>.Clear; a null member is skipped by the
                    // Invoke extension.
                    var clearInfo = memberType.GetInterfaceMethod(typeof(ICollection<>), "Clear", null)
                        ?? throw CreateException(m, "cannot find method Clear()");
                    return obj => getMember(obj).Invoke(clearInfo, null);
                case ResetTypes.SetDefault:
                {
                    // The value must be null or an instance of the member type, with no numeric
                    // conversion: a SetDefault float member given 0 throws because a boxed int is
                    // not a float.
                    if (!IsValueMatch(att.defaultValue, memberType))
                        throw CreateException(m, "default value type not match");
                    if (m is FieldInfo f)
                    {
                        if (f.IsInitOnly)
                            throw CreateException(m, "field is readonly");
                        // The same defaultValue object is assigned on every reset.
                        return obj => f.SetValue(obj, att.defaultValue);
                    }
                    if (m is PropertyInfo p)
                    {
                        if (!p.CanWrite)
                            throw CreateException(m, "property is readonly");
                        return obj => p.SetValue(obj, att.defaultValue);
                    }
                    throw CreateException(m, "member is not field or property");
                }
                case ResetTypes.SetArrayItemDefault:
                    if (!memberType.IsArray)
                        throw CreateException(m, "is not array type");
                    if (!IsValueMatch(att.defaultValue, memberType.GetElementType()))
                        throw CreateException(m, "default value type not match");

                    // With no value, IList.Clear on an array sets every element to its default and
                    // keeps the length.
                    if (att.defaultValue == null)
                        return obj =>
                        {
                            var list = getMember(obj) as IList;
                            if (list != null) list.Clear();
                        };
                    else
                        return obj =>
                        {
                            var array = getMember(obj) as Array;
                            if (array == null)
                                return;
                            ArrayEX.SetAll(array, att.defaultValue);
                        };
                case ResetTypes.CallReset:
                    // Reset is looked up on the member's type and its base types, as IsAutoClearType
                    // matches subclasses of the registered types.
                    var resetInfo = memberType.GetParamLessMethod("Reset", flag & ~BindingFlags.DeclaredOnly)
                        ?? throw CreateException(m, "cannot find method Reset()");
                    return obj =>
                    {
                        var mObj = getMember(obj);
                        if (mObj == null)
                            return;
                        mObj.Invoke(resetInfo, null);
                    };
                case ResetTypes.CallClear:
                    var clearInfo2 = memberType.GetParamLessMethod("Clear", flag & ~BindingFlags.DeclaredOnly)
                        ?? throw CreateException(m, "cannot find method Clear()");
                    return obj =>
                    {
                        var mObj = getMember(obj);
                        if (mObj == null)
                            return;
                        mObj.Invoke(clearInfo2, null);
                    };
                case ResetTypes.Despawn:
                {
                    if (!memberType.IsClass)
                        throw CreateException(m, "is not class");
                    if (!memberType.HasInterface<IPoolItem>())
                        throw CreateException(m, "is not IPoolItem");

                    if (m is FieldInfo f)
                    {
                        if (f.IsInitOnly)
                            throw CreateException(m, "field is readonly");
                        return obj =>
                        {
                            IPoolItem item = (IPoolItem)f.GetValue(obj);
                            if (item != null)
                            {
                                SimplePools.Despawn(item);
                                // Clearing the member after despawning means a second reset finds
                                // null and does not despawn the same item again.
                                f.SetValue(obj, null);
                            }
                        };
                    }
                    if (m is PropertyInfo p)
                    {
                        if (!p.CanWrite)
                            throw CreateException(m, "property is readonly");
                        return obj =>
                        {
                            IPoolItem item = (IPoolItem)p.GetValue(obj);
                            if (item != null)
                            {
                                SimplePools.Despawn(item);
                                p.SetValue(obj, null);
                            }
                        };
                    }
                    throw CreateException(m, "member is not field or property");
                }
                default:
                    // Reached for any ResetTypes value not handled above.
                    throw CreateException(m, "cannot decide reset type");
            }
        }

        private Action<object> CreateInvokeOnResetMethods()
        {
            var baseMethods = new HashSet<MethodInfo>();
            var methodList = new List<MethodInfo>();

            void FindMethods(Type type)
            {
                // Collected class by class from classType upward, so derived declarations come
                // first; with inherit true, an override with no attribute of its own is also found
                // when the method it overrides has [OnReset].
                foreach (var m in type.GetMethods(flag).Where(m => m.HasAttribute<OnResetAttribute>(true)))
                {
                    // GetBaseDefinition maps an override to the method it overrides, so a virtual
                    // [OnReset] method overridden in a subclass is kept once, as the most derived
                    // version; reflection invokes it virtually anyway, so keeping the base entry
                    // too would call the override twice.
                    var bm = m.GetBaseDefinition();
                    if (!baseMethods.Contains(bm))
                    {
                        baseMethods.Add(bm);
                        methodList.Add(m);
                    }
                }
            }
            for (var t = classType; t != null; t = t.BaseType)
                FindMethods(t);

            // Call order follows collection order: methods of the most derived class first, then
            // each base class in turn.
            var methods = methodList.NotNull(GetInvokeAction).ToArray();
            if (methods.Length == 0)
                return null;
            return obj => //O(n)多层反射调用[OnReset]方法
            {
                for (int i = 0; i < methods.Length; i++)
                    methods[i](obj);
            };
        }

        private Action<object> GetInvokeAction(MethodInfo m)
        {
            if (!m.HasAttribute<OnResetAttribute>(true))
                return null;

            if (!m.IsParamLess())
                throw CreateException(m, "method is not param less");
            if (classType.IsValueType)
                throw CreateException(m, "Cannot use [OnReset] method in a value type");

            return obj => m.Invoke(obj, null);
        }

        private Action<object> CreateInvokeResetMethod()
        {
            var baseType = classType.BaseType;
            // GetMeta builds and caches a Meta for every base class up the chain, ending at
            // object, before this Meta is finished.
            var baseResetFunc = baseType == null ? null : GetMeta(baseType).m_resetAction_value;
            if (baseResetFunc == null)
            {
                if (m_resetActions_value.Length == 0)
                    return null;
                else
                    return DoChildReset;
            }
            else
            {
                // With no members of its own, the class reuses its base's composed action
                // directly; otherwise the base action runs before this class's members.
                if (m_resetActions_value.Length == 0)
                    return baseResetFunc;
                else
                    return obj =>
                    {
                        baseResetFunc(obj);
                        DoChildReset(obj);
                    };
            }
        }

        private void DoChildReset(object obj) //O(n)多个反射调用
        {
            for (int i = 0; i < m_resetActions_value.Length; i++)
            {
                m_resetActions_value[i](obj);
            }
        }

        internal static ResetTypes GetResetType(ResetTypes attResetType, Type memberType)
        {
            // An explicit reset type is returned unchecked; GetResetAction validates it against
            // the member.
            if (attResetType != ResetTypes.Auto)
            {
                return attResetType;
            }
            else
            {
                // Order matters: registered types win over everything, and arrays must be tested
                // before ICollection<> since T[] implements ICollection<T>, whose Clear throws
                // NotSupportedException for arrays. Examples: Stack<int> gives CallClear, int[]
                // gives SetArrayItemDefault, List<int> gives ICollectionClear, and int gives
                // SetDefault.
                if (IsAutoClearType(AutoCallClearTypes, memberType, true))
                    return ResetTypes.CallClear;
                if (IsAutoClearType(AutoCallResetTypes, memberType, true))
                    return ResetTypes.CallReset;
                if (memberType.IsArray)
                    return ResetTypes.SetArrayItemDefault;
                if (typeof(IReset).IsAssignableFrom(memberType))
                    return ResetTypes.IReset;
                if (memberType.HasInterface(typeof(ICollection<>)))
                    return ResetTypes.ICollectionClear;
                return ResetTypes.SetDefault;
            }
        }

        internal static bool IsValueMatch(object defaultVal, Type type)
        {
            // A null value matches every member type, value types included.
            return defaultVal == null || type.IsInstanceOfType(defaultVal);
        }

        internal static bool IsAutoClearType(HashSet<Type> set, Type type, bool includeBaseType)
        {
            if (type == null)
                return false;

            // A direct hit, then an open generic definition, then, when includeBaseType is set,
            // the same tests on each base class: a class deriving from Queue<int> matches the
            // Queue<> entry.
            if (set.Contains(type))
                return true;

            if (type.IsGenericType && set.Contains(type.GetGenericTypeDefinition()))
                return true;

            return includeBaseType ? IsAutoClearType(set, type.BaseType, includeBaseType) : false;
        }
    }
}
}
