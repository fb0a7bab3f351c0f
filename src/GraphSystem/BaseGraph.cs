/*
 * Keeps a directed graph whose nodes and edges are pooled items. The graph owns one set of nodes
 * and one set of edges; each node keeps its own lists of outgoing and incoming edges, and each
 * edge holds its two endpoints. A node or edge must first be `Init`-ed with this graph. Adding
 * goes through a `CanAdd` check and then an `OnAdd` step, which fills the graph set and both
 * endpoint lists before raising `OnStructureChanged`. Removal undoes those links and despawns the
 * items back to the pool. The keyed subclass keeps a key-to-node dictionary in step on add, remove
 * and clear.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.GraphSystem
{
	public abstract class BaseGraph : PoolItem
	{
		/// <summary>
		/// These sets hold every node and edge the graph currently owns. Membership here, not an
		/// item's `Graph` field, decides whether removal does anything.
		/// </summary>
		protected readonly HashSet<BaseGraphNode> nodes = new HashSet<BaseGraphNode>();
		protected readonly HashSet<BaseGraphEdge> edges = new HashSet<BaseGraphEdge>();

		public IEnumerable<BaseGraphNode> Nodes => nodes;
		public IEnumerable<BaseGraphEdge> Edges => edges;

		public bool ContainsNode(BaseGraphNode node)
		{
			return nodes.Contains(node);
		}

		public bool ContainsEdge(BaseGraphEdge edge)
		{
			return edges.Contains(edge);
		}

		/// <summary>
		/// The despawn hooks are virtual so subclasses can route items elsewhere. Every removed or
		/// cleared item passes through one of them.
		/// </summary>
		protected virtual void DespawnNode(BaseGraphNode node)
		{
			SimplePools.Despawn(node);
		}

		protected virtual void DespawnEdge(BaseGraphEdge edge)
		{
			SimplePools.Despawn(edge);
		}

		/// <summary>
		/// Both rules are checked only in `CanAddEdge`. The defaults permit self-loops and parallel
		/// edges.
		/// </summary>
		protected virtual bool AllowSelfConnection => true;
		protected virtual bool AllowMultiConnection => true;

		/// <summary>
		/// Checks run in order: initialised, bound to this graph, not already present. With
		/// `noException` true, the first failing check returns false instead of throwing.
		/// </summary>
		protected virtual bool CanAddNode(BaseGraphNode node, bool noException = false)
		{
			if (!node.Initialized)
			{
				if (!noException)
				{
					throw new Exception($"Node is not initialized: {node}");
				}
				else
				{
					return false;
				}
			}

			if (node.Graph != this)
			{
				if (!noException)
				{
					throw new Exception($"Node's graph is not this: {node}");
				}
				else
				{
					return false;
				}
			}

			if (nodes.Contains(node))
			{
				if (!noException)
				{
					throw new Exception($"Node is already in the graph: {node}");
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		protected virtual bool CanAddEdge(BaseGraphEdge edge, bool noException = false)
		{
			if (!edge.Initialized)
			{
				if (!noException)
				{
					throw new Exception($"Edge is not initialized: {edge}");
				}
				else
				{
					return false;
				}
			}

			if (edge.Graph != this)
			{
				if (!noException)
				{
					throw new Exception($"Edge's graph is not this: {edge}");
				}
				else
				{
					return false;
				}
			}

			if (edges.Contains(edge))
			{
				if (!noException)
				{
					throw new Exception($"Edge is already in the graph: {edge}");
				}
				else
				{
					return false;
				}
			}

			// A self connection means `From` and `To` are the same node object.
			if (!AllowSelfConnection && edge.From == edge.To)
			{
				if (!noException)
				{
					throw new Exception($"Self connection is not allowed: {edge}");
				}
				else
				{
					return false;
				}
			}

			// `IsConnected` looks only at `From`'s outgoing edges, so an existing B->A edge does
			// not block adding A->B.
			if (!AllowMultiConnection && IsConnected(edge.From, edge.To))
			{
				if (!noException)
				{
					throw new Exception($"Multiple connection is not allowed: {edge}");
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		protected virtual void OnAddNode(BaseGraphNode node)
		{
			nodes.Add(node);
			OnStructureChanged();
		}

		/// <summary>
		/// The caller must already have passed `CanAddEdge`. The edge is appended to `From`'s out
		/// list and `To`'s in list so both endpoint views match the graph set.
		/// </summary>
		protected virtual void OnAddEdge(BaseGraphEdge edge)
		{
			edges.Add(edge);
			edge.From.OnAddEdgeOut(edge);
			edge.To.OnAddEdgeIn(edge);
			OnStructureChanged();
		}

		/// <summary>
		/// Every edge touching the node is removed before the node itself. For each edge only the
		/// opposite endpoint's list is updated, while the loops walk the node's own lists by index.
		/// </summary>
		protected virtual void OnRemoveNode(BaseGraphNode node)
		{
			// A node not in the set is ignored, so a second removal of the same node has no
			// effect.
			if (!nodes.Contains(node))
				return;

			//Remove edges in advance
			for (int i = 0; i < node.EdgesOut.Count; i++)
			{
				var edgeOut = node.EdgesOut[i];
				edgeOut.To.OnRemoveEdgeIn(edgeOut);
				edges.Remove(edgeOut);
				DespawnEdge(edgeOut);
			}
			for (int i = 0; i < node.EdgesIn.Count; i++)
			{
				var edgeIn = node.EdgesIn[i];
				edgeIn.From.OnRemoveEdgeOut(edgeIn);
				edges.Remove(edgeIn);
				DespawnEdge(edgeIn);
			}

			nodes.Remove(node);
			DespawnNode(node);
			OnStructureChanged();
		}

		protected virtual void OnRemoveEdge(BaseGraphEdge edge)
		{
			if (!edges.Contains(edge))
				return;

			edge.From.OnRemoveEdgeOut(edge);
			edge.To.OnRemoveEdgeIn(edge);
			edges.Remove(edge);
			DespawnEdge(edge);
			OnStructureChanged();
		}

		/// <summary>
		/// Edges are despawned before nodes. `OnStructureChanged` is raised once for the whole
		/// clear, not per item.
		/// </summary>
		public virtual void Clear()
		{
			foreach (var edge in edges)
			{
				DespawnEdge(edge);
			}
			edges.Clear();

			foreach (var node in nodes)
			{
				DespawnNode(node);
			}
			nodes.Clear();
			OnStructureChanged();
		}

		/// <summary>
		/// Empty hook raised after each add, remove and `Clear`. `BasePathGraph` overrides it to
		/// mark its partition data stale.
		/// </summary>
		protected virtual void OnStructureChanged()
		{

		}

		/// <summary>
		/// Direction matters here. With a single edge A-&gt;B, `IsConnected(A,B)` is true and
		/// `IsConnected(B,A)` is false.
		/// </summary>
		public bool IsConnected(BaseGraphNode from, BaseGraphNode to)
		{
			for (int i = 0; i < from.EdgesOut.Count; i++)
			{
				if (from.EdgesOut[i].To == to) return true;
			}
			return false;
		}

		/// <summary>
		/// Counts parallel edges. With two A-&gt;B edges and one B-&gt;A edge, `GetEdgeCount(A,B)`
		/// returns 2.
		/// </summary>
		public int GetEdgeCount(BaseGraphNode from, BaseGraphNode to)
		{
			int count = 0;
			for (int i = 0; i < from.EdgesOut.Count; i++)
			{
				if (from.EdgesOut[i].To == to)
					count++;
			}
			return count;
		}
	}

	public abstract class BaseGraphNode : PoolItem
	{
		public bool Initialized { get; private set; }
		public BaseGraph Graph { get; private set; }

		/// <summary>
		/// The graph fills these lists through the `OnAddEdge`/`OnRemoveEdge` callbacks. The public
		/// read-only properties are built once, in the constructor.
		/// </summary>
		protected readonly List<BaseGraphEdge> edgesOut = new List<BaseGraphEdge>();
		public System.Collections.ObjectModel.ReadOnlyCollection<BaseGraphEdge> EdgesOut { get; }

		protected readonly List<BaseGraphEdge> edgesIn = new List<BaseGraphEdge>();
		public System.Collections.ObjectModel.ReadOnlyCollection<BaseGraphEdge> EdgesIn { get; }

		protected BaseGraphNode()
		{
			EdgesOut = edgesOut.ToReadOnly();
			EdgesIn = edgesIn.ToReadOnly();
		}

		/// <summary>
		/// Throws if called twice on the same spawn. `OnDespawn` resets `Initialized` so a pooled
		/// node can be initialised again.
		/// </summary>
		public void Init(BaseGraph graph)
		{
			if (Initialized)
				throw new Exception("Already initialized");
			Initialized = true;
			Graph = graph ?? throw new ArgumentNullException(nameof(graph));
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			Initialized = false;
			Graph = null;
			edgesOut.Clear();
			edgesIn.Clear();
		}

		public virtual bool IsConnectTo(BaseGraphNode to)
		{
			for (int i = 0; i < edgesOut.Count; i++)
			{
				if (edgesOut[i].To == to)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Delegates to the other node, so this checks for an edge from `from` into this node.
		/// </summary>
		public virtual bool IsConnectFrom(BaseGraphNode from)
		{
			return from.IsConnectTo(this);
		}

		public virtual void OnAddEdgeOut(BaseGraphEdge edge)
		{
			edgesOut.Add(edge);
		}

		public virtual void OnAddEdgeIn(BaseGraphEdge edge)
		{
			edgesIn.Add(edge);
		}

		public virtual void OnRemoveEdgeOut(BaseGraphEdge edge)
		{
			edgesOut.Remove(edge);
		}

		public virtual void OnRemoveEdgeIn(BaseGraphEdge edge)
		{
			edgesIn.Remove(edge);
		}
	}

	public abstract class BaseGraphEdge : PoolItem
	{
		public bool Initialized { get; private set; }
		public BaseGraph Graph { get; private set; }
		public BaseGraphNode From { get; private set; }
		public BaseGraphNode To { get; private set; }

		public void Init(BaseGraph graph, BaseGraphNode from, BaseGraphNode to)
		{
			if (Initialized)
				throw new Exception("Already initialized");
			Initialized = true;
			Graph = graph ?? throw new ArgumentNullException(nameof(graph));
			From = from ?? throw new ArgumentNullException(nameof(from));
			To = to ?? throw new ArgumentNullException(nameof(to));
		}

		/// <summary>
		/// True when this edge ends at the node where `toEdge` starts, so the two can be walked in
		/// sequence.
		/// </summary>
		public bool IsConnectedTo(BaseGraphEdge toEdge)
		{
			return To == toEdge.From;
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			Initialized = false;
			Graph = null;
			From = null;
			To = null;
		}
	}

	/// <summary>
	/// Adds unique-key lookup to the graph. `CanAddNode` checks the key before the base checks, and
	/// `OnAddNode` registers the key after the base add succeeds.
	/// </summary>
	public abstract class KeyedBaseGraph<TNodeKey> : BaseGraph
	{
		protected readonly Dictionary<TNodeKey, KeyedGraphNode<TNodeKey>> keyNodeDict = new Dictionary<TNodeKey, KeyedGraphNode<TNodeKey>>();
		public System.Collections.ObjectModel.ReadOnlyDictionary<TNodeKey, KeyedGraphNode<TNodeKey>> KeyNodeDict { get; }

		/// <summary>
		/// Hides the base property and casts each edge. `CanAddEdge` admits only keyed edges, so
		/// the cast holds for every edge in the set.
		/// </summary>
		public new IEnumerable<KeyedGraphEdge<TNodeKey>> Edges
		{
			get
			{
				foreach (var edge in base.Edges)
				{
					yield return (KeyedGraphEdge<TNodeKey>)edge;
				}
			}
		}

		protected KeyedBaseGraph()
		{
			KeyNodeDict = keyNodeDict.ToReadOnly();
		}

		public override void Clear()
		{
			keyNodeDict.Clear();
			base.Clear();
		}

		public TNode GetNode<TNode>(TNodeKey key) where TNode : KeyedGraphNode<TNodeKey>
		{
			return (TNode)keyNodeDict.TryGetValue(key);
		}

		public KeyedGraphNode<TNodeKey> GetNode(TNodeKey key)
		{
			return keyNodeDict.TryGetValue(key);
		}

		public bool ContainsNode(TNodeKey key)
		{
			// Treats a null lookup result as "no node with this key".
			return GetNode(key) != null;
		}

		protected override void OnAddNode(BaseGraphNode node)
		{
			base.OnAddNode(node);
			var n = (KeyedGraphNode<TNodeKey>)node;
			keyNodeDict.Add(n.Key, n);
		}

		protected override bool CanAddNode(BaseGraphNode node, bool noException = false)
		{
			// The type test comes first so that `n.Key` can be read safely below.
			var n = node as KeyedGraphNode<TNodeKey>;
			if (n == null)
			{
				if (!noException)
				{
					throw new Exception($"Node is not KeyedGraphNode<TNodeKey>: {node}");
				}
				else
				{
					return false;
				}
			}

			if (keyNodeDict.ContainsKey(n.Key))
			{
				if (!noException)
				{
					throw new Exception($"Node key already exist: {n.Key}");
				}
				else
				{
					return false;
				}
			}
			return base.CanAddNode(node, noException);
		}

		protected override bool CanAddEdge(BaseGraphEdge edge, bool noException = false)
		{
			if (!(edge is KeyedGraphEdge<TNodeKey>))
			{
				if (!noException)
				{
					throw new Exception($"Edge is not KeyedGraphEdge<TNodeKey>: {edge}");
				}
				else
				{
					return false;
				}
			}
			return base.CanAddEdge(edge, noException);
		}

		protected override void OnRemoveNode(BaseGraphNode node)
		{
			var n = (KeyedGraphNode<TNodeKey>)node;
			// The key is dropped before the base method checks membership and unlinks the edges.
			keyNodeDict.Remove(n.Key);

			base.OnRemoveNode(node);
		}
	}

	public abstract class KeyedGraphNode<TNodeKey> : BaseGraphNode
	{
		public TNodeKey Key { get; private set; }
		/// <summary>
		/// Binds the node to the graph and then sets its key. The key must be set before the node
		/// is added, since `CanAddNode` and `OnAddNode` read it.
		/// </summary>
		public void Init(KeyedBaseGraph<TNodeKey> graph, TNodeKey key)
		{
			Init(graph);
			Key = key;
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			Key = default;
		}

		public override string ToString() => Key.ToString();
	}

	public abstract class KeyedGraphEdge<TNodeKey> : BaseGraphEdge
	{
		/// <summary>
		/// These casts hold because `CanAddNode` lets only keyed nodes into a keyed graph.
		/// </summary>
		public new KeyedGraphNode<TNodeKey> From => (KeyedGraphNode<TNodeKey>)base.From;
		public new KeyedGraphNode<TNodeKey> To => (KeyedGraphNode<TNodeKey>)base.To;

		public override string ToString() => $"{From}->{To}";
	}
}
