/*
 * A pooled tree that owns one root node of type TNode. The root is created lazily on the first
 * read of Root, created again on each spawn, and dropped on despawn.
 */
using System;
using Utility.PoolSystem;

namespace Utility.TreeModel
{
	public abstract class BaseTree<TNode> : PoolItem, ITree where TNode : class, ITreeNodeBase<TNode>
	{
		#region Data

		private TNode m_root;

		public TNode Root
		{
			get => m_root ??= CreateRoot();
			protected set => m_root = value;
		}

		#endregion

		#region Poolable

		protected override void OnSpawn(PoolEventContext context)
		{
			base.OnSpawn(context);

			Root = CreateRoot();
		}

		protected override void OnDespawn(PoolEventContext context)
		{
			base.OnDespawn(context);
			
			if (m_root != null)
			{
				// The whole tree is detached and destroyed, so every node goes back to its pool.
				m_root.RemoveSelf(true);
				m_root = null;
			}
		}

		#endregion

		/// <summary>
		/// TNode has no new() constraint, so the fallback needs a public parameterless constructor
		/// at run time, or Activator throws.
		/// </summary>
		protected virtual TNode CreateRoot()
		{
			if (SimplePools.CanSpawn(typeof(TNode)))
			{
				return (TNode)SimplePools.Spawn(typeof(TNode));
			}

			// 退而求其次试试创建对象
			return Activator.CreateInstance<TNode>();
		}

		#region Explicit ITree

		ITreeNode ITree.Root => Root;

		#endregion
	}
}
