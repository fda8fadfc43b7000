/*
 * Normalises configured file extensions into two forms: lower-case ".ext" filters for matching
 * file names, and "*.ext" patterns for directory searches. A null or empty list falls back to
 * Revit files.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrafen.IProjectMonitor
{
    public static class FileExtensionsConverter
    {
        public static IList<string> GetFilterExtensions(IList<string> extList)
        {
            if (extList == null || extList.Count() == 0)
                return new List<string> { ".rvt" };

            // Only the first entry decides whether a prefix is added, so the list should be
            // uniformly formatted. For example, ["RVT","nwc"] becomes [".rvt",".nwc"].
            if (extList.First().Contains("."))
                return extList.Select(s => s.ToLower() ?? "").ToList();

            return extList.Select(s => "." + s.ToLower()).ToList();
        }

        public static IList<string> GetSearchExtensions(IList<string> extList)
        {
            if (extList == null || extList.Count() == 0)
                return new List<string> { "*.rvt" };

            if (extList.First().Contains("*."))
                return extList.Select(s => s.ToLower() ?? "").ToList();

            return extList.Select(s => "*." + s.ToLower()).ToList();
        }
    }
}
