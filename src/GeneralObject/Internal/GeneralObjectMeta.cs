/*
 * Reflection metadata, cached per type. For a GeneralObject type it records every field or
 * property marked with ComponentAttribute across the type and its bases. For a component type it
 * decides whether the component needs updating. GeneralObject reads the member metadata on its
 * first spawn and the component metadata on every add.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Object = UnityEngine.Object;

namespace Utility.GeneralObject.Internal
{
    public class GeneralObjectMeta
    {
        /// <summary>
        /// 获取响应类型的Meta
        /// </summary>
        public static GeneralObjectMeta GetMeta(Type type)
        {
            // Types outside the GeneralObject hierarchy get an exception instead of metadata.
            if (!typeof(GeneralObject).IsAssignableFrom(type))
            {
                throw new Exception($"Type {type.Name} is not {nameof(GeneralObject)}");
            }

            // Each type is parsed once and kept in a static dictionary, so later calls return the
            // same instance.
            if (!TypeMetaDict.TryGetValue(type, out var meta))
            {
                meta = new GeneralObjectMeta(type);
                TypeMetaDict[type] = meta;
            }

            return meta;
        }

        public static GeneralObjectMeta GetMeta(GeneralObject obj)
        {
            return GetMeta(obj.GetType());
        }

        /// <summary>
        /// 获取响应组件类型的Meta
        /// </summary>
        public static ComponentTypeMeta GetComponentMeta(Type type)
        {
            if (!typeof(GeneralObject.IComponent).IsAssignableFrom(type))
            {
                throw new Exception($"Type {type.Name} is not {nameof(GeneralObject)}.{nameof(GeneralObject.IComponent)}");
            }

            if (!ComponentTypeMetaDict.TryGetValue(type, out var meta))
            {
                meta = new ComponentTypeMeta(type);
                ComponentTypeMetaDict[type] = meta;
            }

            return meta;
        }

        public static ComponentTypeMeta GetComponentMeta(GeneralObject.IComponent component)
        {
            return GetComponentMeta(component.GetType());
        }

        private static readonly Dictionary<Type, GeneralObjectMeta> TypeMetaDict =
            new Dictionary<Type, GeneralObjectMeta>();

        private static readonly Dictionary<Type, ComponentTypeMeta> ComponentTypeMetaDict =
            new Dictionary<Type, ComponentTypeMeta>();

        /// <summary>
        /// Keyed by member name; GeneralObject walks Values to read each component instance.
        /// </summary>
        public readonly Dictionary<string, MemberMeta> componentMetas = new Dictionary<string, MemberMeta>();

        private GeneralObjectMeta(Type type)
        {
            void ParseTypeWithBase(Type curType)
            {
                if (curType == null)
                {
                    return;
                }

                // The recursion reaches the root type first, so base-class members are parsed
                // before derived ones; DeclaredOnly keeps each member at the level that declares
                // it.
                ParseTypeWithBase(curType.BaseType);

                var members = curType.GetMembers(BindingFlags.Instance | BindingFlags.Public |
                                                 BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (var m in members)
                {
                    var attr = m.GetCustomAttribute<ComponentAttribute>();

                    //组件特性
                    if (attr != null)
                    {
                        var meta = new MemberMeta(curType, m);
                        // Fails at parse time when the member's declared type is not an
                        // IComponent.
                        meta.AssertIsType(typeof(GeneralObject.IComponent));
                        // Dictionary.Add throws if two levels of the hierarchy each declare a
                        // component member with the same name.
                        componentMetas.Add(meta.name, meta);
                    }
                }
            }

            ParseTypeWithBase(type);
        }

        /// <summary>
        /// 组件类型Meta
        /// </summary>
        public class ComponentTypeMeta
        {
            /// <summary>
            /// True when the component needs updates; GeneralObject puts such components in its
            /// update list.
            /// </summary>
            public readonly bool isUpdateActive;

            public ComponentTypeMeta(Type componentType)
            {
                if (typeof(GeneralObject.BaseComponent).IsAssignableFrom(componentType))
                {
                    // NonPublic instance methods include the protected OnUpdate, whether it is
                    // declared in BaseComponent or overridden in a subclass.
                    var methods = componentType.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);

                    for (int i = 0; i < methods.Length; i++)
                    {
                        var method = methods[i];

                        // Keeps only BaseComponent's own virtual hooks or overrides of them.
                        if (method.GetBaseDefinition().DeclaringType == typeof(GeneralObject.BaseComponent))
                        {
                            switch (method.Name)
                            {
                                case "OnUpdate":
                                    if (CheckMethod(typeof(UpdaterSystem.UpdateContext)))
                                    {
                                        isUpdateActive = true;
                                    }

                                    break;
                            }
                        }

                        bool CheckMethod(Type paramType)
                        {
                            var parameters = method.GetParameters();

                            // True only for an override. For a class that overrides OnUpdate,
                            // DeclaringType is that class while the base definition belongs to
                            // BaseComponent. A class that does not override it yields
                            // BaseComponent for both, so isUpdateActive stays false.
                            return parameters.Length == 1 && parameters[0].ParameterType == paramType &&
                                   method.GetBaseDefinition().DeclaringType != method.DeclaringType;
                        }
                    }
                }
                else if (typeof(UpdaterSystem.IUpdatable).IsAssignableFrom(componentType))
                {
                    // Any other IUpdatable component always counts as needing updates; a component
                    // that is neither stays false.
                    isUpdateActive = true;
                }
            }
        }

        /// <summary>
        /// 成员Meta
        /// </summary>
        public class MemberMeta
        {
            private readonly Type m_objType;

            private readonly MemberInfo m_member;
            private readonly bool m_isField;
            private readonly Type m_componentType;

            /// <summary>
            /// Field visibility, or the getter's visibility for a property; it decides whether
            /// GetComponent can find the component.
            /// </summary>
            public readonly bool isPublic;

            public readonly string name;

            public MemberMeta(Type objType, MemberInfo member)
            {
                // Only fields and properties can hold a component; any other member kind throws
                // ArgumentException.
                if (member is FieldInfo f)
                {
                    m_isField = true;
                    m_componentType = f.FieldType;
                    isPublic = f.IsPublic;
                }
                else if (member is PropertyInfo p)
                {
                    m_isField = false;
                    m_componentType = p.PropertyType;
                    isPublic = p.GetMethod.IsPublic;
                }
                else
                {
                    throw new ArgumentException(nameof(member));
                }

                m_objType = objType;
                m_member = member;

                name = member.Name;
            }

            public void AssertIsType(Type type)
            {
                if (!type.IsAssignableFrom(m_componentType))
                {
                    throw new Exception($"Member {name} in {m_objType.Name} is not {type.Name}");
                }
            }

            public object GetComponentObject(GeneralObject generalObject)
            {
                // Reads the current value from the given object, so the member must be assigned
                // before that object's first spawn.
                var o = m_isField
                    ? ((FieldInfo) m_member).GetValue(generalObject)
                    : ((PropertyInfo) m_member).GetValue(generalObject);

                // A null member aborts initialization, with the member name in the message.
                if (o == null)
                {
                    throw new Exception($"Member {name} is null in {generalObject.ToString()}");
                }

                return o;
            }
        }
    }
}
