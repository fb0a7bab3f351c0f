/*
 * Serializable tree owner that stores its nodes in a flat list for Unity. Before serialization it
 * walks the tree depth-first in pre-order, has each node save its depth and index, and appends
 * each node to the list. After deserialization it rebuilds the links by reading the list back in
 * order and attaching each entry to the nearest earlier entry one level shallower. The root is
 * created lazily through CreateRoot. The two-parameter class creates nodes directly and assigns
 * this tree as their owner.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.SettingSystem;

namespace Utility.TreeModel
{
    [System.Serializable]
    public abstract class BaseTreeSettingObject<TNode>
        : SettingObject,
        ITree_List<TNode>,
        ITreeSettingObject,
        ISerializationCallbackReceiver
        where TNode : BaseTreeNodeSettingObject<TNode>, new()
    {
        #region Implement Interface

        #region Implement ITree<TNode>
        public TNode Root
        {
            // Reading Root never returns null: a missing root is created on first read, including
            // after Clear.
            get => m_root ?? (m_root = CreateRoot());
            set => m_root = value;
        }
        #endregion

        #region Implement ITree
        ITreeNode ITree.Root => Root;
        #endregion

        #region Implement ITreeSettingObject
        ITreeNode ITreeSettingObject.Root => Root;
        ITreeNode ITreeSettingObject.CreateNode()
        {
            return CreateNode();
        }
        #endregion

        #region Implement ISerializationCallbackReceiver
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

        [SerializeField]
        private List<TNode> nodeList = new List<TNode>();

        private TNode m_root;

        protected abstract TNode CreateRoot();
        protected abstract TNode CreateNode();

        protected BaseTreeSettingObject()
        {
            // Forces the root to exist at construction. CreateRoot is virtual and is called from
            // this base constructor, so it runs before any derived constructor body.
            Root = Root;
        }

        /// <summary>
        /// Empties the saved list and drops the root; the next read of Root creates a fresh one.
        /// </summary>
        public void Clear()
        {
            nodeList.Clear();
            m_root = null;
        }

        /// <summary>
        /// The list is rebuilt from scratch on every save. With no root yet, it stays empty.
        /// </summary>
        protected virtual void OnBeforeSerialize()
        {
            nodeList.Clear();
            RecordNode(m_root);
        }

        /// <summary>
        /// Pre-order: a node comes first, then each child's subtree in index order. Example: a root
        /// with child A, which has child A1, and a second child B is listed as root, A, A1, B with
        /// depths d, d+1, d+2, d+1. Null children leave no entry, but their siblings keep their
        /// saved indices.
        /// </summary>
        private void RecordNode(TNode n)
        {
            if (n == null)
            {
                return;
            }

            ((INodeSettingObjectInternal)n).SaveInfo();

            nodeList.Add(n);

            var childCount = n.GetCount();
            for (int i = 0; i < childCount; i++)
            {
                var child = n.GetChild<TNode>(i);
                RecordNode(child);
            }
        }

        /// <summary>
        /// An empty list keeps whatever root already exists. The check throws when entries remain
        /// after the root's subtree, such as a second entry at root depth.
        /// </summary>
        protected virtual void OnAfterDeserialize()
        {
            if (nodeList.Count == 0)
            {
                return;
            }

            m_root = ReadNext(0, out var count);

            if (count != nodeList.Count)
            {
                throw new System.Exception($"Part of list is invalid, start at {count}");
            }
        }

        /// <summary>
        /// Returns the node at index with its whole subtree attached, and sets count to the number
        /// of entries that subtree uses. An entry one level deeper is a child: it is read
        /// recursively, placed at its saved index, and skipped past. An entry at the same depth or
        /// shallower ends the subtree, and a jump of more than one level throws. Example: depths
        /// [0,1,2,1] use 1+2+1 = 4 entries from index 0.
        /// </summary>
        private TNode ReadNext(int index, out int count)
        {
            var node = nodeList[index];

            var info = ((INodeSettingObjectInternal)node).Info;

            ((INodeSettingObjectInternal)node).SetTree(this);

            // The count starts with the node itself.
            count = 1;

            for (int p = index + 1; p < nodeList.Count;)
            {
                var nextInfo = ((INodeSettingObjectInternal)nodeList[p]).Info;
                if (nextInfo.depth <= info.depth)
                {
                    break;
                }
                else if (nextInfo.depth == info.depth + 1)
                {
                    var child = ReadNext(p, out var childCount);
                    node.SetChild(child, nextInfo.index, true);
                    count += childCount;
                    p += childCount;
                }
                else
                {
                    throw new System.Exception($"Item depth is not connected at index: {p}");
                }
            }

            return node;
        }
    }

    public class BaseTreeSettingObject<TSetting, TNode> : BaseTreeSettingObject<TNode>, ISettingObject<TSetting>
        where TSetting : Setting, ITreeSetting, new()
        where TNode : BaseTreeNodeSettingObject<TNode>, new()
    {
        public override System.Type SettingType => typeof(TSetting);
        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }

        /// <summary>
        /// The root is an ordinary node made by CreateNode.
        /// </summary>
        protected override TNode CreateRoot()
        {
            return CreateNode();
        }

        /// <summary>
        /// The owner is assigned at creation, so the node knows its tree before it is attached
        /// anywhere.
        /// </summary>
        protected override TNode CreateNode()
        {
            var node = new TNode();
            ((INodeSettingObjectInternal)node).SetTree(this);
            return node;
        }
    }
}
