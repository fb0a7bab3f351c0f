/*
 * Attribute whose constructor strings go into a HashSet, so repeated tags are stored once.
 */
using System;
using System.Collections.Generic;

namespace Utility
{
    public class TagsAttribute : Attribute
    {
        public HashSet<string> Tags { get; } = new HashSet<string>();
        public TagsAttribute(params string[] tags)
        {
            Tags.AddRangeOrNull(tags);
        }
    }
}
