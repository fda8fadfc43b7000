/*
 * Holds a mixed list of server items with an error message and a file-selection flag, and splits
 * the list by runtime type into folders and files.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ProjectController
{
    public class ServerItemListViewModel
    {
        /// <summary>
        /// Starts with no items and an empty message, so both type filters return empty lists.
        /// </summary>
        public ServerItemListViewModel() {
            ErrorMessage = String.Empty;
            ServerItems = new List<Core.Models.DB.ServerItem>();
        }

        public string ErrorMessage {get;set;}
        public IList<ServerItem> ServerItems { get; set; }
        public bool SelectFile { get; set; }

        /// <summary>
        /// Each read rebuilds the list in the original order; an item that is neither a folder nor
        /// a file appears in neither list.
        /// </summary>
        public IList<ServerFolder> ServerFolders {
            get {
                List<ServerFolder> folders = new List<ServerFolder>();
                foreach (var item in ServerItems) {
                    if (item is ServerFolder) { folders.Add((ServerFolder)item); }
                }
                return folders;
            }
        }
        public IList<ServerFile> ServerFiles {
            get {
                List<ServerFile> files = new List<ServerFile>();
                foreach (var item in ServerItems) {
                    if (item is ServerFile) { files.Add((ServerFile)item); }
                }
                return files;
            }
        }
    }
}
