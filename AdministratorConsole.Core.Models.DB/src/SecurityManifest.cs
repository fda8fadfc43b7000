using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace AdministratorConsole.Core.Models.DB
{
    public class SecurityManifest
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SecurityManifest()
        {
            Criteria = new List<SecurityRuleCriteria>();
            TrustedPaths = new List<string>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public IList<SecurityRuleCriteria> Criteria { get; set; }
        public bool RequiresTrustedPaths { get; set; }
        public IList<string> TrustedPaths { get; set; }
        public bool RequiresSecurityContext { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// True only when every criterion passes, so an empty Criteria list matches anything.
        /// Criteria with unrecognised names are ignored. The first failure ends the loop.
        /// </summary>
        public bool Matches(string source, string machineName, Project project = null)
        {
            bool isMatch = true;

            foreach (var criteria in Criteria)
            {
                // Builds an anchored, case-sensitive pattern in which * matches any run and
                // everything else is literal. For example, "Proj*.rvt" becomes ^Proj.*\.rvt$. A
                // null Value throws here, before the name is checked.
                string pattern = "^" + Regex.Escape(criteria.Value.Replace("*", "qqqqqq")).Replace("qqqqqq", ".*") + "$";
                if (criteria.Name.Equals("projectname", StringComparison.OrdinalIgnoreCase))
                {
                    if (project != null)
                    {
                        if (!new Regex(pattern).IsMatch(project.Name))
                        {
                            isMatch = false;
                        }
                    }
                    else if (criteria.Value != "*")
                    {
                        // Without a project, only a bare * passes.
                        isMatch = false;
                    }
                    else
                    {
                        _Log.Info("Passing criteria because project was null and value was *");
                    }
                }
                else if (criteria.Name.Equals("officename", StringComparison.OrdinalIgnoreCase))
                {
                    if (project != null)
                    {
                        // A project with no office, or with an empty office name, never matches,
                        // not even *.
                        if (string.IsNullOrEmpty(project.Office?.Name) || !new Regex(pattern).IsMatch(project.Office?.Name))
                        {
                            isMatch = false;
                        }
                    }
                    else if (criteria.Value != "*")
                    {
                        isMatch = false;
                    }
                    else
                    {
                        _Log.Info("Passing criteria because project was null and value was *");
                    }
                }
                else if (criteria.Name.Equals("secure", StringComparison.OrdinalIgnoreCase))
                {
                    if (project == null)
                    {
                        // Unlike the name criteria, secure fails outright when there is no
                        // project.
                        isMatch = false;
                    }
                    else
                    {
                        // yes/true requires a secure project and no/false requires an unsecured
                        // one; any other value passes.
                        if (criteria.Value.Equals("yes", StringComparison.OrdinalIgnoreCase) || criteria.Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!project.IsSecure)
                            {
                                isMatch = false;
                                break;
                            }
                        }

                        if ((criteria.Value.Equals("no", StringComparison.OrdinalIgnoreCase) || criteria.Value.Equals("false", StringComparison.OrdinalIgnoreCase))
                            && project.IsSecure)
                        {
                            isMatch = false;
                        }
                    }
                }
                else if (criteria.Name.Equals("machinename", StringComparison.OrdinalIgnoreCase))
                {
                    // machineName must not be null when this criterion is present, or IsMatch
                    // throws.
                    if (!new Regex(pattern).IsMatch(machineName))
                    {
                        isMatch = false;
                    }
                }
                else if (criteria.Name.Equals("source", StringComparison.OrdinalIgnoreCase))
                {
                    // Compared whole and case-insensitively, so * is not a wildcard here.
                    if (!source.Equals(criteria.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        isMatch = false;
                    }
                }

                if (!isMatch)
                {
                    break;
                }
            }

            return isMatch;
        }
    }
}
