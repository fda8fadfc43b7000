/*
 * Holds the inputs for a task action form: a project, an optional SkyscraperProject, and a
 * parameter dictionary that the constructor creates empty. ProjectId and the Skyscraper properties
 * read through to those objects. They yield an empty string or null when the objects are absent.
 * IncludeThisProject combines the template flag with the project's server version.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.TaskActionController
{
    public class TaskActionViewModel
    {
        private const string BIM360DOCS = "BIM360Docs";

        public TaskActionViewModel()
        {
            TaskActionParameters = new Dictionary<string, string>();
        }

        public string ProjectId
        {
            get
            {
                if (Project == null)
                {
                    return string.Empty;
                }

                return Project.ExternalId;
            }
        }
        public Project Project { get; set; }

        public SkyscraperProject SkyscraperProject { get; set; } = null;

        public string Action { get; set; }                
        public string TaskActionName { get; set; }
        public int? TaskId { get; set; }
        public string TaskRunAsUsername { get; set; }
        public string TaskRunAsPassword { get; set; }

        public string CurrentView { get; set; }

        public string OAuthUser { get; set; }

        public bool IsTemplate { get; set; }

        public bool CanBrowseFolders { get; set; }

        public  bool IncludeThisProject {
            get 
            {
                // Always true for a template. Otherwise it needs a project whose
                // RevitServerVersion equals "BIM360Docs" ignoring case, such as "bim360docs", plus
                // a non-null SkyscraperProject. RevitServerVersion must be non-null whenever a
                // project is set and IsTemplate is false.
                return IsTemplate || (Project != null && Project.RevitServerVersion.Equals(BIM360DOCS, StringComparison.OrdinalIgnoreCase) && SkyscraperProject != null);
            }
        }

        public Dictionary<string,string> TaskActionParameters { get; set; }

        #region SkyscraperProperties
        public string HostName
        {
            get
            {
                // The null-conditional read returns null instead of throwing when no
                // SkyscraperProject is set, as do HubId and SkyscraperId.
                return SkyscraperProject?.HostName;
            }
        }

        public string HubId
        {
            get
            {
                return SkyscraperProject?.HubId;
            }
        }

        public string SkyscraperId
        {
            get 
            {
                return SkyscraperProject?.SkyscraperId;
            }
        }
        #endregion
    }
}
