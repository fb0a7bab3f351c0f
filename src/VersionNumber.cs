/*
 * A serializable x.y.z version number with an optional chain of lowercase tags stored as one
 * string such as "_rc_beta". Parsing lowercases the input, accepts an optional leading v, and
 * feeds the captured tags through AddSuffix, so duplicates collapse. Comparison, equality and
 * hashing use only the three numbers, so versions that differ only in tags are equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Utility
{
    [Serializable]
    public struct VersionNumber : IComparable<VersionNumber>, IEquatable<VersionNumber>
    {
        #region Format
        
        /// <summary>
        /// The suffix group repeats, so each _tag becomes one capture; only lowercase letters are
        /// allowed, because TryParse lowercases the input first.
        /// </summary>
        private static Regex fullPattern = new Regex(@"^[v]?(?<x>\d+)\.(?<y>\d+)\.(?<z>\d+)(?<suffix>_[0-9a-z]+)*$");
        private static Regex suffixPattern = new Regex("^[0-9a-z]+$");
        private static Regex suffixListPattern = new Regex("^(?<suffix>_[0-9a-z]+)*$");

        /// <summary>
        /// suffix:小写英文字母、数字
        /// </summary>
        public static bool IsValidSuffix(string suffix)
        {
            // Only lowercase letters and digits pass, with at least one character; Regex.IsMatch
            // throws on null.
            return suffixPattern.IsMatch(suffix);
        }
        
        public static void AssertIsValidSuffix(string suffix)
        {
            if (!IsValidSuffix((suffix)))
            {
                throw new Exception($"Invalid suffix: {suffix}");
            }
        }

        public static bool TryParse(string str, out VersionNumber v)
        {
            if (str.IsNullOrEmpty())
            {
                v = default;
                return false;
            }

            str = str.ToLower();
            
            var match = fullPattern.Match(str);
            // int.TryParse fails on values beyond int range, so "v99999999999.0.0" returns false.
            if (match.Success && int.TryParse(match.Groups["x"].Value, out var x)
                && int.TryParse(match.Groups["y"].Value, out var y) && int.TryParse(match.Groups["z"].Value, out var z))
            {
                // Example: "V1.2.3_RC_1" lowercases to the captures "_rc" and "_1", which yield
                // the tags "rc" and "1" and the Suffix "_rc_1".
                var suffix = match.Groups["suffix"].Captures.Cast<Capture>().Select(c => c.Value.Substring(1));

                v = new VersionNumber(x, y, z, suffix);
                return true;
            }
            
            v = default;
            return false;
        }

        public static VersionNumber Parse(string str)
        {
            if (TryParse(str, out var v))
            {
                return v;
            }

            throw new Exception($"Failed to parse version number: {str}");
        }

        #endregion

        
        #region Data
        
        [SerializeField] private int x;
        public int X
        {
            get => x;
            set => x = value.NonNegative();
        }
        
        [SerializeField] private int y;
        public int Y
        {
            get => y;
            set => y = value.NonNegative();
        }
        
        [SerializeField] private int z;
        public int Z
        {
            get => z;
            set => z = value.NonNegative();
        }

        /// <summary>
        /// 补充信息后缀，
        /// </summary>
        [SerializeField] private string suffix;
        public string Suffix
        {
            // A null field, as after ClearSuffix or default construction, reads as empty and is
            // stored back as empty.
            get => suffix ??= string.Empty;
            private set => suffix = value;
        }
        
        public override string ToString()
        {
            // Uses the field directly, so a null suffix prints nothing: (1, 2, 3) with tag rc
            // gives "v1.2.3_rc".
            return $"v{x}.{y}.{z}{suffix}";
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Tags go through AddSuffix in order, so an invalid tag throws and a repeated tag is
        /// dropped.
        /// </summary>
        public VersionNumber(int x, int y, int z, IEnumerable<string> suffix = null) : this()
        {
            X = x;
            Y = y;
            Z = z;

            if (suffix != null)
            {
                foreach (var s in suffix)
                {
                    AddSuffix(s);
                }
            }
        }
        
        public VersionNumber(int x, int y, int z, params string[] suffix) : this(x, y, z, (IEnumerable<string>) suffix)
        {
        }

        public VersionNumber(string str) : this()
        {
            // Parse throws on bad input, so this constructor also throws instead of leaving a
            // default value.
            this = Parse(str);
        }

        #endregion
        
        #region Suffix

        /// <summary>
        /// 添加后缀信息，如不存在相同后缀则添加并返回 true
        /// </summary>
        public bool AddSuffix(string s)
        {
            AssertIsValidSuffix(s);
            
            if (ContainsSuffix(s))
            {
                return false;
            }
            
            // Appends "_" + s, so Suffix "_rc" plus beta becomes "_rc_beta".
            Suffix += $"_{s}";
            return true;
        }

        /// <summary>
        /// 删除后缀信息，如存在相同后缀则删除并返回 true
        /// </summary>
        public bool RemoveSuffix(string s)
        {
            AssertIsValidSuffix(s);
            
            // Matched up to the next "_" or the end, so removing "rc" leaves "_rc1" alone.
            var key = $"_{s}";
            var index = (Suffix + "_").IndexOf(key + "_", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                // Only the key is removed and the following "_" is kept: "_rc_beta" minus rc finds
                // index 0 and leaves "_beta".
                Suffix = Suffix.Remove(index, key.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否存在后缀
        /// </summary>
        public bool ContainsSuffix(string s)
        {
            AssertIsValidSuffix(s);
            // A whole tag must match: "_rc1" does not contain the tag "rc".
            return (Suffix + "_").Contains($"_{s}_");
        }

        /// <summary>
        /// 清空后缀
        /// </summary>
        public void ClearSuffix()
        {
            // Sets the field to null; the Suffix getter turns that back into an empty string.
            suffix = null;
        }

        /// <summary>
        /// 获取当前后缀集合
        /// </summary>
        public string[] GetSuffixes()
        {
            // An empty Suffix matches with zero captures and yields an empty array; text not made
            // of _tag parts, which the serialized field can hold, yields Empty<string>.Array.
            var match = suffixListPattern.Match(Suffix);
            if (match.Success)
            {
                return match.Groups["suffix"].Captures.Cast<Capture>().Select(c => c.Value.Substring(1)).ToArray();
            }

            return Empty<string>.Array;
        }
        
        #endregion
        
        #region Operator & Methods

        /// <summary>
        /// Earlier parts decide first: 1.10.0 is greater than 1.9.9, because y compares 10 with 9
        /// numerically.
        /// </summary>
        public int CompareTo(VersionNumber other)
        {
            var compareX = x.CompareTo(other.x);
            if (compareX != 0) return compareX;
            
            var compareY = y.CompareTo(other.y);
            if (compareY != 0) return compareY;

            var compareZ = z.CompareTo(other.z);
            return compareZ;
        }
        
        public static bool operator <(VersionNumber v1, VersionNumber v2)
        {
            return v1.CompareTo(v2) < 0;
        }
        
        public static bool operator >(VersionNumber v1, VersionNumber v2)
        {
            return v1.CompareTo(v2) > 0;
        }
        
        public static bool operator >=(VersionNumber v1, VersionNumber v2)
        {
            // Built from < and >, so >= and <= stay consistent with CompareTo.
            return !(v1 < v2);
        }

        public static bool operator <=(VersionNumber v1, VersionNumber v2)
        {
            return !(v1 > v2);
        }

        public bool Equals(VersionNumber other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            // A null or non-VersionNumber argument returns false before the unboxing cast.
            if (obj?.GetType() != GetType())
            {
                return false;
            }

            return Equals((VersionNumber) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes only the three numbers, matching Equals: (1, 2, 3) gives 397 ^ 2 = 399,
                // then (399 × 397) ^ 3 = 158400.
                var hashCode = x;
                hashCode = (hashCode * 397) ^ y;
                hashCode = (hashCode * 397) ^ z;
                return hashCode;
            }
        }

        public static bool operator ==(VersionNumber left, VersionNumber right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(VersionNumber left, VersionNumber right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
