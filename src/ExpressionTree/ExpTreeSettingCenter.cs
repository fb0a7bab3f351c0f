/*
 * Static registry built once by reflection over ExpTreeNode subclasses that carry an
 * ExpTreeNodeAttribute, keyed by the attribute's key. It keeps a key-to-setting map and a reverse
 * type-to-key map. The setting objects use these maps to validate keys and to resolve node and
 * param types. It also offers filtered, ordered key lists and display names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility.TreeModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Utility.ExpressionTree;

namespace Utility.ExpressionTree {
    /// <summary>
    /// Registration data for one node type, copied from its attribute, plus tags gathered from the
    /// type and all of its base types.
    /// </summary>
    public class NodeTypeSetting {
        public Type nodeType;
        public string showname;
        public bool hide;
        public int order;
        public Type paramType;
        public HashSet<string> tags = new HashSet<string>();

        public NodeTypeSetting(Type nodeType, ExpTreeNodeAttribute att) {
            this.nodeType = nodeType;
            this.showname = att.showname;
            this.hide = att.hide;
            this.order = att.order;
            this.paramType = att.paramType;
            // Walks the inheritance chain so tags on base classes also apply to subclasses; the
            // set collapses duplicates.
            for (var type = nodeType; type != null; type = type.BaseType) {
                foreach (var attribute in ReflectionEX.GetCustomAttributes<TagsAttribute>(type, false)) {
                    this.tags.AddRangeOrNull(attribute.Tags);
                }
            }
        }
    }

    public static class ExpTreeSettingCenter {
        /// <summary>
        /// Built in the static initializer, so the registry is fixed once the class is first used.
        /// </summary>
        private static readonly Dictionary<string, NodeTypeSetting> keySettingDict = ReflectionEX.GetTypesOfBaseType<ExpTreeNode>(false, false)
            .Select(type => (type: type, att: ReflectionEX.GetCustomAttribute<ExpTreeNodeAttribute>(type, false)))
            .Where(a => a.att != null)
            .Select(a => (a.att.key, new NodeTypeSetting(a.type, a.att)))
            .ToDictionary();
        /// <summary>
        /// Reverse map from node type to key, derived from the same entries.
        /// </summary>
        private static readonly Dictionary<Type, string> typeKeyDict = keySettingDict
            .Select(pair => (pair.Value.nodeType, pair.Key))
            .ToDictionary();

        public static bool ContainsType(Type type) => typeKeyDict.ContainsKey(type);
        public static string GetTypeKey(Type type) => typeKeyDict.TryGetValue(type, false);
        public static string GetTypeKey<T>() where T : ExpTreeNode => GetTypeKey(typeof(T));

        public static bool ContainsKey(string key) => key != null && keySettingDict.ContainsKey(key);
        public static NodeTypeSetting GetTypeSetting(string key) => keySettingDict.TryGetValue(key, false);

        /// <summary>
        /// Uses the key itself as the label when the attribute gave no showname; the key must be
        /// registered.
        /// </summary>
        public static string GetShowName(string key) {
            var setting = GetTypeSetting(key);
            if (!string.IsNullOrEmpty(setting.showname))
                return setting.showname;
            return key;
        }

        public static Type GetNodeType(string key) => GetTypeSetting(key)?.nodeType;

        /// <summary>
        /// Keeps registered types assignable to baseType, drops hidden ones and those the optional
        /// filter rejects, then sorts by ascending order, e.g. constants with order -10000 come
        /// before larger orders.
        /// </summary>
        public static string[] GetNodeTypeOptionKeys(Type baseType, Func<NodeTypeSetting, bool> filter = null) {
            return keySettingDict
                .Select(pair => (pair, key: pair.Key))
                .Select(a => (a, setting: a.pair.Value))
                .Where(a => baseType.IsAssignableFrom(a.setting.nodeType))
                .Where(a => !a.setting.hide)
                .Where(a => filter?.Invoke(a.setting) ?? true)
                .OrderBy(a => a.setting.order)
                .Select(a => a.a.key)
                .ToArray();
        }

        /// <summary>
        /// Maps each key through GetShowName, keeping input order.
        /// </summary>
        public static string[] GetShowNames(IEnumerable<string> keys) {
            return keys.Select(GetShowName).ToArray();
        }
    }
}
