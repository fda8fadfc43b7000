using System;
using System.IO;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Folder comparisons on full, normalised paths, ignoring case and trailing separators.
    /// </summary>
    public static class PathExt
    {
        public static bool IsEqual(string path1, string path2)
        {
            return String.Equals(normalize(path1), normalize(path2), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when path is baseDir itself or lies anywhere below it.
        /// </summary>
        public static bool IsSubPathOfOrEqual(string path, string baseDir)
        {
            string p = normalize(path), b = normalize(baseDir);
            return String.Equals(p, b, StringComparison.OrdinalIgnoreCase)
                || p.StartsWith(b + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static string normalize(string path)
        {
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
