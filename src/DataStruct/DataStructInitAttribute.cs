using System;

namespace Utility.DataStruct {
    /// <summary>
    /// Marks a static class whose static Init() DataCombinerCenter runs before its first use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataStructInitAttribute : Attribute {
    }
}
