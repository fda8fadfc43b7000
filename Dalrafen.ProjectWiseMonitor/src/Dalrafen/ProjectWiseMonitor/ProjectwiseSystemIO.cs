/*
 * Resolves a ProjectWise folder from a plain path, a full "pw:\\server:datasource\..." path, or a
 * path that contains a folder GUID. getFolderByPath normalises separators and removes the server
 * prefix, then tries the GUID lookup before a plain path lookup. It returns null when neither
 * finds a folder.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProjectWiseBridge;

namespace Dalrafen.ProjectWiseMonitor
{
    class ProjectWiseSystemIO
    {
        internal static string removeServer(string path)
        {
            string pwOut = path;
            // Group 3 is everything after the server:datasource segment. Example:
            // "pw:\\srv:ds\Documents\A" → "Documents\A"; text that does not match is returned
            // unchanged.
            Regex re = new Regex(@"pw:\\\\(.+):([^\\]+)\\(.+)", RegexOptions.IgnoreCase);
            Match m = re.Match(path);
            if (m.Success)
            {
                pwOut = m.Groups[3].Value;
            }
            return pwOut;
        }

        internal static string cleanupPath(string path)
        {
            // Slashes become backslashes and trailing separators are trimmed before the prefix is
            // removed, so the regex only has to handle backslashes.
            return removeServer(path.Replace('/', '\\').TrimEnd(new char[] { '/', '\\' }));
        }

        internal static ProjectWiseProject getFolderByPath(ProjectWise pw, string path)
        {
            path = cleanupPath(path);
            ProjectWiseProject folder = null;

            folder = getFolderByGuid(pw, path);
            if (folder != null)
            {
                return folder;
            }

            folder = pw.GetFolderByPath(path);
            if (folder != null)
            {
                return folder;
            }

            return null;
        }

        private static ProjectWiseProject getFolderByGuid(ProjectWise pw, string path)
        {
            path = path.TrimEnd(new char[] { '/', '\\' });

            Regex rstrGUID;
            Match m;
            string guidString = "";
            string subFolderPath = "";
            // Requires "\P" directly before a GUID-shaped value, optionally in braces or
            // parentheses. Text after the match is taken as a subfolder path below the GUID's
            // folder.
            rstrGUID = new Regex(@"(.+)\\P[{(]?[0-9a-f]{8}-[0-9a-f]{4}-[1-5][0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}[)}]?",
                RegexOptions.IgnoreCase);
            m = rstrGUID.Match(path);
            if (m.Success && m.Groups.Count > 1)
            {
                subFolderPath = path.Remove(0, m.Groups[0].Value.Length);
                //is it a guid path?
                Regex rstr;
                rstr = new Regex(@"[{(]?[0-9a-f]{8}-[0-9a-f]{4}-[1-5][0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}[)}]?",
                    RegexOptions.IgnoreCase);
                // The first GUID-shaped substring anywhere in the path is the one looked up.
                Match m2 = rstr.Match(path);
                if (m2.Success)
                {
                    guidString = m2.Groups[0].Value;
                    var folder = pw.GetFolderByGuid(guidString);
                    if (folder != null)
                    {
                        if (!String.IsNullOrEmpty(subFolderPath))
                        {
                            //it's a subfolder path and has guid format.  we need to clear out the last guid part of the path (e.g. "{aa069e55-b36d-4813-ae82-cc10a8fdc83b}/2016/Archive" to "2016/Archive")
                            var path2 = String.Format("{0}\\{1}", folder.FullPath, subFolderPath.TrimStart(new char[] { '/', '\\' }));
                            return pw.GetFolderByPath(path2);
                        }

                        return folder;
                    }
                }

            }

            return null;
        }
    }
}
