/*
 * Lets a pooled item add its nested items to a given collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace Utility.PoolSystem
{
    public interface IPoolCollectSubItems
    {
        void CollectSubItems(ICollection<object> subItems);
    }
}
