/*
 * Keeps one UnityPool per prefab and routes spawn and despawn calls to it. Pools are created on
 * first request and parent their instances under a child of the singleton named after the prefab.
 * Despawning finds the pool through the item's own UnityPoolItem component, not through the
 * prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Utility.PoolSystem {
	public class UnityPools : SingletonBehaviour<UnityPools>
    {
		/// <summary>
		/// Keyed by the prefab object, so every request for the same prefab shares one pool.
		/// </summary>
		static readonly Dictionary<GameObject, UnityPool> PrefabPoolDict = new Dictionary<GameObject, UnityPool>();
		public static UnityPool GetPool(GameObject prefab)
		{
			UnityPool pool;
			// Created on the first request for a prefab and reused afterwards.
			if (!PrefabPoolDict.TryGetValue(prefab, out pool))
			{
				Transform container = Inst.transform.FindOrCreateChild("Pool_" + prefab.name);
				pool = new UnityPool(prefab, container);
                PrefabPoolDict.Add(prefab, pool);
			}

            return pool;
		}
		/// <summary>
		/// 只复用指定的prefab，clone级别以下相关
		/// </summary>
		public static UnityPoolItem Spawn(GameObject prefab, object parameters = null)
		{
			if (prefab == null)
			{
				throw new ArgumentNullException("prefab");
			}
			var pool = GetPool(prefab);
			return pool.Spawn(parameters);
		}

		public static T Spawn<T>(GameObject prefab, object parameters = null) where T : MonoBehaviour
		{
			// GetComponent returns null when the spawned object lacks T; the instance is still
			// taken from the pool.
			return Spawn(prefab, parameters).GetComponent<T>();
		}

		public static UnityPoolItem Spawn(GameObject prefab, UnityPoolItemSpawnParam spawnParam, object parameters = null)
		{
			if (prefab == null)
			{
				throw new ArgumentNullException("prefab");
			}
			var pool = GetPool(prefab);
			return pool.Spawn(spawnParam, parameters);
		}

		public static T Spawn<T>(GameObject prefab, UnityPoolItemSpawnParam spawnParam, object parameters = null) where T : MonoBehaviour
		{
			return Spawn(prefab, spawnParam, parameters).GetComponent<T>();
		}
        
		public static void Despawn(GameObject go)
		{
			if (go == null) return;
			UnityPoolItem poolItem = go.GetComponent<UnityPoolItem>();
			// Unity's bool test also treats a destroyed component as missing; such objects are
			// logged and left alone.
			if (!poolItem)
			{
				Debug.LogError("this gameobject is not a pool item: " + go.name);
				return;
			}
			poolItem.Pool.Despawn(poolItem);
		}
		public static void Despawn(Component c)
		{
			if (c == null) return;
			UnityPoolItem poolItem = c.GetComponent<UnityPoolItem>();
			if (!poolItem)
			{
				Debug.LogError("this gameobject is not a pool item: " + c.name);
				return;
			}
			poolItem.Pool.Despawn(poolItem);
		}
		/// <summary>
		/// All count items are spawned before any is despawned, so each Spawn needs its own
		/// instance instead of reusing the one just returned. Once they are despawned, the pool
		/// holds at least count idle instances ready for later Spawn calls.
		/// </summary>
		public static void PreLoad(GameObject prefab, int count)
		{
			using (var spawnItemList = Buffers.SpawnList<UnityPoolItem>())
			{
				var pool = GetPool(prefab);
				for (int i = 0; i < count; ++i)
				{
					UnityPoolItem item = pool.Spawn(null);
					spawnItemList.Add(item);
				}
				for (int i = 0; i < spawnItemList.Count; ++i)
				{
					spawnItemList[i].Despawn();
				}
			}
		}
	}
}
