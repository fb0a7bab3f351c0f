/*
 * Transform helpers for resetting local pose, locating children by name, type, predicate or
 * backslash-separated path, and creating missing children. FindPath and FindDescendant are
 * inverses: the first builds a relative path from an ancestor, the second walks one down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Utility
{
	public static class TransformEX
	{
		public static void Reset(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		/// <summary>
		/// SetParent keeps the world pose, then Reset zeroes the local pose so t lands on the
		/// parent's origin; when detaching afterwards, that world pose is kept.
		/// </summary>
		public static void ResetToParent(this Transform t, Transform parent, bool attachToParent = true)
		{
			t.SetParent(parent);
			t.Reset();
			if (!attachToParent)
				t.SetParent(null, true);
		}

		/// <summary>
		/// Returns the first component whose GameObject name contains name as a substring,
		/// including the one on self.
		/// </summary>
		public static T FindChildWithTypeAndName<T>(this Component self, string name) where T : Component
		{
			var children = self.GetComponentsInChildren<T>();
			foreach (var child in children)
			{
				if (child.transform.name.Contains(name))
					return child;
			}
			return null;
		}

		public static Transform FindOrCreateChild(this Transform t, string name)
		{
			var result = t.Find(name);
			if (result == null)
			{
				result = new GameObject(name).transform;
				result.SetParent(t, false);
			}
			return result;
		}

		/// <summary>
		/// Tests transforms level by level, the root first; the two lists swap roles after each
		/// level, and both are disposed by the using blocks even on an early return.
		/// </summary>
		public static Transform FindChild_BFS(this Transform transform, Predicate<Transform> pred)
		{
			using (var queue_0 = Buffers.SpawnList<Transform>(null))
			using (var queue_1 = Buffers.SpawnList<Transform>(null))
			{ // Breadth-First Search(BFS)
				var queue = queue_0;
				var nextQueue = queue_1;

				queue.Add(transform);
				while (!queue.IsEmpty())
				{
					foreach (var trans in queue)
					{
						if (pred(trans))
							return trans;

						for (int i = 0; i < trans.childCount; i++)
							nextQueue.Add(trans.GetChild(i));
					}
					queue.Clear();
					
					var temp = queue;
					queue = nextQueue;
					nextQueue = temp;
				}
				return null;
			}
		}

		/// <summary>
		/// Collects names from target upward, excluding t, then reverses them: with t = A and
		/// target A/B/C this gives "B\C". target == t gives "", and null when t is not an ancestor.
		/// </summary>
		public static string FindPath(this Transform t, Transform target)
		{
			using (var names = Buffers.SpawnList<string>(null))
			{
				for (Transform tr = target; tr != null; tr = tr.parent)
				{
					if (tr == t)
					{
						names.Reverse();
						return string.Join("\\", names);
					}
					names.Add(tr.name);
				}
				return null;
			}
		}
		public static Transform FindDescendant(this Transform t, string path)
		{
			if (t == null || path == null)
				return null;
			if (path == "")
				return t;

			using (var splitStrings = Buffers.SpawnList<string>(null))
			{
				path.Split("\\", splitStrings);

				var curT = t;
				// Each segment is resolved with Find; a missing step returns null.
				for(int i = 0; i < splitStrings.Count; i++)
				{
					if (curT == null)
						return null;

					string name = splitStrings[i];
					curT = curT.Find(name);
				}
				return curT;
			}
		}
		public static bool ContainsPath(this Transform t, string path)
		{ return t.FindDescendant(path) != null; }
	}
}
