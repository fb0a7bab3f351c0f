/*
 * Extends the keyed graph for path finding: each node carries a partition id and each edge a cost.
 * The `AddNew` helpers spawn an item from the pool, initialise it, validate it and add it.
 * `Partition` groups nodes that are linked by edges in either direction and stores a group id on
 * each node. Any structure change or `Clear` marks that data stale, and `IsInSamePartition` throws
 * until `Partition` runs again. The three-parameter classes at the end wrap the helpers with fixed
 * node and edge types.
 */
using System.Collections.Generic;
using Utility.PoolSystem;
namespace Utility.GraphSystem
{

	public abstract class BasePathGraph<TNodeKey> : KeyedBaseGraph<TNodeKey>
	{
		/// <summary>
		/// Raised by the base graph after each add, remove and clear, so any edit invalidates the
		/// partition ids.
		/// </summary>
		protected override void OnStructureChanged()
		{
			base.OnStructureChanged();
			PartitionValid = false;
		}

		public override void Clear()
		{
			PartitionValid = false;
			base.Clear();
		}

		#region AddNew

		/// <summary>
		/// The node is spawned and initialised before validation because `CanAddNode` requires it
		/// to be initialised and bound to this graph. `CanAddNode` is called without `noException`,
		/// so a duplicate key throws.
		/// </summary>
		protected TNode AddNewNode<TNode>(TNodeKey key) where TNode : BasePathGraphNode<TNodeKey>
		{
			var node = SimplePools.Spawn<TNode>();
			node.Init(this, key);
			if (CanAddNode(node))
			{
				OnAddNode(node);
				return node;
			}
			return null;
		}

		protected TEdge AddNewEdge<TEdge>(BasePathGraphNode<TNodeKey> from,
			BasePathGraphNode<TNodeKey> to, float cost = 1) where TEdge : BasePathGraphEdge<TNodeKey>
		{
			var edge = SimplePools.Spawn<TEdge>();
			edge.Init(this, from, to, cost);
			if (CanAddEdge(edge))
			{
				OnAddEdge(edge);
				return edge;
			}
			return null;
		}

		/// <summary>
		/// Both keys are looked up first. A missing key gives a null node, which makes the edge's
		/// `Init` throw `ArgumentNullException`.
		/// </summary>
		protected TEdge AddNewEdge<TEdge>(TNodeKey from,
			TNodeKey to, float cost = 1) where TEdge : BasePathGraphEdge<TNodeKey>
		{
			var from_ = GetNode<BasePathGraphNode<TNodeKey>>(from);
			var to_ = GetNode<BasePathGraphNode<TNodeKey>>(to);
			return AddNewEdge<TEdge>(from_, to_, cost);
		}

		protected (TEdge, TEdge) AddNewEdgePair<TEdge>(BasePathGraphNode<TNodeKey> from,
			BasePathGraphNode<TNodeKey> to, float cost = 1) where TEdge : BasePathGraphEdge<TNodeKey>
		{
			// Produces two directed edges with the same cost, one in each direction. Each edge
			// goes through its own `CanAddEdge` check.
			var outEdge = AddNewEdge<TEdge>(from, to, cost);
			var inEdge = AddNewEdge<TEdge>(to, from, cost);
			return (outEdge, inEdge);
		}

		protected (TEdge, TEdge) AddNewEdgePair<TEdge>(TNodeKey from,
			TNodeKey to, float cost = 1) where TEdge : BasePathGraphEdge<TNodeKey>
		{
			var from_ = GetNode<BasePathGraphNode<TNodeKey>>(from);
			var to_ = GetNode<BasePathGraphNode<TNodeKey>>(to);
			return AddNewEdgePair<TEdge>(from_, to_, cost);
		}

		#endregion

		public void RemoveNode(TNodeKey key)
		{
			if (keyNodeDict.TryGetValue(key, out var node))
			{
				OnRemoveNode(node);
			}
		}

		public void RemoveNode(BasePathGraphNode<TNodeKey> node)
		{
			if (ContainsNode(node))
			{
				OnRemoveNode(node);
			}
		}

