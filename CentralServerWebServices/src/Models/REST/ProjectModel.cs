/*
 * Holds the details sent to create a project as plain settable properties with no checks: strings
 * and lists start null and every flag starts false unless the caller sets it. Callers must
 * therefore treat a missing Tags, ProjectParameters or ProjectPluginSettings list as null, not
 * empty.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// The details of a project to create (REST POST REST/Project, and AddProject over SOAP).
    /// </summary>
    public class ProjectModel
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Office { get; set; }
        public string Address { get; set; }
        public string ProjectType { get; set; }
        public string ImportModelsFrom { get; set; }
        public bool IncludeSubfolders { get; set; }
        public string WorkingFolder { get; set; }
        public string SourceProject { get; set; }
        /// <summary>
        /// Null when not sent; each entry is a plain string with no format enforced here.
        /// </summary>
        public List<string> Tags { get; set; }
        public string BIM360Project { get; set; }
        public bool BIM { get; set; }
        public string ExternalProjectId { get; set; }
        public string ExternalProjectRevitVersion { get; set; }
        public string ProjectExternalDataSource { get; set; }
        public bool RevitSupport { get; set; }
        public bool AutocadSupport { get; set; }
        public bool IsSecure { get; set; }
        public bool RemoteMonitored { get; set; }
        public string RemoteMachine { get; set; }
        /// <summary>
        /// The Copy flags are independent booleans; none implies another, and all default to false.
        /// </summary>
        public bool CopyAssignedUsers { get; set; }
        public bool CopyDatabaseScripts { get; set; }
        public bool CopyDatasheets { get; set; }
        public bool CopyFileFilters { get; set; }
        public bool CopyFolderStructure { get; set; }
        public bool CopyReports { get; set; }
        public bool CopyTaskProcessors { get; set; }
        public bool CopyTasks { get; set; }
        public bool CopyWebEditingAttributes { get; set; }
        public bool CopyGlueSettings { get; set; }
        public bool CopyProjectMessage { get; set; }
        public bool CopyViewerSettings { get; set; }
        public bool CopySpacePlanningTables { get; set; }
        /// <summary>
        /// Like the list below, null unless the caller supplies it; duplicate parameter names are
        /// not rejected here.
        /// </summary>
        public List<ProjectParameterModel> ProjectParameters { get; set; }
        public List<ProjectPluginSettingModel> ProjectPluginSettings { get; set; }
    }
}
