/*
 * Turns a flat list of model paths into a tree of RevitFolder and RevitFile objects. Each path
 * with an extension becomes a file placed in the folder for its directory, and missing folders for
 * that directory and its ancestors are created recursively. Every folder is registered in one
 * dictionary keyed by directory path, with "Root" for the root, so each directory maps to a single
 * folder object. After all files are placed, folders with no parent directory are attached to the
 * root, and the caller can get back a subtree by directory instead of the root.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;
using System.IO;

namespace AdministratorConsole.Core.Helpers
{
    public static class RevitModelHierarchyBuilder
    {
        public static RevitFolder BuildHierarchy(List<RevitServerModel> models, string folderName, string directory)
        {
            string rootFolderKey = "Root";

            var rootFolder = new RevitFolder(rootFolderKey);

            var folders = new Dictionary<string, RevitFolder>();
            // Shared lookup from directory path (for example "ProjA\Sub") to its folder; the
            // helpers below add to it so repeated directories reuse one folder.
            folders[rootFolderKey] = rootFolder;

            foreach (var model in models)
            {
                AddFileToHierarchy(model, rootFolder, folders);
            }

            //Build root folders
            foreach (var folder in folders.Keys)
            {
                // BuildFolders already links nested folders to their parents, so only top-level
                // keys are attached here: "ProjA" has no directory part and is added to the root,
                // while "ProjA\Sub" is skipped.
                string directoryName = Path.GetDirectoryName(folder);
                if (string.IsNullOrEmpty(directoryName) && folder != rootFolderKey)
                {
                    rootFolder.RevitFolders.Add(folders[folder]);
                }
            }

            //handle building out directory location
            if (!string.IsNullOrEmpty(directory))
            {
                // Separators are normalised to match the dictionary keys, so "ProjA#Sub" or
                // "ProjA/Sub" looks up "ProjA\Sub"; a directory with no folder makes the indexer
                // throw KeyNotFoundException.
                return folders[directory.Replace("#", "\\").Replace("/","\\")];
            }

            return rootFolder;
        }

        private static void AddFileToHierarchy(RevitServerModel model, RevitFolder currentItem, Dictionary<string, RevitFolder> folders)
        {
            string filePath = model.Path;
            // Paths without an extension are treated as non-files and are not added to the tree.
            if (Path.HasExtension(filePath))
            {
                var file = new RevitFile(Path.GetFileName(filePath), filePath, filePath, null);
                AddToFolder(file, filePath, folders);
            }
        }

        private static void AddToFolder(RevitFile file, string filePath, Dictionary<string, RevitFolder> folders)
        {
            // A bare file name such as "model.rvt" has no directory part and goes directly into
            // the root folder's files.
            var directoryName = Path.GetDirectoryName(filePath);
            //add to root if not found
            if (string.IsNullOrEmpty(directoryName))
            {
                folders["Root"].RevitFiles.Add(file);
                return;
            }
            
            if (folders.ContainsKey(directoryName))
            {
                folders[directoryName].RevitFiles.Add(file);
                return;
            }

            // BuildFolders returns the folder for this directory itself, creating any missing
            // ancestors as it goes.
            RevitFolder newFolder = BuildFolders(directoryName, folders);
            newFolder.RevitFiles.Add(file);
        }

        private static RevitFolder BuildFolders(string directory, Dictionary<string, RevitFolder> folders)
        {
            // The folder is named by the last path segment ("ProjA\Sub" gives "Sub") and
            // registered before its parent is looked up.
            var newFolder = new RevitFolder(Path.GetFileName(directory), directory, LockStatusType.free, true);
            folders.Add(directory, newFolder);

            var parentDirectory = Path.GetDirectoryName(directory);
            if (string.IsNullOrEmpty(parentDirectory))
            {
                return newFolder;
            }

            // Recursion stops at the first ancestor that already exists or at a top-level
            // directory: for "A\B\C" with none present it creates C, then B, then A, and A is left
            // unlinked until BuildHierarchy attaches it to the root.
            if (folders.ContainsKey(parentDirectory))
            {
                folders[parentDirectory].RevitFolders.Add(newFolder);
            }
            else
            {
                RevitFolder newParent = BuildFolders(parentDirectory, folders);
                newParent.RevitFolders.Add(newFolder);
            }

            return newFolder;
        }
    }
}
