/*
 * Path helpers that return forward-slash paths and find the first directory of a path below its
 * root.
 */
using System.IO;

namespace Utility
{
    public static class PathUtility
    {
        /// <summary>
        /// The loop keeps moving to the parent directory and remembers the last non-empty path
        /// seen, so once the root is removed "Assets/Scripts/A.cs" yields "Assets".
        /// </summary>
        public static string GetTopDirectory(string path)
		{
            string root = Path.GetPathRoot(path);
            path = StringEX.RemovePrefix(path, root);
            string ret = path;
            for (; StringEX.NotNullOrEmpty(path); path = Path.GetDirectoryName(path))
                ret = path;
            return ret;
        }

        public static bool TopDirectoryIs(string path, string topDir)
		{
            return GetTopDirectory(path) == topDir;
        }

        public static string ReplaceSlash(string path)
        {
            return path.Replace('\\', '/');
        }

        public static string Combine(string path0, string path1)
		{
            // Path.Combine drops earlier parts when a later one is rooted; the slash replacement
            // then applies to the whole result.
            return ReplaceSlash(Path.Combine(path0, path1));
        }

        public static string Combine(string path0, string path1, string path2)
        {
            return ReplaceSlash(Path.Combine(path0, path1, path2));
        }

        public static string Combine(string path0, string path1, string path2, string path3)
        {
            return ReplaceSlash(Path.Combine(path0, path1, path2, path3));
        }
    }
}
