using System.Collections.Generic;

namespace Utility.DataStruct {
    /// <summary>
    /// Data by name, e.g. the variables an expression reads.
    /// </summary>
    public class DataTable : Dictionary<string, Data> {
    }
}
