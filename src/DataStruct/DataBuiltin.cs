/*
 * Registers the built-in data combiners under fixed names, where each constant's value equals its
 * own name and serves as the registry key. Init pairs the names with arithmetic, bitwise and Data
 * helper functions through AddCombiner, which forwards to DataCombinerCenter.
 */
namespace Utility.DataStruct
{
    public static class DataBuiltin
    {
        /// <summary>
        /// 用于初始化显式初始化所有的DataBuiltin内容
        /// </summary>
        [DataStructInit]
        public static class DataCombiners
        {
            public const string Add = "Add";
            public const string Multiply = "Multiply";
            public const string TakeMax = "TakeMax";
            public const string TakeMin = "TakeMin";
            public const string And = "And";
            public const string Or = "Or";
            public const string Xor = "Xor";
            public const string Override = "Override";
            public const string None = "None";

            /// <summary>
            /// Private and parameterless; the enclosing class carries the DataStructInit attribute.
            /// Override uses Data.TakeRight and None uses Data.TakeLeft.
            /// </summary>
            static void Init()
            {
                AddCombiner(Add, new DataCombiner((a, b) => a + b));
                AddCombiner(Multiply, new DataCombiner((a, b) => a * b));
                AddCombiner(TakeMax, new DataCombiner(Data.TakeMax));
                AddCombiner(TakeMin, new DataCombiner(Data.TakeMin));
                AddCombiner(And, new DataCombiner((a, b) => a & b));
                AddCombiner(Or, new DataCombiner((a, b) => a | b));
                AddCombiner(Xor, new DataCombiner((a, b) => a ^ b));
                AddCombiner(Override, new DataCombiner(Data.TakeRight));
                AddCombiner(None, new DataCombiner(Data.TakeLeft));
            }

            /// <summary>
            /// Public, so other code can register further names the same way.
            /// </summary>
            public static void AddCombiner(string key, DataCombiner combiner)
            {
                DataCombinerCenter.Add(key, combiner);
            }
        }
    }
}
