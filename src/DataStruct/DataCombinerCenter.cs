using System.Collections.Generic;

namespace Utility.DataStruct {
    /// <summary>
    /// Combiners by key. The first use runs every [DataStructInit] Init(), so the built-in
    /// combiners are there before any is read.
    /// </summary>
    public static class DataCombinerCenter {
        private static readonly Dictionary<string, DataCombiner> combiners = new Dictionary<string, DataCombiner>();

        static DataCombinerCenter() => ReflectionEX.InvokeInit<DataStructInitAttribute>();

        public static void Add(string key, DataCombiner combiner) => combiners[key] = combiner;

        /// <summary>
        /// Null for an unknown key.
        /// </summary>
        public static DataCombiner Get(string key) => combiners.TryGetValue(key);
    }
}
