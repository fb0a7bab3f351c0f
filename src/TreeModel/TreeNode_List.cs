using JetBrains.Annotations;

namespace Utility.TreeModel
{
    [PublicAPI]
    public abstract class TreeNode_List<TNode> : BaseTreeNode_List<TNode>, ITreeNodeBase_List<TNode>
        where TNode : TreeNode_List<TNode>
    {
        /// <summary>
        /// Records the node's own position under its parent and is called through the interface,
        /// not by user code.
        /// </summary>
        void ITreeNode_IndexSet.SetIndex(int index) => nodeIndex = index;

        /// <summary>
        /// The public add, set, insert and remove methods delegate to TreeNodeUtility, which
        /// consults these Can hooks and then calls the Internal members below. The hooks allow
        /// every change by default.
        /// </summary>
        bool ITreeNode_List.CanRemoveChild(ITreeNode child, int index)
            => CanRemoveChild((TNode) child, index);

        public void InternalRemove(int index)
        {
            // RemoveAt shifts every later child down one position. Trailing nulls are then trimmed
            // so the list never ends in empty slots.
            childList.RemoveAt(index);
            childList.RemoveNullFromTail();
        }

        void ITreeNode_List.InternalSetChildNull(int index)
        {
            // Nulling a slot keeps later siblings at their positions. Example: blanking index 2 of
            // [a, null, c] leaves [a, null, null], which the trim shrinks to [a].
            childList[index] = null;
            childList.RemoveNullFromTail();
        }

        bool ITreeNode_List<TNode>.CanAddChild(TNode child, int index)
            => CanAddChild(child, index);

        void ITreeNode_List<TNode>.InternalAdd(TNode child) => childList.Add(child);
        /// <summary>
        /// Insert shifts children at and after the index up one. InternalSet places the child at a
        /// given index through AddToIndex.
        /// </summary>
        void ITreeNode_List<TNode>.InternalInsert(TNode child, int index) => childList.Insert(index, child);
        void ITreeNode_List<TNode>.InternalSet(TNode child, int index) => childList.AddToIndex(child, index, null);

        protected virtual bool CanAddChild([NotNull] TNode child, int index) => true;
        protected virtual bool CanRemoveChild([NotNull] TNode child, int index) => true;

        public bool AddChild(TNode child) => TreeNodeUtility.AddChild((ITreeNode_List<TNode>) this, child);
        public bool SetChild(TNode child, int index)
            => TreeNodeUtility.SetChild((ITreeNode_List<TNode>) this, child, index, true);
        public bool InsertChild(TNode child, int index) => TreeNodeUtility.InsertChild(this, child, index);

        public bool RemoveChild(TNode child, bool isDestroy)
            => TreeNodeUtility.RemoveChild((ITreeNode_List) this, child, isDestroy);
        public bool RemoveChild(int index, bool isDestroy)
            => TreeNodeUtility.RemoveChild((ITreeNode_List) this, index, isDestroy);
        public void RemoveAllChild(bool isDestroy)
            => TreeNodeUtility.RemoveAllChild(this, isDestroy);
    }
}
