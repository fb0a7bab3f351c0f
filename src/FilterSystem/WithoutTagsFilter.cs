/*
 * Pooled filter that matches a tag collection only when it holds none of the excluded tags. The
 * Spawn overloads take one to four tags, an array or a sequence, and put them in a set, which
 * drops duplicates. Despawn clears the set, so a reused instance starts empty.
 */
using System;
using System.Collections.Generic;

using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    public class WithoutTagsFilter : BaseFilter<ICollection<string>>
    {
        private readonly HashSet<string> m_withoutTags = new HashSet<string>();



        public static WithoutTagsFilter Spawn(string tag0)
        {
            // The overloads for up to four tags add them directly, without a params array.
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.Add(tag0);
            return filter;
        }
        public static WithoutTagsFilter Spawn(string tag0, string tag1)
        {
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.Add(tag0);
            filter.m_withoutTags.Add(tag1);
            return filter;
        }
        public static WithoutTagsFilter Spawn(string tag0, string tag1, string tag2)
        {
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.Add(tag0);
            filter.m_withoutTags.Add(tag1);
            filter.m_withoutTags.Add(tag2);
            return filter;
        }
        public static WithoutTagsFilter Spawn(string tag0, string tag1, string tag2, string tag3)
        {
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.Add(tag0);
            filter.m_withoutTags.Add(tag1);
            filter.m_withoutTags.Add(tag2);
            filter.m_withoutTags.Add(tag3);
            return filter;
        }
        public static WithoutTagsFilter Spawn(params string[] excludedTags)
        {
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.AddRangeOrNull(excludedTags);
            return filter;
        }
        public static WithoutTagsFilter Spawn(IEnumerable<string> excludedTags)
        {
            var filter = SimplePools.Spawn<WithoutTagsFilter>();
            filter.m_withoutTags.AddRangeOrNull(excludedTags);
            return filter;
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_withoutTags.Clear();
        }
        public override bool Match(ICollection<string> tags)
        {
            // A null collection holds no excluded tag, so it always matches, unlike in
            // WithTagsFilter.
            if (tags == null)
                return true;
            // Any shared tag fails the match. With excluded {x}, tags [a, x] fail and [a, b] pass.
            // An empty excluded set matches every collection.
            foreach (string childTag in m_withoutTags)
            {
                if (tags.Contains(childTag))
                    return false;
            }
            return true;
        }
    }
}
