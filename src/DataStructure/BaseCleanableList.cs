using System.Collections.Generic;

namespace Utility.DataStructure
{
    /// <summary>
    /// A list whose dirty items are removed together by CleanUp, so the items can be marked dirty
    /// while the list is being walked and removed once the walk is over.
    /// </summary>
    public abstract class BaseCleanableList<T> : List<T>
    {
        protected abstract bool ItemIsDirty(T item);

        protected abstract void OnItemCleaned(T item);

        /// <summary>
        /// Removes every dirty item, keeping the order of the rest, and calls OnItemCleaned on each
        /// removed item.
        /// </summary>
        public void CleanUp()
        {
            var kept = 0;
            for (var i = 0; i < Count; i++)
            {
                var item = this[i];
                if (ItemIsDirty(item))
                {
                    OnItemCleaned(item);
                }
                else
                {
                    this[kept++] = item;
                }
            }
            RemoveRange(kept, Count - kept);
        }
    }
}
