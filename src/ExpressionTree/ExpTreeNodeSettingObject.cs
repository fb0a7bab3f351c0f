/*
 * Serializable node description that stores a registry key and the parameter as a JSON string, and
 * lazily rebuilds the Type, param type and parameter object from them. Changing the key resets
 * those caches and drops the parameter string. The parameter getter repairs missing or unreadable
 * JSON with a default parameter and rewrites the string. Before serialization the parameter is
 * re-encoded from the object.
 */
using System;
using Utility.TreeModel;
using Newtonsoft.Json;
using UnityEngine;

namespace Utility.ExpressionTree {
    [Serializable]
    public class ExpTreeNodeSettingObject : BaseTreeNodeSettingObject<ExpTreeNodeSettingObject, ExpTreeNodeSetting>, ITreeNode_TransferData {
        [SerializeField] private string type;
        [SerializeField] private string param;

        [NonSerialized] private Type m_nodeType;
        public Type NodeType {
            // An unregistered key resolves to null, which is not cached, so the lookup repeats on
            // later reads.
            get => m_nodeType ?? (m_nodeType = ExpTreeSettingCenter.GetNodeType(type));
            set {
                if (value != NodeType) {
                    // Setting an unregistered type throws; null clears the type, as Clear does.
                    if (value != null && !ExpTreeSettingCenter.ContainsType(value)) throw new Exception($"Cannot find key of: {value}");
                    // Must run before the cache assignment below, because the key setter resets
                    // m_nodeType and also clears the parameter string.
                    NodeTypeKey = ExpTreeSettingCenter.GetTypeKey(value);
                    m_nodeType = value;
                }
            }
        }
        public string NodeTypeKey {
            get => type;
            set {
                if (type != value) {
                    // Null is accepted and unsets the key; any other value must be registered.
                    if (value != null && !ExpTreeSettingCenter.ContainsKey(value))
                        throw new Exception("Cannot find NodeTypeSetting of: " + value);
                    this.type = value;
                    m_nodeType = null;
                    m_nodeParamType = null;
                    // The old parameter JSON is dropped because the param type may differ for the
                    // new key.
                    ParamStr = null;
                }
            }
        }

        [NonSerialized] private Type m_nodeParamType;
        public Type NodeParamType => m_nodeParamType ?? (m_nodeParamType = ExpTreeSettingCenter.GetTypeSetting(type)?.paramType);

        [NonSerialized] private object m_paramObj;
        public object ParamObj {
            get {
                // Nodes with no param type hold no parameter, so reading clears both the string
                // and the cache.
                if (NodeParamType == null) {
                    param = null;
                    m_paramObj = null;
                    return null;
                }
                if (m_paramObj != null)
                    return m_paramObj;
                try {
                    // A missing string, JSON that yields null, or a parse exception all end in a
                    // CreateParam default; re-serializing rewrites param in normalized form.
                    m_paramObj = JsonConvert.DeserializeObject(param ?? "", NodeParamType) ?? CreateParam();
                    param = JsonConvert.SerializeObject(m_paramObj);
                    return m_paramObj;
                }
                catch {
                    m_paramObj = CreateParam();
                    param = JsonConvert.SerializeObject(m_paramObj);
                    return m_paramObj;
                }
            }
            set {
                // The getter runs before comparing; assigning null where a param type exists
                // stores the JSON text null, and the next read swaps in a CreateParam default.
                if (ParamObj != value) {
                    m_paramObj = value;
                    param = JsonConvert.SerializeObject(value);
                }
            }
        }

        public string ParamStr {
            get => param;
            set {
                if (param != value) {
                    var setting = ExpTreeSettingCenter.GetTypeSetting(type);
                    if (StringEX.NotNullOrEmpty(type) && setting is null)
                        throw new Exception("Cannot find NodeTypeSetting of: " + type);
                    this.param = value;
                    // Dropping the cache makes the next ParamObj read parse the new string.
                    m_paramObj = null;
                }
            }
        }

        protected override void OnBeforeSerialize() {
            base.OnBeforeSerialize();
            // Reading through the getter replaces a missing or unparseable string before it is
            // saved.
            this.param = JsonConvert.SerializeObject(ParamObj);
        }
        protected override void OnAfterDeserialize() {
            base.OnAfterDeserialize();
        }

        public struct Data {
            public string nodeTypeKey;
            public string paramStr;
        }
        object ITreeNode_TransferData.ToData() => new Data() { nodeTypeKey = NodeTypeKey, paramStr = ParamStr };
        bool ITreeNode_TransferData.FromData(object data, string key, bool isOverride) {
            if (data is Data d) {
                // The key goes first because its setter clears ParamStr whenever the key changes.
                NodeTypeKey = d.nodeTypeKey;
                ParamStr = d.paramStr;
                return true;
            }
            return false;
        }

        public void SetNodeType<TNode>() where TNode : ExpTreeNode {
            NodeType = typeof(TNode);
        }

        public virtual void Clear() {
            NodeType = null;
            ParamObj = null;
            TreeNodeUtility.RemoveAllChild(this, true);
        }

        /// <summary>
        /// Only an already parsed parameter is checked; one still held only as a string counts as
        /// valid.
        /// </summary>
        protected virtual bool ParamIsValid() => (m_paramObj as IValidatable)?.IsValid() ?? true;

        public override bool IsValid() => ExpTreeSettingCenter.ContainsKey(type) && ParamIsValid();

        protected virtual object CreateParam() {
            var paramType = NodeParamType;
            if (paramType == null) return null;
            // String has no parameterless constructor, so its default is the empty string.
            if (paramType == typeof(string)) return "";
            // Other types rely on Activator, e.g. int yields 0, and a class needs a public
            // parameterless constructor.
            return Activator.CreateInstance(NodeParamType);
        }
    }
}
