/*
 * Represents a path as a pooled doubly linked list of PathEdge wrappers, each holding a graph edge
 * and its own list node so it can step to its neighbours. Edges are added at either end, singly or
 * by copying another path, and each addition checks through IsConnectedTo that the touching edges
 * connect, throwing otherwise. Clearing also runs when the path is despawned and returns each
 * PathEdge to the pool before emptying the list, so a spawned path starts empty. FindEdge walks
 * the list from either end to locate where a node key sits between two edges.
 */
using System;
using System.Collections.Generic;


namespace Utility.GraphSystem
{
    /// <summary>
    /// 寻路算法中使用的路径。由若干连续的路径边(主要持有边<see cref="PathEdge.Edge"/>以及前后边的指针)构成。
    /// 特殊值<see langword="null"/>作为路径边的前驱表示当前边为路径的起始边,后驱表示终止边
    /// </summary>
    public class GraphPath<TNodeKey> : Utility.PoolSystem.IPoolItem
    {
        #region static

        public static GraphPath<TNodeKey> Spawn()
            => Utility.PoolSystem.SimplePools.Spawn<GraphPath<TNodeKey>>();

        public void Despawn()
            => Utility.PoolSystem.SimplePools.Despawn(this);

        void Utility.PoolSystem.IPoolItem.OnSpawn(Utility.PoolSystem.PoolEventContext context) { }

        void Utility.PoolSystem.IPoolItem.OnDespawn(Utility.PoolSystem.PoolEventContext context)
        {
            Clear();
        }


        #endregion

        #region class

        /// <summary>
        /// <see cref="BasePathGraphEdge{TNodeKey}"/>的容器类。可复用
        /// </summary>
        public class PathEdge : Utility.PoolSystem.IPoolItem
        {
            /// <summary>
            /// Links both ways: the PathEdge keeps the list node and the node's Data points back to
            /// the PathEdge, which is what Next and Prev read.
            /// </summary>
            public static PathEdge Spawn(GraphPath<TNodeKey> path, Utility.DataStructure.BetterLinkedList<PathEdge>.Node listNode, BasePathGraphEdge<TNodeKey> edge)
            {
                PathEdge pathEdge = Utility.PoolSystem.SimplePools.Spawn<PathEdge>();
                pathEdge.Path = path;
                pathEdge.listNode = listNode;
                pathEdge.Edge = edge;
                listNode.Data = pathEdge;
                return pathEdge;
            }



            private Utility.DataStructure.BetterLinkedList<PathEdge>.Node listNode;


            /// <summary>
            /// 这条边所属的路径
            /// </summary>
            public GraphPath<TNodeKey> Path
            {
                get;
                private set;
            }

            /// <summary>
            /// 边
            /// </summary>
            public BasePathGraphEdge<TNodeKey> Edge
            {
                get;
                private set;
            }
            /// <summary>
            /// 边出发的节点的键值
            /// </summary>
            public TNodeKey From => Edge.From.Key;
            /// <summary>
            /// 边指向的节点的键值
            /// </summary>
            public TNodeKey To => Edge.To.Key;
            /// <summary>
            /// 边出发的节点
            /// </summary>
            public BasePathGraphNode<TNodeKey> Node_From => Edge.From;
            /// <summary>
            /// 边指向的节点
            /// </summary>
            public BasePathGraphNode<TNodeKey> Node_To => Edge.To;

            /// <summary>
            /// 下一条边
            /// </summary>
            public PathEdge Next => listNode.Next?.Data;
            /// <summary>
            /// 上一条边
            /// </summary>
            public PathEdge Prev => listNode.Prev?.Data;

            public override string ToString()
                => Edge.ToString();

            void Utility.PoolSystem.IPoolItem.OnSpawn(Utility.PoolSystem.PoolEventContext context) { }
            /// <summary>
            /// Dropping the list node and edge here leaves a pooled PathEdge with no link to its
            /// old list; Path itself stays until the next Spawn sets it.
            /// </summary>
            void Utility.PoolSystem.IPoolItem.OnDespawn(Utility.PoolSystem.PoolEventContext context)
            {
                listNode = null;
                Edge = null;
            }
            public void Despawn()
                => Utility.PoolSystem.SimplePools.Despawn(this);
        }

        #endregion

        #region field
        /// <summary>
        /// Owns the PathEdge wrappers: each is spawned on insert and despawned only in Clear.
        /// </summary>
        private Utility.DataStructure.BetterLinkedList<PathEdge> edges = new Utility.DataStructure.BetterLinkedList<PathEdge>();
        #endregion

        #region property
        public int EdgeCount => edges.Count;
        public IEnumerable<PathEdge> Edges => edges;
        /// <summary>
        /// 路径首边.路径为空时返回<see langword="null"/>
        /// </summary>
        public PathEdge FirstEdge => edges.First?.Data;
        /// <summary>
        /// 路径尾边.路径为空时返回<see langword="null"/>
        /// </summary>
        public PathEdge LastEdge => edges.Last?.Data;
        /// <summary>
        /// 路径首节点.路径为空时抛错
        /// </summary>
        public TNodeKey FirstNode
        {
            get
            {
                if (EdgeCount <= 0)
                    throw new Exception("The path is empty");
                // FirstNode is the From key of the first edge and LastNode the To key of the last,
                // so for a path a→b→c they are a and c.
                return FirstEdge.From;
            }
        }
        /// <summary>
        /// 路径尾节点.路径为空时抛错
        /// </summary>
        public TNodeKey LastNode
        {
            get
            {
                if (EdgeCount <= 0)
                    throw new Exception("The path is empty");
                return LastEdge.To;
            }
        }
        #endregion

