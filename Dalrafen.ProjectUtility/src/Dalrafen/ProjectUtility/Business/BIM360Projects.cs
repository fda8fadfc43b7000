/*
 * Presents the cloud projects reachable through one token as a folder tree, with a folder per hub
 * and, beneath it, a folder per project. A project folder is linked to an already registered
 * project when their ids match. GetFolders first loads the registered C4R and BIM360 projects into
 * a lookup keyed by external id, then builds the tree. PopulateFiles later fills one project
 * folder with models fetched from the cloud API, finding the project through the InternalId set
 * while the tree was built. Constructor options decide whether files are scanned at all and which
 * models are dropped.
 */
using Dalrafen.ProjectUtility.Objects;
using Dalrafen.SkyScraperApiProxy;
using Dalrafen.ProjectUtility.Business;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dalrafen.ProjectUtility.Business
{
internal class BIM360Projects : IFolders
  {
  private Dalrafen _dalrafen;
  /// <summary>
  /// Keyed by ExternalProjectId; filled in GetFolders and read in buildProjectsAsFolders.
  /// </summary>
  private Dictionary<string, DalrafenProject> _existingDict = new Dictionary<string, DalrafenProject>();
  private IList<DalrafenProject> _existingProjects;
  private int _tokenId;
  private BIM360Api _api;
  private bool _hideSharedConsumed;
  private bool _includeUploaded;
  private bool _doWeScanFoldersAtAll;

  public BIM360Projects( Dalrafen dalrafen, int tokenId, bool hideSharedConsumed, bool includeUploaded, bool scanFolders )
    {
    _dalrafen = dalrafen;
    _tokenId = tokenId;
    _hideSharedConsumed = hideSharedConsumed;
    _includeUploaded = includeUploaded;
    _doWeScanFoldersAtAll = scanFolders;

    // Built once per instance from the token; only getAllFiles uses it.
    _api = new BIM360Api( new OAuthTokenAccess( _dalrafen, _tokenId ) );
    }

  public Folder GetFolders( string rootPath )
    {
    // This must run before buildProjectsAsFolders, because the lookup is consulted there; a later
    // project with the same external id replaces an earlier one.
    _existingProjects = _dalrafen.GetAllProjects().Where( e => e.ProjectType == DalrafenProject.ProjectTypeEnum.C4R || e.ProjectType == DalrafenProject.ProjectTypeEnum.BIM360 ).ToList();
    foreach (var project in _existingProjects)
      _existingDict[ project.ExternalProjectId ] = project;
    return buildProjectsAsFolders();
    }

  public bool ValidateRoot( string rootPath )
    {
    return true;
    }

  public void ValidateNewFolder( string newPath )
    {
    }


  /// <summary>
  /// Projects are grouped by HubId, and each hub folder is named from the first project in its
  /// group. Any exception is traced and the tree built so far is returned, so callers can receive a
  /// partial or empty tree.
  /// </summary>
  Folder buildProjectsAsFolders()
    {
    Folder rootFolder = new Folder() { Name = "All Hubs/Accounts" };

    try
      {
      foreach (var group in _dalrafen.GetBIM360Projects( _tokenId ).GroupBy( g => g.HubId ))
        {
        BIM360Project anyone = group.First();
        Folder hubFolder = new Folder() { Name = anyone.HubName, InternalId = anyone.HubId };
        hubFolder.Parent = rootFolder;
        rootFolder.Children.Add( hubFolder );

        foreach (var bim360Project in group)
          {
          Folder projFolder = new Folder()
            {
            Name = bim360Project.ProjectName, InternalId = bim360Project.ProjectId, FullName = bim360Project.HubId + "/" + bim360Project.ProjectId
            };
          projFolder.ExternalIdentifier = bim360Project.ProjectId;
          hubFolder.Children.Add( projFolder );
          projFolder.Parent = hubFolder;
          // Folders with no matching registered project keep Project unset.
          if (_existingDict.ContainsKey( bim360Project.ProjectId ))
            projFolder.Project = _existingDict[ bim360Project.ProjectId ];
          }
        }
      }
    catch (Exception e)
      {
      Trace.WriteLine( "Exception during build of BIM360 folders: " + e.GetType().Name + ": " + e.Message + ": " + e.StackTrace );
      }
    return rootFolder;
    }


  Folder IFolders.GetFolders( string rootPath )
    {
    return GetFolders( rootPath );
    }

  /// <summary>
  /// Returns without changes when scanning is off, when the folder has no InternalId (as with the
  /// root), or when no project is found for that id.
  /// </summary>
  public void PopulateFiles( Folder f, bool trimFoldersWithoutFiles )
    {
    if (!_doWeScanFoldersAtAll)
      return;

    if (f.InternalId == null)
      return;

    BIM360Project bim360Project = _dalrafen.GetBIM360Project( f.InternalId.ToString() );
    if (bim360Project == null)
      return;

    var files = getAllFiles( bim360Project );
    // With no models, existing children are left untouched.
    if (files.Count == 0)
      {
      f.Contents = Folder.ContentsEnum.NoModels;
      return;
      }

    // There are special folders in BIM360/ACC that use the Manifest JSON
    // folder structure, and don't use conventional folder paths.
    if (bim360Project.ProjectId.StartsWith( "a." ))
      {
      // For ids starting with "a." every file goes directly on the project folder, with no
      // subfolders.
      foreach (SkyScraperApiModel file in files)
        {
        f.Files.Add( new Objects.File() { Name = file.Name, FullName = file.FullName, Include = true } );
        }
      f.Contents = Folder.ContentsEnum.ContainsModels;
      return;
      }

    // We clobber all existing folders, based on what the API tells us.
    f.Children.Clear();
    f.Contents = Folder.ContentsEnum.ChildContainsModels;
    var structure = new Dictionary<string, Folder>();

    foreach (SkyScraperApiModel file in files)
      {
      // Example: "Project Files\Arch" splits into two parts, giving keys "/Project Files" and then
      // "/Project Files/Arch". Files sharing a prefix reuse folders through the structure
      // dictionary. An empty FolderPath yields a single empty part, so the key is "/" and the
      // folder has an empty name.
      var list = file.FolderPath.Split( new char[] { '\\', '/' } ).ToList();
      var completePath = "";
      Folder parentFolder = f;
      foreach (var part in list)
        {
        completePath = completePath + "/" + part;
        if (!structure.ContainsKey( completePath ))
          {
          var newFolder = new Folder { Name = part, FullName = completePath, Parent = parentFolder };
          newFolder.Contents = Folder.ContentsEnum.ChildContainsModels;
          parentFolder.Children.Add( newFolder );
          structure[ completePath ] = newFolder;
          }
        parentFolder = structure[ completePath ];
        }

      // Only the last folder on the path is marked ContainsModels; folders above it stay
      // ChildContainsModels.
      structure[ completePath ].Contents = Folder.ContentsEnum.ContainsModels;
      structure[ completePath ].Files.Add( new Objects.File() { Name = file.Name, FullName = file.FullName, Include = true } );
      }
    }

  private List<SkyScraperApiModel> getAllFiles( BIM360Project project )
    {
    SkyScraperApiProject actualProj = _api.GetOneProjectInHub( project.HubId, project.HubName, project.Region, project.ProjectName );
    // PopulateFiles does not catch this exception, so it reaches the caller.
    if (actualProj == null)
      throw new ArgumentException( "Somehow the specified project: " + project.ProjectName + " is not currently available?" );

    List<SkyScraperApiModel> models = new List<SkyScraperApiModel>();
    var searchParms = SearchParameters.getBIM360Search( null, false );
    // We don't lazy-load more deeper directories here the way we do for ProjectWise or other
    // file systems since there is no concept of a tree structure in the cloud collaboration
    // services that we need to stop at some depth for efficiency/initial responsiveness.
    searchParms.FullFieldPopulate = true;

    _api.GetModelsInProject( models, actualProj, searchParms );

    if (_hideSharedConsumed)
      {
      // ToUpper makes the match case-insensitive, and both separator styles are checked.
      models.RemoveAll( m => m.FullName.ToUpper().Contains( "/SHARED/" ) );
      models.RemoveAll( m => m.FullName.ToUpper().Contains( "/CONSUMED/" ) );
      models.RemoveAll( m => m.FullName.ToUpper().Contains( "\\SHARED\\" ) );
      models.RemoveAll( m => m.FullName.ToUpper().Contains( "\\CONSUMED\\" ) );
      }
    if (!_includeUploaded)
      models.RemoveAll( m => !m.MimeType.ToUpper().Contains( "AUTODESK.R360" ) );

    return models;
    }
  }
}
