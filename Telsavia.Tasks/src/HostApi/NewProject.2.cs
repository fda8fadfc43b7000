/*
 * Builds the payload that CreateNewProject sends to create a project. The abstract base fills in
 * defaults, and a template name switches on the copy options. NewBIM360Project adds the BIM360
 * project, sets the type that validate checks for, and normalizes the Revit version. Properties
 * are public so the JSON serializer writes them all.
 */
using System.Collections.Generic;

namespace Telsavia.Tasks.HostApi
{
    internal class NewBIM360Project : NewProject
    {
        /// <summary>
        /// The base constructor runs first, so the values set here replace its empty ProjectType
        /// and its default version.
        /// </summary>
        public NewBIM360Project
            (   string name, string bim360Project, 
                string revitVersion, string projectTemplate
            ) : base(name, projectTemplate)
        {            
            BIM360Project = bim360Project;
            ProjectType = "BIM360Docs";
            ExternalProjectRevitVersion = validateRevitVersion(revitVersion);
        }
        /// <summary>
        /// Maps the input to a version string. A number below 2020 becomes "2024", and a number of
        /// 2020 or more is returned as given. Text that long.Parse rejects (null, non-numeric or
        /// out of range) becomes "2023". For example, "2019" gives "2024", "2025" gives "2025" and
        /// "abc" gives "2023".
        /// </summary>
        private string validateRevitVersion(string revitVersion)
        {
            try
            {
                if (long.Parse(revitVersion) < 2020 )
                {
                    return "2024";
                }
                else
                {
                    return revitVersion;
                }
            }
            catch { }
            return "2023";
        }
    }

    internal abstract class NewProject
    {
        /// <summary>
        /// Leaves every property at its default, so Name and ProjectType are null and validate
        /// would reject the object.
        /// </summary>
        public NewProject() { }
        public NewProject(string name, string projectTemplate)
        {
            // A template counts only when it is non-empty and not "none" after trimming and
            // lowering; for example, " None " leaves SourceProject null and every copy flag false.
            if(!string.IsNullOrEmpty(projectTemplate) && projectTemplate.Trim().ToLower() != "none")
            {
                SourceProject = projectTemplate;
            }

            //Revit Settings
            //If source project is specified, will inherit the settings from the template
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

            Name = name;
            Number = "";
            ProjectType = "";
            // Default version kept unless a subclass overwrites it.
            ExternalProjectRevitVersion = "2023";
            RevitSupport = true;
            IsSecure = RemoteMonitored = false;
            IncludeSubfolders = true;

        }
        public string WorkingFolder { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Office { get; set; }
        public string Address { get; set; }        
        public string ProjectType { get; set; }
        public List<string> Tags { get; set; }

        public string SourceProject { get; set; }
        //Revit Project Options
        public bool CopyProjectMessage { get; set; }
        public bool CopyAssignedUsers { get; set; }
        public bool CopyReports { get; set; }
        public bool CopyDatasheets { get; set; }
        public bool CopyFolderStructure { get; set; }
        public bool CopyFileFilters { get; set; }
        public bool CopyGlueSettings { get; set; }
        public bool CopyViewerSettings { get; set; }
        /// <summary>
        /// The constructor does not set this flag, so it stays false even when a template is given.
        /// </summary>
        public bool CopyDatabaseScripts { get; set; }
        public bool CopyTasks { get; set; }
        public bool CopyTaskProcessors { get; set; }
        public bool CopyWebEditingAttributes { get; set; }
        public bool CopySpacePlanningTables { get; set; }

        public bool IsSecure { get; set; }
        public string ImportModelsFrom { get; set; }

        //External Monitor Settings
        public bool RemoteMonitored { get; set; }
        public string RemoteMachine { get; set; }
        public string BIM360Project { get; set; }
        public string ExternalProjectRevitVersion { get; set; }
        public bool RevitSupport { get; set; }
        public bool AutocadSupport { get; set; }
        public bool IncludeSubfolders { get; set; }
    }
}
