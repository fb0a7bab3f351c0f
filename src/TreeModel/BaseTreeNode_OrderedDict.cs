/*
 * Tree node that keeps its children in both a list and a dictionary. The list gives insertion
 * order and index access, and the dictionary gives key access. The node carries both its own key
 * and its own index under its parent. Children and ChildCount use the list, so enumeration follows
 * insertion order. Subclasses must add and remove in both collections together. Despawning clears
 * both collections, the key and the index.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Utility.TreeModel
{
    [PublicAPI]
    public abstract class BaseTreeNode_OrderedDict<TNode> : BaseTreeNode<TNode>,
        ITreeNodeBase_ReadOnlyList<TNode>, ITreeNodeBase_ReadOnlyDict<TNode> where TNode : BaseTreeNode_OrderedDict<TNode>
    {
        /// <summary>
        /// Both collections hold the same children, typed as ITreeNode, so reads through the
        /// generic API cast back to TNode.
        /// </summary>
        protected readonly List<ITreeNode> childList = new List<ITreeNode>();
        protected readonly Dictionary<string, ITreeNode> childDict = new Dictionary<string, ITreeNode>();
        protected int nodeIndex = -1;
        protected string nodeKey;

        string ITreeNode_Key.Key => nodeKey;
        IEnumerable<string> ITreeNode_ReadOnlyDict.Keys => childDict.Keys;

        ITreeNode ITreeNode_ReadOnlyDict.InternalGetChild(string key) => childDict.TryGetValue(key, false);

        protected override IReadOnlyCollection<ITreeNode> Children => childList;
        ITreeNode ITreeNode_ReadOnlyList.InternalGetChild(int index) => childList.TryGet(index, ListEX.ClampOption.None);
        int ITreeNode_Index.Index => nodeIndex;

        public override string ToString()
            => nodeKey ?? base.ToString();

        protected override void OnDespawn([NotNull] Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            nodeIndex = -1;
            childList.Clear();

            nodeKey = null;
            childDict.Clear();
        }
        
        public TNode GetChild(string key) => TreeNodeUtility.GetChild((ITreeNode_ReadOnlyDict<TNode>) this, key);
        public TNode GetChild(int index) => TreeNodeUtility.GetChild((ITreeNode_ReadOnlyList<TNode>) this, index);
        /// <summary>
        /// This count matches childDict.Count only while adds and removes keep the two collections
        /// in step.
        /// </summary>
        public int ChildCount => childList.Count;
    }
}
