/*
 * Finds routes through a directed weighted path graph and writes them into GraphPath objects.
 * Subclasses decide which edges and nodes may be entered and supply the A* heuristic, and a cheap
 * existence test can end a search early. Both searches record, for each reached node, the edge
 * that reached it, then walk those edges back from the target and prepend them to the path. The
 * many public overloads only resolve keys through the graph's KeyNodeDict, choose whether the
 * caller supplies or receives the path, and for waypoint lists run one search per consecutive
 * pair. GraphPathfinder fills the abstract checks from optional delegates.
 */
using System;
using System.Collections.Generic;
using Utility.DataStructure;

namespace Utility.GraphSystem
{
    /// <summary>
    /// 寻路器基类
    /// </summary>
    public abstract class BaseGraphPathfinder<TNodeKey>
    {
        /// <summary>
        /// 计算从节点<paramref name="from"/>到节点<paramref name="to"/>的预估的权值(A*算法中的H值).
        /// 要求h不大于上界.为了提高A*算法的性能,点到点的h最好单调
        /// </summary>
        public abstract float GetHeuristic(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to);
        /// <summary>
        /// 判断寻路者是否能通过节点<paramref name="node"/>
        /// </summary>
        public abstract bool CanPassNode(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> node);
        /// <summary>
        /// 判断寻路者是否能通过边<paramref name="edge"/>
        /// </summary>
        public abstract bool CanPassEdge(BasePathGraph<TNodeKey> graph, BasePathGraphEdge<TNodeKey> edge);

        #region virtual
        /// <summary>
        /// 快速判断从结点<paramref name="from"/>到节点<paramref name="to"/>之间是否路径存在.若路径可能存在,返回<see langword="true"/>;
        /// 若路径一定不存在,返回<see langword="false"/>
        /// </summary>
        public virtual bool FastPathExistenceTest(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
            => !graph.PartitionValid || graph.IsInSamePartition(from, to);
        /// <summary>
        /// 查询边<paramref name="edge"/>通过的花费
        /// </summary>
        public virtual float GetEdgeCost(BasePathGraphEdge<TNodeKey> edge)
            => edge.Cost;
        /// <summary>
        /// 执行寻路开始前的预处理
        /// </summary>
        protected virtual void OnPathfindStart() { }
        /// <summary>
        /// 执行寻路结束后的处理
        /// </summary>
        protected virtual void OnPathfindEnd() { }
        #endregion

        #region internal


        //bfs寻路初版实现,解决使用不可行边切断的路径问题
        protected bool InternalBFSPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            // OnPathfindStart and OnPathfindEnd are paired on both return paths, the early exit
            // below included.
            OnPathfindStart(); //执行预处理,将会计算复杂度为O(1)的路径存在性测试

            //判断路径是否不存在,如果不存在就直接返回
            // from == to counts as found with no edges added, so the path stays empty.
            var exists = FastPathExistenceTest(graph, from, to);
            // By default FastPathExistenceTest returns true when the graph's partition data is not
            // valid, so only a valid partition separating the two nodes stops the search here.
            if (!exists || from == to)
            {
                OnPathfindEnd();
                return exists;
            }

            //存储等待查询的边,查询到的节点的前驱边的字典
            var queue = Buffers.SpawnQueue<BasePathGraphEdge<TNodeKey>>();
            // nodeFromEdgeDict doubles as the visited set: a node gets its entry when first
            // enqueued, so each node keeps the first edge found, the one with fewest edges from
            // the start.
            var nodeFromEdgeDict = Buffers.SpawnDict<BasePathGraphNode<TNodeKey>, BasePathGraphEdge<TNodeKey>>();
            //功能:将结点node的出边进行入队处理
            void EnqueueNeighbors(BasePathGraphNode<TNodeKey> node)
            {
                foreach (var edge in node.EdgesOut)
                {
                    //边是否可行,边指向的节点是否可行。
                    //边是有向的,不能使用edge.AnotherNode
                    if (CanPassEdge(graph, edge) && CanPassNode(graph, edge.To) && !nodeFromEdgeDict.ContainsKey(edge.To))
                    {
                        queue.Enqueue(edge);
                        nodeFromEdgeDict.Add(edge.To, edge);
                    }
                }
            }
            //功能:构造并返回从起点到终点的路径
            void ConstructPath()
            {
                // A null path still runs the search, so the call then only answers whether a route
                // exists.
                if (path != null)
                {
                    var node = to;
                    //循环执行path.ConcatFirst(nodeFromEdgeDict[node]),node = nodeFromEdgeDict[node].From直到
                    //回到起点为止
                    while (node != from)
                    {
                        // Each step prepends the edge that reached node and moves to that edge's
                        // From; for start s with edges s→a and a→t, it prepends a→t then s→a,
                        // giving s→a→t.
                        var edge = nodeFromEdgeDict[node];
                        path.ConcatFirst(edge);
                        node = edge.From;
                    }
                }
            }
            bool result = false; //是否找到了路径的标记
            // Only the start's out-edges are queued at first; the start itself is not given an
            // entry in nodeFromEdgeDict up front.
            EnqueueNeighbors(from);  //将出发节点处理
            while (queue.Count > 0)
            {
                // The goal test is made when an edge is dequeued, not when it is enqueued.
                var edge = queue.Dequeue();
                //两个不可能性剪枝之后还是没找到终点则继续
                if (edge.To == to)
                {
                    result = true;
                    ConstructPath();
                    break;
                }
                else
                {
                    //所有可以通行的边和结点都已经经入队处理,并生成了边到节点的映射
                    EnqueueNeighbors(edge.To);
                }
            }
            //清理路径寻找过程中使用的容器
            queue.Dispose();
            // The pooled queue and dictionary are released whether or not the target was reached.
            nodeFromEdgeDict.Dispose();
            OnPathfindEnd();
            // True only when an edge into the target was dequeued; an emptied queue means every
            // reachable passable node was tried.
            return result;
        }


