/*
 * Marks a class as a project option group with an optional name and sort order; GroupName gives
 * string.Empty whenever NotNullOrEmpty fails.
 */
using System;

namespace Utility
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProjectOptionGroupAttribute : Attribute
    {
        private readonly string m_groupName;
        public string GroupName => m_groupName.NotNullOrEmpty() ? m_groupName : string.Empty;
        public int Order { get; }

        public ProjectOptionGroupAttribute(string groupName = "", int order = 0)
        {
            m_groupName = groupName;
            Order = order;
        }
    }
}
