/*
 * Represents discrete facing directions as a whole number of equal steps around a full turn, at
 * 90°, 60° and 45° granularity, plus a string set that parses delimited tag lists. Each rotation
 * type stores one int code. Every factory, conversion and arithmetic operator builds a raw code
 * and hands it to the type's constructor, which applies a periodic clamp. Angles and vectors come
 * in through ParseAngle, which divides by the step size and rounds to a code. Angle and Radian map
 * the code back out, and Rotation4 widens implicitly into Rotation8 by doubling its code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.Random;

namespace Utility
{
    [Serializable]
    public struct Rotation4 : IEquatable<Rotation4>
    {
        /// <summary>
        /// The only state: equality, hashing and text all read it directly. Because Unity
        /// serializes it, a loaded value is written straight into the field without passing through
        /// the constructor's clamp.
        /// </summary>
        [SerializeField]
        private int dirCode;

        /// <summary>
        /// default leaves the code at 0, which is Angle 0 and the "↑" arrow.
        /// </summary>
        public static readonly Rotation4 Identity = default;

        /// <summary>
        /// Degrees per step, 90 here; every angle conversion in both directions scales by it.
        /// </summary>
        public static readonly float UnitAngle = 360f / 4;

        /// <summary>
        /// Falls back to SystemRandom.Inst when no source is given, so pass a seeded IRandomSource
        /// to get repeatable picks.
        /// </summary>
        public static Rotation4 Random(IRandomSource rnd = null)
        {
            return new Rotation4((rnd ?? SystemRandom.Inst).GetInt(0, 3));
        }

        /// <summary>
        /// Draws a multiplier and scales the step by it, so results are limited to multiples of the
        /// step. With step code 2 and a draw of 3, the raw code is 6, which then goes through the
        /// constructor's periodic clamp.
        /// </summary>
        public static Rotation4 Random(Rotation4 rotationStep, IRandomSource rnd = null)
        {
            int i = (rnd ?? SystemRandom.Inst).GetInt(0, 3);
            return rotationStep * i;
        }

        /// <summary>
        /// Normalizes the angle periodically over 0 to 360 first, then divides by UnitAngle and
        /// rounds with roundType. For example, 180 gives exactly 2. 350 gives about 3.89, and if
        /// the rounding lifts that to 4, the constructor's clamp receives it like any other raw
        /// code.
        /// </summary>
        public static Rotation4 ParseAngle(float angle, RoundTypes roundType = RoundTypes.MidPoint)
        {
            angle = NumberEX.Clamp(angle, 0, 360, ClampTypes.Periodic);
            return new Rotation4(NumberEX.RoundToInt(angle / UnitAngle, roundType));
        }

        /// <summary>
        /// Measures the angle from baseDir to vec with Vector2EX.AngleTo and quantizes it through
        /// ParseAngle. The sign convention of that angle decides which way the codes count.
        /// </summary>
        public static Rotation4 ParseVector(Vector2 vec, Vector2 baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        /// <summary>
        /// Uses Vector2.up as the reference, which matches code 0 to the "↑" arrow.
        /// </summary>
        public static Rotation4 ParseVector(Vector2 vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2.up, roundType);
        }

        /// <summary>
        /// Same path for integer grid vectors; the angle is still quantized through the float
        /// ParseAngle.
        /// </summary>
        public static Rotation4 ParseVector(Vector2Int vec, Vector2Int baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        public static Rotation4 ParseVector(Vector2Int vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2Int.up, roundType);
        }

        /// <summary>
        /// Every instance built in code passes here. This lets the operators below form raw sums,
        /// differences, negations and products and leave folding them into the 0 to 4 span to this
        /// clamp; for example, 0 minus 1 arrives here as -1.
        /// </summary>
        public Rotation4(int dirCode)
        {
            this.dirCode = NumberEX.Clamp(dirCode, 0, 4, ClampTypes.Periodic);
        }

        public int DirCode => dirCode;

        /// <summary>
        /// Code times 90, so code 3 gives 270.
        /// </summary>
        public float Angle => dirCode * UnitAngle;

        /// <summary>
        /// The same angle converted with Mathf.Deg2Rad: code 2 is 180°, about 3.1416.
        /// </summary>
        public float Radian => dirCode * UnitAngle * Mathf.Deg2Rad;

        /// <summary>
        /// Compares only the code, so it agrees with ==, != and GetHashCode.
        /// </summary>
        public bool Equals(Rotation4 other)
        {
            return dirCode == other.dirCode;
        }

        public override bool Equals(object obj)
        {
            if (obj is Rotation4 r)
                return Equals(r);
            return false;
        }

        public override int GetHashCode()
        {
            return dirCode.GetHashCode();
        }

        public override string ToString()
        {
            return $"R{dirCode}";
        }

        /// <summary>
        /// Labels run clockwise from up in 90° steps: 0 up, 1 right, 2 down, 3 left. A code outside
        /// that set, as can come from a directly serialized field, falls to "·".
        /// </summary>
        public string ToString_Arrow()
        {
            switch (dirCode)
            {
                case 0:
                    return "↑";
                case 1:
                    return "→";
                case 2:
                    return "↓";
                case 3:
                    return "←";
                default:
                    return "·";
            }
        }

        public static explicit operator Rotation4(int dirCode)
        {
            return new Rotation4(dirCode);
        }

        /// <summary>
        /// Repeated rotation: code 1 times 3 gives raw 3, three quarter turns.
        /// </summary>
        public static Rotation4 operator *(Rotation4 rot, int n)
        {
            return new Rotation4(rot.dirCode * n);
        }

        public static Rotation4 operator *(int n, Rotation4 rot)
        {
            return new Rotation4(rot.dirCode * n);
        }

        /// <summary>
        /// Inverse rotation: produces the raw negative code and relies on the constructor to fold
        /// it back.
        /// </summary>
        public static Rotation4 operator -(Rotation4 a)
        {
            return new Rotation4(-a.dirCode);
        }

        /// <summary>
        /// Composes rotations by adding step counts; for example, 3 + 2 hands raw 5 to the clamp.
        /// </summary>
        public static Rotation4 operator +(Rotation4 a, Rotation4 b)
        {
            return new Rotation4(a.dirCode + b.dirCode);
        }

        public static Rotation4 operator -(Rotation4 a, Rotation4 b)
        {
            return new Rotation4(a.dirCode - b.dirCode);
        }

        /// <summary>
        /// Only Rotation4 defines ++ and --. Applying ++ to code 3 hands raw 4 to the constructor.
        /// </summary>
        public static Rotation4 operator ++(Rotation4 r)
        {
            return new Rotation4(r.dirCode + 1);
        }

        public static Rotation4 operator --(Rotation4 r)
        {
            return new Rotation4(r.dirCode - 1);
        }


        /// <summary>
        /// The same test as Equals, without boxing.
        /// </summary>
        public static bool operator ==(Rotation4 a, Rotation4 b)
        {
            return a.dirCode == b.dirCode;
        }

        public static bool operator !=(Rotation4 a, Rotation4 b)
        {
            return a.dirCode != b.dirCode;
        }
    }

    [Serializable]
    public struct Rotation6 : IEquatable<Rotation6>
    {
        [SerializeField]
        private int dirCode;

        public static readonly Rotation6 Identity = default;

        /// <summary>
        /// 60 degrees per step.
        /// </summary>
        public static readonly float UnitAngle = 360f / 6;

        /// <summary>
        /// Picks a code from the source's GetInt over the shown bounds, defaulting to
        /// SystemRandom.Inst.
        /// </summary>
        public static Rotation6 Random(IRandomSource rnd = null)
        {
            return new Rotation6((rnd ?? SystemRandom.Inst).GetInt(0, 5));
        }

        public static Rotation6 Random(Rotation6 rotationStep, IRandomSource rnd = null)
        {
            int i = (rnd ?? SystemRandom.Inst).GetInt(0, 5);
            return rotationStep * i;
        }

        /// <summary>
        /// Same quantization as Rotation4 with 60° steps: 120 gives exactly 2, and 90 gives 1.5,
        /// where roundType decides the code.
        /// </summary>
        public static Rotation6 ParseAngle(float angle, RoundTypes roundType = RoundTypes.MidPoint)
        {
            angle = NumberEX.Clamp(angle, 0, 360, ClampTypes.Periodic);
            return new Rotation6(NumberEX.RoundToInt(angle / UnitAngle, roundType));
        }

        public static Rotation6 ParseVector(Vector2 vec, Vector2 baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        public static Rotation6 ParseVector(Vector2 vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2.up, roundType);
        }

        public static Rotation6 ParseVector(Vector2Int vec, Vector2Int baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        public static Rotation6 ParseVector(Vector2Int vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2Int.up, roundType);
        }

        public Rotation6(int dirCode)
        {
            // Same folding as Rotation4 over six codes; for example, 4 + 4 hands raw 8 to this
            // clamp.
            this.dirCode = NumberEX.Clamp(dirCode, 0, 6, ClampTypes.Periodic);
        }

        public int DirCode => dirCode;

        /// <summary>
        /// Code 5 gives 300.
        /// </summary>
        public float Angle => dirCode * UnitAngle;

        public float Radian => dirCode * UnitAngle * Mathf.Deg2Rad;

        public bool Equals(Rotation6 other)
        {
            return dirCode == other.dirCode;
        }

        public override bool Equals(object obj)
        {
            if (obj is Rotation6 r)
                return Equals(r);
            return false;
        }

        public override int GetHashCode()
        {
            return dirCode.GetHashCode();
        }

        public override string ToString()
        {
            return $"R{dirCode}";
        }

        /// <summary>
        /// Six labels at 60° spacing, clockwise from up. Plain text has no 60° arrows, so codes 1,
        /// 2, 4 and 5 use the nearest diagonal glyphs.
        /// </summary>
        public string ToString_Arrow()
        {
            switch (dirCode)
            {
                case 0:
                    return "↑";
                case 1:
                    return "↗";
                case 2:
                    return "↘";
                case 3:
                    return "↓";
                case 4:
                    return "↙";
                case 5:
                    return "↖";
                default:
                    return "·";
            }
        }
        public static explicit operator Rotation6(int dirCode)
        {
            return new Rotation6(dirCode);
        }

        /// <summary>
        /// Multiplying by 6 or by any multiple of it gives a raw code that is a whole number of
        /// turns.
        /// </summary>
        public static Rotation6 operator *(Rotation6 rot, int n)
        {
            return new Rotation6(rot.dirCode * n);
        }

        public static Rotation6 operator *(int n, Rotation6 rot)
        {
            return new Rotation6(rot.dirCode * n);
        }

        public static Rotation6 operator -(Rotation6 a)
        {
            return new Rotation6(-a.dirCode);
        }

        public static Rotation6 operator +(Rotation6 a, Rotation6 b)
        {
            return new Rotation6(a.dirCode + b.dirCode);
        }

        public static Rotation6 operator -(Rotation6 a, Rotation6 b)
        {
            return new Rotation6(a.dirCode - b.dirCode);
        }


        public static bool operator ==(Rotation6 a, Rotation6 b)
        {
            return a.dirCode == b.dirCode;
        }

        public static bool operator !=(Rotation6 a, Rotation6 b)
        {
            return a.dirCode != b.dirCode;
        }
    }

    [Serializable]
    public struct Rotation8 : IEquatable<Rotation8>
    {
        [SerializeField]
        private int dirCode;

        public static readonly Rotation8 Identity = default;

        /// <summary>
        /// 45 degrees per step.
        /// </summary>
        public static readonly float UnitAngle = 360f / 8;

        /// <summary>
        /// Picks a code from the source's GetInt over the shown bounds, defaulting to
        /// SystemRandom.Inst.
        /// </summary>
        public static Rotation8 Random(IRandomSource rnd = null)
        {
            return new Rotation8((rnd ?? SystemRandom.Inst).GetInt(0, 7));
        }

        public static Rotation8 Random(Rotation8 rotationStep, IRandomSource rnd = null)
        {
            int i = (rnd ?? SystemRandom.Inst).GetInt(0, 7);
            return rotationStep * i;
        }

        /// <summary>
        /// Same quantization with 45° steps: 90 gives exactly 2, and 100 gives about 2.22 before
        /// rounding.
        /// </summary>
        public static Rotation8 ParseAngle(float angle, RoundTypes roundType = RoundTypes.MidPoint)
        {
            angle = NumberEX.Clamp(angle, 0, 360, ClampTypes.Periodic);
            return new Rotation8(NumberEX.RoundToInt(angle / UnitAngle, roundType));
        }

        public static Rotation8 ParseVector(Vector2 vec, Vector2 baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        public static Rotation8 ParseVector(Vector2 vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2.up, roundType);
        }

        public static Rotation8 ParseVector(Vector2Int vec, Vector2Int baseDir, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseAngle(Vector2EX.AngleTo(baseDir, vec), roundType);
        }

        public static Rotation8 ParseVector(Vector2Int vec, RoundTypes roundType = RoundTypes.MidPoint)
        {
            return ParseVector(vec, Vector2Int.up, roundType);
        }

        public Rotation8(int dirCode)
        {
            // Same folding over eight codes; for example, -1 from negating code 1 goes through
            // this clamp.
            this.dirCode = NumberEX.Clamp(dirCode, 0, 8, ClampTypes.Periodic);
        }

        public int DirCode => dirCode;

        public float Angle => dirCode * UnitAngle;

        public float Radian => dirCode * UnitAngle * Mathf.Deg2Rad;

        public bool Equals(Rotation8 other)
        {
            return dirCode == other.dirCode;
        }

        public override bool Equals(object obj)
        {
            if (obj is Rotation8 r)
                return Equals(r);
            return false;
        }

        public override int GetHashCode()
        {
            return dirCode.GetHashCode();
        }

        public override string ToString()
        {
            return $"R{dirCode}";
        }

        /// <summary>
        /// A full compass at 45° spacing, clockwise from up, with odd codes on the diagonals.
        /// </summary>
        public string ToString_Arrow()
        {
            switch (dirCode)
            {
                case 0:
                    return "↑";
                case 1:
                    return "↗";
                case 2:
                    return "→";
                case 3:
                    return "↘";
                case 4:
                    return "↓";
                case 5:
                    return "↙";
                case 6:
                    return "←";
                case 7:
                    return "↖";
                default:
                    return "·";
            }
        }

        public static explicit operator Rotation8(int dirCode)
        {
            return new Rotation8(dirCode);
        }

        /// <summary>
        /// Implicit because no direction is lost: each 90° step is two 45° steps. Rotation4 code 1
        /// (90°) becomes code 2 (90°), and code 3 (270°) becomes code 6 (270°).
        /// </summary>
        public static implicit operator Rotation8(Rotation4 rot4)
        {
            return new Rotation8(rot4.DirCode * 2);
        }

        public static Rotation8 operator *(Rotation8 rot, int n)
        {
            return new Rotation8(rot.dirCode * n);
        }

        public static Rotation8 operator *(int n, Rotation8 rot)
        {
            return new Rotation8(rot.dirCode * n);
        }

        public static Rotation8 operator -(Rotation8 a)
        {
            return new Rotation8(-a.dirCode);
        }

        /// <summary>
        /// Adding a widened Rotation4 works through the implicit conversion; for example, code 1
        /// plus Rotation4 code 1 gives raw 1 + 2 = 3.
        /// </summary>
        public static Rotation8 operator +(Rotation8 a, Rotation8 b)
        {
            return new Rotation8(a.dirCode + b.dirCode);
        }

        public static Rotation8 operator -(Rotation8 a, Rotation8 b)
        {
            return new Rotation8(a.dirCode - b.dirCode);
        }

        public static bool operator ==(Rotation8 a, Rotation8 b)
        {
            return a.dirCode == b.dirCode;
        }

        public static bool operator !=(Rotation8 a, Rotation8 b)
        {
            return a.dirCode != b.dirCode;
        }
    }

    /// <summary>
    /// Being a string set, duplicates collapse, so parsing "a;a" adds one entry.
    /// </summary>
    public class TagSet : HashSet<string>
    {
        /// <summary>
        /// ASCII comma and semicolon plus their full-width forms, so input typed in either width
        /// splits the same way.
        /// </summary>
        static readonly char[] defaultSeparators = new char[] { ',', '，', ';', '；' };

        /// <summary>
        /// Splits on the given separators and drops empty pieces, such as those from "a,,b" or a
        /// trailing separator. Pieces are not trimmed, so " b" and "b" stay distinct. A null tags
        /// string throws before anything is added, because Split is called on it.
        /// </summary>
        public void ParseAdd(string tags, params char[] separator)
        {
            this.AddRangeOrNull(tags.Split(separator, StringSplitOptions.RemoveEmptyEntries));
        }

        public void ParseAdd(string tags)
        {
            ParseAdd(tags, defaultSeparators);
        }

        /// <summary>
        /// Uses ';', which is one of the default separators, so feeding the output back through
        /// ParseAdd(string) yields the same tags. The order of entries follows HashSet enumeration.
        /// </summary>
        public override string ToString()
        {
            return ToString(';');
        }

        /// <summary>
        /// The joined string is read inside the using block, before the pooled builder is disposed.
        /// </summary>
        public string ToString(char separator)
        {
            using (var tb = Utility.TextSystem.TextBuilder.Spawn())
            {
                tb.AppendJoin(separator, this, true);
                return tb.ToString();
            }
        }
    }
}
