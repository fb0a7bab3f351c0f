/*
 * Orders strings so that runs of digits compare by numeric size instead of character by character,
 * putting "file9" before "file10". Both strings are cut into alternating digit and non-digit
 * chunks in step, and the first chunk pair that differs decides; object arguments are compared
 * through their ToString text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Utility
{
    public class NaturalComparator : IComparer, IComparer<string>
    {
        public static int Compare(string s1, string s2)
        {
            // Returns the longest run starting at startIndex made entirely of digits or entirely
            // of non-digits; callers only pass an index inside the string, so the run has at least
            // one character.
            string GetChunk(string s, int startIndex)
            {
                int length = 1;
                bool isDigit = Char.IsDigit(s[startIndex]);
                if (isDigit)
                {
                    for (int i = startIndex + 1; i < s.Length; ++i)
                    {
                        if (!Char.IsDigit(s[i]))
                            break;
                        length++;
                    }
                }
                else
                {
                    for (int i = startIndex + 1; i < s.Length; ++i)
                    {
                        if (Char.IsDigit(s[i]))
                            break;
                        length++;
                    }
                }
                return s.Substring(startIndex, length);
            }

            // A null sorts before any string, and two nulls tie.
            if (s1 == null || s2 == null)
                return s2 == null ? (s1 == null ? 0 : 1) : -1;

            int idx1 = 0;
            int idx2 = 0;

            while (idx1 < s1.Length || idx2 < s2.Length)
            {
                // A string that runs out first sorts first, so "ab" comes before "ab1".
                if (idx1 >= s1.Length)
                    return -1;
                if (idx2 >= s2.Length)
                    return 1;

                var sub1 = GetChunk(s1, idx1);
                var sub2 = GetChunk(s2, idx2);

                // Each index advances by its own chunk length, so after "01" against "1" the two
                // strings sit at different positions.
                idx1 += sub1.Length;
                idx2 += sub2.Length;

                int result = 0;
                if (Char.IsDigit(sub1[0]) && Char.IsDigit(sub2[0]))
                {
                    // Compared as text, so any length or digit script works: without leading
                    // zeros the longer run is larger, and equal lengths compare ordinally. "01"
                    // and "1" tie and the comparison moves on to the next run.
                    var num1 = sub1.TrimStart('0');
                    var num2 = sub2.TrimStart('0');
                    result = num1.Length != num2.Length ? num1.Length.CompareTo(num2.Length) : string.CompareOrdinal(num1, num2);
                }
                else
                {
                    // Non-digit chunks, and a digit chunk against a text chunk, use
                    // string.CompareTo, which is culture-sensitive.
                    result = sub1.CompareTo(sub2);
                }

                if (result != 0)
                    return result;
            }
            return 0;
        }

        public static int Compare(object x, object y)
        {
            return Compare(x?.ToString(), y?.ToString());
        }

        int IComparer.Compare(object x, object y)
        {
            return Compare(x, y);
        }

        int IComparer<string>.Compare(string x, string y)
        {
            return Compare(x, y);
        }

        /// <summary>
        /// The comparator keeps no state, so this one instance can be shared.
        /// </summary>
        public static NaturalComparator Inst { get; } = new NaturalComparator();
    }
}
