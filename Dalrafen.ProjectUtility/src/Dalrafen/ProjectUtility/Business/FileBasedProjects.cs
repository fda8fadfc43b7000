/*
 * Builds a directory tree from a file-system root so file-based projects can be chosen, and links
 * each folder to any existing project whose working folder matches it. GetFolders loads the
 * file-type projects into a lookup keyed by upper-cased working folder, then builds the tree
 * recursively. PopulateFiles then lists .rvt files, sets each folder's Contents, passes
 * ChildContainsModels up to its ancestors and can prune branches that hold no models. GetFolders
 * must run first, because PopulateFiles walks the Children it fills. The lookup is never cleared,
 * so keys from earlier calls stay in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.Business
{
   internal class FileBasedProjects : IFolders
   {
      public FileBasedProjects(Dalrafen dalrafen)
      {
         _dalrafen = dalrafen;
      }

      public Folder GetFolders(string rootPath)
      {
         // find all existing projects
         _existingProjects = _dalrafen.GetAllProjects().Where(e => e.ProjectType == DalrafenProject.ProjectTypeEnum.File).ToList();

         // work out all created files
         foreach (var p in _existingProjects)
            _existingDict[p.WorkingFolder.ToUpper()] = p;

         // The root has no parent, and it gets a project if its own path matches one.
         var root = buildFolder(new DirectoryInfo(rootPath), null);

         // iterate through all projects
         populateSubFolders(root);

         return root;
      }

      public bool ValidateRoot(string rootPath)
      {
         if (Directory.Exists(rootPath))
            return true;

         // Never returns false: a missing root is reported by throwing.
         throw new DirectoryNotFoundException(rootPath + " does not exist");
      }

      public void PopulateFiles(Folder f, bool trimFoldersWithoutFiles)
      {
         // Files must be listed before trimming, because trimming reads the Contents values that
         // listing sets.
         populateFiles(f);
         if (trimFoldersWithoutFiles)
            trimFoldersWithoutModels(f);
      }

      public void ValidateNewFolder(string folder)
      {
         // This is a plain prefix test that ignores case and counts only projects with Existing
         // status. An existing C:\Jobs\A therefore rejects C:\Jobs\A\Sub, and also rejects
         // C:\Jobs\AB.
         if (_dalrafen.GetAllProjects().Where(p => p.Status == DalrafenProject.StatusEnum.Existing && p.ProjectType == DalrafenProject.ProjectTypeEnum.File).Any(p => folder.ToUpper().StartsWith(p.WorkingFolder.ToUpper())))
            throw new ApplicationException("There is already a project defined which covers this folder: " + folder);
      }

      #region Private Methods
      private void populateSubFolders(Folder f)
      {
         // Any failure, such as an unreadable directory, is swallowed. The folder keeps the
         // children added before the error, and the rest of that branch stays unvisited.
         try
         {
            // Clearing first means that calling this again rebuilds the children instead of adding
            // duplicates.
            f.Children.Clear();

            var dirs = Directory.EnumerateDirectories(f.FullName);
            foreach (var d in dirs)
            {
               var name = new DirectoryInfo(d);
               // Skips, ignoring case, folders whose name ends in _BACKUP and folders named
               // REVIT_TEMP.
               if (name.Name.ToUpper().EndsWith("_BACKUP") || name.Name.ToUpper() == "REVIT_TEMP")
                  continue;
               var child = buildFolder(name, f);
               f.Children.Add(child);
            }

            foreach (var child in f.Children)
               populateSubFolders(child);

         }

         catch (Exception) {}
      }

      private void populateFiles(Folder f)
      {
         try
         {
            // Files such as Model.0001.rvt are left out, while Model.rvt is kept. The test runs
            // against the full path.
            var filterRegExp = @"\.[0-9][0-9][0-9][0-9]\.rvt";
            var filterRegex = new Regex(filterRegExp, RegexOptions.IgnoreCase);

            f.Files.Clear();

            // Lists only this folder's own files; subfolders are handled by the recursion over
            // Children below.
            var files = Directory.EnumerateFiles(f.FullName, "*.rvt");

            foreach (var file in files)
            {
               if (!filterRegex.IsMatch(file))
               {
                  var info = new FileInfo(file);
                  f.Files.Add(new Objects.File() { Name = Path.GetFileName(file), FullName = file, Size = info.Length });
               }
            }

            // The parent is processed before its children. So a parent first set to NoModels is
            // raised to ChildContainsModels when a child later turns out to hold files.
            if (f.Files.Count > 0)
            {
               f.Contents = Folder.ContentsEnum.ContainsModels;
               updateParentModelInfo(f.Parent, Folder.ContentsEnum.ContainsModels);
            }
            else
               f.Contents = Folder.ContentsEnum.NoModels;

            foreach (var child in f.Children)
               populateFiles(child);
         }

         catch (Exception) {}
      }

      /// <summary>
      /// Walks up to the root. It only ever raises NoModels to ChildContainsModels and never
      /// downgrades a folder that holds models itself.
      /// </summary>
      private void updateParentModelInfo(Folder parent, Folder.ContentsEnum contents)
      {
         if (parent == null)
            return;
         if (contents == Folder.ContentsEnum.ContainsModels)
         {
            if (parent.Contents != Folder.ContentsEnum.ContainsModels)
               parent.Contents = Folder.ContentsEnum.ChildContainsModels;
            if (parent.Parent != null)
               updateParentModelInfo(parent.Parent, contents);
         }
      }

      private void trimFoldersWithoutModels(Folder f)
      {
         // Removal is kept out of the first loop, because changing Children while enumerating it
         // would throw.
         var ToPurge = new List<Folder>();
         foreach (var child in f.Children)
         {
            if (child.Contents != Folder.ContentsEnum.ContainsModels && child.Contents != Folder.ContentsEnum.ChildContainsModels)
               ToPurge.Add(child);
         }

         foreach (var fldr in ToPurge)
            f.Children.Remove(fldr);

         // Recursion covers only the children that survived the purge.
         foreach (var fldr in f.Children)
            trimFoldersWithoutModels(fldr);
      }
      private Folder buildFolder(DirectoryInfo info, Folder parent)
      {
         var f = new Folder
         {
            Name = info.Name,
            FullName = info.FullName,
            InternalId = info.FullName
         };

         f.Parent = parent;

         // A project is attached only when the folder's full path equals a working folder exactly,
         // ignoring case.
         if (_existingDict.ContainsKey(f.FullName.ToUpper()))
            f.Project = _existingDict[f.FullName.ToUpper()];

         return f;
      }

      #endregion

      #region Private Variables
      private Dalrafen _dalrafen;
      private IList<DalrafenProject> _existingProjects;

      // quick lookup table for existing Dalrafen projects
      private readonly Dictionary<string, DalrafenProject> _existingDict = new Dictionary<string, DalrafenProject>();
      #endregion
   }
}
