namespace Utility.TreeModel
{
    /// <summary>
    /// Helpers that treat a null tree or a null root as an empty tree.
    /// </summary>
    public static class TreeUtility
    {
        public static TNode GetRoot<TNode>(this ITree<TNode> tree) where TNode : class, ITreeNode
        {
            return (TNode)tree.Root;
        }
        public static int GetHeight(this ITree tree)
        {
            // -1 marks an empty or null tree.
            return tree?.Root?.GetHeight() ?? -1;
        }
        public static int GetSize(this ITree tree)
        {
            return tree?.Root?.GetSubTreeSize() ?? 0;
        }
        public static bool Contains(this ITree tree, ITreeNode node)
        {
            if (tree?.Root == null || node == null)
            {
                return false;
            }

            // A node belongs to the tree only if its own root is this tree's root.
            return tree.Root == node.GetRoot();
        }
        public static string GetStructureString(this ITree tree, System.Func<ITreeNode, string> nodeToString = null) => tree?.Root?.GetStructureString(nodeToString);
    }
}
