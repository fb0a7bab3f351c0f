/*
 * Extension methods over tree node interfaces that measure and navigate a tree (depth, height,
 * size, root, ancestors, common ancestor), traverse it breadth-first or depth-first, and change
 * three kinds of parent: list nodes addressed by index, dictionary nodes addressed by string key,
 * and decorator nodes with a single child. Measurements first use a node's stored values
 * (ITreeNode_StructData) or its shared DataCache, and only otherwise walk the Parent and Children
 * links. Every add or remove runs a Can* check, then an Internal* change on the parent, then a
 * fixed sequence of callbacks, key or index updates and cache dirtying; destroying a removed child
 * first clears its whole subtree. Paths are child keys joined by PathSplitter and resolve through
 * dictionary nodes only. The generic overloads cast and delegate to the untyped ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TextSystem;

namespace Utility.TreeModel
{
    public static class TreeNodeUtility
    {
        /// <summary>
        /// Separator between keys in a path, so "a\b" names child "b" of child "a".
        /// </summary>
        public const char PathSplitter = '\\';
        /// <summary>
        /// Returns the number of direct children, or -1 when the node or its Children collection is
        /// null, so IsLeaf and HasChild can tell a missing collection from an empty one.
        /// </summary>
        public static int GetCount(this ITreeNode node)
        {
            return node?.Children?.Count ?? -1;
        }
        /// <summary>
        /// Depth counts edges up to the root: the root is 0, its child 1, and null is -1. Nodes
        /// that store their structure or share a DataCache answer from there; otherwise the loop
        /// starts at -1 and adds one per node on the parent chain, so a node with a parent and a
        /// grandparent gets 2.
        /// </summary>
        public static int GetDepth(this ITreeNode node)
        {
            if (node == null)
            {
                return -1;
            }
            switch (node)
            {
                case ITreeNode_StructData structData: return structData.Depth;
                case ITreeNode_DataCache dataCache: return dataCache.DataCache.GetDepth(node);
            }
            int depth = -1;
            for (var p = node; p != null; p = p.Parent)
            {
                ++depth;
            }
            return depth;
        }
        /// <summary>
        /// Height counts edges down to the deepest leaf: a leaf is 0 and null is -1. In the walk,
        /// height starts at -1 so a node with no non-null children ends at 0; children of heights 0
        /// and 1 give max 1, plus 1, so 2. The recursion goes as deep as the subtree.
        /// </summary>
        public static int GetHeight(this ITreeNode node)
        {
            if (node == null)
            {
                return -1;
            }
            switch (node)
            {
                case ITreeNode_StructData structData: return structData.Height;
                case ITreeNode_DataCache dataCache: return dataCache.DataCache.GetHeight(node);
            }
            int height = -1;
            if (node.Children != null)
            {
                foreach (var c in node.Children)
                {
                    if (c != null)
                    {
                        height = Math.Max(height, c.GetHeight());
                    }
                }
            }
            return height + 1;
        }
        /// <summary>
        /// Counts the node plus all non-null descendants, so a leaf gives 1, null gives -1, and a
        /// root with two leaf children gives 1+1+1 = 3. Stored or cached values are returned as
        /// they are, so their owners must keep them current.
        /// </summary>
        public static int GetSubTreeSize(this ITreeNode node)
        {
            if (node == null)
            {
                return -1;
            }
            switch (node)
            {
                case ITreeNode_StructData structData: return structData.SubTreeSize;
                case ITreeNode_DataCache dataCache: return dataCache.DataCache.GetSubTreeSize(node);
            }
            int size = 0;
            if (node.Children != null)
            {
                foreach (var c in node.Children)
                {
                    if (c != null)
                    {
                        size += c.GetSubTreeSize();
                    }
                }
            }
            return size + 1;
        }
        public static bool IsLeaf(this ITreeNode node)
        {
            // A node with no children counts as a leaf, also when its Children is null (count -1).
            // A null node is never a leaf.
            return node != null && node.GetCount() <= 0;
        }
        /// <summary>
        /// Any non-null node without a parent counts as a root, including a detached node.
        /// </summary>
        public static bool IsRoot(this ITreeNode node)
        {
            return node != null && node.Parent == null;
        }
        public static bool HasParent(this ITreeNode node)
        {
            return node?.Parent != null;
        }
        /// <summary>
        /// Unlike IsLeaf, a null Children collection (count -1) and an empty one both give false
        /// here.
        /// </summary>
        public static bool HasChild(this ITreeNode node)
        {
            return node != null && node.GetCount() > 0;
        }
        /// <summary>
        /// Two nodes share a tree when their roots are the same object; a null root gives false, so
        /// two null nodes are not in the same tree. Each call resolves both roots.
        /// </summary>
        public static bool IsInSameTree(this ITreeNode node, ITreeNode target)
        {
            var nodeRoot = node.GetRoot();
            var targetRoot = target.GetRoot();
            return nodeRoot != null && nodeRoot == targetRoot;
        }
        /// <summary>
        /// A node is not its own sibling, and two parentless nodes are not siblings, because the
        /// shared parent must be non-null.
        /// </summary>
        public static bool IsSibling(this ITreeNode node, ITreeNode target)
        {
            if (node == null || target == null || target == node)
            {
                return false;
            }
            return node.Parent != null && node.Parent == target.Parent;
        }
        public static bool IsParentOf(this ITreeNode node, ITreeNode target)
        {
            return node != null && target != null && target.Parent == node;
        }

        public static bool IsChildOf(this ITreeNode node, ITreeNode target)
        {
            return node != null && target != null && node.Parent == target;
        }

        /// <summary>
        /// Checks that node lies on target's parent chain: after confirming a shared root, target
        /// is lifted by the depth difference. If node is the deeper one the difference is negative,
        /// GetAncestor gives null and the result is false; a node is not its own ancestor. Example:
        /// node at depth 1 and target at depth 3, so target is lifted 2 steps and must land on
        /// node.
        /// </summary>
        public static bool IsAncestorOf(this ITreeNode node, ITreeNode target)
        {
            if (target == node || !node.IsInSameTree(target))
            {
                return false;
            }
            int stepsToAncestor = target.GetDepth() - node.GetDepth();
            return target.GetAncestor(stepsToAncestor) == node;
        }

        /// <summary>
        /// Same test as IsAncestorOf with the arguments swapped; a null target gives false.
        /// </summary>
        public static bool IsDescendantOf(this ITreeNode node, ITreeNode target)
        {
            return target != null && target.IsAncestorOf(node);
        }

        /// <summary>
        /// True when either node lies on the other's parent chain or both are the same node: the
        /// deeper one is lifted to the shallower one's depth and compared. Equal depths lift by 0,
        /// so only identical nodes match. No same-tree check is needed, because nodes from
        /// different trees never share an ancestor.
        /// </summary>
        public static bool HaveAncestralRelationWith(this ITreeNode node, ITreeNode target)
        {
            if (node == null || target == null)
            {
                return false;
            }
            int nodeDepth = node.GetDepth();
            int targetDepth = target.GetDepth();
            if (nodeDepth > targetDepth)
            {
                return node.GetAncestor(nodeDepth - targetDepth) == target;
            }
            else
            {
                return target.GetAncestor(targetDepth - nodeDepth) == node;
            }
        }
        /// <summary>
        /// Uses the stored or cached root when the node provides one; otherwise follows Parent
        /// until it is null. A detached node is its own root.
        /// </summary>
        public static ITreeNode GetRoot(this ITreeNode node)
        {
            if (node == null)
            {
                return null;
            }
            switch (node)
            {
                case ITreeNode_StructData structData: return structData.Root;
                case ITreeNode_DataCache dataCache: return dataCache.DataCache.GetRoot(node);
            }
            var result = node;
            while (result.Parent != null)
            {
                result = result.Parent;
            }
            return result;
        }
        /// <summary>
        /// This and the other generic overloads cast the untyped result; the cast throws if the
        /// tree holds a node that is not of the requested type.
        /// </summary>
        public static TAncestor GetRoot<TAncestor>(this ITreeNode_Parent<TAncestor> node) where TAncestor : class, ITreeNode_Parent<TAncestor>
        {
            return (TAncestor)GetRoot((ITreeNode)node);
        }
        public static ITreeNode GetParent(this ITreeNode node)
        {
            return node?.Parent;
        }
        public static TParent GetParent<TParent>(this ITreeNode_Parent<TParent> node) where TParent : class, ITreeNode
        {
            return (TParent)GetParent((ITreeNode)node);
        }
        /// <summary>
        /// Walks up Parent steps times: 0 returns the node itself (even null), a negative count
        /// returns null, and climbing past the root returns null. For a node at depth 2, steps 2
        /// gives the root and steps 3 gives null.
        /// </summary>
        public static ITreeNode GetAncestor(this ITreeNode node, int steps)
        {
            if (steps < 0)
            {
                return null;
            }
            if (steps == 0)
            {
                return node;
            }
            var result = node;
            for (int i = 0; i < steps; ++i)
            {
                if (result == null)
                {
                    return null;
                }
                result = result.Parent;
            }
            return result;
        }
        public static TAncestor GetAncestor<TAncestor>(this ITreeNode_Parent<TAncestor> node, int steps)
            where TAncestor : class, ITreeNode_Parent<TAncestor>
        {
            return (TAncestor)GetAncestor((ITreeNode)node, steps);
        }

        /// <summary>
        /// Finds the direct child of ancestor whose subtree holds node, by lifting node to one
        /// level below ancestor. Example: node at depth 3 and ancestor at depth 1 gives 3-1-1 = 1
        /// step, the parent at depth 2, whose parent must be ancestor. When node is ancestor
        /// itself, is shallower, or sits on another branch, the result is null.
        /// </summary>
        public static ITreeNode GetTopChildOfAncestor(this ITreeNode node, ITreeNode ancestor)
        {
            if (!node.IsInSameTree(ancestor))
            {
                return null;
            }
            int flatStepsToAncestor = node.GetDepth() - ancestor.GetDepth() - 1;
            var result = node.GetAncestor(flatStepsToAncestor);
            if (result?.Parent != ancestor)
            {
                return null;
            }
            return result;
        }
        public static TAncestor GetTopChildOfAncestor<TAncestor>(this ITreeNode_Parent<TAncestor> node, ITreeNode ancestor)
            where TAncestor : class, ITreeNode_Parent<TAncestor>
        {
            return (TAncestor)GetTopChildOfAncestor((ITreeNode)node, ancestor);
        }

        /// <summary>
        /// Returns the lowest common ancestor. The deeper node is lifted to the other's depth; on
        /// the shallower side the step count is negative, GetAncestor returns null and ?? keeps the
        /// node. Then both climb one level at a time until they meet. Example: node at depth 3 and
        /// target at depth 1 means node is lifted 2 steps, then both climb, at worst up to the
        /// shared root that IsInSameTree confirmed.
        /// </summary>
        public static ITreeNode GetPivotNodeTo(this ITreeNode node, ITreeNode target)
        {
            if (!node.IsInSameTree(target))
            {
                return null;
            }
            int nodeDepth = node.GetDepth();
            int targetDepth = target.GetDepth();
            var result = node.GetAncestor(nodeDepth - targetDepth) ?? node;
            var resultTarget = target.GetAncestor(targetDepth - nodeDepth) ?? target;
            while (result != null)
            {
                if (result == resultTarget)
                {
                    return result;
                }
                result = result.Parent;
                resultTarget = resultTarget.Parent;
            }
            return null;
        }
        public static TNode GetPivotNodeTo<TNode>(this ITreeNode_Parent<TNode> node, ITreeNode target)
            where TNode : class, ITreeNode_Parent<TNode>
        {
            return (TNode)GetPivotNodeTo((ITreeNode)node, target);
        }

        /// <summary>
        /// Fills result with the chain from node up to ancestor, both included, node first. result
        /// is cleared at the start and again when ancestor is not on the chain, so the caller gets
        /// either the full path or an empty list. The same node passed twice gives a one-element
        /// list.
        /// </summary>
        public static void CollectNodesToAncestor(this ITreeNode node, ITreeNode ancestor, IList<ITreeNode> result)
        {
            result.Clear();
            if (node == null || ancestor == null)
            {
                return;
            }
            ITreeNode c = node;
            while (c != null)
            {
                result.Add(c);
                if (c == ancestor)
                {
                    return;
                }
                c = c.Parent;
            }
            result.Clear();
        }

        /// <summary>
        /// Same walk as the untyped version but climbs through the generic GetParent, so each node
        /// on the way must be a TAncestor or the cast throws.
        /// </summary>
        public static void CollectNodesToAncestor<TAncestor>(this ITreeNode_Parent<TAncestor> node, ITreeNode ancestor, IList<TAncestor> result)
            where TAncestor : class, ITreeNode_Parent<TAncestor>
        {
            result.Clear();
            if (node == null || ancestor == null)
            {
                return;
            }
            var current = node;
            while (current != null)
            {
                result.Add((TAncestor)current);
                if (current == ancestor)
                {
                    return;
                }
                current = current.GetParent();
            }
            result.Clear();
        }

        /// <summary>
        /// Builds the path from node down to descendant, node first: it climbs from descendant,
        /// adding each node, and reverses the list once node is reached. If node is not descendant
        /// or one of its ancestors, the list ends up empty. Example: root -&gt; A -&gt; B collects
        /// [B, A, root], then reverses to [root, A, B].
        /// </summary>
        public static void CollectNodesToDescendant(this ITreeNode node, ITreeNode descendant, IList<ITreeNode> result)
        {
            result.Clear();
            if (node == null || descendant == null)
            {
                return;
            }
            var current = descendant;
            while (current != null)
            {
                result.Add(current);
                if (current == node)
                {
                    result.DoReverse();
                    return;
                }
                current = current.Parent;
            }
            result.Clear();
        }
        /// <summary>
        /// Typed form of the walk above; each node on the chain is cast to TDescendant as it is
        /// added.
        /// </summary>
        public static void CollectNodesToDescendant<TDescendant>(this ITreeNode_Child<TDescendant> node, ITreeNode descendant, IList<TDescendant> result) 
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            result.Clear();
            if (node == null || descendant == null)
            {
                return;
            }
            var current = descendant;
            while (current != null)
            {
                result.Add((TDescendant)current);
                if (current == node)
                {
                    result.DoReverse();
                    return;
                }
                current = current.Parent;
            }
            result.Clear();
        }

        /// <summary>
        /// A null node or a null Children collection yields an empty sequence, not null, so callers
        /// can enumerate without checks.
        /// </summary>
        public static IEnumerable<ITreeNode> EnumChildNodes(this ITreeNode node)
        {
            return node?.Children ?? Empty<ITreeNode>.Array;
        }

        /// <summary>
        /// Lazy: the children are read and cast only when the caller enumerates, not when the
        /// method is called.
        /// </summary>
        public static IEnumerable<TChild> EnumChildNodes<TChild>(this ITreeNode_Child<TChild> node)
            where TChild : class, ITreeNode
        {
            if (node?.Children != null)
            {
                foreach (var child in node.Children)
                {
                    yield return (TChild)child;
                }
            }
        }

        public static void CollectChildNodes(this ITreeNode node, ICollection<ITreeNode> result)
        {
            result.AddRangeOrNull(node?.Children);
        }

        /// <summary>
        /// Appends each child, cast to TChild, without clearing result; a null node or null
        /// Children adds nothing.
        /// </summary>
        public static void CollectChildNodes<TChild>(this ITreeNode_Child<TChild> node, ICollection<TChild> result)
            where TChild : class, ITreeNode
        {
            if (node?.Children != null)
            {
                foreach (var child in node.Children)
                {
                    result.Add((TChild)child);
                }
            }
        }
        /// <summary>
        /// Yields nodes in level order: the start node, then all depth-1 nodes, and so on, with
        /// siblings in collection order. A node's children are queued before the node is yielded,
        /// and null entries are dropped when dequeued. As this is an iterator, the using block
        /// around the pooled queue ends only when enumeration finishes or the enumerator is
        /// disposed.
        /// </summary>
        public static IEnumerable<ITreeNode> EnumNodes_BFS(this ITreeNode node)
        {
            using (var queue = Buffers.SpawnQueue<ITreeNode>())
            {
                queue.Enqueue(node);
                while (queue.Count > 0)
                {
                    var n = queue.Dequeue();
                    if (n != null)
                    {
                        if (n.Children != null)
                        {
                            foreach (var c in n.Children)
                            {
                                queue.Enqueue(c);
                            }
                        }
                        yield return n;
                    }
                }
            }
        }

        /// <summary>
        /// Same breadth-first order; the queue holds untyped nodes and each is cast to TDescendant
        /// only when yielded.
        /// </summary>
        public static IEnumerable<TDescendant> EnumNodes_BFS<TDescendant>(this ITreeNode_Child<TDescendant> node)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            using (var queue = Buffers.SpawnQueue<ITreeNode>())
            {
                queue.Enqueue(node);
                while (queue.Count > 0)
                {
                    var n = queue.Dequeue();
                    if (n != null)
                    {
                        if (n.Children != null)
                        {
                            foreach (var c in n.Children)
                            {
                                queue.Enqueue(c);
                            }
                        }
                        yield return (TDescendant)n;
                    }
                }
            }
        }

        /// <summary>
        /// Eager breadth-first collection, appended to result without clearing it; unlike the
        /// enumerator, null children are filtered before being queued, and each node is added
        /// before its children are queued.
        /// </summary>
        public static void CollectNodes_BFS(this ITreeNode node, ICollection<ITreeNode> result)
        {
            using (var queue = Buffers.SpawnQueue<ITreeNode>())
            {
                queue.Enqueue(node);
                while (queue.Count > 0)
                {
                    var n = queue.Dequeue();
                    if (n != null)
                    {
                        result.Add(n);
                        if (n.Children != null)
                        {
                            foreach (var c in n.Children)
                            {
                                if (c != null)
                                {
                                    queue.Enqueue(c);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Typed eager version: the start node and each child are cast to TDescendant when queued,
        /// so a child of another type throws before it is reached.
        /// </summary>
        public static void CollectNodes_BFS<TDescendant>(this ITreeNode_Child<TDescendant> node, ICollection<TDescendant> result)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            using (var queue = Buffers.SpawnQueue<TDescendant>())
            {
                queue.Enqueue((TDescendant)node);
                while (queue.Count > 0)
                {
                    var n = queue.Dequeue();
                    if (n != null)
                    {
                        result.Add(n);
                        if (n.Children != null)
                        {
                            foreach (var c in n.Children)
                            {
                                if (c != null)
                                {
                                    queue.Enqueue((TDescendant)c);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields in pre-order: a node, then each child's whole subtree in collection order,
        /// skipping nulls. Each depth level adds one nested iterator, so an item at depth d below
        /// the start passes through d+1 yield returns before reaching the caller.
        /// </summary>
        public static IEnumerable<ITreeNode> EnumNodes_DFS(this ITreeNode node)
        {
            IEnumerable<ITreeNode> FuncWithoutAlloc(ITreeNode n)
            {
                if (n == null)
                {
                    yield break;
                }
                yield return n;
                if (n.Children != null)
                {
                    foreach (var c in n.Children)
                    {
                        foreach (var d in FuncWithoutAlloc(c))
                        {
                            yield return d;
                        }
                    }
                }
            }
            return FuncWithoutAlloc(node);
        }

        /// <summary>
        /// Typed pre-order; each child is cast to TDescendant before its subtree is entered.
        /// </summary>
        public static IEnumerable<TDescendant> EnumNodes_DFS<TDescendant>(this ITreeNode_Child<TDescendant> node)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            IEnumerable<TDescendant> FuncWithoutAlloc(TDescendant n)
            {
                if (n == null)
                {
                    yield break;
                }
                yield return n;
                if (n.Children != null)
                {
                    foreach (var c in n.Children)
                    {
                        foreach (var d in FuncWithoutAlloc((TDescendant)c))
                        {
                            yield return d;
                        }
                    }
                }
            }
            return FuncWithoutAlloc((TDescendant)node);
        }

        /// <summary>
        /// Eager pre-order collection appended to result without clearing; the recursion is as deep
        /// as the subtree is high.
        /// </summary>
        public static void CollectNodes_DFS(this ITreeNode node, ICollection<ITreeNode> result)
        {
            void Collect(ITreeNode n)
            {
                if (n == null)
                {
                    return;
                }
                result.Add(n);
                if (n.Children != null)
                {
                    foreach (var c in n.Children)
                    {
                        Collect(c);
                    }
                }
            }
            Collect(node);
        }

        /// <summary>
        /// Typed eager pre-order; each node is cast on add.
        /// </summary>
        public static void CollectNodes_DFS<TDescendant>(this ITreeNode_Child<TDescendant> node, ICollection<TDescendant> result)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            void Collect(ITreeNode n)
            {
                if (n == null)
                {
                    return;
                }
                result.Add((TDescendant)n);
                if (n.Children != null)
                {
                    foreach (var c in n.Children)
                    {
                        Collect(c);
                    }
                }
            }
            Collect(node);
        }

        /// <summary>
        /// Yields the leaves under node in level order. A non-leaf has a positive child count, so
        /// its Children is non-null when enumerated; null children are skipped after dequeuing. A
        /// childless start node yields itself.
        /// </summary>
        public static IEnumerable<ITreeNode> EnumLeafNodes(this ITreeNode node)
        {
            using (var queue = Buffers.SpawnQueue<ITreeNode>())
            {
                queue.Enqueue(node);
                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    if (current != null)
                    {
                        if (current.IsLeaf())
                        {
                            yield return current;
                        }
                        else
                        {
                            foreach (var child in current.Children)
                            {
                                queue.Enqueue(child);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Typed leaf enumeration; children are cast to TDescendant when queued.
        /// </summary>
        public static IEnumerable<TDescendant> EnumLeafNodes<TDescendant>(this ITreeNode_Child<TDescendant> node)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            using (var queue = Buffers.SpawnQueue<TDescendant>())
            {
                queue.Enqueue((TDescendant)node);
                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    if (current != null)
                    {
                        if (current.IsLeaf())
                        {
                            yield return current;
                        }
                        else
                        {
                            foreach (var child in current.Children)
                            {
                                queue.Enqueue((TDescendant)child);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first collection of leaves in left-to-right order, appended to result; null
        /// children are skipped before recursing. A start node without children is added as its own
        /// leaf.
        /// </summary>
        public static void CollectLeafNodes(this ITreeNode node, ICollection<ITreeNode> result)
        {
            void Collect(ITreeNode n)
            {
                if (n.IsLeaf()) 
                {
                    result.Add(n);
                    return;
                }
                foreach (var c in n.Children)
                {
                    if (c != null)
                    {
                        Collect(c);
                    }
                }
            }
            Collect(node);
        }

        /// <summary>
        /// Typed leaf collection; each leaf is cast to TDescendant when added.
        /// </summary>
        public static void CollectLeafNodes<TDescendant>(this ITreeNode_Child<TDescendant> node, ICollection<TDescendant> result)
            where TDescendant : class, ITreeNode_Child<TDescendant>
        {
            void Collect(ITreeNode n)
            {
                if (n.IsLeaf())
                {
                    result.Add((TDescendant)n);
                    return;
                }
                foreach (var c in n.Children)
                {
                    if (c != null)
                    {
                        Collect(c);
                    }
                }
            }
            Collect(node);
        }
        /// <summary>
        /// Renders the subtree with one line per node, each level indented one step deeper than its
        /// parent; nodeToString defaults to ToString, and null children print as "null". Example:
        /// root with children A and B gives "root", then "A" and "B" one step in.
        /// </summary>
        public static string GetStructureString(this ITreeNode node, Func<ITreeNode, string> nodeToString = null)
        {
            using (var builder = TextBuilder.Spawn())
            {
                void AppendNodeInfo(ITreeNode n)
                {
                    if (n == null)
                    {
                        builder.AppendLine("null");
                        return;
                    }
                    builder.AppendLine(nodeToString == null ? n.ToString() : nodeToString(n));
                    // The indent scope covers only the child lines, so each recursion level adds
                    // one step that ends when the scope is disposed.
                    using (builder.IndentScope(1))
                    {
                        if (n.Children != null)
                        {
                            foreach (var c in n.Children)
                            {
                                AppendNodeInfo(c);
                            }
                            return;
                        }
                    }
                }
                AppendNodeInfo(node);
                return builder.ToString();
            }
        }


        /// <summary>
        /// Throws when node is null, when child already has a parent, or when child is the root of
        /// node's own tree, since adding it would put the tree inside itself. A null child passes,
        /// so each caller decides how to treat null.
        /// </summary>
        private static void AssertCanAdd<TChild>(ITreeNode node, TChild child) where TChild : class, ITreeNode
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            if (child.HasParent())
            {
                throw new Exception($"{nameof(child)} already has parent");
            }
            if (node.GetRoot() == child)
            {
                throw new Exception($"{nameof(child)} is root of this node");
            }
        }

        /// <summary>
        /// Detaches node by dispatching on its parent's kind to the matching RemoveChild and
        /// returning its result; a parent of any other kind throws NotSupportedException. A
        /// parentless node counts as removed and returns true; with isDestroy its subtree is
        /// removed and destroyed, then the node gets OnDestroy. A null node returns false.
        /// </summary>
        public static bool RemoveSelf(this ITreeNode node, bool isDestroy)
        {
            if (node == null)
            {
                return false;
            }
            var parent = node.GetParent();
            if (parent != null)
            {
                switch (parent)
                {
                    case ITreeNode_List list: return list.RemoveChild(node, isDestroy);
                    case ITreeNode_Dict dict: return dict.RemoveChild(node, isDestroy);
                    case ITreeNode_Decorator decorator: return decorator.RemoveChild(isDestroy);
                }
                throw new NotSupportedException();
            }
            else
            {
                if (isDestroy)
                {
                    RemoveAllChild(node, true);
                    (node as ITreeNode_Callbacks)?.OnDestroy();
                }
                return true;
            }
        }

        /// <summary> 若不有效,且<paramref name="isDestroy"/>,<see cref="ITreeNode_Callbacks.OnDestroy"/> </summary>
        public static void RemoveAllChild(this ITreeNode node, bool isDestroy)
        {
            // Dispatches on the node's kind; a node that is neither list, dictionary nor decorator
            // is left unchanged.
            switch (node)
            {
                case null: return;

                case ITreeNode_List listNode:
                    ListRemoveAllChild(listNode, isDestroy);
                    return;

                case ITreeNode_Dict dictNode:
                    DictRemoveAllChild(dictNode, isDestroy);
                    return;

                case ITreeNode_Decorator decoNode:
                    decoNode.RemoveChild(isDestroy);
                    return;
            }
        }
        /// <summary>
        /// Extension form of the node's own factory; the created node is not added to any tree.
        /// </summary>
        public static TNode CreateNode<TNode>(this ITreeNode_CreateNode<TNode> node) where TNode : class, ITreeNode
        {
            return node.CreateNode();
        }

        #region Transfer
        /// <summary>
        /// Copies data from node into target through a pooled TreeClipboard: ReadNode captures the
        /// source, then the write matches target's children by index. The clipboard is disposed
        /// when the using block ends; a null node or target does nothing.
        /// </summary>
        public static void TransferByIndex_DataOnly<TNode>(this ITreeNode_TransferData node, TNode target)
            where TNode : class, ITreeNode_ReadOnlyList<TNode>, ITreeNode_TransferData
        {
            if (node == null || target == null)
            {
                return;
            }
            using (var clipboard = SimplePools.Spawn<TreeClipboard>())
            {
                clipboard.ReadNode<ITreeNode_TransferData>(node);
                clipboard.WriteNodeByIndex_DataOnly(target);
            }
        }
        /// <summary>
        /// Like the data-only index transfer, but target must also be able to create list children,
        /// and isOverride is passed to the write.
        /// </summary>
        public static void TransferByIndex<TNode>(this ITreeNode_TransferData node, TNode target, bool isOverride)
            where TNode : class, ITreeNode_List<TNode>, ITreeNode_TransferData, ITreeNode_CreatorList<TNode>
        {
            if (node == null || target == null)
            {
                return;
            }
            using (var clipboard = SimplePools.Spawn<TreeClipboard>())
            {
                clipboard.ReadNode<ITreeNode_TransferData>(node);
                clipboard.WriteNodeByIndex(target, isOverride);
            }
        }
        /// <summary>
        /// Key-matched data transfer through the clipboard; target needs only read-only dictionary
        /// access.
        /// </summary>
        public static void TransferByKey_DataOnly<TNode>(this ITreeNode_TransferData node, TNode target)
            where TNode : class, ITreeNode_ReadOnlyDict<TNode>, ITreeNode_TransferData
        {
            if (node == null || target == null)
            {
                return;
            }
            using (var clipboard = SimplePools.Spawn<TreeClipboard>())
            {
                clipboard.ReadNode<ITreeNode_TransferData>(node);
                clipboard.WriteNodeByKey_DataOnly(target);
            }
        }
        /// <summary>
        /// Key-matched transfer into a target that can create dictionary children; isOverride is
        /// passed to the write.
        /// </summary>
        public static void TransferByKey<TNode>(this ITreeNode_TransferData node, TNode target, bool isOverride)
            where TNode : class, ITreeNode_Dict<TNode>, ITreeNode_TransferData, ITreeNode_CreatorDict<TNode>
        {
            if (node == null || target == null)
            {
                return;
            }
            using (var clipboard = SimplePools.Spawn<TreeClipboard>())
            {
                clipboard.ReadNode<ITreeNode_TransferData>(node);
                clipboard.WriteNodeByKey(target, isOverride);
            }
        }
        #endregion

        #region Decorator
        public static ITreeNode GetChild(this ITreeNode_ReadOnlyDecorator node)
        {
            return node.Child;
        }

        public static TChild GetChild<TChild>(this ITreeNode_ReadOnlyDecorator<TChild> node)
            where TChild : class, ITreeNode
        {
            return (TChild)node.Child;
        }

        /// <summary>
        /// Runs after the child has left the decorator: the child gets OnRemoved, then the parent
        /// gets OnRemoveChild, then the child's parent link is cleared, and cache dirtying comes
        /// last, once the links are final. A null child does nothing.
        /// </summary>
        private static void OnDecoratorRemoveChild(ITreeNode_Decorator node, ITreeNode child)
        {
            if (child != null)
            {
                (child as ITreeNode_Callbacks)?.OnRemoved(node);
                (node as ITreeNode_Callbacks)?.OnRemoveChild(child);
                (child as ITreeNode_Callbacks)?.SetParent(null);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// Removes the single child if the decorator allows it: the internal slot is cleared first,
        /// then the callbacks run, and only then, with isDestroy, the child's subtree is removed
        /// and destroyed before the child's own OnDestroy, so OnDestroy sees a detached, childless
        /// node. Returns false when there is no child or removal is refused.
        /// </summary>
        public static bool RemoveChild(this ITreeNode_Decorator node, bool isDestroy)
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            var child = node.GetChild();
            if (child != null)
            {
                if (node.CanRemoveChild(child))
                {
                    node.InternalRemove();
                    OnDecoratorRemoveChild(node, child);
                    if (isDestroy)
                    {
                        RemoveAllChild(child, true);
                        (child as ITreeNode_Callbacks)?.OnDestroy();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The order is the reverse of removal: the parent link is set first, so OnAddChild and
        /// OnAdded already see an attached child; cache dirtying comes last.
        /// </summary>
        private static void OnDecoratorAddChild<TChild>(ITreeNode_Decorator<TChild> node, TChild child)
            where TChild : class, ITreeNode
        {
            if (child != null)
            {
                (child as ITreeNode_Callbacks)?.SetParent(node);
                (node as ITreeNode_Callbacks)?.OnAddChild(child);
                (child as ITreeNode_Callbacks)?.OnAdded(node);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// A decorator holds at most one child, so adding while one exists throws instead of
        /// replacing it; SetChild is the replacing form. A null child throws after AssertCanAdd,
        /// and a refused CanAddChild returns false with nothing changed.
        /// </summary>
        public static bool AddChild<TChild>(this ITreeNode_Decorator<TChild> node, TChild child)
            where TChild : class, ITreeNode
        {
            AssertCanAdd(node, child);
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            if (node.GetChild() != null)
            {
                throw new Exception("Already has child");
            }
            if (node.CanAddChild(child))
            {
                node.InternalAdd(child);
                OnDecoratorAddChild(node, child);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Replaces the child: the same object, including both null, returns true at once. The old
        /// child is removed, and destroyed with isDestroy, before the new one is added; if that
        /// removal is refused, false is returned and nothing is added. A null child only clears the
        /// slot. If AddChild then refuses, the old child stays removed.
        /// </summary>
        public static bool SetChild<TChild>(this ITreeNode_Decorator<TChild> node, TChild child, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            var old = node.GetChild();
            if (old == child)
            {
                return true;
            }
            AssertCanAdd(node, child);
            if (old != null && !node.RemoveChild(isDestroy))
            {
                return false;
            }
            if (child == null)
            {
                return true;
            }
            return node.AddChild(child);
        }
        /// <summary>
        /// Creates a node with the decorator's factory and adds it; if the add is refused, the new
        /// node gets OnDestroy and null is returned.
        /// </summary>
        public static TChild AddNewChild<TChild>(this ITreeNode_CreatorDecorator<TChild> node)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.AddChild(result))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }
        /// <summary>
        /// Like AddNewChild but goes through SetChild, so an existing child is removed first, and
        /// destroyed when isDestroy is true.
        /// </summary>
        public static TChild SetNewChild<TChild>(this ITreeNode_CreatorDecorator<TChild> node, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.SetChild(result, isDestroy))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }
        #endregion

        #region Dict
        /// <summary>
        /// Returns child's key only when node is its direct parent, else null. A child that exposes
        /// its own Key answers directly; otherwise the keys are scanned one by one until one maps
        /// to the same object.
        /// </summary>
        public static string GetKeyOf(this ITreeNode_ReadOnlyDict node, ITreeNode child)
        {
            if (node.IsParentOf(child))
            {
                if (child is ITreeNode_Key keyNode)
                {
                    return keyNode.Key;
                }
                foreach (var key in node.Keys)
                {
                    if (child == node.GetChild(key))
                    {
                        return key;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// When the parent is not a dictionary node the cast gives null, and GetKeyOf then returns
        /// null because IsParentOf on a null node is false.
        /// </summary>
        public static string GetKey(this ITreeNode node)
        {
            return (node.GetParent() as ITreeNode_ReadOnlyDict).GetKeyOf(node);
        }

        /// <summary>
        /// A null node, or a null, empty or whitespace key, gives null without asking the node.
        /// </summary>
        public static ITreeNode GetChild(this ITreeNode_ReadOnlyDict node, string key)
        {
            if (node != null && KeyIsValid(key))
            {
                return node.InternalGetChild(key);
            }
            return null;
        }

        public static TChild GetChild<TChild>(this ITreeNode_ReadOnlyDict<TChild> node, string key) where TChild : class, ITreeNode
        {
            if (node != null && KeyIsValid(key))
            {
                return (TChild)node.InternalGetChild(key);
            }
            return null;
        }

        /// <summary>
        /// Looks key up in the parent dictionary; the result is null when there is no such parent
        /// or key, and also when key names the node itself, since a node is not its own sibling.
        /// </summary>
        public static ITreeNode GetSibling(this ITreeNode_Key node, string key)
        {
            var result = (node?.GetParent() as ITreeNode_ReadOnlyDict)?.GetChild(key);
            return result == node ? null : result;
        }

        public static ITreeNode GetSibling<TParent>(this ITreeNode_Parent<TParent> node, string key)
            where TParent : class, ITreeNode_ReadOnlyDict
        {
            // A node without a parent gives null, because GetChild accepts a null dictionary and
            // returns null.
            var result = node?.GetParent<TParent>().GetChild(key);
            return result == node ? null : result;
        }

        /// <summary>
        /// Follows path one key at a time from node. The empty string returns node itself, and a
        /// path that splits into no segments gives null. Every node reached, the last included,
        /// must be a dictionary node, or the result is null. Example: "a\b" returns child "b" of
        /// child "a" when both exist as dictionary nodes.
        /// </summary>
        public static ITreeNode GetDescendant(this ITreeNode_ReadOnlyDict node, string path)
        {
            if (node == null)
            {
                return null;
            }
            if (path == "")
            {
                return node;
            }
            using (var buffer = Buffers.SpawnList<string>())
            {
                SplitPath(path, buffer);
                if (buffer.Count == 0)
                {
                    return null;
                }
                var result = node;
                for (int i = 0; i < buffer.Count; i++)
                {
                    result = result.GetChild(buffer[i]) as ITreeNode_ReadOnlyDict;
                    if (result == null)
                    {
                        return null;
                    }
                }
                return result;
            }
        }

        public static TDescendant GetDescendant<TDescendant>(this ITreeNode_ReadOnlyDict<TDescendant> node, string path) 
            where TDescendant : class, ITreeNode_Child<TDescendant>, ITreeNode
        {
            return (TDescendant)GetDescendant((ITreeNode_ReadOnlyDict)node, path);
        }

        /// <summary>
        /// Goes as far along path as existing children allow. A null, empty or whitespace path
        /// returns node as it is. A missing key returns the last node reached, and a child that is
        /// not a dictionary is returned at once even when segments remain. Example: for "a\b\c"
        /// where "a" exists but "b" does not, the result is "a".
        /// </summary>
        public static ITreeNode GetDeepestExistDescendant(this ITreeNode_ReadOnlyDict node, string path)
        {
            if (path.IsNullOrWhiteSpace())
            {
                return node;
            }
            if (node == null)
            {
                return null;
            }
            using (var buffer = Buffers.SpawnList<string>())
            {
                SplitPath(path, buffer);
                var result = node;
                for (int i = 0; i < buffer.Count; i++)
                {
                    var child = result.GetChild(buffer[i]);
                    switch (child)
                    {
                        case null: return result;
                        case ITreeNode_ReadOnlyDict nodeChild: result = nodeChild; continue;
                        default: return child;
                    }
                }
                return result;
            }
        }

        public static TDescendant GetDeepestExistDescendant<TDescendant>(this ITreeNode_ReadOnlyDict<TDescendant> node, string path) 
            where TDescendant : class, ITreeNode, ITreeNode_Child<TDescendant>
        {
            return (TDescendant)GetDeepestExistDescendant((ITreeNode_ReadOnlyDict)node, path);
        }

        /// <summary>
        /// Finds the ancestor from which path leads back to node: the path's segment count gives
        /// the number of steps to climb, and the ancestor is kept only if following path down from
        /// it reaches node again. Example: "a\b" climbs 2 steps and checks that the grandparent's
        /// "a\b" is node. A null path gives depth -1, so GetAncestor returns null and so does this.
        /// </summary>
        public static ITreeNode_ReadOnlyDict GetPathOriginAncestor(this ITreeNode_Key node, string path)
        {
            int depth = GetPathDepth(path);
            var result = node.GetAncestor(depth) as ITreeNode_ReadOnlyDict;
            return result != null && result.GetDescendant(path) == node ? result : null;
        }

        /// <summary>
        /// Typed version through the typed GetAncestor; a missing ancestor gives null too, because
        /// GetDescendant returns null for a null node.
        /// </summary>
        public static TAncestor GetPathOriginAncestor<TAncestor>(this ITreeNode_Parent<TAncestor> node, string path) 
            where TAncestor : class, ITreeNode_Parent<TAncestor>, ITreeNode_ReadOnlyDict
        {
            int depth = GetPathDepth(path);
            var result = node.GetAncestor<TAncestor>(depth);
            return result.GetDescendant(path) == node ? result : null;
        }

        /// <summary>
        /// Joins two paths with one splitter, dropping a side that is null, empty or whitespace:
        /// ("a", "b") gives "a\b" and ("", "b") gives "b".
        /// </summary>
        public static string CombinePath(string p0, string p1)
        {
            if (p0.IsNullOrWhiteSpace())
            {
                return p1;
            }
            if (p1.IsNullOrWhiteSpace())
            {
                return p0;
            }
            return p0 + PathSplitter + p1;
        }
        /// <summary>
        /// Joins every part as given, without dropping empty ones, so ("a", "", "b") gives "a", two
        /// adjacent splitters, then "b".
        /// </summary>
        public static string CombinePath(params string[] paths)
        {
            return string.Join(PathSplitter.ToString(), paths);
        }

        /// <summary> 父节点路径 </summary>
        public static string ToParentPath(string path)
        {
            // Drops the last segment: "a\b\c" gives "a\b", a single segment gives "", and null
            // stays null.
            if (path == null)
            {
                return null;
            }
            if (path.IsNullOrWhiteSpace())
            {
                return "";
            }
            int lastSplitter = path.LastIndexOf(PathSplitter);
            if (lastSplitter < 0)
            {
                return "";
            }
            return path.Substring(0, lastSplitter);
        }

        /// <summary> 拆分路径 </summary>
        public static void SplitPath(string path, IList<string> segments)
        {
            // Callers in this class pass a freshly spawned pooled list as segments.
            path.Split(PathSplitter, segments);
        }

        /// <summary> 路径深度,""=0 null=-1 </summary>
        public static int GetPathDepth(string path)
        {
            switch (path)
            {
                case null: return -1;
                case "": return 0;
            }
            // Counts splitters plus one, so "a\b\c" has depth 3; a whitespace-only path is not
            // special-cased and counts as 1.
            return path.CountChar(PathSplitter) + 1;
        }
        /// <summary>
        /// A key is usable only when it is not null, empty or whitespace; GetChild rejects other
        /// keys before reaching the node.
        /// </summary>
        public static bool KeyIsValid(string key)
        {
            return key.NotNullOrWhiteSpace();
        }
        public static bool KeyIsValid(this ITreeNode_Key node)
        {
            return KeyIsValid(node?.Key);
        }

        /// <summary>
        /// Same test as ContainsKey below; both report false for an invalid key.
        /// </summary>
        public static bool ContainsChild(this ITreeNode_ReadOnlyDict node, string key)
        {
            return node.GetChild(key) != null;
        }

        /// <summary> 获取 <paramref name="descendent"/>的路径,若不是直接近亲则返回null </summary>
        public static string GetPathToDescendant(this ITreeNode_ReadOnlyDict node, ITreeNode_Key descendent)
        {
            if (node == null)
            {
                return null;
            }
            // The node compared with itself gives the empty path; this comparison comes before the
            // null check on descendent.
            if (node == (ITreeNode_ReadOnlyDict)descendent)
            {
                return "";
            }
            if (descendent == null)
            {
                return null;
            }
            // The buffer holds node first and descendent last; fewer than two entries means
            // descendent is not below node.
            using (var buffer = Buffers.SpawnList<ITreeNode>())
            {
                ((ITreeNode)node).CollectNodesToDescendant(descendent, buffer);
                if (buffer.Count <= 1)
                {
                    return null;
                }
                using (var builder = TextBuilder.Spawn())
                {
                    // Entry 0 is node itself and adds no key; each later node must be a keyed node
                    // with a valid key, or the path is null. Example: node -> A (key "x") -> B
                    // (key "y") gives "x\y".
                    for (int i = 1; i < buffer.Count; i++)
                    {
                        var keyNode = (ITreeNode_Key)buffer[i];
                        if (!keyNode.KeyIsValid())
                        {
                            return null;
                        }
                        builder.Append(keyNode.Key);
                        if (i != buffer.Count - 1)
                        {
                            builder.Append(PathSplitter);
                        }
                    }
                    return builder.ToString();
                }
            }
        }

        /// <summary> 获取 <paramref name="node"/>对于<paramref name="ancestor"/>的路径,若<paramref name="node"/>不是直接晚辈则返回null </summary>
        public static string GetPathFromAncestor(this ITreeNode_Key node, ITreeNode_ReadOnlyDict ancestor)
        {
            // A null ancestor gives null; otherwise this is GetPathToDescendant seen from the
            // ancestor side.
            if (ancestor == null)
            {
                return null;
            }
            return ancestor.GetPathToDescendant(node);
        }
        public static bool ContainsKey(ITreeNode_ReadOnlyDict node, string key)
        {
            return node.GetChild(key) != null;
        }

        /// <summary>
        /// Removal callbacks in order: child OnRemoved, parent OnRemoveChild, then the child's key
        /// is cleared before its parent link, and cache dirtying comes last.
        /// </summary>
        private static void OnDictRemoveChild(ITreeNode_Dict node, ITreeNode child)
        {
            if (child != null)
            {
                (child as ITreeNode_Callbacks)?.OnRemoved(node);
                (node as ITreeNode_Callbacks)?.OnRemoveChild(child);
                (child as ITreeNode_KeySet)?.SetKey(null);
                (child as ITreeNode_Callbacks)?.SetParent(null);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// Returns false when no child exists under key or the node refuses the removal. With
        /// isDestroy, the subtree is destroyed before the child's own OnDestroy.
        /// </summary>
        public static bool RemoveChild(this ITreeNode_Dict node, string key, bool isDestroy)
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            var child = node.GetChild(key);
            // A null or invalid key finds no child, so false is returned without asking
            // CanRemoveChild.
            if (child != null && node.CanRemoveChild(child, key))
            {
                // The entry leaves the dictionary before any callback runs, so the callbacks
                // already see the new contents.
                node.InternalRemove(key);
                OnDictRemoveChild(node, child);
                if (isDestroy)
                {
                    RemoveAllChild(child, true);
                    (child as ITreeNode_Callbacks)?.OnDestroy();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes by the child's own key after confirming node is its direct parent; a foreign or
        /// null child gives false.
        /// </summary>
        public static bool RemoveChild(this ITreeNode_Dict node, ITreeNode child, bool isDestroy)
        {
            if (!node.IsParentOf(child))
            {
                return false;
            }
            return node.RemoveChild(child.GetKey(), isDestroy);
        }
        /// <summary> 若不有效,且<paramref name="isDestroy"/>,<see cref="ITreeNode_Callbacks.OnDestroy"/> </summary>
        public static void DictRemoveAllChild(this ITreeNode_Dict node, bool isDestroy)
        {
            // Keys are copied into a pooled list first because each removal changes node.Keys
            // while they are walked. A child whose removal is refused stays in place.
            if (node == null)
            {
                return;
            }
            using (var buffer = Buffers.SpawnList(node.Keys))
            {
                foreach (var key in buffer)
                {
                    node.RemoveChild(key, isDestroy);
                }
                return;
            }
        }

        /// <summary>
        /// Key and parent link are set before OnAddChild and OnAdded, so both callbacks see a fully
        /// attached child; cache dirtying comes last.
        /// </summary>
        private static void OnDictAddChild<TChild>(ITreeNode_Dict<TChild> node, TChild child, string key)
            where TChild : class, ITreeNode
        {
            if (child != null)
            {
                (child as ITreeNode_KeySet)?.SetKey(key);
                (child as ITreeNode_Callbacks)?.SetParent(node);
                (node as ITreeNode_Callbacks)?.OnAddChild(child);
                (child as ITreeNode_Callbacks)?.OnAdded(node);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// Adding under an existing key throws instead of replacing; SetChild is the replacing
        /// form. A null child throws, and a refused CanAddChild returns false with nothing changed.
        /// </summary>
        public static bool AddChild<TChild>(this ITreeNode_Dict<TChild> node, string key, TChild child)
            where TChild : class, ITreeNode
        {
            AssertCanAdd(node, child);
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            if (node.ContainsChild(key))
            {
                throw new Exception("Repeated key: " + key);
            }
            if (node.CanAddChild(child, key))
            {
                node.InternalAdd(key, child);
                OnDictAddChild(node, child, key);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same replace rules as the decorator's SetChild, per key: the same object (or both null)
        /// returns true, the old child is removed first, a refused removal returns false, and a
        /// null child leaves the key empty.
        /// </summary>
        public static bool SetChild<TChild>(this ITreeNode_Dict<TChild> node, string key, TChild child, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            var old = node.GetChild(key);
            if (old == child)
            {
                return true;
            }
            AssertCanAdd(node, child);
            if (old != null && !node.RemoveChild(key, isDestroy))
            {
                return false;
            }
            if (child == null)
            {
                return true;
            }
            return node.AddChild(key, child);
        }
        /// <summary>
        /// Creates through the node's factory and adds under key; a refused add gives the new node
        /// OnDestroy and returns null, while an occupied key throws from AddChild.
        /// </summary>
        public static TChild AddNewChild<TChild>(this ITreeNode_CreatorDict<TChild> node, string key)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.AddChild(key, result))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }
        /// <summary>
        /// Like AddNewChild but replaces any child under key, destroying it when isDestroy is true.
        /// </summary>
        public static TChild SetNewChild<TChild>(this ITreeNode_CreatorDict<TChild> node, string key, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.SetChild(key, result, isDestroy))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }
        /// <summary>
        /// Returns the child already under key, or creates one there; a null node gives null.
        /// </summary>
        public static TChild GetOrAddNewChild<TChild>(this ITreeNode_CreatorDict<TChild> node, string key)
            where TChild : class, ITreeNode
        {
            if (node != null)
            {
                var existing = node.GetChild(key);
                if (existing != null)
                {
                    return existing;
                }
                return node.AddNewChild(key);
            }
            return null;
        }
        /// <param name="path"> ""=获取自己,null=获取null </param>
        public static TNode GetOrAddNewDescendant<TNode>(this ITreeNode_CreatorDict<TNode> node, string path)
            where TNode : class, ITreeNode_CreatorDict<TNode>
        {
            // "" returns node itself cast to TNode, and a null path gives null.
            if (path == "")
            {
                return node as TNode;
            }
            if (node == null || path == null)
            {
                return null;
            }
            using (var buffer = Buffers.SpawnList<string>())
            {
                SplitPath(path, buffer);
                if (buffer.Count == 0)
                {
                    return null;
                }
                // Each segment is fetched or created in turn, so "a\b" on an empty node creates
                // "a" and then "b" under it. If a step gives null, later steps get a null node and
                // return null, so the whole result is null.
                var result = node;
                for (int i = 0; i < buffer.Count; i++)
                {
                    var key = buffer[i];
                    result = (result as ITreeNode_CreatorDict<TNode>).GetOrAddNewChild(key);
                }
                return result as TNode;
            }
        }


        #endregion Dict

        #region List
        /// <summary>
        /// Returns -1 unless node is child's direct parent; a child with its own Index answers
        /// directly, otherwise the children are compared one by one.
        /// </summary>
        public static int GetIndexOf(this ITreeNode_ReadOnlyList node, ITreeNode child)
        {
            if (node.IsParentOf(child))
            {
                if (child is ITreeNode_Index indexNode)
                {
                    return indexNode.Index;
                }
                int count = node.GetCount();
                for (int i = 0; i < count; i++)
                {
                    if (node.GetChild(i) == child)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// A parent that is not a list makes GetIndexOf run on null, which gives -1.
        /// </summary>
        public static int GetIndex(this ITreeNode node)
        {
            return (node.GetParent() as ITreeNode_ReadOnlyList).GetIndexOf(node);
        }

        /// <summary>
        /// Range checking of index is left to InternalGetChild.
        /// </summary>
        public static ITreeNode GetChild(this ITreeNode_ReadOnlyList node, int index)
        {
            return node.InternalGetChild(index);
        }

        public static TChild GetChild<TChild>(this ITreeNode_ReadOnlyList<TChild> node, int index) where TChild : class, ITreeNode
        {
            return (TChild)node.InternalGetChild(index);
        }

        /// <summary>
        /// Same removal order as for dictionaries, with the child's index set to -1 where a key
        /// would be cleared.
        /// </summary>
        private static void OnListRemoveChild(ITreeNode_List node, ITreeNode child)
        {
            if (child != null)
            {
                (child as ITreeNode_Callbacks)?.OnRemoved(node);
                (node as ITreeNode_Callbacks)?.OnRemoveChild(child);
                (child as ITreeNode_IndexSet)?.SetIndex(-1);
                (child as ITreeNode_Callbacks)?.SetParent(null);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// Empties the slot at index but keeps it, so later children keep their indices and none
        /// are renumbered. An empty slot or a refused removal gives false.
        /// </summary>
        public static bool SetChildNull(this ITreeNode_List node, int index, bool isDestroy)
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            var child = node.GetChild(index);
            if (child != null)
            {
                if (node.CanRemoveChild(child, index))
                {
                    node.InternalSetChildNull(index);
                    OnListRemoveChild(node, child);
                    if (isDestroy)
                    {
                        RemoveAllChild(child, true);
                        (child as ITreeNode_Callbacks)?.OnDestroy();
                    }
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Finds the slot through the child's index; a null child or a child of another parent
        /// gives false.
        /// </summary>
        public static bool SetChildNull(this ITreeNode_List node, ITreeNode child, bool isDestroy)
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            if (child != null && child.IsChildOf(node))
            {
                int index = child.GetIndex();
                return node.SetChildNull(index, isDestroy);
            }
            return false;
        }

        /// <summary>
        /// An out-of-range index returns false. An empty slot is removed without asking
        /// CanRemoveChild, and the callback and destroy steps then do nothing for null. Afterwards
        /// every later child's stored index is rewritten. Example: removing index 1 of [A,B,C,D]
        /// leaves [A,C,D] with C set to 1 and D to 2.
        /// </summary>
        public static bool RemoveChild(this ITreeNode_List node, int index, bool isDestroy)
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            if (index < 0 || index >= node.GetCount())
            {
                return false;
            }
            var child = node.GetChild(index);
            if (child == null || node.CanRemoveChild(child, index))
            {
                node.InternalRemove(index);
                // The count is read after the removal, so the loop covers exactly the children
                // that moved down.
                int length = node.GetCount();
                for (int i = index; i < length; i++)
                {
                    (node.GetChild(i) as ITreeNode_IndexSet)?.SetIndex(i);
                }
                OnListRemoveChild(node, child);
                if (isDestroy)
                {
                    RemoveAllChild(child, true);
                    (child as ITreeNode_Callbacks)?.OnDestroy();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes a direct child's slot, shifting later children down; anything else gives false.
        /// </summary>
        public static bool RemoveChild(this ITreeNode_List node, ITreeNode child, bool isDestroy)
        {
            if (!node.IsParentOf(child))
            {
                return false;
            }
            return node.RemoveChild(child.GetIndex(), isDestroy);
        }
        /// <summary> 若不有效,且<paramref name="isDestroy"/>,<see cref="ITreeNode_Callbacks.OnDestroy"/> </summary>
        public static void ListRemoveAllChild(this ITreeNode_List node, bool isDestroy)
        {
            // Children are removed from the end so that no remaining child has to be renumbered
            // after each removal. Each slot is tried once, so a refused child stays.
            for (int index = node.GetCount() - 1; index >= 0; index--)
            {
                node.RemoveChild(index, isDestroy);
            }
        }

        /// <summary>
        /// Index and parent link are set before the callbacks, so OnAddChild and OnAdded see the
        /// final position.
        /// </summary>
        private static void OnListAddChild<TChild>(ITreeNode_List<TChild> node, TChild child, int index)
            where TChild : class, ITreeNode
        {
            if (child != null)
            {
                (child as ITreeNode_IndexSet)?.SetIndex(index);
                (child as ITreeNode_Callbacks)?.SetParent(node);
                (node as ITreeNode_Callbacks)?.OnAddChild(child);
                (child as ITreeNode_Callbacks)?.OnAdded(node);
                (node as ITreeNode_DataCache)?.DataCache?.SetDirtyLeafWard(node);
                (child as ITreeNode_DataCache)?.DataCache?.SetDirtyRootWard(child);
            }
        }
        /// <summary>
        /// Always appends: the new child's index is the count before the add, so in a list of 3 it
        /// gets index 3. A null child throws; a refused CanAddChild returns false.
        /// </summary>
        public static bool AddChild<TChild>(this ITreeNode_List<TChild> node, TChild child)
            where TChild : class, ITreeNode
        {
            AssertCanAdd<TChild>(node, child);
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }
            int index = node.GetCount();
            if (node.CanAddChild(child, index))
            {
                node.InternalAdd(child);
                OnListAddChild(node, child, index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Puts child into the slot at index, replacing rather than shifting: a negative index
        /// throws and the same object returns true. An existing child is emptied out through
        /// SetChildNull (destroyed with isDestroy), and a refused removal gives false. Unlike
        /// AddChild, a null child is allowed and leaves the slot empty.
        /// </summary>
        public static bool SetChild<TChild>(this ITreeNode_List<TChild> node, TChild child, int index, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            node = node ?? throw new ArgumentNullException(nameof(node));
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            var old = node.GetChild(index);
            if (old == child)
            {
                return true;
            }
            AssertCanAdd<TChild>(node, child);
            if (old != null && !node.SetChildNull(index, isDestroy))
            {
                return false;
            }
            if (child == null)
            {
                return true;
            }
            if (node.CanAddChild(child, index))
            {
                node.InternalSet(child, index);
                OnListAddChild(node, child, index);
                return true;
            }
            return false;
        }
        /// <summary>
        /// For an index inside the list, later children shift by one and get new indices: inserting
        /// X at 1 into [A,B,C] gives [A,X,B,C] with B at 2 and C at 3. An index at or past the end
        /// goes through SetChild with its default isDestroy.
        /// </summary>
        public static bool InsertChild<TChild>(this ITreeNode_List<TChild> node, TChild child, int index)
            where TChild : class, ITreeNode
        {
            AssertCanAdd<TChild>(node, child);
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            if (index >= node.GetCount())
            {
                return node.SetChild(child, index);
            }
            if (node.CanAddChild(child, index))
            {
                node.InternalInsert(child, index);
                // The count is read after the insert; renumbering starts at index + 1 because the
                // new child gets its index in OnListAddChild.
                int length = node.GetCount();
                for (int i = index + 1; i < length; i++)
                {
                    (node.GetChild(i) as ITreeNode_IndexSet)?.SetIndex(i);
                }
                OnListAddChild(node, child, index);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Appends a newly created child; a refused add gives it OnDestroy and returns null.
        /// </summary>
        public static TChild AddNewChild<TChild>(this ITreeNode_CreatorList<TChild> node)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.AddChild(result))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }

        /// <summary>
        /// Puts a new child at index through SetChild, so the current occupant is emptied out and
        /// destroyed when isDestroy is true; on refusal the new node gets OnDestroy and null is
        /// returned.
        /// </summary>
        public static TChild SetNewChild<TChild>(this ITreeNode_CreatorList<TChild> node, int index, bool isDestroy = true)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.SetChild(result, index, isDestroy))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }

        /// <summary>
        /// Inserts a newly created child, shifting later ones; on refusal it gets OnDestroy and
        /// null is returned.
        /// </summary>
        public static TChild InsertNewChild<TChild>(this ITreeNode_CreatorList<TChild> node, int index)
            where TChild : class, ITreeNode
        {
            var result = node.CreateNode();
            if (node.InsertChild(result, index))
            {
                return result;
            }
            (result as ITreeNode_Callbacks)?.OnDestroy();
            return null;
        }
        /// <summary>
        /// Returns the child in the slot at index, or fills the slot with a new node through
        /// SetNewChild; a null node gives null.
        /// </summary>
        public static TChild GetOrAddNewChild<TChild>(this ITreeNode_CreatorList<TChild> node, int index)
            where TChild : class, ITreeNode
        {
            if (node != null)
            {
                var existing = node.GetChild(index);
                if (existing != null)
                {
                    return existing;
                }
                return node.SetNewChild(index);
            }
            return null;
        }
        #endregion
    }

}
