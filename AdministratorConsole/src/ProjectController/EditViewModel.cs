/*
 * Holds the data for the project edit form: parameters, settings, offices, users and the editor
 * view. It also turns the current project's tags into JSON for the page.
 */
using AdministratorConsole.Core.Models.DB;
using DevExpress.Web.ASPxHtmlEditor;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace AdministratorConsole.Models.ProjectController
{
    public class EditViewModel : ProjectControllerViewModel
    {
        public EditViewModel()
        {
            AllUsers = new List<RevitUser>();
            ProjectSettings = new List<ProjectSetting>();
        }

        public IList<ServerController.ProjectParameterSettingsViewModel> ProjectParameters { get; set; } = new List<ServerController.ProjectParameterSettingsViewModel>();
        public IList<ProjectSetting> ProjectSettings { get; set; }
        public Office[] AvailableOffices { get; set; }
        public IList<RevitUser> AllUsers { get; set; }
        public HtmlEditorView ActiveView { get; set; }

        /// <summary>
        /// Each tag becomes an object with string "id" and "name" keys, in ProjectTags order, so
        /// tag 5 "Civil" gives [{"id":"5","name":"Civil"}]. No tags give "[]". CurrentProject and
        /// its ProjectTags must be non-null.
        /// </summary>
        public string GetProjectTagJSON()
        {
            List<Dictionary<string, string>> tags = new List<Dictionary<string, string>>();
            foreach (Tag tag in this.CurrentProject.ProjectTags.Select(pt => pt.Tag))
            {
                tags.Add(new Dictionary<string, string>
                {
                    { "id", tag.Id.ToString() },
                    { "name", tag.Value }
                });
            }

            return new JavaScriptSerializer().Serialize(tags);
        }
    }
}
