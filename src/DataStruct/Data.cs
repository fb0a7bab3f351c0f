/*
 * Data is a tagged value: dataType says which kind it holds, and that decides where the payload
 * lives. Numbers, bools, enum codes, Guids and tuples sit in the overlapping fields of value,
 * while strings and arrays sit in stringVal, with arrays kept in their string form. Instances come
 * from the static factories, Parse, Default and the implicit conversions, which all go through the
 * private constructor. Readers such as AsInt or AsGuid check the tag with AssertIsType before
 * reading the matching storage. Arithmetic, logic and comparison helpers use the same checks and
 * mostly treat a Null operand as absent, returning the other operand.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;
using Utility.Json;

namespace Utility.DataStruct {
    /// <summary>
    /// Canbe serialized
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DataConverter))]
    public partial struct Data : IEquatable<Data>, ISerializationCallbackReceiver {
        /// <summary>
        /// Discriminator for the whole struct; every reader switches on it. Because Types.Null is
        /// 0, a default-constructed Data reads as Null.
        /// </summary>
        [SerializeField]
        [JsonProperty("type")]
        private Types dataType;

        /// <summary>
        /// Holds the payload itself for String and the four array types. For the other kinds it is
        /// only a transfer slot, which DataUnity.cs fills before serialization and parses back
        /// afterwards, because value is not serialized.
        /// </summary>
        [SerializeField]
        [JsonProperty("value")]
        private string stringVal;

        /// <summary>
        /// In-memory payload for every non-string kind. It has no SerializeField or JsonProperty,
        /// so it survives serialization only by way of stringVal.
        /// </summary>
        private ValueType value;

        /// <summary>
        /// All fields share offset 0, so the struct is a union sized by its largest member. Writing
        /// one field overwrites the bytes of the others, and only the field that matches dataType
        /// is meaningful to read.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct ValueType {
            [FieldOffset(0)]
            public bool v_bool;

            [FieldOffset(0)]
            public double v_double;

            [FieldOffset(0)]
            public Guid v_guid;

            [FieldOffset(0)]
            public IntTuple4 v_int4;

            [FieldOffset(0)]
            public FloatTuple4 v_float4;

            [FieldOffset(0)]
            public ByteTuple16 v_byte16;

            /// <summary>
            /// Chaining to this() zeroes the whole union first, so bytes beyond the written member
            /// are zero rather than left unassigned.
            /// </summary>
            public ValueType(bool val) : this() {
                v_bool = val;
            }

            public ValueType(double val) : this() {
                v_double = val;
            }

            public ValueType(Guid val) : this() {
                v_guid = val;
            }

            public ValueType(IntTuple4 val) : this() {
                v_int4 = val;
            }

            public ValueType(FloatTuple4 val) : this() {
                v_float4 = val;
            }

            public ValueType(ByteTuple16 val) : this() {
                v_byte16 = val;
            }
        }

        /// <summary>
        /// Byte-backed tag. Unity stores enum fields by their numeric value, so reordering or
        /// inserting members changes the meaning of saved data. InspectorName sets the label shown
        /// in the Unity inspector.
        /// </summary>
        public enum Types : byte {
            [InspectorName("无")]
            Null = 0,

            [InspectorName("数字")]
            Number,

            [InspectorName("布尔")]
            Bool,

            [InspectorName("字符串")]
            String,

            [InspectorName("标识符")]
            Guid,

            [InspectorName("枚举")]
            Enum,

            [InspectorName("数字数组")]
            NumberArray,

            [InspectorName("布尔数组")]
            BoolArray,

            [InspectorName("字符串数组")]
            StringArray,

            [InspectorName("标识符数组")]
            GuidArray,

            [InspectorName("整数组4")]
            IntTuple4,

            [InspectorName("浮点数组4")]
            FloatTuple4,

            [InspectorName("字节组16")]
            ByteTuple16
        }

        /// <summary>
        /// Rounding mode for the AsInt family; Null means no rounding, and the later cast to int
        /// then truncates toward zero.
        /// </summary>
        public enum RoundingType {
            [InspectorName("无")]
            Null,

            [InspectorName("四舍五入")]
            Round,

            [InspectorName("向下取整")]
            Floor,

            [InspectorName("向上取整")]
            Ceil,
        }

        /// <summary>
        /// Selects the test that Compare runs; the inspector labels are the operator symbols.
        /// </summary>
        public enum CompareTypes {
            [InspectorName("==")]
            Equals,

            [InspectorName("!=")]
            NotEquals,

            [InspectorName(">")]
            Greater,

            [InspectorName(">=")]
            GreaterOrEquals,

            [InspectorName("<")]
            Less,

            [InspectorName("<=")]
            LessOrEquals,
        }

        /// <summary>
        /// default(Data) has dataType Null and a zeroed union; the Null property hands out this
        /// shared value.
        /// </summary>
        private static readonly Data nullData = new Data();

        public static Data Null => nullData;
        /// <summary>
        /// Each canonical value below is built once at type initialization. Data is a struct, so
        /// every read returns a copy and callers cannot change the shared instance.
        /// </summary>
        public static Data Zero { get; } = New(0);

        public static Data One { get; } = New(1);
        /// <summary>
        /// A String holding an empty text, which is distinct from Null.
        /// </summary>
        public static Data EmptyString { get; } = New("");

        public static Data True { get; } = New(true);

        public static Data False { get; } = New(false);

        public static Data DefaultGuid { get; } = New(default(Guid));

        /// <summary>
        /// An Enum with code 0, not tied to any concrete enum type.
        /// </summary>
        public static Data DefaultEnum { get; } = NewEnum(0);

        /// <summary>
        /// Default returns these for the array tags, so a defaulted array is an empty array of its
        /// kind rather than Null.
        /// </summary>
        public static Data EmptyNumberArray { get; } = New(Empty<double>.Array);

        public static Data EmptyBoolArray { get; } = New(Empty<bool>.Array);

        public static Data EmptyStringArray { get; } = New(Empty<string>.Array);

        public static Data EmptyGuidArray { get; } = New(Empty<Guid>.Array);

        public static Data DefaultIntTuple4 { get; } = New(default(IntTuple4));

        public static Data DefaultFloatTuple4 { get; } = New(default(FloatTuple4));

        public static Data DefaultByteTuple16 { get; } = New(default(ByteTuple16));

        /// <summary>
        /// Maps a runtime object to a Data by trying the cases in order, so the first matching
        /// pattern wins. A boxed enum does not match int, so it reaches the Enum case and is stored
        /// by its code.
        /// </summary>
        public static Data Parse(object val) {
            switch (val) {
                case null:
                    return Null;
                // All scalar numeric cases end up storing a double, so Parse(3) and Parse(3.0)
                // give equal Data.
                case int intVal:
                    return New(intVal);
                // Any sequence type counts here, for example an int[] or a HashSet<int>. It
                // becomes a NumberArray in the same string form as the float and double sequences
                // below.
                case IEnumerable<int> intVals:
                    return New(intVals);
                case float floatVal:
                    return New(floatVal);
                case IEnumerable<float> floatVals:
                    return New(floatVals);
                case double doubleVal:
                    return New(doubleVal);
                case IEnumerable<double> doubleVals:
                    return New(doubleVals);
                case bool boolVal:
                    return New(boolVal);
                case IEnumerable<bool> boolVals:
                    return New(boolVals);
                // A string also implements IEnumerable<char>, which none of the sequence cases
                // test, so text always lands here as a String.
                case string str:
                    return New(str);
                case IEnumerable<string> strs:
                    return New(strs);
                case Enum enumVal:
                    return New(enumVal);
                case Guid guid:
                    return New(guid);
                case IEnumerable<Guid> guids:
                    return New(guids);
                case IntTuple4 intTuple4:
                    return New(intTuple4);
                case FloatTuple4 floatTuple4:
                    return New(floatTuple4);
                case ByteTuple16 byteTuple16:
                    return New(byteTuple16);
                // Anything else throws NotSupportedException, including sequences of other element
                // types such as long. A null never gets here because the first case catches it.
                default:
                    throw new NotSupportedException($"does not support type: {val.GetType()}");
            }
        }

        /// <summary>
        /// Rebuilds a Data from a tag and its text. Number uses the invariant culture, so "1.5"
        /// parses the same on every machine. The double, bool and Guid parses throw FormatException
        /// on malformed text rather than falling back to a default.
        /// </summary>
        public static Data Parse(Types dataType, string str, Type underlyingType = null) {
            switch (dataType) {
                case Types.Null:
                    return Null;
                case Types.Number:
                    return New(double.Parse(str, System.Globalization.CultureInfo.InvariantCulture));
                case Types.Bool:
                    // bool.Parse ignores case and surrounding whitespace, so " TRUE " reads as
                    // true.
                    return New(bool.Parse(str));
                case Types.String:
                    return New(str);
                case Types.Guid:
                    return New(Guid.Parse(str));
                case Types.Enum:
                    // Without a type, str must be the integer code, e.g. "2". With a type,
                    // Enum.Parse also accepts a member name. Either way the result is stored by
                    // its integer code, so both paths yield the same Data for the same member.
                    return underlyingType == null ? NewEnum(int.Parse(str)) : New(Enum.Parse(underlyingType, str) as Enum);
                case Types.NumberArray:
                    // The pooled list only stages the parsed items. New re-encodes them with
                    // ArrayToString before the using block returns the list, so the stored text is
                    // the normalized form rather than str itself.
                    using (var list = Buffers.SpawnList<double>()) {
                        DataUtility.ParseArrayString(str, list);
                        return New(list);
                    }
                case Types.BoolArray:
                    using (var list = Buffers.SpawnList<bool>()) {
                        DataUtility.ParseArrayString(str, list);
                        return New(list);
                    }
                case Types.StringArray:
                    using (var list = Buffers.SpawnList<string>()) {
                        DataUtility.ParseArrayString(str, list);
                        return New(list);
                    }
                case Types.GuidArray:
                    using (var list = Buffers.SpawnList<Guid>()) {
                        DataUtility.ParseArrayString(str, list);
                        return New(list);
                    }
                case Types.IntTuple4:
                    return New(IntTuple4.Parse(str));
                case Types.FloatTuple4:
                    return New(FloatTuple4.Parse(str));
                case Types.ByteTuple16:
                    return New(ByteTuple16.Parse(str));
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
            }
        }

        /// <summary>
        /// Returns the canonical empty or zero value of each kind, e.g. Default(Types.Number) is
        /// Zero and Default(Types.StringArray) is EmptyStringArray. Tag values outside the enum
        /// throw.
        /// </summary>
        public static Data Default(Types dataType) {
            switch (dataType) {
                case Types.Null:
                    return Null;
                case Types.Number:
                    return Zero;
                case Types.Bool:
                    return False;
                case Types.String:
                    return EmptyString;
                case Types.Guid:
                    return DefaultGuid;
                case Types.Enum:
                    return DefaultEnum;
                case Types.NumberArray:
                    return EmptyNumberArray;
                case Types.BoolArray:
                    return EmptyBoolArray;
                case Types.StringArray:
                    return EmptyStringArray;
                case Types.GuidArray:
                    return EmptyGuidArray;
                case Types.IntTuple4:
                    return DefaultIntTuple4;
                case Types.FloatTuple4:
                    return DefaultFloatTuple4;
                case Types.ByteTuple16:
                    return DefaultByteTuple16;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
            }
        }

        /// <summary>
        /// Every numeric input funnels into this overload, so ints and floats are all stored as
        /// double. The nested initializer writes v_double inside the value field of the new
        /// instance.
        /// </summary>
        public static Data New(double val) {
            return new Data(Types.Number) { value = { v_double = val } };
        }

        /// <summary>
        /// A null nullable maps to Null. Otherwise val.Value becomes a Data through the implicit
        /// double conversion, which calls New(double).
        /// </summary>
        public static Data New(double? val) {
            return val == null ? Null : val.Value;
        }

        /// <summary>
        /// Widening an int to double is exact, so New(7).AsInt() gives back 7.
        /// </summary>
        public static Data New(int val) {
            return New((double)val);
        }

        /// <summary>
        /// Goes through double?, so a null int? also becomes Null.
        /// </summary>
        public static Data New(int? val) {
            return New(val == null ? (double?)null : val.Value);
        }

        /// <summary>
        /// The float is widened as it stands, so 0.1f is stored as 0.100000001490116… and does not
        /// equal New(0.1).
        /// </summary>
        public static Data New(float val) {
            return New((double)val);
        }

        public static Data New(float? val) {
            return New(val == null ? (double?)null : val.Value);
        }

        /// <summary>
        /// Arrays are not kept as arrays. The sequence is encoded once by ArrayToString into
        /// stringVal, and readers parse that text again on every access.
        /// </summary>
        public static Data New(IEnumerable<int> val) {
            return val == null ? Null :
                new Data(Types.NumberArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        public static Data New(IEnumerable<float> val) {
            return val == null ? Null :
                new Data(Types.NumberArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        public static Data New(IEnumerable<double> val) {
            return val == null ? Null :
                new Data(Types.NumberArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        /// <summary>
        /// Bools live in v_bool; the rest of the union stays zero from the constructor.
        /// </summary>
        public static Data New(bool val) {
            return new Data(Types.Bool) { value = { v_bool = val } };
        }

        public static Data New(bool? val) {
            return val == null ? Null : val.Value;
        }

        public static Data New(IEnumerable<bool> val) {
            return val == null ? Null :
                new Data(Types.BoolArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        /// <summary>
        /// A null string reference becomes Null rather than an empty String.
        /// </summary>
        public static Data New(string val) {
            return val == null ? Null :
                new Data(Types.String) { stringVal = val };
        }

        public static Data New(IEnumerable<string> val) {
            return val == null ? Null :
                new Data(Types.StringArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        /// <summary>
        /// Guids are stored by value in the union. The empty Guid stays a Guid kind rather than
        /// becoming Null.
        /// </summary>
        public static Data New(Guid val) {
            return new Data(Types.Guid) { value = { v_guid = val } };
        }

        /// <summary>
        /// Stores only the owner's Id, so the result is an ordinary Guid Data with no link back to
        /// the owner.
        /// </summary>
        public static Data New(IGuid val) {
            return new Data(Types.Guid) { value = { v_guid = val.Id } };
        }

        public static Data New(IEnumerable<Guid> val) {
            return val == null ? Null :
                new Data(Types.GuidArray) { stringVal = DataUtility.ArrayToString(val) };
        }

        /// <summary>
        /// Collects the Ids into a pooled list and encodes it through New(IEnumerable&lt;Guid&gt;)
        /// before the list is disposed.
        /// </summary>
        public static Data New(IEnumerable<IGuid> guidOwners) {
            if (guidOwners == null) return Null;
            using (var list = Buffers.SpawnList<Guid>()) {
                foreach (var guidOwner in guidOwners) {
                    // A null owner becomes the empty Guid instead of being skipped, so positions
                    // line up with the input sequence.
                    list.Add(guidOwner?.Id ?? default);
                }
                return New(list);
            }
        }

        /// <summary>
        /// Keeps only the integer code, not the enum type. Convert.ToInt32 throws OverflowException
        /// for a member whose value lies outside the int range, such as a large ulong-backed value.
        /// </summary>
        public static Data New(Enum val) {
            return val == null ? Null :
                new Data(Types.Enum) { value = { v_double = Convert.ToInt32(val) } };
        }

        /// <summary>
        /// Enum codes share v_double with numbers and differ from them only by the tag, so
        /// NewEnum(3) is not equal to New(3).
        /// </summary>
        public static Data NewEnum(int enumCode) {
            return new Data(Types.Enum) { value = { v_double = enumCode } };
        }

        /// <summary>
        /// Tuples are stored in the union like the other fixed-size kinds, so no string encoding is
        /// involved.
        /// </summary>
        public static Data New(IntTuple4 val) {
            return new Data(Types.IntTuple4) { value = { v_int4 = val } };
        }

        public static Data New(FloatTuple4 val) {
            return new Data(Types.FloatTuple4) { value = { v_float4 = val } };
        }

        public static Data New(ByteTuple16 val) {
            return new Data(Types.ByteTuple16) { value = { v_byte16 = val } };
        }

        /// <summary>
        /// Sole constructor; the factories set the payload afterwards through object initializers.
        /// </summary>
        private Data(Types type) {
            // A struct constructor must assign every field before returning. Assigning default
            // clears value and stringVal in one step.
            this = default;
            dataType = type;
        }

        /// <summary>
        /// Applies the chosen mode and still returns a double. Round uses Math.Round's default
        /// midpoint rule, which rounds to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        private static double Round(double val, RoundingType roundingType) {
            switch (roundingType) {
                case RoundingType.Null:
                    return val;
                case RoundingType.Round:
                    return Math.Round(val);
                case RoundingType.Floor:
                    return Math.Floor(val);
                case RoundingType.Ceil:
                    return Math.Ceiling(val);
                // Unknown mode values leave the number unrounded rather than throwing.
                default:
                    return val;
            }
        }

        /// <summary>将Number类型转换为int类型</summary>
        /// <exception cref="Exception">参数错误</exception>
        public int AsInt(RoundingType roundingType = RoundingType.Null) {
            // Strict form: a Null Data throws here, unlike the overloads below that accept Null.
            // With no rounding the cast truncates toward zero, so -1.7 becomes -1, while Floor
            // gives -2.
            AssertIsType(Types.Number, false);
            return (int)Round(value.v_double, roundingType);
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为int类型，如果为Null则返回默认值</summary>
        /// <exception cref="Exception">参数错误</exception>
        public int AsInt(int defaultValue, RoundingType roundingType = RoundingType.Null) {
            // Null passes the check and returns defaultValue; any other non-Number kind still
            // throws.
            AssertIsType(Types.Number, true);
            return IsNumber ? (int)Round(value.v_double, roundingType) : defaultValue;
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为int类型，如果为Null则返回null</summary>
        /// <exception cref="Exception">参数错误</exception>
        public int? AsIntOrNull(RoundingType roundingType = RoundingType.Null) {
            // Same check as above, but a Null Data yields null instead of a fallback.
            AssertIsType(Types.Number, true);
            return IsNumber ? (int)Round(value.v_double, roundingType) : (int?)null;
        }

        /// <summary>将数据转换为一个数字数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsIntArray(ICollection<int> array) {
            // Parses stringVal into the caller's collection on every call. For a Null Data the
            // collection is left as it was.
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>将<see cref="Types.Number"/>向上取整并转换为<see cref="int"/>类型</summary>
        public int CeilToInt() {
            // Uses the strict overload, so 2.1 becomes 3 and a Null Data throws.
            return AsInt(RoundingType.Ceil);
        }

        public int CeilToInt(int defaultValue) {
            // The defaultValue overload returns the fallback for Null instead of throwing.
            return AsInt(defaultValue, RoundingType.Ceil);
        }

        /// <summary>将<see cref="Types.Number"/>向下取整并转换为<see cref="int"/>类型</summary>
        public int FloorToInt() {
            // Floor rounds toward negative infinity, so -2.1 becomes -3.
            return AsInt(RoundingType.Floor);
        }

        public int FloorToInt(int defaultValue) {
            return AsInt(defaultValue, RoundingType.Floor);
        }

        /// <summary>将<see cref="Types.Number"/>四舍五入并转换为<see cref="int"/>类型</summary>
        public int RoundToInt() {
            // Rounding to even applies here, so 0.5 rounds to 0 and 1.5 to 2.
            return AsInt(RoundingType.Round);
        }

        public int RoundToInt(int defaultValue) {
            return AsInt(defaultValue, RoundingType.Round);
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为float类型，如果类型不匹配则抛出异常</summary>
        /// <exception cref="Exception">参数错误</exception>
        public float AsFloat() {
            AssertIsType(Types.Number, false);
            // Narrowing to float can lose precision, e.g. 16777217 comes back as 16777216.
            return (float)value.v_double;
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为float类型，如果为Null则返回默认值</summary>
        /// <exception cref="Exception">参数错误</exception>
        public float AsFloat(float defaultValue) {
            AssertIsType(Types.Number, true);
            return IsNumber ? (float)value.v_double : defaultValue;
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为float类型，如果为Null则返回null</summary>
        /// <exception cref="Exception">参数错误</exception>
        public float? AsFloatOrNull() {
            AssertIsType(Types.Number, true);
            return IsNumber ? (float)value.v_double : (float?)null;
        }

        /// <summary>将数据转换为一个数字数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsFloatArray(ICollection<float> array) {
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为double类型，如果类型不匹配则抛出异常</summary>
        /// <exception cref="Exception">参数错误</exception>
        public double AsDouble() {
            AssertIsType(Types.Number, false);
            // Returns the stored double exactly, since every numeric kind is stored in that form.
            return value.v_double;
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为double类型，如果为Null则返回默认值</summary>
        /// <exception cref="Exception">参数错误</exception>
        public double AsDouble(double defaultValue) {
            AssertIsType(Types.Number, true);
            // Returns defaultValue for Null, e.g. Data.Null.AsDouble(1) is 1.
            return IsNumber ? value.v_double : defaultValue;
        }

        /// <summary>将 <see cref="Types.Number"/> 类型转换为double类型，如果为Null则返回null</summary>
        /// <exception cref="Exception">参数错误</exception>
        public double? AsDoubleOrNull() {
            AssertIsType(Types.Number, true);
            return IsNumber ? value.v_double : (double?)null;
        }

        /// <summary>将数据转换为一个数字数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsDoubleArray(ICollection<double> array) {
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>将 <see cref="Types.Bool"/> 类型转换为bool类型，如果类型不匹配则抛出异常</summary>
        /// <exception cref="Exception">参数错误</exception>
        public bool AsBool() {
            // Reads v_bool from the union; the tag check stops it from reading the bytes of
            // another kind.
            AssertIsType(Types.Bool, false);
            return value.v_bool;
        }

        /// <summary>将 <see cref="Types.Bool"/> 类型转换为bool类型，如果为Null则返回默认值</summary>
        /// <exception cref="Exception">参数错误</exception>
        public bool AsBool(bool defaultValue) {
            // A Null Data gives defaultValue, so AsBool(true) treats a missing flag as set.
            AssertIsType(Types.Bool, true);
            return IsBool ? value.v_bool : defaultValue;
        }

        /// <summary>将 <see cref="Types.Bool"/> 类型转换为bool类型，如果为Null则返回null</summary>
        /// <exception cref="Exception">参数错误</exception>
        public bool? AsBoolOrNull() {
            AssertIsType(Types.Bool, true);
            return IsBool ? value.v_bool : (bool?)null;
        }

        /// <summary>将数据转换为一个布尔数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsBoolArray(ICollection<bool> array) {
            AssertIsType(Types.BoolArray, true);
            if (IsBoolArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>将 <see cref="Types.String"/> 类型转换为string，如果为Null则返回null</summary>
        /// <exception cref="Exception">参数错误</exception>
        public string AsString() {
            // A Null Data yields null here; neither AsString overload throws on Null.
            AssertIsType(Types.String, true);
            return IsString ? stringVal : null;
        }

        /// <summary>将 <see cref="Types.String"/> 类型转换为string，如果为Null则返回默认值</summary>
        /// <exception cref="Exception">参数错误</exception>
        public string AsString(string defaultValue) {
            AssertIsType(Types.String, true);
            // Returns defaultValue only for Null; an empty String still returns the empty text.
            return IsString ? stringVal : defaultValue;
        }

        /// <summary>将数据转换为一个字符串数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsStringArray(ICollection<string> array) {
            AssertIsType(Types.StringArray, true);
            if (IsStringArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>将数据转换为Guid，如果为Null则返回空Guid</summary>
        /// <exception cref="Exception">参数错误</exception>
        public Guid AsGuid() {
            // A Null Data gives the empty Guid, the same value DefaultGuid holds, so the two
            // cannot be told apart from the result.
            AssertIsType(Types.Guid, true);
            return IsGuid ? value.v_guid : default;
        }

        /// <summary>将数据转换为Guid数组</summary>
        /// <exception cref="Exception">参数错误</exception>
        public void AsGuidArray(ICollection<Guid> array) {
            AssertIsType(Types.GuidArray, true);
            if (IsGuidArray) DataUtility.ParseArrayString(stringVal, array);
        }

        /// <summary>
        /// Converts the stored code into a member of enumType, falling back on Null or on a failed
        /// parse.
        /// </summary>
        public Enum AsEnum(Type enumType, Enum defaultValue = null) {
            AssertIsType(Types.Enum, true);
            if (!IsEnum) {
                // For Null the result is defaultValue, or else the value 0 of enumType, which
                // Enum.ToObject builds even when no member is defined as 0.
                return defaultValue ?? (Enum)Enum.ToObject(enumType, 0);
            }

            try {
                // The code is truncated to int and passed as its decimal text, which Enum.Parse
                // accepts as a numeric value.
                return (Enum)Enum.Parse(enumType, ((int)value.v_double).ToString());
            }
            catch {
                // Any parse failure falls back the same way as the Null case instead of
                // propagating.
                return defaultValue ?? (Enum)Enum.ToObject(enumType, 0);
            }
        }

        /// <summary>
        /// 获取Enum
        /// </summary>
        /// <exception cref="Exception">无法转换时抛出异常</exception>
        public TEnum AsEnum<TEnum>(TEnum defaultValue = default) where TEnum : struct, Enum {
            // Unlike the non-generic form, a Null Data returns defaultValue, whose own default is
            // the zero value of TEnum.
            AssertIsType(Types.Enum, true);
            if (!IsEnum) {
                return defaultValue;
            }

            // Enum.TryParse accepts a numeric string even when no member has that value, so a code
            // such as 7 still converts to (TEnum)7.
            if (Enum.TryParse(((int)value.v_double).ToString(), out TEnum result)) {
                return result;
            }

            throw new Exception($"Failed to convert to {typeof(TEnum)}, the value is {value.v_double}");
        }

        /// <summary>
        /// Returns the raw integer code without any enum type, truncating the stored double.
        /// </summary>
        public int AsEnumCode(int defaultValue = 0) {
            AssertIsType(Types.Enum, true);
            return IsEnum ? (int)value.v_double : defaultValue;
        }

        public IntTuple4 AsIntTuple4() {
            // Strict: this overload passes no allowNull argument, so a Null Data throws. The
            // overload that takes a default value is the one that accepts Null.
            AssertIsType(Types.IntTuple4);
            return value.v_int4;
        }

        public IntTuple4 AsIntTuple4(IntTuple4 defaultValue) {
            AssertIsType(Types.IntTuple4, true);
            // Null returns defaultValue; any other non-IntTuple4 kind throws.
            return IsIntTuple4 ? value.v_int4 : defaultValue;
        }

        public FloatTuple4 AsFloatTuple4() {
            AssertIsType(Types.FloatTuple4);
            return value.v_float4;
        }

        public FloatTuple4 AsFloatTuple4(FloatTuple4 defaultValue) {
            AssertIsType(Types.FloatTuple4, true);
            return IsFloatTuple4 ? value.v_float4 : defaultValue;
        }

        public ByteTuple16 AsByteTuple16() {
            AssertIsType(Types.ByteTuple16);
            return value.v_byte16;
        }

        public ByteTuple16 AsByteTuple16(ByteTuple16 defaultValue) {
            AssertIsType(Types.ByteTuple16, true);
            return IsByteTuple16 ? value.v_byte16 : defaultValue;
        }

        /// <summary>
        /// These conversions let a plain value stand wherever a Data is expected. They also let the
        /// methods below return double, bool or string results directly.
        /// </summary>
        public static implicit operator Data(int val) {
            return New(val);
        }

        public static implicit operator Data(int? val) {
            return New(val);
        }

        /// <summary>
        /// Sequence conversions are declared for List&lt;T&gt; only, because C# does not allow
        /// user-defined conversions from interface types such as IEnumerable&lt;T&gt;.
        /// </summary>
        public static implicit operator Data(List<int> val) {
            return New(val);
        }

        public static implicit operator Data(bool val) {
            return New(val);
        }

        public static implicit operator Data(bool? val) {
            return New(val);
        }

        public static implicit operator Data(List<bool> val) {
            return New(val);
        }

        /// <summary>
        /// Float values go through New(float), so they are widened to double on the way in.
        /// </summary>
        public static implicit operator Data(float val) {
            return New(val);
        }

        public static implicit operator Data(float? val) {
            return New(val);
        }

        public static implicit operator Data(List<float> val) {
            return New(val);
        }

        public static implicit operator Data(double val) {
            return New(val);
        }

        public static implicit operator Data(double? val) {
            return New(val);
        }

        public static implicit operator Data(List<double> val) {
            return New(val);
        }

        public static implicit operator Data(string val) {
            return New(val);
        }

        public static implicit operator Data(List<string> val) {
            return New(val);
        }

        public static implicit operator Data(Guid val) {
            return New(val);
        }

        public static implicit operator Data(List<Guid> val) {
            return New(val);
        }

        /// <summary>
        /// Enum is a class, so a conversion from it is allowed; a null Enum reference becomes Null
        /// through New(Enum).
        /// </summary>
        public static implicit operator Data(Enum val) {
            return New(val);
        }

        public static implicit operator Data(IntTuple4 val) {
            return New(val);
        }

        public static implicit operator Data(FloatTuple4 val) {
            return New(val);
        }

        public static implicit operator Data(ByteTuple16 val) {
            return New(val);
        }

        /// <summary>
        /// 值类型
        /// </summary>
        public Types DataType => dataType;

        /// <summary>
        /// 是否不为null
        /// </summary>
        public bool HasValue => dataType != Types.Null;

        /// <summary>
        /// 无效值
        /// </summary>
        public bool IsNull => dataType == Types.Null;

        /// <summary>
        /// 数字
        /// </summary>
        public bool IsNumber => dataType == Types.Number;

        /// <summary>
        /// 数字数组
        /// </summary>
        public bool IsNumberArray => dataType == Types.NumberArray;

        /// <summary>
        /// 数字
        /// </summary>
        public bool IsNullOrNumber => dataType == Types.Null || dataType == Types.Number;

        /// <summary>
        /// 布尔
        /// </summary>
        public bool IsBool => dataType == Types.Bool;

        public bool IsBoolArray => dataType == Types.BoolArray;

        public bool IsGuid => dataType == Types.Guid;

        public bool IsGuidArray => dataType == Types.GuidArray;

        /// <summary>
        /// 枚举
        /// </summary>
        public bool IsEnum => dataType == Types.Enum;

        /// <summary>
        /// 字符串
        /// </summary>
        public bool IsString => dataType == Types.String;

        public bool IsStringArray => dataType == Types.StringArray;

        /// <summary>
        /// True for Null or String, matching what AsString accepts without throwing.
        /// </summary>
        public bool IsNullOrString => dataType == Types.Null || dataType == Types.String;

        public bool IsIntTuple4 => dataType == Types.IntTuple4;

        public bool IsFloatTuple4 => dataType == Types.FloatTuple4;

        public bool IsByteTuple16 => dataType == Types.ByteTuple16;

        /// <summary>
        /// Lists exactly the kinds TryGetItem handles. Checking it first avoids the
        /// NotSupportedException that every other kind throws.
        /// </summary>
        public bool CanGetItem {
            get {
                return dataType switch {
                    Types.NumberArray => true,
                    Types.BoolArray => true,
                    Types.StringArray => true,
                    Types.GuidArray => true,
                    Types.IntTuple4 => true,
                    Types.FloatTuple4 => true,
                    Types.ByteTuple16 => true,
                    _ => false
                };
            }
        }

        /// <summary>
        /// Renders the payload for display. Number and Enum use the current culture here, unlike
        /// the invariant text written for serialization. Null prints as the word Null, the same
        /// text that a String holding "Null" prints.
        /// </summary>
        public override string ToString() {
            switch (dataType) {
                case Types.Null:
                    return "Null";
                case Types.String:
                    return stringVal;
                case Types.Number:
                    return value.v_double.ToString();
                case Types.Bool:
                    return value.v_bool.ToString();
                case Types.Enum:
                    // An Enum prints its numeric code, since the enum type is not stored.
                    return value.v_double.ToString();
                case Types.NumberArray:
                case Types.BoolArray:
                case Types.StringArray:
                case Types.GuidArray:
                    return stringVal;
                case Types.Guid:
                    return value.v_guid.ToString();
                case Types.IntTuple4:
                    return value.v_int4.ToString();
                case Types.FloatTuple4:
                    return value.v_float4.ToString();
                case Types.ByteTuple16:
                    return value.v_byte16.ToString();
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// The format string applies to Number only; every other kind, Enum included, ignores it
        /// and uses ToString().
        /// </summary>
        public string ToString(string format) {
            if (IsNumber) return value.v_double.ToString(format);
            return ToString();
        }

        public override bool Equals(object obj) {
            // A null object counts as equal to a Null Data. A boxed value that is not a Data, such
            // as a boxed double, is never equal, even though an implicit conversion from it
            // exists.
            if (obj == null) return IsNull;
            return obj is Data data && Equals(data);
        }

        public bool Equals(Data other) {
            // Tags must match first, so a Number and an Enum with the same stored value are
            // unequal.
            if (dataType != other.dataType) return false;

            switch (dataType) {
                case Types.Null:
                    return true;
                case Types.Number:
                    return value.v_double == other.value.v_double;
                case Types.Bool:
                    return value.v_bool == other.value.v_bool;
                case Types.String:
                    // String and array kinds compare their text ordinally with string.Equals, so
                    // arrays are equal only when their encoded forms match exactly.
                    return stringVal.Equals(other.stringVal);
                case Types.Enum:
                    return value.v_double == other.value.v_double;
                case Types.NumberArray:
                case Types.BoolArray:
                case Types.StringArray:
                case Types.GuidArray:
                    return stringVal.Equals(other.stringVal);
                case Types.Guid:
                    return value.v_guid == other.value.v_guid;
                case Types.IntTuple4:
                    return value.v_int4 == other.value.v_int4;
                case Types.FloatTuple4:
                    return value.v_float4 == other.value.v_float4;
                case Types.ByteTuple16:
                    return value.v_byte16 == other.value.v_byte16;
                // Tag values outside the enum have no payload to compare, so they count as equal
                // once their tags match.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Combines the tag with the same payload field that Equals compares for that kind; a Null
        /// Data contributes only its tag.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = -1149821163;
            // The tag is mixed in first, so values of different kinds with the same payload, such
            // as Number 1 and Enum 1, usually hash apart.
            hashCode = hashCode * -1521134295 + dataType.GetHashCode();
            switch (dataType) {
                case Types.Number:
                    hashCode = hashCode * -1521134295 + value.v_double.GetHashCode();
                    break;
                case Types.Bool:
                    hashCode = hashCode * -1521134295 + value.v_bool.GetHashCode();
                    break;
                case Types.String:
                    hashCode = hashCode * -1521134295 + stringVal.GetHashCode();
                    break;
                case Types.Enum:
                    hashCode = hashCode * -1521134295 + value.v_double.GetHashCode();
                    break;
                case Types.NumberArray:
                case Types.BoolArray:
                case Types.StringArray:
                case Types.GuidArray:
                    hashCode = hashCode * -1521134295 + stringVal.GetHashCode();
                    break;
                case Types.Guid:
                    hashCode = hashCode * -1521134295 + value.v_guid.GetHashCode();
                    break;
                case Types.IntTuple4:
                    hashCode = hashCode * -1521134295 + value.v_int4.GetHashCode();
                    break;
                case Types.FloatTuple4:
                    hashCode = hashCode * -1521134295 + value.v_float4.GetHashCode();
                    break;
                case Types.ByteTuple16:
                    hashCode = hashCode * -1521134295 + value.v_byte16.GetHashCode();
                    break;
            }

            return hashCode;
        }

        /// <summary>
        /// Value equality through Equals, so Data.Null == default(Data) is true.
        /// </summary>
        public static bool operator ==(Data left, Data right) {
            return left.Equals(right);
        }

        public static bool operator !=(Data left, Data right) {
            return !(left == right);
        }

        /// <summary>
        /// Behaves like AsIntArray: parses the stored text into the given collection and leaves it
        /// unchanged for Null.
        /// </summary>
        public void ToArray_Int(ICollection<int> values) {
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        /// <summary>
        /// Returns a pooled list that the caller owns and should dispose, as TryGetItem does with a
        /// using block.
        /// </summary>
        public Buffers.List<int> SpawnArray_Int() {
            var list = Buffers.SpawnList<int>();
            ToArray_Int(list);
            return list;
        }

        public void ToArray_Float(ICollection<float> values) {
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        public Buffers.List<float> SpawnArray_Float() {
            var list = Buffers.SpawnList<float>();
            ToArray_Float(list);
            return list;
        }

        public void ToArray_Double(ICollection<double> values) {
            AssertIsType(Types.NumberArray, true);
            if (IsNumberArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        public Buffers.List<double> SpawnArray_Double() {
            var list = Buffers.SpawnList<double>();
            ToArray_Double(list);
            return list;
        }

        public void ToArray_Bool(ICollection<bool> values) {
            AssertIsType(Types.BoolArray, true);
            if (IsBoolArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        public Buffers.List<bool> SpawnArray_Bool() {
            var list = Buffers.SpawnList<bool>();
            ToArray_Bool(list);
            return list;
        }

        public void ToArray_String(ICollection<string> values) {
            AssertIsType(Types.StringArray, true);
            if (IsStringArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        public Buffers.List<string> SpawnArray_String() {
            var list = Buffers.SpawnList<string>();
            ToArray_String(list);
            return list;
        }

        public void ToArray_Guid(ICollection<Guid> values) {
            AssertIsType(Types.GuidArray, true);
            if (IsGuidArray) {
                DataUtility.ParseArrayString(stringVal, values);
            }
        }

        public Buffers.List<Guid> SpawnArray_Guid() {
            var list = Buffers.SpawnList<Guid>();
            ToArray_Guid(list);
            return list;
        }

        /// <summary>
        /// Returns the item at index of an array or tuple kind as a single Data. The array kinds
        /// decode the whole stored text into a pooled list on each call, so looping over indexes
        /// costs a full parse per item.
        /// </summary>
        public bool TryGetItem(int index, out Data data) {
            switch (dataType) {
                case Types.NumberArray:
                    using (var list = SpawnArray_Double()) {
                        bool result = list.TryGet(index, out double val);
                        // The out parameter must be set even when TryGet fails, so an out-of-range
                        // index yields the element type's default converted to Data, here 0.
                        data = val;
                        return result;
                    }
                case Types.BoolArray:
                    using (var list = SpawnArray_Bool()) {
                        bool result = list.TryGet(index, out bool val);
                        data = val;
                        return result;
                    }
                case Types.StringArray:
                    using (var list = SpawnArray_String()) {
                        bool result = list.TryGet(index, out string val);
                        // A missing string converts from null, so it comes back as Null rather
                        // than an empty String.
                        data = val;
                        return result;
                    }
                case Types.GuidArray:
                    using (var list = SpawnArray_Guid()) {
                        bool result = list.TryGet(index, out Guid val);
                        data = val;
                        return result;
                    }
                // Tuple kinds read the element straight from the union through the tuple's own
                // lookup, with no parsing.
                case Types.IntTuple4: {
                        bool result = value.v_int4.TryGetValue(index, out int val);
                        data = val;
                        return result;
                    }
                case Types.FloatTuple4: {
                        bool result = value.v_float4.TryGetValue(index, out float val);
                        data = val;
                        return result;
                    }
                case Types.ByteTuple16: {
                        bool result = value.v_byte16.TryGetByte(index, out byte val);
                        // Casting the byte to int selects the int conversion, so a tuple byte
                        // comes back as a Number.
                        data = (int)val;
                        return result;
                    }
                // Scalar and Null kinds have no items; CanGetItem reports this without throwing.
                default:
                    throw new NotSupportedException($"Type {dataType} cannot get item");
            }
        }

        /// <summary>
        /// allowNull widens the test so that a Null Data also passes; the overloads below accept up
        /// to four kinds at once.
        /// </summary>
        public bool IsType(Types type0, bool allowNull = false) {
            if (dataType == type0) return true;
            if (allowNull && IsNull) return true;
            return false;
        }

        public bool IsType(Types type0, Types type1, bool allowNull = false) {
            if (dataType == type0 || dataType == type1) return true;
            if (allowNull && IsNull) return true;
            return false;
        }

        public bool IsType(Types type0, Types type1, Types type2, bool allowNull = false) {
            if (dataType == type0 || dataType == type1 || dataType == type2) return true;
            if (allowNull && IsNull) return true;
            return false;
        }

        public bool IsType(Types type0, Types type1, Types type2, Types type3, bool allowNull = false) {
            if (dataType == type0 || dataType == type1 || dataType == type2 || dataType == type3) return true;
            if (allowNull && IsNull) return true;
            return false;
        }

        /// <summary>
        /// Throws a plain Exception naming the expected kinds, e.g. AssertIsType(Types.Number,
        /// true) on a Bool gives "Require Number|Null, but is Bool".
        /// </summary>
        public void AssertIsType(Types type0, bool allowNull = false) {
            if (!IsType(type0, allowNull)) {
                var typeName = $"{type0}";
                throw new Exception(
                    $"Require {typeName}{(allowNull ? "|Null" : "")}, but is {dataType}");
            }
        }

        public void AssertIsType(Types type0, Types type1, bool allowNull = false) {
            if (!IsType(type0, type1, allowNull)) {
                var typeName = $"{type0}|{type1}";
                throw new Exception(
                    $"Require {typeName}{(allowNull ? "|Null" : "")}, but is {dataType}");
            }
        }

        public void AssertIsType(Types type0, Types type1, Types type2, bool allowNull = false) {
            if (!IsType(type0, type1, type2, allowNull)) {
                var typeName = $"{type0}|{type1}|{type2}";
                throw new Exception(
                    $"Require {typeName}{(allowNull ? "|Null" : "")}, but is {dataType}");
            }
        }

        public void AssertIsType(Types type0, Types type1, Types type2, Types type3, bool allowNull = false) {
            if (!IsType(type0, type1, type2, type3, allowNull)) {
                var typeName = $"{type0}|{type1}|{type2}|{type3}";
                throw new Exception(
                    $"Require {typeName}{(allowNull ? "|Null" : "")}, but is {dataType}");
            }
        }

        /// <summary>
        /// 断言：数据类型相同
        /// </summary>
        public static void AssertSameType(Data a, Data b) {
            // Compares tags only, so two Null values pass, while a Number and an Enum fail.
            if (a.dataType != b.dataType) {
                throw new Exception($"DataTypes are not same: {a.dataType}, {b.dataType}");
            }
        }

        /// <summary>
        /// Shared null rule for binary operations: if either side is Null the answer is the other
        /// side, or Null when both are, and true tells the caller to return it at once. For example
        /// Add(Null, 5) gives 5 and LogicAnd(Null, false) gives false.
        /// </summary>
        private static bool TakeNullResult(Data a, Data b, out Data result) {
            if (a.IsNull) {
                if (b.IsNull) {
                    result = Null;
                    return true;
                }

                result = b;
                return true;
            }

            if (b.IsNull) {
                result = a;
                return true;
            }

            result = default;
            return false;
        }

        /// <summary>
        /// Builds the exception without throwing it, so callers write throw
        /// InvalidOperationError(...) as the last statement of a method that must return a Data.
        /// </summary>
        private static Exception InvalidOperationError(string operation, Data a, Data b) {
            return new Exception($"Operation {operation} is invalid between {a.dataType} and {b.dataType}");
        }

        /// <summary>
        /// Picks a unless it is Null, in which case it picks b, which may itself be Null.
        /// </summary>
        public static Data TakeLeft(Data a, Data b) {
            if (TakeNullResult(a, b, out var result)) return result;
            return a;
        }

        /// <summary>
        /// Swapping the arguments reuses the same rule with b preferred.
        /// </summary>
        public static Data TakeRight(Data a, Data b) {
            return TakeLeft(b, a);
        }

        /// <summary>
        /// Joins two String values. A Null side drops out, so Concat("ab", Data.Null) gives "ab".
        /// </summary>
        public static Data Concat(Data a, Data b) {
            a.AssertIsType(Types.String, true);
            b.AssertIsType(Types.String, true);
            if (TakeNullResult(a, b, out var result)) return result;

            // The concatenated string becomes a Data through the implicit string conversion.
            return a.stringVal + b.stringVal;
        }

        /// <summary>
        /// Ordering is defined for Number only; if either side is Null the result is false rather
        /// than an exception.
        /// </summary>
        public static bool IsGreater(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            return a.IsNumber && b.IsNumber && a.value.v_double > b.value.v_double;
        }

        public static bool IsGreaterOrEqual(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            // Because of the Null rule, Null >= Null is false even though Null == Null is true.
            return a.IsNumber && b.IsNumber && a.value.v_double >= b.value.v_double;
        }

        public static bool IsLess(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            return a.IsNumber && b.IsNumber && a.value.v_double < b.value.v_double;
        }

        public static bool IsLessOrEqual(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            return a.IsNumber && b.IsNumber && a.value.v_double <= b.value.v_double;
        }

        /// <summary>
        /// Equals and NotEquals accept any kinds through full value equality. The four ordering
        /// tests accept only Number or Null and throw for other kinds.
        /// </summary>
        public static bool Compare(Data a, Data b, CompareTypes compareType) {
            switch (compareType) {
                case CompareTypes.Equals:
                    return a.Equals(b);
                case CompareTypes.NotEquals:
                    return !a.Equals(b);
                case CompareTypes.Greater:
                    return IsGreater(a, b);
                case CompareTypes.GreaterOrEquals:
                    return IsGreaterOrEqual(a, b);
                case CompareTypes.Less:
                    return IsLess(a, b);
                case CompareTypes.LessOrEquals:
                    return IsLessOrEqual(a, b);
                default:
                    throw new ArgumentOutOfRangeException(nameof(compareType), compareType, null);
            }
        }

        /// <summary>
        /// Bounds the number between two optional limits. A Null value stays Null and a Null bound
        /// is ignored, so Clamp(12, Data.Null, 10) gives 10.
        /// </summary>
        public static Data Clamp(Data data, Data min, Data max) {
            data.AssertIsType(Types.Number, true);
            min.AssertIsType(Types.Number, true);
            max.AssertIsType(Types.Number, true);
            // Checked before the bounds, so a Null value is never replaced by a bound.
            if (data.IsNull) {
                return Null;
            }

            double val = data.value.v_double;
            if (min.IsNumber) {
                double valMin = min.value.v_double;
                val = valMin > val ? valMin : val;
            }

            // The upper bound is applied after the lower one, so when min exceeds max the result
            // is max, e.g. Clamp(5, 8, 3) raises 5 to 8 and then lowers it to 3.
            if (max.IsNumber) {
                double valMax = max.value.v_double;
                val = valMax < val ? valMax : val;
            }

            return val;
        }

        /// <summary>
        /// Null operands drop out through TakeNullResult, so TakeMax(Data.Null, 4) is 4.
        /// </summary>
        public static Data TakeMax(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            if (TakeNullResult(a, b, out var result)) return result;

            double val0 = a.value.v_double;
            double val1 = b.value.v_double;
            return val0 > val1 ? val0 : val1;
        }

        /// <summary>
        /// Mirror of TakeMax that keeps the lower value, e.g. TakeMin(2, 9) gives 2.
        /// </summary>
        public static Data TakeMin(Data a, Data b) {
            a.AssertIsType(Types.Number, true);
            b.AssertIsType(Types.Number, true);
            if (TakeNullResult(a, b, out var result)) return result;

            double val0 = a.value.v_double;
            double val1 = b.value.v_double;
            return val0 < val1 ? val0 : val1;
        }

        /// <summary>
        /// Negates a number or either tuple kind, using the tuple types' own unary minus; Null
        /// stays Null.
        /// </summary>
        public static Data Negative(Data a) {
            a.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, true);
            if (a.IsNumber) return -a.value.v_double;
            if (a.IsIntTuple4) return -a.value.v_int4;
            if (a.IsFloatTuple4) return -a.value.v_float4;
            return Null;
        }

        /// <summary>
        /// Adds numbers or tuples, and a Null side drops out. Mixing the two tuple kinds casts the
        /// int tuple to FloatTuple4, so IntTuple4 plus FloatTuple4 gives a FloatTuple4.
        /// </summary>
        public static Data Add(Data a, Data b) {
            a.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, true);
            b.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, true);
            if (TakeNullResult(a, b, out var result)) return result;

            if (a.IsNumber && b.IsNumber) return a.value.v_double + b.value.v_double;
            // Reached only when at least one side is a tuple, since Number plus Number returned
            // above.
            if (a.IsIntTuple4) {
                if (b.IsIntTuple4) return a.value.v_int4 + b.value.v_int4;
                if (b.IsFloatTuple4) return (FloatTuple4)a.value.v_int4 + b.value.v_float4;
            } else if (a.IsFloatTuple4) {
                if (b.IsIntTuple4) return a.value.v_float4 + (FloatTuple4)b.value.v_int4;
                if (b.IsFloatTuple4) return a.value.v_float4 + b.value.v_float4;
            }

            // A Number combined with a tuple passes both type checks but matches no branch, so it
            // ends up here.
            throw InvalidOperationError(nameof(Add), a, b);
        }

        /// <summary>
        /// Defined as a + (-b), so the Null rule carries over. Subtract(a, Null) returns a, and
        /// Subtract(Null, 3) gives -3, because Negative turns 3 into -3 before Add sees the Null.
        /// </summary>
        public static Data Subtract(Data a, Data b) {
            return Add(a, Negative(b));
        }

        /// <summary>
        /// Supports number times number and number times tuple in either order. A Null side drops
        /// out, and tuple times tuple throws.
        /// </summary>
        public static Data Multiply(Data a, Data b) {
            a.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, true);
            b.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, true);
            if (TakeNullResult(a, b, out var result)) return result;

            if (a.IsNumber) {
                double val0 = a.value.v_double;
                if (b.IsNumber) return val0 * b.value.v_double;
                // The scalar is narrowed to float before it scales a tuple, so precision beyond
                // float is lost.
                if (b.IsIntTuple4) return (float)val0 * b.value.v_int4;
                if (b.IsFloatTuple4) return (float)val0 * b.value.v_float4;
            } else if (b.IsNumber) {
                double val1 = b.value.v_double;
                if (a.IsIntTuple4) return (float)val1 * a.value.v_int4;
                if (a.IsFloatTuple4) return (float)val1 * a.value.v_float4;
            }

            throw InvalidOperationError(nameof(Multiply), a, b);
        }

        /// <summary>
        /// The dividend must be a number or tuple and may not be Null. Dividing a Number by zero
        /// follows double arithmetic, giving infinity or NaN instead of throwing.
        /// </summary>
        public static Data Divide(Data a, Data b) {
            a.AssertIsType(Types.Number, Types.IntTuple4, Types.FloatTuple4, false);
            // The divisor must be a Number or Null; a tuple divisor throws at this check.
            b.AssertIsType(Types.Number, true);
            if (b.IsNumber) {
                var divisor = b.value.v_double;
                if (a.IsNumber) return a.value.v_double / divisor;
                if (a.IsIntTuple4) return a.value.v_int4 / (float)divisor;
                if (a.IsFloatTuple4) return a.value.v_float4 / (float)divisor;
            } else {
                // With a Null divisor the dividend comes back unchanged, in line with the Null
                // rule of the other binary operations.
                return a;
            }

            throw InvalidOperationError(nameof(Divide), a, b);
        }

        /// <summary>
        /// Returns a Data rather than a bool, so a Null input stays Null instead of being forced to
        /// true or false.
        /// </summary>
        public static Data LogicNegate(Data a) {
            a.AssertIsType(Types.Bool, true);
            if (a.IsBool) return !a.value.v_bool;
            return Null;
        }

        /// <summary>
        /// Both operands are already evaluated, so the non-short-circuit &amp; is used. A Null side
        /// drops out, e.g. LogicAnd(Null, true) gives true.
        /// </summary>
        public static Data LogicAnd(Data a, Data b) {
            a.AssertIsType(Types.Bool, true);
            b.AssertIsType(Types.Bool, true);
            if (TakeNullResult(a, b, out var result)) return result;

            return a.value.v_bool & b.value.v_bool;
        }

        public static Data LogicOr(Data a, Data b) {
            a.AssertIsType(Types.Bool, true);
            b.AssertIsType(Types.Bool, true);
            if (TakeNullResult(a, b, out var result)) return result;

            // LogicOr(Null, false) gives false, because the Null side drops out.
            return a.value.v_bool | b.value.v_bool;
        }

        public static Data LogicXor(Data a, Data b) {
            a.AssertIsType(Types.Bool, true);
            b.AssertIsType(Types.Bool, true);
            if (TakeNullResult(a, b, out var result)) return result;

            return a.value.v_bool ^ b.value.v_bool;
        }

        /// <summary>
        /// Each operator forwards to its named method, so it shares the same type checks and Null
        /// rules.
        /// </summary>
        public static Data operator -(Data a) => Negative(a);
        public static Data operator +(Data a, Data b) => Add(a, b);

        public static Data operator -(Data a, Data b) => Subtract(a, b);

        public static Data operator *(Data a, Data b) => Multiply(a, b);

        public static Data operator /(Data a, Data b) => Divide(a, b);

        /// <summary>
        /// Comparison operators return bool, while ! &amp; | ^ return Data so that Null can flow
        /// through logic expressions.
        /// </summary>
        public static bool operator >(Data a, Data b) => IsGreater(a, b);

        public static bool operator <(Data a, Data b) => IsLess(a, b);

        public static bool operator >=(Data a, Data b) => IsGreaterOrEqual(a, b);
        public static bool operator <=(Data a, Data b) => IsLessOrEqual(a, b);

        /// <summary>
        /// The result is a Data, not a bool, so it cannot serve directly as an if condition; read
        /// it with AsBool.
        /// </summary>
        public static Data operator !(Data a) => LogicNegate(a);

        public static Data operator &(Data a, Data b) => LogicAnd(a, b);

        public static Data operator |(Data a, Data b) => LogicOr(a, b);
        public static Data operator ^(Data a, Data b) => LogicXor(a, b);
    }
}
