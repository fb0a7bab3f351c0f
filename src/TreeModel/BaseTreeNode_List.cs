/*
 * Tree node whose children are held in a list by position, while the node records its own index
 * under its parent. It only reads; changes are left to subclasses, and despawning empties the list
 * and resets the index.
 */
namespace Utility.TreeModel
{
    [System.Serializable]
    public abstract class BaseTreeNode_List<TNode> : BaseTreeNode<TNode>,
        ITreeNodeBase_ReadOnlyList<TNode> where TNode : BaseTreeNode_List<TNode>
    {
        protected readonly System.Collections.Generic.List<TNode> childList = new System.Collections.Generic.List<TNode>();
        /// <summary>
        /// -1 means the node is not placed in any parent, and despawn restores it.
        /// </summary>
        protected int nodeIndex = -1;

        int ITreeNode_Index.Index => nodeIndex;

        ITreeNode ITreeNode_ReadOnlyList.InternalGetChild(int index) => childList.TryGet(index, ListEX.ClampOption.None);

        /// <summary>
        /// Children is the list itself, so it can contain null slots left by subclasses that blank
        /// a position instead of removing it.
        /// </summary>
        protected override System.Collections.Generic.IReadOnlyCollection<ITreeNode> Children => childList;

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            nodeIndex = -1;
            childList.Clear();
        }

        public TNode GetChild(int index)
            => TreeNodeUtility.GetChild((ITreeNode_ReadOnlyList<TNode>) this, index);

        public int ChildCount => childList.Count;
    }
}
