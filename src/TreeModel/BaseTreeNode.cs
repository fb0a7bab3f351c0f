/*
 * Abstract pooled base for every tree node in this model. It keeps the node's parent reference and
 * its own structural data cache. The explicit ITreeNode_Callbacks members cast their arguments to
 * TNode and forward to protected virtual hooks, which do nothing by default, so subclasses
 * override only what they need. Parent is set when the node is added, and cleared when it is
 * removed or despawned. OnDestroy hands the node back to SimplePools, and subclasses supply the
 * Children collection.
 */
using Utility.PoolSystem;

namespace Utility.TreeModel
{
    [System.Serializable]
    public abstract class BaseTreeNode<TNode> :
        PoolItem, ITreeNodeBase<TNode> where TNode : BaseTreeNode<TNode>
    {
        /// <summary>
        /// Each node owns one cache instance. It is reset on despawn so a reused node does not
        /// report the root, depth or sizes from its previous tree.
        /// </summary>
        private readonly TreeNodeStructDataCache m_dataCache = new TreeNodeStructDataCache();
        protected abstract System.Collections.Generic.IReadOnlyCollection<ITreeNode> Children { get; }

        public TNode Parent { get; private set; }
        ITreeNode ITreeNode.Parent => Parent;
        System.Collections.Generic.IReadOnlyCollection<ITreeNode> ITreeNode.Children => Children;

        TreeNodeStructDataCache ITreeNode_DataCache.DataCache => m_dataCache;

        /// <summary>
        /// The casts throw if a node of another type is passed, so all nodes in one tree must share
        /// TNode.
        /// </summary>
        void ITreeNode_Callbacks.OnAddChild(ITreeNode child) => OnAddChild((TNode) child);
        void ITreeNode_Callbacks.OnRemoveChild(ITreeNode child) => OnRemoveChild((TNode) child);

        void ITreeNode_Callbacks.OnAdded(ITreeNode parent)
        {
            // Parent is assigned before the hook runs, so an OnAdded override already sees the new
            // parent.
            Parent = (TNode) parent;
            OnAdded((TNode) parent);
        }

        void ITreeNode_Callbacks.OnRemoved(ITreeNode parent)
        {
            // Parent is cleared before the hook, so inside OnRemoved the old parent is available
            // only through the argument.
            Parent = null;
            OnRemoved((TNode) parent);
        }

        void ITreeNode_Callbacks.OnDestroy() => SimplePools.Despawn(this);

        void ITreeNode_Callbacks.SetParent(ITreeNode parent) => Parent = (TNode) parent;

        public override string ToString()
            => this.GetType().Name;

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Parent = null;
            // Clearing the cache marks both of its sides dirty, so the next read after reuse
            // recomputes everything.
            m_dataCache.Reset();
        }

        protected virtual void OnAddChild(TNode child)
        {
        }

        protected virtual void OnAdded(TNode parent)
        {
        }

        protected virtual void OnRemoved(TNode parent)
        {
        }

        protected virtual void OnRemoveChild(TNode child)
        {
        }
    }
}
