/*
 * String extension helpers for null and whitespace checks, prefix and suffix trimming, splitting
 * into a caller-supplied collection or into two parts, extracting segments around a separator,
 * converting between halfwidth and fullwidth characters, and simple searches. The Split overloads
 * clear the target collection and refill it, so it may be reused between calls. Where separators
 * are looked up, GetPrefix and GetSuffix return null when the separator is absent, but the
 * GetSegment helpers return the whole input instead.
 */
using System;
using System.Collections.Generic;


namespace Utility
{
	public static class StringEX
	{
		public static bool IsNullOrEmpty(this string str)
		{ return string.IsNullOrEmpty(str); }
		public static bool IsNullOrWhiteSpace(this string str)
		{ return string.IsNullOrWhiteSpace(str); }
		public static bool NotNullOrEmpty(this string str)
		{ return (!string.IsNullOrEmpty(str)); }
		public static bool NotNullOrWhiteSpace(this string str)
		{ return (!string.IsNullOrWhiteSpace(str)); }


		/// <summary>
		/// A null str passes through unchanged.
		/// </summary>
		public static string RemovePrefix(this string str, string prefix)
		{
			if (str != null && str.StartsWith(prefix))
				return str.Substring(prefix.Length);
			return str;
		}
		public static string RemoveSuffix(this string str, string suffix)
		{
			if (str != null && str.EndsWith(suffix))
				return str.Substring(0, str.Length - suffix.Length);
			return str;
		}

		/// <summary>
		/// Uses the first occurrence, e.g. "a.b.c" with "." gives "a", or "a." with
		/// includeSeparator; returns null if separator is absent.
		/// </summary>
		public static string GetPrefix(this string str, string separator, bool includeSeparator)
		{
			string prefix = null;
			int index = str.IndexOf(separator);
			if (index < 0)
				return null;
			if (index == 0)
				prefix = "";
			else
				prefix = str.Substring(0, index);
			if (includeSeparator)
				prefix += separator;
			return prefix;
		}
		/// <summary>
		/// Uses the last occurrence, e.g. "a.b.c" with "." gives "c", or ".c" with
		/// includeSeparator; a trailing separator gives "".
		/// </summary>
		public static string GetSuffix(this string str, string separator, bool includeSeparator)
		{
			string suffix = null;
			int index = str.LastIndexOf(separator);
			if (index < 0)
				return null;
			if (index + separator.Length == str.Length)
				suffix = "";
			else
				suffix = str.Substring(index + separator.Length);
			if (includeSeparator)
				suffix = separator + suffix;
			return suffix;
		}

		/// <summary>
		/// Halfwidth to full width (SBC)
		/// </summary>
		public static string ToSBC(this string str)
		{
			char[] buffer = str.ToCharArray();
			for (int i = 0; i < buffer.Length; ++i)
			{
				if (buffer[i] == ' ')
					buffer[i] = '\u3000';
				else if (buffer[i] > 32 && buffer[i] < 127)
					buffer[i] = (char)(buffer[i] + 65248);
			}
			return new string(buffer);
		}

		/// <summary>
		/// Full width to halfwidth (DBC)
		/// </summary>
		public static string ToDBC(this string str)
		{
			char[] buffer = str.ToCharArray();
			for (int i = 0; i < buffer.Length; ++i)
			{
				if (buffer[i] == 12288)
					buffer[i] = ' ';
				else if (buffer[i] > 65280 && buffer[i] < 65375)
					buffer[i] = (char)(buffer[i] - 65248);
			}
			return new string(buffer);
		}

