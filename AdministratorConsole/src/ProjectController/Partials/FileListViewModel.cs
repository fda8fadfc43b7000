/*
 * Feeds a file list partial view with one folder's Revit files plus the icon, label and checkbox
 * state for each file. The constructor stores the inputs, and the other members read them on
 * demand. The file order follows the folder's OrderFilesBy value, and the live-model flag comes
 * from a project setting. FolderFound defaults to true; setting it false makes
 * ShowFolderNotFoundMessage true, which pairs with the fixed not-found message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Helpers;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class FileListViewModel
    {
        private const string CLOUD_FILE_ICON = "/Images/Icons/CloudIcon.jpg";
        private const string FILE_ICON = "/Images/Icons/FileIcon.jpg";
        private const string MESSAGE_FOLDER_NOT_FOUND = "The requested file(s) were not found.";

        /// <summary>
        /// A null externalModelIds becomes an empty list, so IsCheckBoxChecked has a list to
        /// search.
        /// </summary>
        public FileListViewModel(bool autoExpandFiles, Project project, RevitUser user, FileFilter[] fileFilters, RevitFolder folder, string projectArtifactPath, IList<ProjectPluginSettingValue> projectPluginSettingValues, List<string> externalModelIds = null) {
            AutoExpandFiles = autoExpandFiles;
            Project = project;
            User = user;
            FileFilters = fileFilters;
            CurrentFolder = folder;
            ProjectArtifactPath = projectArtifactPath;
            ProjectPluginSettingValues = projectPluginSettingValues;
            ExternalModelIds = externalModelIds ?? new List<string>();
        }

        public bool AutoExpandFiles { get; set; }
        /// <summary>
        /// True only when the "Use Working Copy in BIM360" setting exists and its value parses as
        /// true in any letter case; a missing setting or an unparseable value gives false.
        /// </summary>
        public bool IsLiveModel {
            get {               
                bool dirtyModel = false;
                bool.TryParse(Project.ProjectSettings.FirstOrDefault(x => x.Name == "Use Working Copy in BIM360")?.Value, out dirtyModel);
                return dirtyModel;
            }         
        }
        public bool FolderFound {get;set;} = true;
        public bool ShowFolderNotFoundMessage { get { return !FolderFound; } }

        public IList<ProjectPluginSettingValue> ProjectPluginSettingValues { get; set; } = new List<ProjectPluginSettingValue>();
        public string ProjectArtifactPath { get; set; }
        public string RequestedFolderNotFoundMessage { get { return MESSAGE_FOLDER_NOT_FOUND; } }
        /// <summary>
        /// Builds a list on each read: empty when there is no folder, ordered by relative path when
        /// OrderFilesBy equals "RelativePath" ignoring case, and ordered by name otherwise.
        /// </summary>
        public List<RevitFile> RevitFiles {
            get {
                if (CurrentFolder == null) {
                    return new List<RevitFile>();
                }

                if (CurrentFolder.OrderFilesBy.Equals("RelativePath", StringComparison.OrdinalIgnoreCase)) {
                    return CurrentFolder.GetRevitFilesByRelativePath();
                }

                return CurrentFolder.GetRevitFilesByName();
            }
        }
        public Project Project { get; set; }
        public RevitUser User { get; set; }
        public RevitFolder CurrentFolder { get; set; }
        public FileFilter[] FileFilters { get; set; }
        public List<string> ExternalModelIds { get; set; } = new List<string>();
        /// <summary>
        /// Matches ids ignoring case, so "ABC" checks the box for "abc".
        /// </summary>
        public bool IsCheckBoxChecked(string externalId) {
            return ExternalModelIds.Contains(externalId, StringComparer.OrdinalIgnoreCase);
        }

        public string GetFileIcon(RevitFile file) {
            if (!file.IsCloudFile) { return FILE_ICON; }
            return CLOUD_FILE_ICON;
        }

        public string GetFileDisplayText(RevitFile file) {
            if (!file.ShowRelativePathAsName) { return file.Name; }
            return file.RelativePath;
        }

    }
}
