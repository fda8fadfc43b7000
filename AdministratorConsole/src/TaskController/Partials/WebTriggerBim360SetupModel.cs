/*
 * Holds the state a view uses to choose a hub, project and folder for a web trigger, along with
 * the OAuth user, token id and metadata fields. The collections start empty, and SelectedFolder
 * starts as a blank folder. A view or binder can read them without first checking for null. The
 * supporting types are plain id and name holders, and a hub carries its own project list.
 */
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services.Models;
using SkyscraperProject = AdministratorConsole.Core.Models.DB.SkyscraperProject;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class WebTriggerBim360SetupModel
    {
        public List<WebTriggerProject> Projects { get; set; } = new List<WebTriggerProject>();
        public List<WebTriggerHub> Hubs { get; set; } = new List<WebTriggerHub>();
        public WebTriggerFolder SelectedFolder { get; set; } = new WebTriggerFolder();

        public List<BIM360MetadataField> Metadata { get; set; } = new List<BIM360MetadataField>();

        /// <summary>
        /// The parameterless constructor leaves every collection empty and every string null, so
        /// the model can be created before any data is known.
        /// </summary>
        public WebTriggerBim360SetupModel() {}
        /// <summary>
        /// Maps each SkyscraperProject to a WebTriggerProject, copying HubId, SkyscraperId into
        /// ProjectId, and Name into ProjectName. Id stays 0, and Hubs and Metadata stay empty. A
        /// null sequence throws from Select.
        /// </summary>
        public WebTriggerBim360SetupModel(IEnumerable<SkyscraperProject> projects)
        {
            Projects = projects.Select(x =>  new WebTriggerProject() { HubId = x.HubId, ProjectId = x.SkyscraperId, ProjectName = x.Name }).ToList();
        }

        public string OauthUser { get; set; }
        public int OauthTokenId { get; set; }
        public string ProjectId { get; set; }
        public string ExternalHub { get; set; }
        public string ExternalProject { get; set; }
        public string SelectedHubId { get; set; }
        public string SelectedHubName { get; set; }
        public string SelectedProjectId { get; set; }
        public string SelectedProjectName { get; set; }
        public bool HasHubAccess { get; set; }
        public bool IsProjectSpecific { get; set; }

        public string HubCloudConfigurationDocumentation { get; set; }
    }

    public class WebTriggerProject
    {
        public int Id { get; set; }
        public string HubId { get; set; }
        public string ProjectId { get; set; }

        public string ProjectName { get; set; }
        
    }

    public class WebTriggerHub
    {
        public string HubId { get; set; }
        public string HubName { get; set; }
        public List<WebTriggerProject> Projects { get; set; } = new List<WebTriggerProject>();
    }

    public class WebTriggerFolder
    {
        public string FolderId { get; set; }

        public string FolderName { get; set; }
    }
}