		/// <summary>
		/// The loop runs one step past the end so the final segment is flushed. With None, "a,,b"
		/// gives "a", "", "b" (count 3) and "" gives a single ""; RemoveEmptyEntries drops
		/// zero-length segments.
		/// </summary>
		public static int Split(this string str, char splitter,
			ICollection<string> subStrings, StringSplitOptions option = StringSplitOptions.None)
		{
			subStrings.Clear();
			int lastPos = 0;
			for (int i = 0; i <= str.Length; ++i)
			{
				if (i == str.Length || str[i] == splitter)
				{
					int length = i - lastPos;
					if (length > 0 || option == StringSplitOptions.None)
						subStrings.Add(str.Substring(lastPos, length));
					lastPos = i + 1;
				}
			}
			return subStrings.Count;
		}
		public static int Split(this string str, string splitter,
			ICollection<string> subStrings, StringSplitOptions option = StringSplitOptions.None)
		{
			bool IsSplitter(int index)
			{
				for (int i = 0; i < splitter.Length; ++i)
				{
					if (index + i >= str.Length)
						return false;
					if (str[index + i] != splitter[i])
						return false;
				}
				return true;
			}
			// An empty splitter splits into single characters and ignores option.
			if (splitter.Length == 0)
			{
				subStrings.Clear();
				for (int i = 0; i < str.Length; ++i)
					subStrings.Add(str[i].ToString());
				return subStrings.Count;
			}
			if (splitter.Length == 1)
				return str.Split(splitter[0], subStrings, option);

			subStrings.Clear();
			int lastPos = 0;
			for (int i = 0; i <= str.Length; ++i)
			{
				if (i == str.Length || IsSplitter(i))
				{
					int length = i - lastPos;
					if (length > 0 || option == StringSplitOptions.None)
						subStrings.Add(str.Substring(lastPos, length));
					// Skips the rest of the matched splitter; with the loop's ++i, scanning
					// resumes just after it, e.g. "a--b" with "--" gives "a", "b".
					i += splitter.Length - 1;
					lastPos = i + 1;
				}
			}
			return subStrings.Count;
		}
		/// <summary>
		/// Ordinal search for the first or last splitter; on a miss both outputs are null and the
		/// result is false.
		/// </summary>
		public static bool Split(this string str, bool useFirstSplitter, string splitter,
			out string before, out string after)
		{
			int pos = useFirstSplitter ?
				str.IndexOf(splitter, StringComparison.Ordinal) :
				str.LastIndexOf(splitter, StringComparison.Ordinal);
			if (pos < 0)
			{
				before = null;
				after = null;
				return false;
			}
			before = str.Substring(0, pos);
			after = str.Substring(pos + splitter.Length);
			return true;
		}

		/// <summary>
		/// includeSplitter keeps the splitter on the returned side, e.g. "a/b/c", "/", last,
		/// before, no splitter gives "a/b"; with splitter gives "a/b/".
		/// </summary>
		public static string GetSegmentOf(this string str, string splitter, bool first,
			bool beforeSplitter, bool includeSplitter)
		{
			int pos = first ?
				str.IndexOf(splitter, StringComparison.Ordinal) :
				str.LastIndexOf(splitter, StringComparison.Ordinal);
			if (pos < 0)
				return str;

			if (beforeSplitter)
				return str.Substring(0, includeSplitter ? (pos + splitter.Length) : pos);
			else
				return str.Substring(includeSplitter ? pos : (pos + splitter.Length));
		}
		public static string GetSegmentBeforeFirstOf(this string str, string splitter, bool includeSplitter)
		{ return str.GetSegmentOf(splitter, true, true, includeSplitter); }
		public static string GetSegmentBeforeLastOf(this string str, string splitter, bool includeSplitter)
		{ return str.GetSegmentOf(splitter, false, true, includeSplitter); }
		public static string GetSegmentAfterFirstOf(this string str, string splitter, bool includeSplitter)
		{ return str.GetSegmentOf(splitter, true, false, includeSplitter); }
		public static string GetSegmentAfterLastOf(this string str, string splitter, bool includeSplitter)
		{ return str.GetSegmentOf(splitter, false, false, includeSplitter); }

		/// <summary>
		/// A null string counts as zero.
		/// </summary>
		public static int CountChar(this string str, char c)
		{
			int count = 0;
			if (str != null)
			{
				for (int i = 0; i < str.Length; ++i)
				{
					if (str[i] == c)
						count++;
				}
			}
			return count;
		}

		/// <summary>
		/// An empty keys array yields true here and false in ContainsAny.
		/// </summary>
		public static bool ContainsAll(this string str, params string[] keys)
		{
			foreach (string key in keys)
			{
				if (!str.Contains(key))
					return false;
			}
			return true;
		}
		public static bool ContainsAny(this string str, params string[] keys)
		{
			foreach (string key in keys)
			{
				if (str.Contains(key))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Compares characters up to the shorter length, e.g. "abcd" and "abxy" give "ab".
		/// </summary>
		public static string FindSharedPrefix(this string str, string target)
		{
			// 找到字符串和目标字符串中最短的那个字符串长度
			int minLength = Math.Min(str.Length, target.Length);
			// 初始化公共前缀的长度为0
			int prefixLength = 0;
			// 遍历两个字符串的每个字符
			for (int i = 0; i < minLength; i++)
			{
				// 如果当前字符相等
				if (str[i] == target[i])
				{
					// 将公共前缀的长度加1
					prefixLength++;
				}
				else
				{
					// 否则，跳出循环
					break;
				}
			}
			// 返回公共前缀
			return str.Substring(0, prefixLength);
		}
	}
}
