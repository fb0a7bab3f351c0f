/*
 * Pairs generic data with a Vector3 origin and an integer depth in a plain value type.
 */
using UnityEngine;
namespace Utility.DataStructure.Octree
{
    public struct NodeInfo<T>
    {
        public T data;
        public Vector3 origin;
        public int depth;

    }
}
