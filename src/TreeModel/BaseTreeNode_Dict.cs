/*
 * Tree node whose children are stored by string key, while the node itself carries the key it has
 * under its parent. Children exposes the dictionary's values, so enumeration follows dictionary
 * order, not any positional order. This layer only reads; adding and removing are left to
 * subclasses. Despawning clears both the key and the children.
 */
namespace Utility.TreeModel
{
    [System.Serializable]
    public abstract class BaseTreeNode_Dict<TNode> : BaseTreeNode<TNode>,
        ITreeNodeBase_ReadOnlyDict<TNode> where TNode : BaseTreeNode_Dict<TNode>
    {
        protected readonly System.Collections.Generic.Dictionary<string, TNode> childDict
            = new System.Collections.Generic.Dictionary<string, TNode>();

        protected string nodeKey;

        string ITreeNode_Key.Key => nodeKey;
        System.Collections.Generic.IEnumerable<string> ITreeNode_ReadOnlyDict.Keys => childDict.Keys;

        ITreeNode ITreeNode_ReadOnlyDict.InternalGetChild(string key) => childDict.TryGetValue(key, false);

        protected override System.Collections.Generic.IReadOnlyCollection<ITreeNode> Children => childDict.Values;

        /// <summary>
        /// An unkeyed node, such as a root or a freshly spawned node, falls back to its type name.
        /// </summary>
        public override string ToString()
            => nodeKey ?? base.ToString();

        protected override void OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            base.OnDespawn(context);
            nodeKey = null;
            childDict.Clear();
        }

        public int ChildCount => childDict.Count;

        public TNode GetChild(string key)
            => TreeNodeUtility.GetChild((ITreeNode_ReadOnlyDict<TNode>) this, key);
    }
}
