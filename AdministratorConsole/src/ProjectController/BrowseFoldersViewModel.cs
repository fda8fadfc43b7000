/*
 * Carries the state of a server file and folder browser: browse settings, locations, drives, the
 * working directory, and the items found. The constructor sets non-null defaults so views can read
 * the lists and strings without null checks. The three Allow methods look up a named setting in
 * BrowseLocationSettings, and GetServerItemListViewModel hands the items, error text and
 * file-selection flag to the list partial.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ProjectController
{
    public class BrowseFoldersViewModel
    {
        public BrowseFoldersViewModel()
        {
            IsAdministrator = false;
            BrowseLocationSettings= new List<BrowseLocationSetting>();
            BrowseLocations = new List<BrowseLocation>();
            WorkingDirectory = string.Empty;
            // Default selector for the dialog element that hosts the browser.
            ModalDialog = "#modal-overlay";
            ErrorMessage = string.Empty;
            Drives = new string[] { };
            ServerItems = new List<ServerItem>();
            SelectFile = false;
        }

        public bool IsAdministrator { get; set; }
        public IList<BrowseLocationSetting> BrowseLocationSettings { get; set; }
        public IList<BrowseLocation> BrowseLocations { get; set; }
        public bool ForcedRoot { get; set; }
        public string ModalDialog { get; set; }
        public string WorkingDirectory { get; set; }
        public BrowseFolderLocation BrowseLocation { get; set; }
        public string BrowseLocationDirectory { get; set; }
        public string FileFilters { get; set; }
        public bool MultiSelect { get; set; }
        public string TargetInput { get; set; }

        public string ErrorMessage { get; set; }

        public string[] Drives { get; set; }

        public IList<ServerItem> ServerItems { get; set; }

        public bool SelectFile { get; set; }


        /// <summary>
        /// The partial shares the same ServerItems list reference, not a copy.
        /// </summary>
        public ServerItemListViewModel GetServerItemListViewModel()
        {
            ServerItemListViewModel viewModel = new ServerItemListViewModel();
            viewModel.ErrorMessage = this.ErrorMessage;
            viewModel.ServerItems = this.ServerItems;
            viewModel.SelectFile = this.SelectFile;
            return viewModel;
        }

        /// <summary>
        /// The name match ignores case and the first match wins if names repeat. A missing setting
        /// allows the action; a present one allows it only when its value is "true" in any casing.
        /// For example, "TRUE" gives true and "yes" gives false. A setting with a null Name or
        /// Value throws here.
        /// </summary>
        public bool AllowAnyNetworkServerPaths()
        {
            BrowseLocationSetting currentVal = this.BrowseLocationSettings.FirstOrDefault(bls => bls.Name.Equals("AllowAnyNetworkServerPaths", System.StringComparison.OrdinalIgnoreCase));
            return (currentVal == null || currentVal.Value.Equals("true", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Uses the same rule as AllowAnyNetworkServerPaths: a missing setting allows local drives,
        /// and a present one allows them only when its value is "true".
        /// </summary>
        public bool AllowLocalServerDrives()
        {
            BrowseLocationSetting currentVal = this.BrowseLocationSettings.FirstOrDefault(bls => bls.Name.Equals("AllowLocalServerDrives", System.StringComparison.OrdinalIgnoreCase));
            return (currentVal == null || currentVal.Value.Equals("true", System.StringComparison.OrdinalIgnoreCase));
        }
   
        /// <summary>
        /// Uses the same rule: a missing setting allows the action, and a present one allows it
        /// only when its value is "true" in any casing.
        /// </summary>
        public bool AllowPredefinedNetworkFolders()
        {
            BrowseLocationSetting currentVal = this.BrowseLocationSettings.FirstOrDefault(bls => bls.Name.Equals("AllowPredefinedNetworkFolders", System.StringComparison.OrdinalIgnoreCase));
            return (currentVal == null || currentVal.Value.Equals("true", System.StringComparison.OrdinalIgnoreCase));
        }


    }
}
