using System;

namespace Utility.Json
{
    /// <summary>
    /// Marks a JsonConverter as the default one of the type it converts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DefaultJsonConverterAttribute : Attribute
    {
    }
}
