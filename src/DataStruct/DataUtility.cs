using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Utility.DataStruct {
    /// <summary>
    /// The text form of Data's arrays is a JSON array. Numbers are written as doubles, so int, float
    /// and double arrays of equal values give the same text.
    /// </summary>
    public static class DataUtility {
        public static string ArrayToString(IEnumerable<int> values) => ArrayToString(values.Select(v => (double)v));
        public static string ArrayToString(IEnumerable<float> values) => ArrayToString(values.Select(v => (double)v));
        public static string ArrayToString(IEnumerable<double> values) => JsonConvert.SerializeObject(values);
        public static string ArrayToString(IEnumerable<bool> values) => JsonConvert.SerializeObject(values);
        public static string ArrayToString(IEnumerable<string> values) => JsonConvert.SerializeObject(values);
        public static string ArrayToString(IEnumerable<Guid> values) => JsonConvert.SerializeObject(values);

        /// <summary>
        /// Adds the items of str to result; null or empty text adds nothing.
        /// </summary>
        public static void ParseArrayString(string str, ICollection<int> result) => Read<double>(str, v => result.Add((int)v));
        public static void ParseArrayString(string str, ICollection<float> result) => Read<double>(str, v => result.Add((float)v));
        public static void ParseArrayString(string str, ICollection<double> result) => Read<double>(str, result.Add);
        public static void ParseArrayString(string str, ICollection<bool> result) => Read<bool>(str, result.Add);
        public static void ParseArrayString(string str, ICollection<string> result) => Read<string>(str, result.Add);
        public static void ParseArrayString(string str, ICollection<Guid> result) => Read<Guid>(str, result.Add);

        private static void Read<T>(string str, Action<T> add) {
            if (string.IsNullOrEmpty(str)) return;
            foreach (var item in JsonConvert.DeserializeObject<List<T>>(str)) add(item);
        }

        /// <summary>
        /// Splits tuple text such as "(1, 2, 3, 4)" into its items; the brackets are optional.
        /// </summary>
        internal static string[] SplitTuple(string str, int count) {
            var items = str.Trim().TrimStart('(').TrimEnd(')').Split(',');
            if (items.Length != count) throw new FormatException($"Expected {count} items: {str}");
            return items;
        }
    }
}
