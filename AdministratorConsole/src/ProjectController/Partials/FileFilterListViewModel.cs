/*
 * Gathers a project, its artifact path, file filters, settings and a Revit folder for a filter
 * list partial view, and tells whether a path is matched by an include filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class FileFilterListViewModel
    {
        /// <summary>
        /// The parameterless form sets FileFilters to an empty array, so IsFiltered returns false
        /// instead of throwing.
        /// </summary>
        public FileFilterListViewModel() {
            FileFilters = new FileFilter[0];
        }
        public FileFilterListViewModel(Project project, string projectArtifactPath, FileFilter[] fileFilters, IList<SystemSetting> projectTypeSettings, IList<ProjectPluginSettingValue> projectPluginSettingValues, RevitFolder revitFolder) {
            Project = project;
            ProjectArtifactPath = projectArtifactPath;
            FileFilters = fileFilters;
            ProjectTypeSettings = projectTypeSettings;
            ProjectPluginSettingValues = projectPluginSettingValues;
            RevitFolder = revitFolder;
        }

        /// <summary>
        /// True only when some include filter of type Equals has text equal to the path once both
        /// are trimmed and lower-cased, so " A.rvt" matches "a.rvt".
        /// </summary>
        public bool IsFiltered(string filePath) {
            return FileFilters
                .Where(ff => ff.Text.ToLower().Trim() == filePath.ToLower().Trim() && ff.Include && ff.FilterSelectionType == FilterSelectionType.Equals).Count() > 0;
        }

        public Project Project { get; set; }
        public string ProjectArtifactPath { get; set; }
        public IList<SystemSetting> ProjectTypeSettings { get; set; }
        public IList<ProjectPluginSettingValue> ProjectPluginSettingValues { get; set; }
        public FileFilter[] FileFilters { get; set; }
        public RevitFolder RevitFolder { get; set; }

    }
}