        //A*寻路实现
        protected bool InternalAStarPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            OnPathfindStart(); //执行预处理,将会计算复杂度为O(1)的路径存在性测试

            //判断路径是否不存在,如果不存在就直接返回
            var exists = FastPathExistenceTest(graph, from, to);
            if (!exists || from == to)
            {
                OnPathfindEnd();
                return exists;
            }

            //存储等待查询的边,查询到的节点的前驱边的字典
            var queue = SortedLinkedList<float, BasePathGraphEdge<TNodeKey>>.Spawn();
            var nodeFromEdgeDict = Buffers.SpawnDict<BasePathGraphNode<TNodeKey>, BasePathGraphEdge<TNodeKey>>();
            var nodeCostDict = Buffers.SpawnDict<BasePathGraphNode<TNodeKey>, float>();
            //功能:将结点node的出边进行入队处理
            void EnqueueNeighbors(BasePathGraphNode<TNodeKey> node)
            {
                foreach (var edge in node.EdgesOut)
                {
                    //边是否可行,边指向的节点是否可行。
                    //边是有向的,不能使用edge.AnotherNode
                    if (CanPassEdge(graph, edge) && CanPassNode(graph, edge.To))
                    {
                        // Cost goes through the virtual GetEdgeCost, so a subclass can reweight
                        // edges without changing the graph.
                        float edgeCost = GetEdgeCost(edge);
                        // Negative-cost edges are never followed, which keeps accumulated costs
                        // from falling along a path.
                        if (edgeCost >= 0)
                        {
                            // This is the G value, the cost so far. The heuristic
                            // is added only to the queue priority. Example: G 3 plus an edge cost
                            // of 2 gives 5.
                            float costSoFar = nodeCostDict[node] + edgeCost;
                            // A node is updated when unseen or when this route is strictly
                            // cheaper; an equal cost keeps the earlier edge.
                            var anotherNode = edge.To;
                            //如果没有访问过或者求得的权值更优,则更新
                            if (!nodeFromEdgeDict.ContainsKey(anotherNode) || costSoFar < nodeCostDict[anotherNode])
                            {
                                // The heuristic is measured from the reached node to the target,
                                // so G 5 and H 4 queue the edge under key 9.
                                float heuristic = GetHeuristic(graph, anotherNode, to);
                                // A node whose cost improves is added again, so older entries for
                                // it may stay queued and later be expanded using its best recorded
                                // cost.
                                queue.Add(costSoFar + heuristic, edge);

                                nodeFromEdgeDict[anotherNode] = edge;
                                nodeCostDict[anotherNode] = costSoFar;
                            }
                        }
                    }
                }
            }
            //功能:构造并返回从起点到终点的路径
            void ConstructPath()
            {
                if (path != null)
                {
                    var node = to;
                    //循环执行path.ConcatFirst(nodeFromEdgeDict[node]),node = nodeFromEdgeDict[node].From直到
                    //回到起点为止
                    while (node != from)
                    {
                        var edge = nodeFromEdgeDict[node];
                        path.ConcatFirst(edge);
                        node = edge.From;
                    }
                }
            }
            bool result = false; //是否找到了路径的标记
            // The start gets cost 0 before its neighbours are expanded, since EnqueueNeighbors
            // reads nodeCostDict for the node it expands.
            nodeCostDict.Add(from, 0);  //初始化出发节点的权值
            EnqueueNeighbors(from);  //将出发节点处理
            while (queue.Count > 0)
            {
                // The search ends at the first popped edge that enters the target, so a costlier
                // route queued earlier can still be replaced before it is popped.
                var item = queue.Pop();
                var edge = item.Value;
                if (edge.To == to)
                {
                    result = true;
                    ConstructPath();
                    break;
                }
                else
                {
                    //所有可以通行的边和结点都已经经入队处理,并生成了边到节点的映射
                    EnqueueNeighbors(edge.To);
                }
            }
            //清理路径寻找过程中使用的容器
            Utility.PoolSystem.SimplePools.Despawn(queue);
            // The sorted list went back through SimplePools above; the two dictionaries are
            // disposed here.
            nodeFromEdgeDict.Dispose();
            nodeCostDict.Dispose();
            OnPathfindEnd();
            return result;
        }
        #endregion

