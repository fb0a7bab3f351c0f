/*
 * Mutable dictionary tree node. The public add and remove methods delegate to TreeNodeUtility,
 * which calls back through the explicit interface members here. CanAddChild and CanRemoveChild let
 * subclasses veto a change and allow everything by default. InternalAdd and InternalRemove change
 * only the storage, and SetKey records a node's own key.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Utility.PoolSystem;

namespace Utility.TreeModel
{
    [PublicAPI]
    public abstract class TreeNode_Dict<TNode> : BaseTreeNode_Dict<TNode>,
        ITreeNodeBase_Dict<TNode> where TNode : TreeNode_Dict<TNode>
    {
        void ITreeNode_KeySet.SetKey(string key) => nodeKey = key;

        bool ITreeNode_Dict.CanRemoveChild(ITreeNode child, string key)
            => CanRemoveChild((TNode) child, key);

        void ITreeNode_Dict.InternalRemove(string key)
        {
            // Dictionary.Remove returns false for a missing key without throwing.
            childDict.Remove(key);
        }

        bool ITreeNode_Dict<TNode>.CanAddChild(TNode child, string key)
            => CanAddChild(child, key);

        void ITreeNode_Dict<TNode>.InternalAdd(string key, TNode child)
        {
            // Dictionary.Add throws on a key that is already present, so an existing child is
            // never silently replaced.
            childDict.Add(key, child);
        }

        protected virtual bool CanAddChild([NotNull] TNode child, [NotNull] string key) => true;
        protected virtual bool CanRemoveChild([NotNull] TNode child, [NotNull] string key) => true;

        public bool AddChild(string key, TNode child)
            => TreeNodeUtility.AddChild((ITreeNode_Dict<TNode>) this, key, child);

        /// <summary>
        /// Children can be removed by key or by node reference, and isDestroy is passed through
        /// unchanged to TreeNodeUtility.
        /// </summary>
        public bool RemoveChild(string key, bool isDestroy)
            => TreeNodeUtility.RemoveChild((ITreeNode_Dict) this, key, isDestroy);
        public bool RemoveChild(TNode child, bool isDestroy)
            => TreeNodeUtility.RemoveChild((ITreeNode_Dict) this, child, isDestroy);
        public void RemoveAllChild(bool isDestroy)
            => TreeNodeUtility.RemoveAllChild(this, isDestroy);
    }
}
