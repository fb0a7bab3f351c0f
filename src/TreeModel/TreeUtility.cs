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

        /// <summary>
        /// The keys from the root down to node, as GetPathToDescendant gives them; null when the
        /// root is not a keyed node or node is not below it.
        /// </summary>
        public static string GetPath(this ITree tree, ITreeNode node)
        {
            return (tree?.Root as ITreeNode_ReadOnlyDict)?.GetPathToDescendant(node as ITreeNode_Key);
        }

        /// <summary>
        /// True when items holds an entry at index with the given depth, which is the next child
        /// of a node one level up in the clipboard's pre-order list.
        /// </summary>
        internal static bool TryGetDepthData(System.Collections.Generic.IReadOnlyList<TreeClipboard.NodeData> items, int index, int depth, out TreeClipboard.NodeData data)
        {
            if (index < items.Count && items[index].depth == depth)
            {
                data = items[index];
                return true;
            }

            data = default;
            return false;
        }
    }
}
