using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrafen.ProjectUtility.Data;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.Business
{
   class RevitServerProjects : IFolders
   {
      public RevitServerProjects(Dalrafen dalrafen, DalrafenProject.ProjectTypeEnum pType)
      {
         _dalrafen = dalrafen;
         // The check uses the enum member's name. The later Substring(2) passes whatever follows
         // "RS" as the client's version argument.
         if (!pType.ToString().ToUpper().StartsWith(@"RS"))
            throw new ArgumentException("Must be a Revit Server version");
         _projectType = pType;
      }


      public Folder GetFolders(string rootPath)
      {
         var r1 = new Regex(@"RSN://([^/]+)/(.*)", RegexOptions.IgnoreCase);
         if (!r1.IsMatch(rootPath))
            throw new ApplicationException("Bad format for Revit Server Path!");


         _hostName = r1.Match(rootPath).Groups[1].Value;
         string rootFolder = r1.Match(rootPath).Groups[2].Value;

         var segs = rootPath.Split('/');

         // find all existing projects
         _existingProjects = _dalrafen.GetAllProjects().Where(e => e.ProjectType == _projectType).ToList();

         // work out all created files
         foreach (var p in _existingProjects)
         {
            var key = p.WorkingFolder;
            if (string.IsNullOrEmpty(key))
            {
               // A project without a working folder is assumed to live under /Projects/ with its
               // name as the folder.
               key = @"RSN://" + _hostName + @"/Projects/" + p.Name;
               _existingDict[key.ToUpper()] = p;
            }
            else
               _existingDict[p.WorkingFolder.ToUpper()] = p;
         }

         string folderPath = rootFolder;
         if (string.IsNullOrEmpty(folderPath))
            folderPath = "/";

         // The root's FullName is the folder part without a leading slash, or "/" when there is
         // none.
         Folder root = buildFolder(segs.Last(), folderPath, null);
         root.HostName = _hostName;

         _rsAPI = new RevitServer(_hostName, _projectType.ToString().Substring(2), null);

         // iterate through all projects
         populateSubFolders(root);
         // Project matching is run again over the whole tree after the client has filled it.
         // buildFolder saw only the root, and it does not trim the leading slash.
         updateFolder(root);

         return root;
      }

      public bool ValidateRoot(string rootPath)
      {
         // Only the format is checked here; the host is not contacted.
         var r1 = new Regex(@"RSN://([^/].+)/(.*)", RegexOptions.IgnoreCase);
         if (!r1.IsMatch(rootPath))
            throw new ApplicationException("Bad format for Revit Server Path!");

         return true;
      }

      public void PopulateFiles(Folder f, bool trimFoldersWithoutFiles)
      {
         populateFiles(f);
         if (trimFoldersWithoutFiles)
            trimFoldersWithoutModels(f);
      }

      public void ValidateNewFolder(string folder)
      {
         // Rejects a folder that lies, ignoring case, under the folder of an existing project of
         // this type, as GetFolders keyed them (RSN://host/...).
         var hostFolder = (@"RSN://" + _hostName + "/" + folder.TrimStart('/')).ToUpper();
         // Keys are upper-case, as is hostFolder, so this prefix test ignores case. Like the
         // file-based check, it is a plain string prefix test.
         if (_existingDict.Keys.Any(k => hostFolder.StartsWith(k)))
            throw new ApplicationException("There is already a project defined which covers this folder: " + folder);
      }

      #region Private Methods
      private void populateSubFolders(Folder f)
      {
         try
         {
            f.Children.Clear();

            // Slashes are replaced with '|' before the path is passed to the client. A failure is
            // swallowed and leaves Children empty.
            _rsAPI.AddContents(f, f.FullName.Replace('/', '|'));
         }

         catch (Exception) {}
      }

      private void populateFiles(Folder f)
      {
         try
         {
            f.Files.Clear();

            // The client fills f.Files; Contents are then set by the same rules as for local
            // folders.
            _rsAPI.GetFiles(f);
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
      /// Raises ancestors to ChildContainsModels up to the root and never downgrades a folder that
      /// holds models itself.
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
         // Children to remove are collected first, because removing them during enumeration would
         // throw.
         var ToPurge = new List<Folder>();
         foreach (var child in f.Children)
         {
            if (child.Contents != Folder.ContentsEnum.ContainsModels && child.Contents != Folder.ContentsEnum.ChildContainsModels)
               ToPurge.Add(child);
         }

         foreach (var fldr in ToPurge)
            f.Children.Remove(fldr);

         foreach (var fldr in f.Children)
            trimFoldersWithoutModels(fldr);
      }

      private Folder buildFolder(string name, string fullName, Folder parent)
      {
         var f = new Folder
         {
            Name = name,
            FullName = fullName,
            InternalId = fullName
         };

         f.Parent = parent;

         var hostFolder = @"RSN://" + _hostName + "/" + fullName;
         if (_existingDict.ContainsKey(hostFolder.ToUpper()))
            f.Project = _existingDict[hostFolder.ToUpper()];

         return f;
      }

      private void updateFolder(Folder f)
      {
         // see if this folder already has a project
         var hostFolder = @"RSN://" + _hostName + "/" + f.FullName.TrimStart('/');

         if (_existingDict.ContainsKey(hostFolder.ToUpper()))
            f.Project = _existingDict[hostFolder.ToUpper()];

         if (f.Children.Count > 0)
         {
            foreach (var childFolder in f.Children)
               updateFolder(childFolder);
         }
      }
      #endregion

      #region Private Variables
      private Dalrafen _dalrafen;

      private IList<DalrafenProject> _existingProjects;
      private readonly Dictionary<string, DalrafenProject> _existingDict = new Dictionary<string, DalrafenProject>();
      /// <summary>
      /// The constructor always replaces this default with an RS type.
      /// </summary>
      private DalrafenProject.ProjectTypeEnum _projectType = DalrafenProject.ProjectTypeEnum.Other;

      private RevitServer _rsAPI;
      /// <summary>
      /// Set by GetFolders. Until then ValidateNewFolder builds keys with an empty host.
      /// </summary>
      private string _hostName;

      #endregion

   }
}
