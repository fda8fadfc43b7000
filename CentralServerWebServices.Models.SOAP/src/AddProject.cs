/*
 * Carries the request for a new project: its identity, where its models and working folder are,
 * and a set of flags naming what is taken over from SourceProject. Every Copy flag defaults to
 * false, so a caller gets nothing copied unless it sets each wanted flag.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// The details of a project AddProject creates, optionally copying a template project.
    /// </summary>
    [Serializable]
    public class AddProject
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Office { get; set; }
        public string Address { get; set; }
        public string ImportModelsFrom { get; set; }
        /// <summary>
        /// Tags has no initializer, so it is null rather than empty unless the caller sets it.
        /// </summary>
        public List<string> Tags { get; set; }
        public string RevitServerVersion { get; set; }
        public string WorkingFolder { get; set; }
        public string SourceProject { get; set; }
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
        public string SkyscraperRevitVersion { get; set; }
        public string SkyscraperProject { get; set; }
        public bool IsSecure { get; set; }
    }
}