        #region BFS node



        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果可通过参数<paramref name="path"/>返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool BFSPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            // The supplied path is emptied first and emptied again on failure, so after the call
            // it holds either the new route or nothing.
            path.Clear();
            if (!InternalBFSPathfind(graph, path, from, to))
            {
                path.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果可通过参数<paramref name="path"/>返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool BFSPathfind(BasePathGraph<TNodeKey> graph, TNodeKey from, TNodeKey to, GraphPath<TNodeKey> path)
        {
            // Keys are resolved to nodes through KeyNodeDict and cast to BasePathGraphNode; the
            // cast throws InvalidCastException for other node types.
            var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[from];
            var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[to];
            return BFSPathfind(graph, path, fromNode, toNode);
        }


        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果将以返回值返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> BFSPathfind(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            // The returned path comes from the pool and belongs to the caller; on failure it is
            // despawned here and null is returned.
            var result = GraphPath<TNodeKey>.Spawn();
            if (InternalBFSPathfind(graph, result, from, to))
                return result;
            result.Despawn();
            return null;
        }
        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果将以返回值返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> BFSPathfind(BasePathGraph<TNodeKey> graph, TNodeKey from, TNodeKey to)
        {
            // Key form of the returning overload; any path it hands back is the caller's to
            // despawn.
            var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[from];
            var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[to];
            return BFSPathfind(graph, fromNode, toNode);
        }



        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果可通过参数<paramref name="path"/>返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool BFSPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, IList<BasePathGraphNode<TNodeKey>> pathNodes)
        {
            path.Clear();
            // No waypoints returns false, and a single waypoint returns true with an empty path,
            // since there is nothing to travel.
            if (pathNodes == null || pathNodes.Count == 0)
                return false;
            else if (pathNodes.Count == 1)
                return true;

            bool result = true;
            // Segments are searched from the last pair back to the first because each search
            // prepends its edges: for waypoints A, B, C the B to C route goes in first, then the A
            // to B route is placed in front of it, giving A to B to C in order.
            for (int i = pathNodes.Count - 1; i >= 1; --i)
            {
                // The first segment with no route stops the loop, and the partial path built so
                // far is cleared below.
                if (!InternalBFSPathfind(graph, path, pathNodes[i - 1], pathNodes[i]))
                {
                    result = false;
                    break;
                }
            }
            if (!result)
                path.Clear();
            return result;
        }
 
        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果可通过参数<paramref name="path"/>返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool BFSPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, IList<TNodeKey> pathNodes)
        {
            // Same guards as the node overload: null or empty fails, and one key succeeds without
            // any lookup.
            path.Clear();
            if (pathNodes == null || pathNodes.Count == 0)
                return false;
            else if (pathNodes.Count == 1)
                return true;

            bool result = true;
            for (int i = pathNodes.Count - 1; i >= 1; --i)
            {
                // Same back-to-front order as the node overload, with each key pair looked up in
                // KeyNodeDict before its segment search.
                var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[pathNodes[i - 1]];
                var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[pathNodes[i]];
                if (!InternalBFSPathfind(graph, path, fromNode, toNode))
                {
                    result = false;
                    break;
                }
            }
            if (!result)
                path.Clear();
            return result;
        }


        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果通过返回值返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> BFSPathfind(BasePathGraph<TNodeKey> graph, IList<BasePathGraphNode<TNodeKey>> pathNodes)
        {
            // The pooled result is handed back only on success; a failed waypoint search despawns
            // it.
            var result = GraphPath<TNodeKey>.Spawn();
            if (BFSPathfind(graph, result, pathNodes))
                return result;
            result.Despawn();
            return null;
        }
        /// <summary>
        /// 执行广度优先寻路(理论复杂度O(V+E)),结果通过返回值返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> BFSPathfind(BasePathGraph<TNodeKey> graph, IList<TNodeKey> pathNodes)
        {
            // Key form: keys are resolved inside the path-filling overload for each pair.
            var result = GraphPath<TNodeKey>.Spawn();
            if (BFSPathfind(graph, result, pathNodes))
                return result;
            result.Despawn();
            return null;
        }
        #endregion

        #region AStar

        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果可通过参数<paramref name="path"/>返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool AStarPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            // As with BFSPathfind, the path is cleared on entry and again on failure.
            path.Clear();
            if (!InternalAStarPathfind(graph, path, from, to))
            {
                path.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果可通过参数<paramref name="path"/>返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool AStarPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, TNodeKey from, TNodeKey to)
        {
            // Resolves both keys through KeyNodeDict before the node overload runs.
            var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[from];
            var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[to];
            return AStarPathfind(graph, path, fromNode, toNode);
        }


        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果将以返回值返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> AStarPathfind(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
        {
            // Pooled result owned by the caller on success, despawned on failure.
            var result = GraphPath<TNodeKey>.Spawn();
            if (InternalAStarPathfind(graph, result, from, to))
                return result;
            result.Despawn();
            return null;
        }
        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果将以返回值返回.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> AStarPathfind(BasePathGraph<TNodeKey> graph, TNodeKey from, TNodeKey to)
        {
            var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[from];
            var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[to];
            return AStarPathfind(graph, fromNode, toNode);
        }



        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果可通过参数<paramref name="path"/>返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool AStarPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, IList<BasePathGraphNode<TNodeKey>> pathNodes)
        {
            path.Clear();
            // Zero waypoints fail and one waypoint succeeds with no edges.
            if (pathNodes == null || pathNodes.Count == 0)
                return false;
            else if (pathNodes.Count == 1)
                return true;

            bool result = true;
            // Back-to-front order lets each A* segment be prepended in front of the later ones, so
            // waypoints P, Q, R end up as the P to Q route followed by Q to R.
            for (int i = pathNodes.Count - 1; i >= 1; --i)
            {
                if (!InternalAStarPathfind(graph, path, pathNodes[i - 1], pathNodes[i]))
                {
                    result = false;
                    break;
                }
            }
            // A partial A* route is never returned; any failed segment leaves the path empty.
            if (!result)
                path.Clear();
            return result;
        }
        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果可通过参数<paramref name="path"/>返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则不会更改<paramref name="path"/>.
        /// </summary>
        public bool AStarPathfind(BasePathGraph<TNodeKey> graph, GraphPath<TNodeKey> path, IList<TNodeKey> pathNodes)
        {
            path.Clear();
            if (pathNodes == null || pathNodes.Count == 0)
                return false;
            else if (pathNodes.Count == 1)
                return true;

            bool result = true;
            for (int i = pathNodes.Count - 1; i >= 1; --i)
            {
                // Keys are resolved per pair, so each middle key is looked up twice, once as a
                // target and once as a start.
                var fromNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[pathNodes[i - 1]];
                var toNode = (BasePathGraphNode<TNodeKey>)graph.KeyNodeDict[pathNodes[i]];
                if (!InternalAStarPathfind(graph, path, fromNode, toNode))
                {
                    result = false;
                    break;
                }
            }
            if (!result)
                path.Clear();
            return result;
        }


        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果通过返回值返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> AStarPathfind(BasePathGraph<TNodeKey> graph, IList<BasePathGraphNode<TNodeKey>> pathNodes)
        {
            // Spawns the result and despawns it if any segment fails.
            var result = GraphPath<TNodeKey>.Spawn();
            if (AStarPathfind(graph, result, pathNodes))
                return result;
            result.Despawn();
            return null;
        }


        /// <summary>
        /// 执行A*寻路(理论复杂度最优情况O(E),最坏情况O(VlogV)),结果通过返回值返回.但是结果为依次经过参数<paramref name="pathNodes"/>
        /// 指定的节点的路径.
        /// 重载<see cref="FastPathExistenceTest"/>
        /// 可提高寻路效率.
        /// 若路径不存在,则返回<see langword="null"/>.
        /// </summary>
        public GraphPath<TNodeKey> AStarPathfind(BasePathGraph<TNodeKey> graph, IList<TNodeKey> pathNodes)
        {
            // Same pooling as the node overload: success hands over the path, failure returns
            // null.
            var result = GraphPath<TNodeKey>.Spawn();
            if (AStarPathfind(graph, result, pathNodes))
                return result;
            result.Despawn();
            return null;
        }
        #endregion
    }

    /// <summary>
    /// 委托实现的寻路器
    /// </summary>
    public class GraphPathfinder<TNodeKey> : BaseGraphPathfinder<TNodeKey>
    {
        /// <summary>
        /// Each delegate is optional: a missing canPassEdge or canPassNode lets everything through,
        /// and a missing getHeuristic gives 0, so A* then orders the queue by accumulated cost
        /// alone.
        /// </summary>
        public Func<SimplePathGraph<TNodeKey>, PathGraphEdge<TNodeKey>, bool> canPassEdge;
        public Func<SimplePathGraph<TNodeKey>, PathGraphNode<TNodeKey>, bool> canPassNode;
        public Func<SimplePathGraph<TNodeKey>, PathGraphNode<TNodeKey>, PathGraphNode<TNodeKey>, float> getHeuristic;

        /// <summary>
        /// Arguments are cast only when the delegate is set, since ?. skips evaluating them
        /// otherwise; with a delegate set, a graph or edge of another type throws
        /// InvalidCastException.
        /// </summary>
        public override bool CanPassEdge(BasePathGraph<TNodeKey> graph, BasePathGraphEdge<TNodeKey> edge)
        => canPassEdge?.Invoke((SimplePathGraph<TNodeKey>)graph, (PathGraphEdge<TNodeKey>)edge) ?? true;
        public override bool CanPassNode(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> node)
            => canPassNode?.Invoke((SimplePathGraph<TNodeKey>)graph, (PathGraphNode<TNodeKey>)node) ?? true;    
        /// <summary>
        /// The heuristic delegate receives the reached node first and the target second, matching
        /// how InternalAStarPathfind calls GetHeuristic.
        /// </summary>
        public override float GetHeuristic(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from, BasePathGraphNode<TNodeKey> to)
            => getHeuristic?.Invoke((SimplePathGraph<TNodeKey>)graph, (PathGraphNode<TNodeKey>)from, (PathGraphNode<TNodeKey>)to) ?? 0;
    }
}
