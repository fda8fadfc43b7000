/*
 * Describes an item being renamed, whose FolderLocation is a path of '#'-joined segments. The
 * parent path and the display name are derived from it on each read. EditType, trimmed and
 * lower-cased, picks both the name rule and the update action.
 */
using System;
using System.Linq;
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class EditFolderViewModel
    {
        public EditFolderViewModel(string projectId, string folderLocation, string selectedId, string editType) {
            ProjectId = projectId;
            FolderLocation = folderLocation;
            SelectedId = selectedId;
            EditType = editType;
        }

        public string ProjectId { get; set; }
        public string FolderLocation { get; set; }
        /// <summary>
        /// Drops the last segment: "#a#b#c" gives "#a#b", a single segment gives "#", and a
        /// location with no segments at all, such as "#", gives an empty string.
        /// </summary>
        public string ParentLocation { 
            get {
                //Take the old location and remove the last old name.
                string[] locationSplit = FolderLocation.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                if (locationSplit.Length == 1) { return "#"; }
                string newLocation = string.Empty;
                for (int x = 0; x < locationSplit.Length - 1; x++) { 
                    newLocation += "#" + locationSplit[x];
                }
                return newLocation;
            }
        }
        public string FolderName {
            get {
                
                // Empty entries are kept here, so a trailing '#' gives an empty name; for files
                // everything from the first dot is cut, so "plan.v2.rvt" gives "plan".
                string lastLocation = FolderLocation.Split(new char[] { '#' }).Last();
                if (EditType.Trim().ToLower() == "file") { 
                    return lastLocation.Split(new char[] { '.' }).First();
                }
                return lastLocation;
            }
        }
        public string SelectedId { get; set; }
        public string EditType { get; set; }

        /// <summary>
        /// Any type other than "file" maps to UpdateSubfolder.
        /// </summary>
        public string GetUpdateLocation() {
            if (EditType.Trim().ToLower() == "file") { return "UpdateFilename"; }
            return "UpdateSubfolder";   
        }
    }
}
