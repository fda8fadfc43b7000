/*
 * Builds the viewer page models. EditViewModel holds a project's viewer settings as ProjectSetting
 * rows and derives each setting on read by matching a trimmed, lower-cased name, decrypting the
 * key and secret. Its visibility helpers turn SelectedProject.ViewerVersion into inline CSS, and
 * at most one of the two returns display:block. VelbedorViewModel and AutodeskViewModel carry the
 * models, views and camera positions for each viewer, with their lists started empty.
 */
using AdministratorConsole.Core;
using AdministratorConsole.Core.Factories;
using AdministratorConsole.Core.Helpers;
using Dalrafen.Tasks.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ViewerController
{
    public class VelbedorViewModel : ProjectControllerViewModel
    {
        public VelbedorViewModel()
        {
            // No server model is selected at first; the lists start empty so the view can
            // enumerate them.
            SelectedServerModel = null;
            ServerModels = new List<RevitServerModel>();
            ModelViews = new List<string>();
            RoomCameraPositions = new List<ViewerCameraPosition>();
            ViewCameraPositions = new List<ViewerCameraPosition>();            
        }

        public bool UseAntiAliasing { get; set; }
        public IList<RevitServerModel> ServerModels { get; set; }
        public RevitServerModel SelectedServerModel { get; set; }
        public IList<string> ModelViews { get; set; }
        public string SelectedRoom { get; set; }
        public string SelectedModelView { get; set; }
        public IList<ViewerCameraPosition> RoomCameraPositions { get; set; }
        public IList<ViewerCameraPosition> ViewCameraPositions { get; set; }
    }

    /// <summary>
    /// Has no constructor, so AutodeskViewerSettings is null until set, and every settings getter
    /// below needs it filled first.
    /// </summary>
    public class EditViewModel
    {
        public Project SelectedProject { get; set; }
        public RevitUser CurrentRevitUser { get; set; }
        public LicenseType LicenseType { get; set; }       
        public IList<TaskSchedule> TaskSchedules { get; set; }
        public IList<ProjectSetting> AutodeskViewerSettings { get; set; }
        public bool UseAntiAliasing { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        /// <summary>
        /// A missing row falls back to the default API address written below, while the other
        /// getters fall back to an empty string; two matching rows make SingleOrDefault throw.
        /// </summary>
        public string ViewerAPILocation
        {
            get
            {
                var setting = AutodeskViewerSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "viewerapilocation");

                if (setting != null)
                {
                    return setting.Value;
                }

                return "https://developer.api.autodesk.com";
            }
        }
        /// <summary>
        /// Stored encrypted and decrypted on each read with Settings.Default.PasswordAppend;
        /// SecretKey works the same way, while BucketPolicy is returned as stored.
        /// </summary>
        public string APIKey
        {
            get
            {
                var setting = AutodeskViewerSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "apikey");

                if (setting != null)
                {
                    return EncryptionHelper.Decrypt(setting.Value, Settings.Default.PasswordAppend, true);
                }

                return string.Empty;
            }
        }
        public string SecretKey
        {
            get
            {
                var setting = AutodeskViewerSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "secretkey");

                if (setting != null)
                {
                    return EncryptionHelper.Decrypt(setting.Value, Settings.Default.PasswordAppend, true);
                }

                return string.Empty;
            }
        }
        public string BucketPolicy
        {
            get
            {
                var setting = AutodeskViewerSettings.SingleOrDefault(gs => gs.Name.Trim().ToLower() == "bucketpolicy");

                if (setting != null)
                {
                    return setting.Value;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an inline CSS style. The viewer panel shows only when ViewerVersion equals
        /// "velbedor", ignoring case. SelectedProject must not be null.
        /// </summary>
        public string GetVelbedorViewerVisibility()
        {
            if (string.IsNullOrEmpty(SelectedProject.ViewerVersion) || SelectedProject.ViewerVersion.ToLower() != "velbedor")
            {
                return "display:none;";
            }

            return "display:block;";
        }

        /// <summary>
        /// Follows the same rule as the Velbedor helper but for "autodesk": a ViewerVersion of
        /// "Autodesk" lowers to "autodesk" and gives "display:block;", while null, empty or any
        /// other value hides the panel. Both helpers compare one value against different names, so
        /// they never both return display:block.
        /// </summary>
        public string GetAutodeskViewerVisibility()
        {
            if (string.IsNullOrEmpty(SelectedProject.ViewerVersion) || SelectedProject.ViewerVersion.ToLower() != "autodesk")
            {
                return "display:none;";
            }

            return "display:block;";
        }
    }

    public class AutodeskViewModel : ProjectControllerViewModel
    {
        public AutodeskViewModel()
        {
            ServerModels = new List<ServerModel>();
            // SelectedRoom starts as an empty string rather than null, while SelectedServerModel
            // and SelectedDocument stay null until set.
            SelectedRoom = String.Empty;
            RoomCameraPositions = new List<ViewerCameraPosition>();
            ViewCameraPositions = new List<ViewerCameraPosition>();
        }

        public IList<ServerModel> ServerModels { get; set; }
        /// <summary>
        /// Defaults to the same address EditViewModel falls back to, so a location that is never
        /// set still points at that API.
        /// </summary>
        private string _viewerAPILocation = "https://developer.api.autodesk.com";
        public string ViewerAPILocation
        {
            // Trailing slashes are removed on each read rather than on write, so a stored "host/"
            // or "host//" reads back as "host" while the field keeps the original text.
            get { return _viewerAPILocation.TrimEnd('/'); }
            set { _viewerAPILocation=value; }
        }        
        public string SelectedRoom { get; set; }
        public IList<ViewerCameraPosition> RoomCameraPositions { get; set; }
        public IList<ViewerCameraPosition> ViewCameraPositions { get; set; }
        public ServerModel SelectedServerModel { get; set; }
        public string SelectedDocument { get; set; }
    }

}
