/*
 * Serializable tree node that keeps its structure in non-serialized runtime fields (parent, child
 * list, index and a structure cache) and persists only a depth and index record. The explicit
 * interface members let the tree utilities add, insert, set and remove children and set the parent
 * and index, while the OnAddChild-style virtuals let subclasses react. Before the owning tree
 * serializes, SaveInfo writes the node's current depth and index into info. After deserialization
 * the node wipes its runtime links so BaseTreeSettingObject can rebuild them from its saved list.
 * ListWrapper copies the children into an editable list and writes them back with Apply.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.SettingSystem;


namespace Utility.TreeModel 
{
    [System.Serializable]
    public abstract class BaseTreeNodeSettingObject<TSelf>
        : SettingObject,
        ITreeNodeBase_CreatorList<TSelf>,
        INodeSettingObjectInternal,
        ISerializationCallbackReceiver
        where TSelf : BaseTreeNodeSettingObject<TSelf>, new()
    {
        /// <summary>
        /// The only serialized record of where this node sits. BaseTreeSettingObject.ReadNext reads
        /// its depth to find the parent and its index to place the child.
        /// </summary>
        [SerializeField]
        private TreeNodeSettingSerializationInfo info;

        #region Implement Interface

        #region Implement ITreeNode_DataCache
        TreeNodeStructDataCache ITreeNode_DataCache.DataCache => m_dataCache;

        #endregion

        #region Implement ITreeNode_CreateNode
        /// <summary>
        /// Creates a node with the parameterless constructor that the TSelf constraint requires.
        /// </summary>
        TSelf ITreeNode_CreateNode<TSelf>.CreateNode()
        {
            return new TSelf();
        }
        #endregion

        #region Implement ITreeNode
        ITreeNode ITreeNode.Parent => parent;

        IReadOnlyCollection<ITreeNode> ITreeNode.Children => childList;

        ITreeNode ITreeNode_ReadOnlyList.InternalGetChild(int index)
        {
            return childList.TryGet(index);
        }
        #endregion

        #region Implement ITreeNode_Index
        int ITreeNode_Index.Index => m_index;
        #endregion

        #region Implement ITreeNode_IndexSet
        void ITreeNode_IndexSet.SetIndex(int index)
        {
            m_index = index;
        }
        #endregion

        #region Implement ITreeNode_List<TSelf>
        /// <summary>
        /// Every child and every index is accepted here; this also holds for removal in
        /// CanRemoveChild.
        /// </summary>
        bool ITreeNode_List<TSelf>.CanAddChild(TSelf child, int index)
        {
            return true;
        }
        void ITreeNode_List<TSelf>.InternalAdd(TSelf child)
        {
            childList.Add(child);
        }

        void ITreeNode_List<TSelf>.InternalInsert(TSelf child, int index)
        {
            childList.Insert(index, child);
        }

        void ITreeNode_List<TSelf>.InternalSet(TSelf child, int index)
        {
            childList.AddToIndex<ITreeNode>(child, index);
        }
        #endregion

        #region Implement ITreeNode_List
        bool ITreeNode_List.CanRemoveChild(ITreeNode child, int index)
        {
            return true;
        }
        /// <summary>
        /// RemoveAt shifts the later children down, and RemoveNullFromTail then trims the end of
        /// the list. Example: removing index 2 from [a, null, c] leaves [a, null], which trims to
        /// [a].
        /// </summary>
        void ITreeNode_List.InternalRemove(int index)
        {
            childList.RemoveAt(index);
            childList.RemoveNullFromTail();
        }
        /// <summary>
        /// Unlike InternalRemove, this keeps the positions of the other children and trims only
        /// trailing nulls. Example: nulling index 1 of [a, b] leaves [a].
        /// </summary>
        void ITreeNode_List.InternalSetChildNull(int index)
        {
            childList[index] = null;
            childList.RemoveNullFromTail();
        }
        #endregion

        #region Implement ITreeNode_Callbacks
        /// <summary>
        /// Each callback casts its argument to TSelf, so a node of another type throws
        /// InvalidCastException.
        /// </summary>
        void ITreeNode_Callbacks.OnAddChild(ITreeNode child)
        {
            OnAddChild((TSelf)child);
        }
        void ITreeNode_Callbacks.OnRemoveChild(ITreeNode child)
        {
            OnRemoveChild((TSelf)child);
        }
        void ITreeNode_Callbacks.OnAdded(ITreeNode parent)
        {
            OnAdded((TSelf)parent);
        }
        void ITreeNode_Callbacks.OnRemoved(ITreeNode parent)
        {
            OnRemoved((TSelf)parent);
        }
        void ITreeNode_Callbacks.OnDestroy()
        {

        }
        /// <summary>
        /// Only this field is set; the parent's child list is changed through the InternalAdd-style
        /// members.
        /// </summary>
        void ITreeNode_Callbacks.SetParent(ITreeNode parent)
        {
            this.parent = (TSelf)parent;
        }
        #endregion

        #region Implement INodeSettingObjectInternal
        TreeNodeSettingSerializationInfo INodeSettingObjectInternal.Info => info;
        /// <summary>
        /// Depth and index are computed from the current links at save time.
        /// BaseTreeSettingObject.RecordNode calls this for each node as it walks the tree before
        /// serializing.
        /// </summary>
        void INodeSettingObjectInternal.SaveInfo()
        {
            info = new TreeNodeSettingSerializationInfo()
            {
                depth = this.GetDepth(),
                index = this.GetIndex(),
            };
        }
        /// <summary>
        /// The owning tree is assigned by BaseTreeSettingObject.CreateNode and again by ReadNext
        /// while the tree is being rebuilt.
        /// </summary>
        void INodeSettingObjectInternal.SetTree(ITreeSettingObject tree)
        {
            m_tree = tree;
        }
        #endregion

        #region Implement UnityEngine.ISerializationCallbackReceiver
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            OnBeforeSerialize();
        }
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            OnAfterDeserialize();
        }
        #endregion

        #endregion

        /// <summary>
        /// A private field without SerializeField, so Unity does not serialize it; it is set to
        /// null after deserialization.
        /// </summary>
        private ITreeSettingObject m_tree;

        /// <summary>
        /// These links are not serialized. After deserialization they are cleared, and the tree
        /// rebuilds them from each node's info.
        /// </summary>
        [System.NonSerialized]
        protected TSelf parent;
        [System.NonSerialized]
        protected List<ITreeNode> childList = new List<ITreeNode>();
        [System.NonSerialized]
        private int m_index;
        [System.NonSerialized]
        private TreeNodeStructDataCache m_dataCache = new TreeNodeStructDataCache();

        protected virtual void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Clears all runtime links once Unity has filled info. An index of -1 marks the node as
        /// unplaced until the tree puts it into a parent. Overrides should call base to keep this
        /// reset.
        /// </summary>
        protected virtual void OnAfterDeserialize()
        {
            m_tree = null;
            parent = null;
            childList.Clear();
            m_index = -1;
            m_dataCache.Reset();
        }

        /// <summary>
        /// Hooks reached through the ITreeNode_Callbacks members; they are empty by default.
        /// </summary>
        protected virtual void OnAddChild(TSelf child) { }
        protected virtual void OnAdded(TSelf parent) { }
        protected virtual void OnRemoved(TSelf parent) { }
        protected virtual void OnRemoveChild(TSelf child) { }

        /// <summary>
        /// An editable copy of a node's children. Edits to this list do not touch the node until
        /// Apply runs.
        /// </summary>
        public class ListWrapper : List<TSelf>
        {
            private BaseTreeNodeSettingObject<TSelf> m_node;
            public BaseTreeNodeSettingObject<TSelf> Node
            {
                get => m_node;
                set
                {
                    // Refreshes only when a different node is assigned; reassigning the same node
                    // keeps the old copy unless Update is called.
                    if (m_node != value)
                    {
                        m_node = value;

                        Update();
                    }
                }
            }

            public ListWrapper SetNode(BaseTreeNodeSettingObject<TSelf> node)
            {
                Node = node;
                return this;
            }
            public void Update()
            {
                Clear();
                if (m_node!=null)
                {
                    foreach (var child in m_node.childList)
                    {
                        // A null child slot copies in as a null entry.
                        Add((TSelf)child);
                    }
                }
            }
            /// <summary>
            /// Removes every current child and then adds back the non-null entries in list order.
            /// Null entries drop out, so [a, null, b] becomes the children a and b.
            /// </summary>
            public void Apply()
            {
                if (m_node!=null)
                {
                    //清除掉原子节点
                    m_node.RemoveAllChild(false);

                    foreach (var child in this)
                    {
                        if (child != null)
                        {
                            m_node.AddChild(child);
                        }
                    }
                }
            }
        }
    }

    public class BaseTreeNodeSettingObject<TSelf, TSetting>
        : BaseTreeNodeSettingObject<TSelf>,
        ISettingObject<TSetting>
        where TSelf : BaseTreeNodeSettingObject<TSelf, TSetting>, new()
        where TSetting : BaseTreeNodeSetting<TSetting>, new()
    {
        /// <summary>
        /// Reports TSetting as the setting type. GetSetting casts to it, and a setting of another
        /// type throws InvalidCastException.
        /// </summary>
        public override System.Type SettingType => typeof(TSetting);

        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }
}
