/*
 * Pooled wrapper around a StringBuilder for composing indented text, with chainable Append
 * overloads and helpers for joins, trimming and indented blocks. The indent is stored as a level
 * together with a cached prefix string that is rebuilt when the level changes. AppendLine and
 * AppendBlock put that prefix before each line, while plain Append and NewLine do not. Flush
 * returns the text and clears the buffer and the level, and despawning restores the default
 * indenter and clears everything. IndentScope and CurlyBraceScope return disposable scopes that
 * change the level and restore it at the end.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.TextSystem
{
    public class TextBuilder : DisposablePoolItem
    {
        /// <summary>
        /// Instances come from SimplePools, and OnDespawn empties them when they are given back.
        /// </summary>
        public static TextBuilder Spawn()
        {
            return SimplePools.Spawn<TextBuilder>();
        }



        private readonly StringBuilder m_sb = new StringBuilder();
        private int m_indent;
        /// <summary>
        /// Cached prefix equal to Indenter repeated IndentLevel times. Example: level 2 with the
        /// default indenter gives eight spaces.
        /// </summary>
        private string m_indentStr = "";
        private const string DefaultIndenter = "    ";
        public string Indenter { get; set; } = DefaultIndenter;

        public int IndentLevel
        {
            get => m_indent;
            // A negative value clamps the level to 0, and the loop then runs zero times, leaving
            // an empty prefix. Changing Indenter does not rebuild the prefix; the new indenter
            // only takes effect at the next level change.
            set
            {
                if (m_indent!=value)
                {
                    m_indent = value < 0 ? 0 : value;
                    m_indentStr = "";

                    for (int i = 0; i < value; i++)
                    {
                        m_indentStr += Indenter;
                    }
                }
            }
        }
        public int Length => m_sb.Length;

        /// <summary>
        /// Also resets the level to 0, which empties the prefix.
        /// </summary>
        public void Clear()
        {
            m_sb.Clear();
            IndentLevel = 0;
        }

        public override string ToString()
        {
            return m_sb.ToString();
        }
        /// <summary>
        /// Reads the text first and then empties the buffer and the indent, so the next use starts
        /// fresh.
        /// </summary>
        public string Flush()
        {
            var str = m_sb.ToString();
            Clear();
            return str;
        }

        public void FlushToLog()
        {
            Log(Flush());
        }

        public virtual void Log(string str)
        {
            Debug.Log(str);
        }

        public TextBuilder Append(string obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(char obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(byte obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(sbyte obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(short obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(ushort obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(int obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(uint obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(long obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(ulong obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(float obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(double obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(decimal obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(bool obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(object obj)
        {
            m_sb.Append(obj);
            return this;
        }

        public TextBuilder Append(char[] obj)
        {
            m_sb.Append(obj);
            return this;
        }

        /// <summary>
        /// A separator is appended after every item and the trailing one is then cut off. Example:
        /// items 1, 2, 3 with ", " first give "1, 2, 3, ", then the last two characters are removed
        /// to give "1, 2, 3". Empty items append nothing, and removeLastSeparator false keeps the
        /// trailing separator.
        /// </summary>
        public void AppendJoin<T>(string separator, IEnumerable<T> items, bool removeLastSeparator = true)
        {
            int count = 0;
            foreach (var item in items)
            {
                count++;
                m_sb.Append(item);
                m_sb.Append(separator);
            }

            if (removeLastSeparator && count > 0)
            {
                m_sb.Remove(m_sb.Length - separator.Length, separator.Length);
            }
        }

        public void AppendJoin<T>(char separator, IEnumerable<T> items, bool removeLastSeparator = true)
        {
            AppendJoin(separator.ToString(), items, removeLastSeparator);
        }

        /// <summary>
        /// The prefix goes before the first line and after every "\n", and RemoveSuffix strips a
        /// prefix left dangling at the end. Example: at level 1, "a\nb\n" becomes "    a\n    b\n".
        /// </summary>
        public TextBuilder AppendBlock(string block)
        {
            block = m_indentStr + block.Replace("\n", "\n" + m_indentStr).RemoveSuffix(m_indentStr);
            Append(block);
            return this;
        }

        /// <summary>
        /// The prefix goes only at the start, so newlines inside line do not indent the lines after
        /// them; AppendBlock handles multi-line text.
        /// </summary>
        public TextBuilder AppendLine(string line)
        {
            m_sb.AppendLine(m_indentStr + line);
            return this;
        }

        public TextBuilder NewLine()
        {
            m_sb.AppendLine("");
            return this;
        }

        public TextBuilder Remove(int startIndex, int length)
        {
            m_sb.Remove(startIndex, length);
            return this;
        }

        /// <summary>
        /// Removes the last length characters, and a length of zero or less does nothing. A length
        /// greater than Length makes StringBuilder.Remove throw ArgumentOutOfRangeException.
        /// </summary>
        public TextBuilder Backspace(int length = 1)
        {
            if (length>0)
            {
                Remove(Length - length, length);
            }
            return this;
        }

        /// <summary>
        /// A negative level works as a dedent, and the setter keeps the result at 0 or above.
        /// </summary>
        public void Indent(int level = 1)
        {
            IndentLevel += level;
        }

        public void Dedent(int level = 1)
        {
            IndentLevel -= level;
        }

        /// <summary>
        /// Restores the four-space indenter and clears the buffer and level, so a pooled instance
        /// comes back empty.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Indenter = DefaultIndenter;
            Clear();
        }

        /// <summary>
        /// The scope raises the level by indent now and, when disposed, restores the level recorded
        /// when it was created.
        /// </summary>
        public IndentScope IndentScope(int indent = 1)
        {
            return TextSystem.IndentScope.New(this, indent);
        }

        public CurlyBraceScope CurlyBraceScope()
        {
            return TextSystem.CurlyBraceScope.New(this);
        }
    }
}
