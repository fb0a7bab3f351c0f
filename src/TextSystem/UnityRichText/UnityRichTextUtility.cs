/*
 * Extension methods that wrap a string in Unity rich-text tags for bold, italic, size and color.
 * Each returns a new string, and chained calls nest. Example: "hp".Bold().Size(14) gives
 * "<size=14><b>hp</b></size>".
 */
using UnityEngine;

namespace Utility.TextSystem.UnityRichText
{
    public static class UnityRichTextUtility
    {
        public static string Bold(this string str)
        {
            return "<b>" + str + "</b>";
        }

        public static string Italic(this string str)
        {
            return "<i>" + str + "</i>";
        }

        public static string Size(this string str, int size)
        {
            return string.Format("<size={0}>{1}</size>", size, str);
        }

        public static string Color(this string str, string colorCode)
        {
            return "<color=" + colorCode + ">" + str + "</color>";
        }
        /// <summary>
        /// ColorUtility.ToHtmlStringRGBA gives the color as RGBA hex digits, with '#' added in
        /// front here. The string overload inserts colorCode exactly as given.
        /// </summary>
        public static string Color(this string str, Color color)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + str + "</color>";
        }
    }
}
