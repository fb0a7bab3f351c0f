/*
 * GameObject helpers that fetch or attach a component, and assign a layer to an object alone or to
 * its whole hierarchy.
 */
using UnityEngine;

namespace Utility
{
	static public class GameObjectEX
	{
		static public T GetOrAddComponent<T>(this GameObject go)
			where T : Component
		{
			T result = go.GetComponent<T>();
			if (result == null)
			{
				result = go.AddComponent<T>();
			}
			return result;
		}

		static public void SetLayer(this GameObject go, int layer, bool includeChildren = true)
		{
			if (go == null) return;
			if (includeChildren)
			{
				// The true argument includes inactive children, and the result also holds go's own
				// Transform.
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer = layer;
				}
			}
			else
			{
				go.layer = layer;
			}
		}
	}
}