        #region method
        /// <summary>
        /// 在路径的末尾连接一条新边.若路径为空则直接连接.若路径非空,尾边应和新边共有一个节点
        /// </summary>
        public void Concat(BasePathGraphEdge<TNodeKey> edge)
        {
            // An empty path accepts any edge; otherwise only the junction with the current last
            // edge is checked, and on failure nothing is added.
            if (edges.Count == 0 || LastEdge.Edge.IsConnectedTo(edge))
            {
                var node = edges.AddLast();
                PathEdge.Spawn(this, node, edge);
            }
            else
            {
                throw new Exception($"The edge {edge} is not connected to the path's end {LastEdge}");
            }
        }
        /// <summary>
        /// 在路径的首边的开始位置拼接一条新边.若路径为空则直接连接.若路径非空,首边应和新边共有一个节点
        /// </summary>
        public void ConcatFirst(BasePathGraphEdge<TNodeKey> edge)
        {
            // The new edge is the one asked about here, mirroring Concat, since it will sit before
            // the current first edge.
            if (edges.Count == 0 || edge.IsConnectedTo(FirstEdge.Edge))
            {
                var node = edges.AddFirst();
                PathEdge.Spawn(this, node, edge);
            }
            else
            {
                throw new Exception($"The edge {edge} is not connected to the path's start {FirstEdge}");
            }
        }
        /// <summary>
        /// 在路径的末尾连接一条新路径.若路径为空则直接连接.若路径非空,路径尾边应和新路径首边共有一个节点
        /// </summary>
        public void Concat(GraphPath<TNodeKey> path)
        {
            // Either path being empty skips the junction check. Edges are copied as new PathEdges
            // pointing at the same graph edges, so the source path keeps its own wrappers and
            // stays unchanged.
            if (edges.Count == 0 || path.EdgeCount == 0 || LastEdge.Edge.IsConnectedTo(path.FirstEdge.Edge))
            {
                foreach (var edge in path.edges.GetDataEnumerable())
                {
                    var node = edges.AddLast();
                    PathEdge.Spawn(this, node, edge.Edge);
                }
            }
            else
            {
                throw new Exception($"The new path's start {path.FirstEdge} is not connected to the path's end {LastEdge}");
            }
        }
        /// <summary>
        /// 在路径首边的开始位置拼接一条新路线.若路径为空则直接连接.若路径非空,新路径的尾边和路径首边应共有一个节点
        /// </summary>
        public void ConcatFirst(GraphPath<TNodeKey> path)
        {
            if (edges.Count == 0 || path.EdgeCount == 0 || path.LastEdge.Edge.IsConnectedTo(FirstEdge.Edge))
            {
                // Each edge is prepended, so the source must be walked from its last edge back to
                // its first to keep order: copying [x, y] in front of [z] prepends y to give [y,
                // z], then x to give [x, y, z].
                foreach (var edge in path.edges.GetDataEnumerable(false))
                {
                    var node = edges.AddFirst();
                    PathEdge.Spawn(this, node, edge.Edge);
                }
            }
            else
            {
                throw new Exception($"The new path's end {path.LastEdge} is not connected to the path's start {FirstEdge}");
            }
        }
        /// <summary>
        /// 清空路径
        /// </summary>
        public void Clear()
        {
            // Each wrapper is despawned before the list is cleared; the loop follows list nodes,
            // not wrappers, so a wrapper dropping its list node on despawn does not cut the walk
            // short.
            for (var node = edges.First; node != null; node = node.Next)
            {
                node.Data?.Despawn();
            }
            edges.Clear();
        }

        /// <summary>
        /// 找到一个键值为<paramref name="node"/>的结点对应的边
        /// </summary>
        /// <param name="node">要找找的结点</param>
        /// <param name="fromBeginning">要从路径首边开始搜索还是从路径尾边开始搜索</param>
        /// <param name="nextEdge">边</param>
        /// <param name="prevEdge">边的前一条边</param>
        /// <returns>是否找到</returns>
        public bool FindEdge(TNodeKey node, out PathEdge nextEdge, out PathEdge prevEdge, bool fromBeginning = true)
        {
            // Both outputs start null so a miss, including on an empty path, reports false with no
            // edges.
            prevEdge = null;
            nextEdge = null;
            if (fromBeginning)
            {
                // Forward search matches the first edge leaving the node: for a→b→c and key b,
                // nextEdge is b→c and prevEdge a→b; for key a, prevEdge stays null.
                nextEdge = FirstEdge;
                while (nextEdge != null)
                {
                    if (nextEdge.From.Equals(node))
                    {
                        prevEdge = nextEdge.Prev;
                        return true;
                    }
                    nextEdge = nextEdge.Next;
                }
            }
            else
            {
                // Backward search matches the last edge entering the node, so for key c in a→b→c
                // prevEdge is b→c and nextEdge null; in a path without cycles a key that only
                // starts the path, like a, is never matched from this side.
                prevEdge = LastEdge;
                while (prevEdge != null)
                {
                    if (prevEdge.To.Equals(node))
                    {
                        nextEdge = prevEdge.Next;
                        return true;
                    }
                    prevEdge = prevEdge.Prev;
                }
            }
            return false;
        }
        #endregion
    }
}