		public void RemoveEdge(BasePathGraphEdge<TNodeKey> edge)
		{
			if (ContainsEdge(edge))
			{
				OnRemoveEdge(edge);
			}
		}

		public void RemoveEdge(TNodeKey from, TNodeKey to)
		{
			var node = GetNode(from);
			if (node == null) return;
			// Matching edges are copied to a buffer first because `OnRemoveEdge` shrinks
			// `node.EdgesOut` while it is being enumerated. Every parallel edge from `from` to
			// `to` is removed.
			using (var list = Buffers.SpawnList<BaseGraphEdge>())
			{
				foreach (var edge in node.EdgesOut)
				{
					var key = ((KeyedGraphNode<TNodeKey>)edge.To).Key;
					if (EqualityComparer<TNodeKey>.Default.Equals(key, to))
					{
						list.Add(edge);
					}
				}

				foreach (var edge in list)
				{
					OnRemoveEdge(edge);
				}
			}
		}

		public bool PartitionValid { get; private set; }

		/// <summary>
		/// Runs a breadth-first flood from each node not yet reached. Ids count up from 0, one per
		/// connected group. With edges A-&gt;B and C alone, A and B share one id and C gets the
		/// other.
		/// </summary>
		public void Partition()
		{
			this.PartitionValid = true;
			int curId = -1;
			using (var set = Buffers.SpawnSet<BaseGraphNode>())
			using (var queue = Buffers.SpawnQueue<BaseGraphNode>())
			{
				// A node is added to `set` when it is enqueued, not when it is dequeued, so each
				// node enters the queue once.
				void DropWater(BaseGraphNode node)
				{
					queue.Enqueue(node);
					set.Add(node);
					while (queue.Count > 0)
					{
						var n = queue.Dequeue();
						((BasePathGraphNode<TNodeKey>)n).OnSetPartitionId(curId);

						// Following both incoming and outgoing edges makes groups ignore
						// direction. With A->B and C->B, all three nodes share one id.
						foreach (var toEdge in n.EdgesIn)
						{
							var fromNode = toEdge.From;
							if (!set.Contains(fromNode))
							{
								set.Add(fromNode);
								queue.Enqueue(fromNode);
							}
						}

						foreach (var toEdge in n.EdgesOut)
						{
							var toNode = toEdge.To;
							if (!set.Contains(toNode))
							{
								set.Add(toNode);
								queue.Enqueue(toNode);
							}
						}
					}
				}

				// Ids follow the `HashSet` enumeration order, so only equality of ids is
				// meaningful, not their numbers.
				foreach (var node in nodes)
				{
					if (!set.Contains(node))
					{
						curId++;
						DropWater(node);
					}
				}
			}
		}

		public bool IsInSamePartition(BasePathGraphNode<TNodeKey> node_0, BasePathGraphNode<TNodeKey> node_1)
		{
			// Throws both when the data is stale and when either node is not bound to this graph.
			if (PartitionValid &&
				node_0.Graph == this &&
				node_1.Graph == this)
			{
				return node_0.PartitionId == node_1.PartitionId;
			}
			else
			{
				throw new System.Exception($"Partition info is not valid, Call {nameof(Partition)}()");
			}
		}
	}

	public abstract class BasePathGraphNode<TNodeKey> : KeyedGraphNode<TNodeKey>
	{
		/// <summary>
		/// Set to -1 on despawn. It is only meaningful while `PartitionValid` is true.
		/// </summary>
		public int PartitionId { get; private set; }

		/// <summary>
		/// Hides `EdgesOut` with a lazily cast sequence. `EdgesIn` is not hidden and still yields
		/// base edges.
		/// </summary>
		public new IEnumerable<BasePathGraphEdge<TNodeKey>> EdgesOut
		{
			get
			{
				foreach (var edge in base.EdgesOut)
				{
					yield return (BasePathGraphEdge<TNodeKey>)edge;
				}
			}
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			PartitionId = -1;
		}

		public void OnSetPartitionId(int id)
		{
			PartitionId = id;
		}
	}

