/*
 * Marks a method, property or field as a project option with a group, an order within it and a
 * display name; GroupOrder stays 0 unless it is given.
 */
using System;

namespace Utility
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class ProjectOptionAttribute : Attribute
    {
        private readonly string m_groupName;
        public string GroupName => m_groupName.NotNullOrEmpty() ? m_groupName : string.Empty;
        public int GroupOrder { get; }
        public string ShowName { get; }

        public ProjectOptionAttribute(string groupName, int groupOrder, string showName = "")
        {
            m_groupName = groupName;
            GroupOrder = groupOrder;
            ShowName = showName;
        }

        /// <summary>
        /// A single string argument binds to the showName-only constructor, which needs no default
        /// filled in, so it sets ShowName and not the group.
        /// </summary>
        public ProjectOptionAttribute(string groupName, string showName = "")
        {
            m_groupName = groupName;
            ShowName = showName;
        }

        public ProjectOptionAttribute(string showName = "")
        {
            m_groupName = string.Empty;
            ShowName = showName;
        }
    }
}
