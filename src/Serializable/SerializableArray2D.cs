/*
 * A two-dimensional grid of xMax by yMax cells that Unity can serialize, stored as one flat list
 * whose positions ListEX maps to and from (x, y). The constructor and Reset fill the list with
 * xMax*yMax items from CreateDefaultItem. SetSize rebuilds the list, and cells present in both
 * sizes keep their values.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Utility.Serializable
{
    [System.Serializable]
    public class SerializableArray2D<T>
    {
        [SerializeField]
        private int xMax;
        [SerializeField]
        private int yMax;

        public int XMax => xMax;
        public int YMax => yMax;


        [SerializeField]
        private List<T> list = new List<T>();

        public SerializableArray2D(int xMax, int yMax)
        {
            this.xMax = xMax;
            this.yMax = yMax;
            Reset();
        }

        /// <summary>
        /// Override to give new cells a value other than default(T); Reset and the cells added by
        /// resizing use it.
        /// </summary>
        protected virtual T CreateDefaultItem()
        {
            return default;
        }

        private void ResizeList(int oldX, int oldY, int newX, int newY)
        {
            using (var buffer = Buffers.SpawnDict<Vector2Int, T>())
            {
                // Every old item is keyed by its (x, y) under the old size, so it can be found
                // again under the new layout.
                for (int i = 0; i < list.Count; i++)
                {
                    var index = ListEX.ConvertTo2dIndex(oldX, oldY, i);
                    buffer.Add(index, list[i]);
                }

                list.Clear();

                var count = newX * newY;
                for (int i = 0; i < count; i++)
                {
                    var index = ListEX.ConvertTo2dIndex(newX, newY, i);
                    // Example: growing from 2x2 to 3x2, the two cells with x = 2 have no entry in
                    // buffer and get CreateDefaultItem. Cells lost by shrinking are dropped with
                    // buffer.
                    var value = buffer.TryGetValue(index, out var tValue) ? tValue : CreateDefaultItem();
                    list.Add(value);
                }
            }
        }

        public void SetSize(int xMax, int yMax)
        {
            if (xMax != this.xMax || yMax != this.yMax)
            {
                // Resizes before the fields change, because ResizeList needs the old size to read
                // the old layout.
                ResizeList(this.xMax, this.yMax, xMax, yMax);
                this.xMax = xMax;
                this.yMax = yMax;
            }
        }

        public void Reset()
        {
            list.Clear();
            var count = xMax * yMax;
            for (int i = 0; i < count; i++)
            {
                list.Add(CreateDefaultItem());
            }
        }

        public T this[int x, int y]
        {
            get
            {
                var index = ListEX.ConvertTo1dIndex(XMax, YMax, new Vector2Int(x, y));
                // A coordinate whose flat index falls outside the list throws
                // IndexOutOfRangeException.
                if (ListEX.TryGet(list, index, out var res))
                {
                    return res;
                }
                throw new System.IndexOutOfRangeException();
            }
            set
            {
                var index = ListEX.ConvertTo1dIndex(XMax, YMax, new Vector2Int(x, y));
                if (ListEX.ContainsIndex(list, index))
                {
                    list[index] = value;
                    return;
                }
                throw new System.IndexOutOfRangeException();
            }
        }

        public bool ContainsIndex(int x, int y)
        {
            return x >= 0 && x < xMax && y >= 0 && y < yMax;
        }
    }
}
