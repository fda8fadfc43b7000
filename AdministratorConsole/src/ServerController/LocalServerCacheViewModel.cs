/*
 * Builds the data and the DevExpress tree view settings for a local server's cache page.
 * ProjectServerModels groups server models by project name, and CachedModels lists the models
 * already cached. CreateTreeViewSettings joins the two by matching each model's ExternalId to a
 * cached model's Guid. It adds one top level node per project key and one checked or unchecked
 * child per model. CachedModelList turns the same cached Guids into one comma separated string.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using DevExpress.Web.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace AdministratorConsole.Models.ServerController
{
    public class LocalServerCacheViewModel
    {
        #region Public Constructors

        public LocalServerCacheViewModel()
        {
            // LoadedLocalServer starts true, and no code in this class changes it.
            LoadedLocalServer = true;
            ProjectServerModels = new Dictionary<string, List<RevitServerModel>>();
            CacheServiceStatus = new Dictionary<string, string>();
            CachedModels = new List<CachedModel>();
        }

        #endregion Public Constructors

        #region Public Properties

        public bool LoadedLocalServer { get; set; }
        public Dictionary<string, List<RevitServerModel>> ProjectServerModels { get; set; }
        public LocalServer SelectedLocalServer { get; set; }
        public Dictionary<string, string> CacheServiceStatus { get; set; }
        public List<CachedModel> CachedModels { get; set; }
        public string CachedModelList
        {
            get
            {
                // For example, cached models with Guids a, b and c give "a,b,c", and an empty list
                // gives an empty string.
                return string.Join(",", CachedModels.Select(cm => cm.Guid));
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns settings for a checkable tree named tvServerModels whose check changes call the
        /// client function tvCheckedChanged. Because CheckNodesRecursive is on, checking a project
        /// node also checks its children.
        /// </summary>
        public TreeViewSettings CreateTreeViewSettings()
        {
            var settings = new TreeViewSettings();
            settings.ClientSideEvents.CheckedChanged = "tvCheckedChanged";
            settings.Name = "tvServerModels";
            settings.ShowExpandButtons = true;
            settings.AllowCheckNodes = true;
            settings.CheckNodesRecursive = true;
            settings.Width = Unit.Percentage(100);

            foreach (var projectName in ProjectServerModels.Keys)
            {
                // Nodes.Add takes a callback that sets up the new project node, so the model
                // children are added inside it while projectName is in scope.
                settings.Nodes.Add(node =>
                {
                    node.Text = projectName;
                    foreach (var file in ProjectServerModels[projectName])
                    {
                        var z = new MVCxTreeViewNode()
                        {
                            Name = file.ExternalId,
                            ToolTip = file.ExternalId
                        };

                        // Keeps only the text after the last backslash as the display name, so
                        // Projects\Tower\Core.rvt shows as Core.rvt. A path with no backslash, or
                        // a null path, is used as it is.
                        var tileName = string.Empty;
                        if (file.Path != null && file.Path.Contains('\\'))
                        {
                            tileName = file.Path.Substring(file.Path.LastIndexOf('\\') + 1);
                        }
                        else
                        {
                            tileName = file.Path;
                        }

                        // Only the first cached entry whose Guid equals the model's ExternalId is
                        // used; any later duplicates are ignored.
                        var cachedModel = CachedModels.FirstOrDefault(cm => cm.Guid == file.ExternalId);

                        // Size and date are shown only when a cached entry exists, its ModelSize
                        // is not -1 and LastUpdated is set, giving Core.rvt (size text)  Last
                        // Modified: date. In every other case only the name is shown.
                        if (cachedModel != null && cachedModel.ModelSize != -1 && cachedModel.LastUpdated != null)
                        {
                            z.Text = tileName
                                + " (" + TextManipulationHelper.ConvertToFileSize(cachedModel.ModelSize) + ")"
                                + "  Last Modified: "
                                + cachedModel.LastUpdated;
                        }
                        else
                        {
                            z.Text = tileName;
                        }

                        // A node starts checked exactly when its model has a cached entry,
                        // whatever that entry's size or date.
                        if (cachedModel != null)
                        {
                            z.Checked = true;
                        }
                        else
                        {
                            z.Text = tileName;
                            z.Checked = false;
                        }

                        node.Nodes.Add(z);
                    }
                });
            }
            return settings;
        }
        #endregion Public Methods
    }
}
