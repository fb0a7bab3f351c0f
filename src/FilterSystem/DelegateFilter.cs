/*
 * Filter that delegates matching to a stored predicate, which is cleared on despawn.
 */
using System;
using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    public class DelegateFilter<T> : BaseFilter<T>
    {
        private Func<T, bool> m_filterFunc;



        public static DelegateFilter<T> Spawn(Func<T, bool> filterFunc)
        {
            var filter = SimplePools.Spawn<DelegateFilter<T>>();
            filter.m_filterFunc = filterFunc;
            return filter;
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_filterFunc = null;
        }
        public override bool Match(T item)
        {
            // Without a predicate every item matches: a null func gives null, and ?? turns that
            // into true.
            return m_filterFunc?.Invoke(item) ?? true;
        }
    }
}
