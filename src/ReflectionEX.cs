/*
 * Reflection helpers: cached type searches over every loaded assembly, attribute lookups,
 * interface and assignability tests that understand open generic definitions, a readable generic
 * type name, and calling a static Init on attributed types. Every type query funnels into
 * TypeCache, which collects the full type list once and memoizes each filtered result by its
 * search settings, so a repeated search costs one dictionary lookup. The filter itself relies on
 * HasInterface, HasAttribute and IsOrSubclassOf from this class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Object = System.Object;

namespace Utility
{
    public static class ReflectionEX {

        static class TypeCache {
			/// <summary>
			/// Cache key; as a struct of plain fields it uses field-by-field equality, so two
			/// queries with the same arguments share one entry.
			/// </summary>
			struct Setting {
                public Type baseType;
                public Type interfaceType;
                public Type attType;
                public bool includeBase;
                public bool includeAbstract;
                public bool inheritAtt;
            }
            static Dictionary<Setting, Type[]> dict = new Dictionary<Setting, Type[]>();
            /// <summary>
            /// Built on first call and kept, so assemblies loaded afterwards are not part of any
            /// later result.
            /// </summary>
            public static Type[] GetTypes() => _types ?? (_types = AppDomain.CurrentDomain.GetAssemblies().SelectMany((assembly) => assembly.GetTypes()).ToArray());

            public static Type[] GetTypes(Type baseType, Type interfaceType, Type attType, bool includeBase, bool includeAbstract, bool inheritAtt) {
                // includeBase and inheritAtt are forced false when their type is absent, so flags
                // that cannot affect the filter do not create separate cache entries.
                var query = new Setting() { baseType = baseType, interfaceType = interfaceType, attType = attType, includeBase = (baseType != null) && includeBase, includeAbstract = includeAbstract, inheritAtt = (attType != null) && inheritAtt };
                if (!dict.TryGetValue(query, out var result)) {
                    // Argument checks run only when a result is built; a query that has been
                    // cached is not checked again.
                    if (baseType != null) if (baseType.IsClass == false) throw new Exception($"{nameof(baseType)} is not a class type: {baseType}");
                    if (interfaceType != null) if (interfaceType.IsInterface == false) throw new Exception($"{nameof(interfaceType)} is not an interface type: {interfaceType}");
                    if (attType != null) if (attType.IsOrSubclassOf(typeof(Attribute)) == false) throw new Exception($"{nameof(attType)} is not an attribute type: {attType}");
                    result = GetTypes()
                            .Where((type) => ((baseType == null) || type.IsSubclassOf(baseType) || includeBase && baseType == type))
                            .Where((type) => (includeAbstract || !type.IsAbstract))
                            .Where((type) => (interfaceType == null || type.HasInterface(interfaceType)))
                            .Where((type) => (attType == null || type.HasAttribute(attType, inheritAtt)))
                            .ToArray();
                    dict[query] = result;
                }
                return result;
            }
            static Type[] _types;
        }

		#region Type

		public static Type[] GetTypes() => TypeCache.GetTypes();
        public static Type[] GetTypesOfBaseType(Type baseType, bool includeBaseClass = false, bool includeAbstract = false) => TypeCache.GetTypes(baseType, null, null, includeBaseClass, includeAbstract, false);
        public static Type[] GetTypesOfBaseType<TBase>(bool includeBaseClass = false, bool includeAbstract = false) => GetTypesOfBaseType(typeof(TBase), includeBaseClass, includeAbstract);
        public static Type[] GetTypesWithInterface(Type interfaceType, bool includeAbstract = false) => TypeCache.GetTypes(null, interfaceType, null, false, includeAbstract, false);
        public static Type[] GetTypesWithInterface<TInterface>(bool includeAbstract = false) => GetTypesWithInterface(typeof(TInterface), includeAbstract);
        public static Type[] GetTypesWithAttribute(Type attributeType, bool includeAbstract = false, bool inherit = true) => TypeCache.GetTypes(null, null, attributeType, false, includeAbstract, inherit);
        public static Type[] GetTypesWithAttribute<TAttribute>(bool includeAbstract = false, bool inherit = true) where TAttribute : Attribute => GetTypesWithAttribute(typeof(TAttribute), includeAbstract, inherit);
        public static Type[] GetTypes(Type baseType, Type interfaceType, Type attType, bool includeBase = false, bool includeAbstract = false, bool inheritAtt = true) => TypeCache.GetTypes(baseType, interfaceType, attType, includeBase, includeAbstract, inheritAtt);
        /// <summary>
        /// True when at least one matching attribute is found; with inherit set, attributes
        /// inherited from base classes can count too.
        /// </summary>
        public static bool HasAttribute(this Type type, Type attributeType, bool inherit = true) => type.GetCustomAttributes(attributeType, inherit).Length != 0;
        public static bool HasAttribute<TAttribute>(this Type type, bool inherit = true) where TAttribute : Attribute => HasAttribute(type, typeof(TAttribute), inherit);
        public static bool HasAttribute(this MemberInfo member, Type attributeType, bool inherit = true) => member.GetCustomAttributes(attributeType, inherit).Length != 0;
        public static bool HasAttribute<TAttribute>(this MethodInfo member, bool inherit = true) where TAttribute : Attribute => HasAttribute(member, typeof(TAttribute), inherit);

        /// <summary>
        /// Each cast succeeds because GetCustomAttributes was asked for TAttribute only.
        /// </summary>
        public static TAttribute[] GetCustomAttributes<TAttribute>(this Type type, bool inherit = true) where TAttribute : Attribute => Array.ConvertAll(type.GetCustomAttributes(typeof(TAttribute), inherit), (obj) => (TAttribute)obj);
        public static TAttribute GetCustomAttribute<TAttribute>(this Type type, bool inherit = true) where TAttribute : Attribute {
            var attributes = type.GetCustomAttributes(typeof(TAttribute), inherit);
            // Returns null when absent; with several matches the first one is returned.
            return (attributes.Length == 0) ? default : (TAttribute)attributes[0];
        }
        public static TAttribute[] GetCustomAttributes<TAttribute>(this MethodInfo member, bool inherit = true) where TAttribute : Attribute => Array.ConvertAll(member.GetCustomAttributes(typeof(TAttribute), inherit), (obj) => (TAttribute)obj);
        public static TAttribute GetCustomAttribute<TAttribute>(this MethodInfo member, bool inherit = true) where TAttribute : Attribute {
            var attributes = member.GetCustomAttributes(typeof(TAttribute), inherit);
            return (attributes.Length == 0) ? default : (TAttribute)attributes[0];
        }

        /// <summary>
        /// Static classes are abstract in reflection, so includeAbstract is passed as true to reach
        /// them. Init must be static, may be private, and is invoked with no arguments. A missing
        /// Init is logged rather than thrown, and all lines go out in a single log message.
        /// </summary>
        public static void InvokeInit<T>() where T : Attribute {
            const string kMethodName = "Init";
            using (var builder = TextSystem.TextBuilder.Spawn()) {
                builder.AppendLine($"Invoke Init() of {typeof(T)}");
                foreach (var type in GetTypesWithAttribute<T>(true, true)) {
                    var method = type.GetMethod(kMethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                    if (method == null) builder.AppendLine($"Cannot find {kMethodName}(): {type}");
                    else {
                        // An exception thrown by an Init comes out wrapped in
                        // TargetInvocationException and stops the remaining types from being
                        // initialized.
                        method.Invoke(null, null);
                        builder.AppendLine("Init: " + type.FullName);
                    }
                }
                UnityEngine.Debug.Log(builder.ToString());
            }
        }

        /// <summary>
        /// Unlike Type.IsSubclassOf, this also accepts the type itself.
        /// </summary>
        public static bool IsOrSubclassOf(this Type type, Type baseType) {
            return type == baseType || type.IsSubclassOf(baseType);
        }

        public static string GetCodeName(this Type type) {
            if (type.IsGenericType == false) return type.Name;
            string name = type.GetGenericTypeDefinition().Name;
            // Generic definition names carry a backtick and arity, so "Dictionary`2" becomes
            // "Dictionary<String, Int32>" after the arguments are formatted. A type nested in a
            // generic class, such as List<int>.Enumerator, has no backtick.
            name = name.Split('`')[0];
            string args = string.Join(", ", type.GetGenericArguments().Select(GetCodeName).ToArray());
            return $"{name}<{args}>";
        }

        public static bool IsGenericTypeDefinition(this Type type) {
            // A closed type such as List<int> is generic but not a definition; only List<> itself
            // passes.
            return type.IsGenericType && (type.GetGenericTypeDefinition() == type);
        }

        public static bool IsAssignableTo(this Type type, Type targetType) {
            // Argument order reversed from Type.IsAssignableFrom: a.IsAssignableTo(b) means a
            // value of type a can be stored in a variable of type b.
            return targetType.IsAssignableFrom(type);
        }

        /// <summary>
        /// Accepts open generic interfaces:
        /// typeof(List&lt;int&gt;).HasInterface(typeof(ICollection&lt;&gt;)) is true because one
        /// implemented interface closes that definition. A non-interface argument throws rather
        /// than returning false.
        /// </summary>
        public static bool HasInterface(this Type type, Type interfaceType) {
            if (interfaceType.IsInterface == false) throw new Exception($"{interfaceType} is not interface type");
            if (type == interfaceType) return true;
            if (IsGenericTypeDefinition(interfaceType)) {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == interfaceType) return true;
                return type.GetInterfaces().Any((i) => i.IsGenericType && i.GetGenericTypeDefinition() == interfaceType);
            }
            else return interfaceType.IsAssignableFrom(type);
        }

        public static bool HasInterface<T>(this Type type) => type.HasInterface(typeof(T));

        public static bool IsAssignableFrom(this Type type, Type targetType, bool supportGenericTypeDefinition) {
            // Interfaces go through HasInterface whatever the flag, so an open generic interface
            // matches its closed implementations.
            if (type.IsInterface) return targetType.HasInterface(type);
            else if (supportGenericTypeDefinition && type.IsGenericTypeDefinition) {
                // Walks the base class chain only, so typeof(List<>) accepts a class deriving from
                // List<int>; generic interface definitions are handled by the branch above.
                for (var baseType = targetType; baseType != null; baseType = baseType.BaseType) {
                    if (baseType.IsGenericType && type == baseType.GetGenericTypeDefinition()) return true;
                }
                return false;
            }
            else return type.IsAssignableFrom(targetType);
        }

        public static bool IsAssignableTo(this Type type, Type targetType, bool supportGenericTypeDefinition) {
            // Same test with the roles swapped.
            return IsAssignableFrom(targetType, type, supportGenericTypeDefinition);
        }

        #endregion

        #region Method
        public static void Invoke(this Object obj, MethodInfo method, object[] param = null) {
            // A null target or method makes this a no-op; ResetUtility relies on it when a member
            // holds null.
            if (obj == null || method == null) return;
            method.Invoke(obj, param);
        }
        public static MethodInfo GetParamLessMethod(this Type type, string name, BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static) {
            // Passing an explicit parameter-type array selects the overload by signature, so other
            // overloads with the same name cause no ambiguity.
            return type.GetMethod(name, flags, null, Empty<Type>.Array, null);
        }

        public static MethodInfo GetInterfaceMethod(this Type type, Type interfaceType, string name, Type[] paramTypes = null) {
            if (interfaceType.IsInterface == false) throw new Exception($"{interfaceType} is not interface type");
            // For a non-generic interface the interface is used as given, without checking that
            // the type implements it.
            if (IsGenericTypeDefinition(interfaceType)) {
                // The type itself counts, as in HasInterface. When the type implements several
                // closed forms, such as IEquatable<A> and IEquatable<B>, the first one is used.
                interfaceType = type.GetInterfaces().Prepend(type).FirstOrDefault((m) => m.IsGenericType && (m.GetGenericTypeDefinition() == interfaceType));
                if (interfaceType == null) return null;
            }
            // The returned MethodInfo belongs to the interface; invoking it on an implementing
            // object dispatches to that object's implementation.
            return (paramTypes == null) ? interfaceType.GetMethod(name) : interfaceType.GetMethod(name, paramTypes);
        }
        
        public static bool IsParamLess(this MethodInfo method) => method.GetParameters().Length == 0;

        #endregion
    }
}
