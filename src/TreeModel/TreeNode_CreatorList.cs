/*
 * List tree node that can make its own children: the interface's CreateNode forwards to an
 * overridable method whose default spawns a pooled TNode.
 */
using Utility.PoolSystem;

namespace Utility.TreeModel
{
    public abstract class TreeNode_CreatorList<TNode> :
        TreeNode_List<TNode>, ITreeNodeBase_CreatorList<TNode> where TNode : TreeNode_CreatorList<TNode>
    {
        TNode ITreeNode_CreateNode<TNode>.CreateNode() => CreateNode();

        protected virtual TNode CreateNode() => SimplePools.Spawn<TNode>(null);
    }
}
