/*
 * Lazily cached structural values for one node. Root and depth are derived from the parent
 * (root-ward), and height and subtree size from the children (leaf-ward). Each side has its own
 * dirty flag, and a getter recomputes only when its side is dirty. Marking root-ward dirty spreads
 * down to every child, and leaf-ward dirty spreads up to the parent, because those are the nodes
 * whose values depend on this one.
 */
using System;

namespace Utility.TreeModel
{
    public class TreeNodeStructDataCache
    {
        private ITreeNode m_root;
        private int m_depth;
        private int m_height;
        private int m_subTreeSize;
        /// <summary>
        /// Both sides start dirty, so the first read always computes rather than returning
        /// defaults.
        /// </summary>
        private bool m_dirty_leafWard = true;
        private bool m_dirty_rootWard = true;

        public ITreeNode GetRoot(ITreeNode node) => TryUpdate_RootWard(node).m_root;
        public int GetDepth(ITreeNode node) => TryUpdate_RootWard(node).m_depth;
        public int GetHeight(ITreeNode node) => TryUpdate_LeafWard(node).m_height;
        public int GetSubTreeSize(ITreeNode node) => TryUpdate_LeafWard(node).m_subTreeSize;

        public void SetDirtyRootWard(ITreeNode node)
        {
            // Propagation stops at a node that is already dirty, so a call walks only the part of
            // the subtree that was clean.
            if (!m_dirty_rootWard)
            {
                m_dirty_rootWard = true;
                var children = node.Children;
                if (children != null)
                {
                    foreach (var childNode in children)
                    {
                        (childNode as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(childNode);
                    }
                }
            }
        }

        public void SetDirtyLeafWard(ITreeNode node)
        {
            if (!m_dirty_leafWard)
            {
                // Only the parent chain is marked, since a change below a node alters the height
                // and size of its ancestors, not of its siblings.
                m_dirty_leafWard = true;
                (node.Parent as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node.Parent);
            }
        }

        public TreeNodeStructDataCache TryUpdate_LeafWard(ITreeNode node)
        {
            if (m_dirty_leafWard)
            {
                // The flag is cleared before the loop, so a read that reaches this node again
                // during the children's recomputation returns the fields instead of looping.
                m_dirty_leafWard = false;
                int sumSize = 0;
                // Starting at -1 gives a leaf height 0 and size 1. Example: two leaf children give
                // maxHeight 0 and sumSize 2, so this node has height 1 and size 3.
                int maxHeight = -1;
                foreach (var childNode in node.Children)
                {
                    // Null entries are skipped because list-based nodes can hold empty slots.
                    if (childNode != null)
                    {
                        sumSize += childNode.GetSubTreeSize();
                        maxHeight = Math.Max(maxHeight, childNode.GetHeight());
                    }
                }

                m_height = maxHeight + 1;
                m_subTreeSize = sumSize + 1;
            }

            return this;
        }

        public TreeNodeStructDataCache TryUpdate_RootWard(ITreeNode node)
        {
            if (m_dirty_rootWard)
            {
                m_dirty_rootWard = false;
                // A node without a parent is its own root with depth 0. Example: a grandchild of
                // the root reads its parent's depth of 1 and stores 2.
                m_root = node.Parent?.GetRoot() ?? node;
                m_depth = (node.Parent?.GetDepth() ?? -1) + 1;
            }

            return this;
        }

        /// <summary>
        /// Both sides are marked dirty, so the values are rebuilt on the next read.
        /// </summary>
        public void Reset()
        {
            // These -1 placeholders are never returned, because the dirty flags set below force a
            // recompute before any getter reads them.
            m_root = null;
            m_depth = -1;
            m_height = -1;
            m_subTreeSize = -1;
            m_dirty_leafWard = true;
            m_dirty_rootWard = true;
        }
    }
}