	public abstract class BasePathGraphEdge<TNodeKey> : KeyedGraphEdge<TNodeKey>
	{
		public new BasePathGraphNode<TNodeKey> From => (BasePathGraphNode<TNodeKey>)base.From;
		public new BasePathGraphNode<TNodeKey> To => (BasePathGraphNode<TNodeKey>)base.To;

		public float Cost { get; private set; }

		public void Init(BasePathGraph<TNodeKey> graph, BasePathGraphNode<TNodeKey> from,
			BasePathGraphNode<TNodeKey> to, float cost)
		{
			base.Init(graph, from, to);
			Cost = cost;
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			Cost = 0;
		}

		/// <summary>
		/// Changing the cost raises no structure change, so partition data stays valid, since
		/// partitions ignore costs.
		/// </summary>
		public void OnSetCost(float cost)
		{
			Cost = cost;
		}
	}

	//==========================

	//For Convenience

	public abstract class BasePathGraph<TNodeKey, TNode, TEdge>
		: BasePathGraph<TNodeKey>
		where TNode : BasePathGraphNode<TNodeKey>
		where TEdge : BasePathGraphEdge<TNodeKey>
	{
		/// <summary>
		/// These wrappers pin the node and edge types to the graph's type parameters so callers
		/// need no type arguments.
		/// </summary>
		public TNode AddNewNode(TNodeKey key) => AddNewNode<TNode>(key);
		public TNodeDerived AddNewNode<TNodeDerived>(TNodeKey key)
			where TNodeDerived : TNode => base.AddNewNode<TNodeDerived>(key);
		public TEdge AddNewEdge(TNode from, TNode to, float cost = 1f) => AddNewEdge<TEdge>(from, to, cost);
		public TEdge AddNewEdge(TNodeKey from, TNodeKey to, float cost = 1f) => AddNewEdge<TEdge>(from, to, cost);
		public (TEdge, TEdge) AddNewEdgePair(TNode from, TNode to, float cost = 1f) => AddNewEdgePair<TEdge>(from, to, cost);
		public (TEdge, TEdge) AddNewEdgePair(TNodeKey from, TNodeKey to, float cost = 1f) => AddNewEdgePair<TEdge>(from, to, cost);
		public TEdgeDerived AddNewEdge<TEdgeDerived>(TNode from, TNode to, float cost = 1f)
			where TEdgeDerived : TEdge => base.AddNewEdge<TEdgeDerived>(from, to, cost);
		public TEdgeDerived AddNewEdge<TEdgeDerived>(TNodeKey from, TNodeKey to, float cost = 1f)
			where TEdgeDerived : TEdge => base.AddNewEdge<TEdgeDerived>(from, to, cost);
		public (TEdgeDerived, TEdgeDerived) AddNewEdgePair<TEdgeDerived>(TNode from, TNode to, float cost = 1f)
			where TEdgeDerived : TEdge => base.AddNewEdgePair<TEdgeDerived>(from, to, cost);
		public (TEdgeDerived, TEdgeDerived) AddNewEdgePair<TEdgeDerived>(TNodeKey from, TNodeKey to, float cost = 1f)
			where TEdgeDerived : TEdge => base.AddNewEdgePair<TEdgeDerived>(from, to, cost);
	}

	public abstract class BasePathGraphNode<TNodeKey, TGraph, TEdge>
		: BasePathGraphNode<TNodeKey>
		where TGraph : BasePathGraph<TNodeKey>
		where TEdge : BasePathGraphEdge<TNodeKey>
	{
		/// <summary>
		/// The cast holds only when the node was initialised with a graph of type `TGraph`.
		/// </summary>
		public new TGraph Graph => (TGraph)base.Graph;
	}

	public abstract class BasePathGraphEdge<TNodeKey, TGraph, TNode>
		: BasePathGraphEdge<TNodeKey>
		where TGraph : BasePathGraph<TNodeKey>
		where TNode : BasePathGraphNode<TNodeKey>
	{
		public new TGraph Graph => (TGraph)base.Graph;
		public new TNode From => (TNode)base.From;
		public new TNode To => (TNode)base.To;
	}
}
