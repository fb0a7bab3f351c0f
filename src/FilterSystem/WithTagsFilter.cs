/*
 * Pooled filter that matches a tag collection only when it contains every required tag. The Spawn
 * overloads take one to four tags, an array or a sequence, and put them in a set, which drops
 * duplicates. The set is cleared on despawn, so a reused instance starts empty.
 */
using System;
using System.Collections.Generic;

using Utility.PoolSystem;

namespace Utility.FilterSystem
{
    public class WithTagsFilter : BaseFilter<ICollection<string>>
    {
        private readonly HashSet<string> m_withTags = new HashSet<string>();



        // interface
        public static WithTagsFilter Spawn(string tag0)
        {
            // The fixed-count overloads add tags directly, so calls with up to four tags build no
            // params array.
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.Add(tag0);
            return filter;
        }
        public static WithTagsFilter Spawn(string tag0, string tag1)
        {
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.Add(tag0);
            filter.m_withTags.Add(tag1);
            return filter;
        }
        public static WithTagsFilter Spawn(string tag0, string tag1, string tag2)
        {
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.Add(tag0);
            filter.m_withTags.Add(tag1);
            filter.m_withTags.Add(tag2);
            return filter;
        }
        public static WithTagsFilter Spawn(string tag0, string tag1, string tag2, string tag3)
        {
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.Add(tag0);
            filter.m_withTags.Add(tag1);
            filter.m_withTags.Add(tag2);
            filter.m_withTags.Add(tag3);
            return filter;
        }
        public static WithTagsFilter Spawn(params string[] requiredTags)
        {
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.AddRangeOrNull(requiredTags);
            return filter;
        }
        public static WithTagsFilter Spawn(IEnumerable<string> requiredTags)
        {
            var filter = SimplePools.Spawn<WithTagsFilter>();
            filter.m_withTags.AddRangeOrNull(requiredTags);
            return filter;
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_withTags.Clear();
        }
        public override bool Match(ICollection<string> tags)
        {
            // A null collection never matches, even when no tags are required.
            if (tags == null)
                return false;
            // Each required tag is looked up in tags. With required {a, b}, tags [a, b, c] match,
            // while [a] fails at b. An empty requirement set matches any non-null collection.
            foreach (string childTag in m_withTags)
            {
                if (!tags.Contains(childTag))
                    return false;
            }
            return true;
        }
    }
}
