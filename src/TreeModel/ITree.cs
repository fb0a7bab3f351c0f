namespace Utility.TreeModel
{
    public interface ITree
    {
        /// <summary>
        /// Root may be the only entry point; the tree exposes nothing else.
        /// </summary>
        ITreeNode Root { get; }
    }

    /// <summary>
    /// Root stays typed ITreeNode here; GetRoot gives it as TNode.
    /// </summary>
    public interface ITree<out TNode> : ITree
        where TNode : class, ITreeNode
    {
    }

    public interface ITree_List<out TNode> : ITree<TNode>
        where TNode : class, ITreeNode_ReadOnlyList
    {
    }

    public interface ITree_Dict<out TNode> : ITree<TNode>
        where TNode : class, ITreeNode_ReadOnlyDict
    {
    }

    /// <summary>
    /// The runtime form of a tree setting object.
    /// </summary>
    public interface ITreeSetting : ITree
    {
    }
}
