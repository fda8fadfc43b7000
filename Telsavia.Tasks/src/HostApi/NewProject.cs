/*
 * Holds the settings for creating a project, optionally copied from a template project. The
 * two-argument constructor fills defaults and ties the copy switches to whether a template was
 * kept, and every value stays settable afterwards.
 */
using System.Collections.Generic;

namespace Telsavia.Tasks.HostApi
{
    internal abstract class NewProject
    {
        #region constructors

        /// <summary>
        /// Leaves every property at its type default: strings and Tags null and every switch false.
        /// </summary>
        public NewProject()
        {
        }

        /// <summary>
        /// A null, empty or "none" template, in any case and with surrounding spaces, leaves
        /// SourceProject null. Any other text is stored as given, untrimmed, so " None " sets
        /// nothing while "Alpha" sets SourceProject to "Alpha".
        /// </summary>
        public NewProject(string name, string projectTemplate)
        {
            if (!string.IsNullOrEmpty(projectTemplate))
            {
                if (projectTemplate.Trim().ToLower() != "none")
                {
                    SourceProject = projectTemplate;
                }
            }

            // Each copy switch below mirrors whether a template was kept, so all are true for
            // "Alpha" and all false for "none". CopyDatabaseScripts is not set here and stays
            // false.
            CopyProjectMessage = !string.IsNullOrEmpty(SourceProject);
            CopyAssignedUsers = !string.IsNullOrEmpty(SourceProject);
            CopyReports = !string.IsNullOrEmpty(SourceProject);
            CopyDatasheets = !string.IsNullOrEmpty(SourceProject);
            CopyFolderStructure = !string.IsNullOrEmpty(SourceProject);
            CopyFileFilters = !string.IsNullOrEmpty(SourceProject);
            CopyGlueSettings = !string.IsNullOrEmpty(SourceProject);
            CopyViewerSettings = !string.IsNullOrEmpty(SourceProject);
            CopyTasks = !string.IsNullOrEmpty(SourceProject);
            CopyTaskProcessors = !string.IsNullOrEmpty(SourceProject);

            CopyWebEditingAttributes = !string.IsNullOrEmpty(SourceProject);
            CopySpacePlanningTables = !string.IsNullOrEmpty(SourceProject);

            // Number and ProjectType start as empty strings, while Office, Address, Tags,
            // WorkingFolder and the other unset strings remain null.
            Name = name;
            Number = string.Empty;
            ProjectType = string.Empty;
            ExternalProjectRevitVersion = "2023";

            RevitSupport = true;
            IsSecure = RemoteMonitored = false;
            IncludeSubfolders = true;
        }

        #endregion
        #region Synchronization properties

        public string WorkingFolder { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Office { get; set; }

        public string Address { get; set; }

        public string ProjectType { get; set; }

        public List<string> Tags { get; set; }

        /// <summary>
        /// Set by the constructor's template rule or by callers directly; changing it later does
        /// not update the copy switches.
        /// </summary>
        public string SourceProject { get; set; }

        public bool CopyProjectMessage { get; set; }

        public bool CopyAssignedUsers { get; set; }

        public bool CopyReports { get; set; }

        public bool CopyDatasheets { get; set; }

        public bool CopyFolderStructure { get; set; }

        public bool CopyFileFilters { get; set; }

        public bool CopyGlueSettings { get; set; }

        public bool CopyViewerSettings { get; set; }

        public bool CopyDatabaseScripts { get; set; }

        public bool CopyTasks { get; set; }

        public bool CopyTaskProcessors { get; set; }

        public bool CopyWebEditingAttributes { get; set; }

        public bool CopySpacePlanningTables { get; set; }

        public bool IsSecure { get; set; }

        public string ImportModelsFrom { get; set; }

        public bool RemoteMonitored { get; set; }

        public string RemoteMachine { get; set; }

        public string BIM360Project { get; set; }

        public string ExternalProjectRevitVersion { get; set; }

        public bool RevitSupport { get; set; }

        public bool AutocadSupport { get; set; }

        public bool IncludeSubfolders { get; set; }

        #endregion
    }
}
