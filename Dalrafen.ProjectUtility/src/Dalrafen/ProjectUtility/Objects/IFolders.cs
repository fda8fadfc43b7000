/*
 * Contract shared by the local-folder and Revit Server tree builders for browsing folders, listing
 * models and checking new project folders.
 */
namespace Dalrafen.ProjectUtility.Objects
{
    interface IFolders
   {
      Folder GetFolders(string rootPath);
      bool ValidateRoot(string rootPath);
      void PopulateFiles(Folder f, bool trimFoldersWithoutFiles);
      void ValidateNewFolder(string newPath);
   }
}
