using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.TreeModel
{
    /// <summary>
    /// The tree is held flattened in pre-order: root, then each child followed by its own subtree.
    /// Root R with children A (which has child A1) and B gives R(depth 0), A(1), A1(2), B(1).
    /// </summary>
    public class TreeClipboard : DisposablePoolItem
    {
        private readonly List<NodeData> m_items = new List<NodeData>();

        /// <summary>
        /// Items come out of NodeDataList as copies, so readers cannot change the stored entries.
        /// </summary>
        public struct NodeData // 应保证为结构体
        {
            public int depth;
            public int index;
            public string key;
            public object data;
        }

        public static TreeClipboard Spawn()
        {
            return SimplePools.Spawn<TreeClipboard>();
        }

        #region Read

        public IReadOnlyList<NodeData> NodeDataList => m_items;

        public bool IsEmpty => m_items.Count == 0;
        public int NodeCount => m_items.Count;

        /// <summary>
        /// 尝试获取根节点 data，如无则返回 null
        /// </summary>
        public object TryGetRootData()
        {
            // Item 0 is always the root, because ReadNode adds it first.
            if (m_items.TryGet(0, out var item))
            {
                return item.data;
            }

            return null;
        }

        public T TryGetRootData<T>()
        {
            var root = TryGetRootData();
            // This returns default both for an empty clipboard and for data that is null or
            // another type. The out overload at least reports whether a matching value was found.
            if (root is T ret)
            {
                return ret;
            }

            return default;
        }

        public bool TryGetRootData<T>(out T data)
        {
            data = default;
            
            var root = TryGetRootData();
            if (root is T ret)
            {
                data = ret;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 读取结构树剪贴板
        /// </summary>
        public void ReadNode<TNode>(TNode root) where TNode : class, ITreeNode_TransferData
        {
            // Clearing first means a null root leaves the clipboard empty rather than holding
            // older data.
            Clear();
            if (root == null)
            {
                return;
            }

            ReadNode(root, 0);
        }

        private void ReadNode<TNode>(TNode n, int depth) where TNode : class, ITreeNode_TransferData
        {
            var data = new NodeData
            {
                depth = depth,
                index = n.GetIndex(),
                key = n.GetKey(),
                data = n.ToData(),
            };
                
            m_items.Add(data);

            foreach (var child in n.Children)
            {
                // Null children are skipped, so they leave no item behind.
                if (child != null)
                {
                    // Every child must also be a TNode, or the cast throws.
                    ReadNode((TNode) child, depth + 1);
                }
            }
        }

        #endregion

        #region Write

        /// <summary>
        /// This pairs items with existing children in order, without checking depth or index, and
        /// never adds nodes. It returns false only for an empty clipboard.
        /// </summary>
        public bool WriteNodeByIndex_DataOnly<TNode>(TNode node) where TNode : class, ITreeNode_ReadOnlyList<TNode>, ITreeNode_TransferData
        {
            if (m_items.Count == 0)
            {
                return false;
            }
            
            var endIndex = WriteNodeByIndex_DataOnlyInternal(node, 0);
            // Leftover items mean the target had fewer nodes than were copied. This throws after
            // the earlier nodes were already overwritten.
            if (endIndex != m_items.Count)
            {
                throw new Exception($"Part of list is invalid, start at {endIndex}");
            }
            return true;
        }

        private int WriteNodeByIndex_DataOnlyInternal<TNode>(TNode n, int cachedIndex) where TNode : class, ITreeNode_ReadOnlyList<TNode>, ITreeNode_TransferData
        {
            var item = m_items[cachedIndex];
            n.FromData(item.data, item.key, true);

            var nextNodeIndex = cachedIndex + 1;
            
            // 直接遍历
            // 不考虑结点内数据变化，所以 Data.Depth 不需要更新
            var count = n.GetCount();
            // The loop stops when items run out, so any extra children in the target keep their
            // data. Null slots are skipped, as ReadNode skips them.
            for (var i = 0; i < count && nextNodeIndex < m_items.Count; i++)
            {
                var child = n.GetChild(i);
                if (child != null)
                {
                    nextNodeIndex = WriteNodeByIndex_DataOnlyInternal(child, nextNodeIndex);
                }
            }

            return nextNodeIndex;
        }

        /// <summary>
        /// Each item is written into the child at its stored index, which CreateNode adds when the
        /// slot is empty; with isOverride, children that no item names are removed.
        /// </summary>
        public bool WriteNodeByIndex<TNode>(TNode node, bool isOverride) where TNode : class, ITreeNode_List<TNode>, ITreeNode_TransferData, ITreeNode_CreatorList<TNode>
        {
            if (m_items.Count == 0)
            {
                return false;
            }
            
            var endIndex = WriteNodeByIndexInternal(node, 0, isOverride);
            if (endIndex != m_items.Count)
            {
                throw new Exception($"Part of list is invalid, start at {endIndex}");
            }
            return true;
        }

        private int WriteNodeByIndexInternal<TNode>(TNode n, int cachedIndex, bool isOverride) where TNode : class, ITreeNode_List<TNode>, ITreeNode_TransferData, ITreeNode_CreatorList<TNode>
        {
            var item = m_items[cachedIndex];
            n.FromData(item.data, item.key, isOverride);

            var nextNodeIndex = cachedIndex + 1;
            using (var written = Buffers.SpawnSet<int>())
            {
                // The children of this item are the items that follow one level deeper. If none is
                // found, no children are visited, and with isOverride all existing children are
                // removed.
                while (TreeUtility.TryGetDepthData(m_items, nextNodeIndex, item.depth + 1, out var childData))
                {
                    written.Add(childData.index);
                    nextNodeIndex = WriteNodeByIndexInternal(n.GetOrAddNewChild(childData.index), nextNodeIndex, isOverride);
                }
                // 删除多余的
                if (isOverride)
                {
                    // Slots are cleared rather than removed, so the written children keep their
                    // indices; empty slots at the end are trimmed.
                    for (var j = n.GetCount() - 1; j >= 0; j--)
                    {
                        if (!written.Contains(j))
                        {
                            n.SetChildNull(j, true);
                        }
                    }
                }
            }

            return nextNodeIndex;
        }

        public bool WriteNodeByKey_DataOnly<TNode>(TNode node) where TNode : class, ITreeNode_ReadOnlyDict<TNode>, ITreeNode_TransferData
        {
            if (m_items.Count == 0)
            {
                return false;
            }
            
            var endIndex = WriteNodeByKeyInternal_DataOnly(node, 0);
            if (endIndex != m_items.Count)
            {
                throw new Exception($"Part of list is invalid, start at {endIndex}");
            }
            return true;
        }

        private int WriteNodeByKeyInternal_DataOnly<TNode>(TNode n, int cachedIndex) where TNode : class, ITreeNode_ReadOnlyDict<TNode>, ITreeNode_TransferData
        {
            var item = m_items[cachedIndex];
            n.FromData(item.data, item.key, true);

            var nextNodeIndex = cachedIndex + 1;
            
            // 直接遍历
            // 不考虑结点内数据变化，所以 Data.Depth 不需要更新
            // Pairing follows the dictionary's enumeration order; keys are not compared. The loop
            // stops when items run out, so any extra children in the target keep their data.
            foreach (var child in n.Children)
            {
                if (nextNodeIndex >= m_items.Count)
                {
                    break;
                }
                nextNodeIndex = WriteNodeByKeyInternal_DataOnly((TNode) child, nextNodeIndex);
            }

            return nextNodeIndex;
        }

        public bool WriteNodeByKey<TNode>(TNode node, bool isOverride) where TNode : class, ITreeNode_Dict<TNode>, ITreeNode_TransferData, ITreeNode_CreatorDict<TNode>
        {
            if (m_items.Count == 0)
            {
                return false;
            }
            
            var endIndex = WriteNodeByKeyInternal(node, 0, isOverride);
            if (endIndex != m_items.Count)
            {
                throw new Exception($"Part of list is invalid, start at {endIndex}");
            }
            return true;
        }

        private int WriteNodeByKeyInternal<TNode>(TNode n, int cachedIndex, bool isOverride) where TNode : class, ITreeNode_Dict<TNode>, ITreeNode_TransferData, ITreeNode_CreatorDict<TNode>
        {
            var item = m_items[cachedIndex];
            n.FromData(item.data, item.key, isOverride);

            var nextNodeIndex = cachedIndex + 1;
            // When no item follows one level deeper, children are neither written nor removed.
            if (!TreeUtility.TryGetDepthData(m_items, nextNodeIndex, item.depth + 1, out var childData))
            {
                return nextNodeIndex; // 是否真的存在下一个节点不重要，为非法数据时跳过
            }

            using (var keys = Buffers.SpawnSet<string>())
            {
                do
                {
                    keys.Add(childData.key);
                    // A key the node lacks gets a new child from CreateNode.
                    nextNodeIndex = WriteNodeByKeyInternal(n.GetOrAddNewChild(childData.key), nextNodeIndex, isOverride);
                }
                while (TreeUtility.TryGetDepthData(m_items, nextNodeIndex, item.depth + 1, out childData));

                if (isOverride)
                {
                    // Keys are copied before removing, because each removal changes the key
                    // collection.
                    using (var oldKeys = Buffers.SpawnList(n.Keys))
                    {
                        foreach (var key in oldKeys)
                        {
                            if (!keys.Contains(key))
                            {
                                n.RemoveChild(key, true);
                            }
                        }
                    }
                }
            }
            
            return nextNodeIndex;
        }

        #endregion
        
        public void Clear()
        {
            m_items.Clear();
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            
            // Despawned clipboards go back to the pool empty.
            Clear();
        }
    }
}
