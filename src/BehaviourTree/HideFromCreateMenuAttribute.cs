using System;

namespace Utility.BehaviourTree
{
    /// <summary>
    /// Marks a node class to leave out of a node create menu, e.g. one built from a delegate or the root.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HideFromCreateMenuAttribute : Attribute
    {
    }
}
