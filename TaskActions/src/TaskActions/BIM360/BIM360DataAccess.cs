/*
 * Wraps a remote document-management REST API's hub, project, folder, file-upload and
 * custom-attribute endpoints, turning each JSON response into small JObjects with keys such as id,
 * name, type, uploadType and versionId. Those objects are the inputs to the next steps. A hub from
 * GetHub and a project from GetProject supply the ids for folder lookups. A folder from GetFolder
 * or GetFolderAtRelativePath feeds GetAllFiles and GetFile, which decides between
 * CreateFirstVersion and UpdateFileVersion once a storage location exists and the bytes are on a
 * signed S3 URL. Every request sends the bearer token from the shared token object. Many failures
 * are logged and returned as empty results, false or null, but parse failures after a successful
 * create or upload are thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using TaskActions.Helpers;
using TaskActions.Models;
using TaskActionAPI;

namespace TaskActions.BIM360
{
    /// <summary>
    /// Instance state is limited to the token, the logger, the default hub name and one RestClient.
    /// GetAllChildFolders uses this same instance, and so the same RestClient, from several threads
    /// at once through Parallel.ForEach.
    /// </summary>
    public class BIM360DataAccess
    {
        /// <summary>
        /// AuthToken is read each time an Authorization header is built, so each request sends
        /// whatever value the shared token object holds at that moment.
        /// </summary>
        private Token _oauthToken;
        private Logging _logging;
        /// <summary>
        /// Timeout in milliseconds handed to the S3 PUT calls in both upload methods; 1,800,000 ms
        /// is 30 minutes.
        /// </summary>
        private readonly int uploadTImeout = 1800000; //30 min
        /// <summary>
        /// Only GetAllHubs reads this, comparing it case-insensitively with each hub name to set
        /// the default flag. When it is null no hub is flagged, because string.Equals with a null
        /// argument returns false.
        /// </summary>
        public string DefaultBIM360Hub { get; set; }
        /// <summary>
        /// Base client for every relative path in this class. The S3 PUTs in the upload methods
        /// create their own RestClient instead, because the signed URLs they target are absolute.
        /// </summary>
        private RestClient apiRestClient = new RestClient("https://developer.api.autodesk.com");
        /// <summary>
        /// IsUnsupportedUpload trims the leading dot from each entry and joins all entries into one
        /// regular-expression alternation, so each entry is matched as a pattern against the end of
        /// a file name, ignoring case. GetFile then appends .unsupported to any name that matches.
        /// </summary>
        public static string[] UnsupportedDocUploadExtensions { get; } = {".ade",".adp",".app",".asp",".bas",".bat",".cer",".chm",".class",".cmd",".com",".command",".cpl",".crt",".csh",".exe",".fxp",".hex",".hlp",".hqx",".hta",".htm",".html",".inf",".ini",".ins",".isp",".its",".jar",".job",".js",".jse",".ksh",".lnk",".lzh",".mad",".maf",".mag",".mam",".maq",".mar",".mas",".mat*",".mau",".mav",".maw",".mda",".mde",".mdt","mdw",".mdz",".msc",".msi",".msp",".mst",".ocx",".ops",".pcd",".pkg",".pif",".prf",".prg",".ps1",".pst",".reg",".scf",".scr",".sct",".sea",".sh",".shb",".shs",".svg",".tmp",".url",".vb",".vbe",".vbs",".vsmacros",".vss",".vst",".vsw",".webloc",".ws",".wsc",".wsf",".wsh",".zlo",".zoo" };

        /// <summary>
        /// Neither argument is checked. A null logger or token only shows up when the first method
        /// logs or builds an Authorization header.
        /// </summary>
        public BIM360DataAccess(Logging logging, Token oauthToken)
        {
            _logging = logging;
            _oauthToken = oauthToken;
        }

        #region Hub Management

        /// <summary>
        /// Returns all BIM360 hubs
        /// </summary>
        public JArray GetAllHubs()
        {
            _logging.Add("Attempting to retrieve all hubs", true);

            JArray results = new JArray();
            string sResponse = string.Empty;
            // GetWebRequest reports success through its return value and fills sResponse either
            // way. On failure sResponse is logged unchanged as the only diagnostic, and an empty
            // array is returned.
            if (RestHelper.GetWebRequest(apiRestClient, "/project/v1/hubs",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
            {
                try
                {
                    // Hubs sit in the top-level data array. A missing key, or data that is not an
                    // array, throws into the catch, which keeps whatever hubs were already added
                    // to results.
                    JArray responseJson = (JArray)JsonConvert.DeserializeObject<JObject>(sResponse)["data"];
                    foreach (JObject hubJson in responseJson)
                    {
                        JObject hub = new JObject();
                        hub["id"] = hubJson["id"].ToString();
                        string hubName = hubJson["attributes"]["name"].ToString();
                        hub["name"] = hubName;
                        // Example: with DefaultBIM360Hub set to "Main Hub", a hub named "main hub"
                        // gets default true. Every other hub gets false, so the flag is present on
                        // each entry.
                        if (hubName.Equals(DefaultBIM360Hub, StringComparison.OrdinalIgnoreCase))
                        {
                            hub["default"] = true;
                        }
                        else
                        {
                            hub["default"] = false;
                        }
                        results.Add(hub);
                    }
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to parse the retrieved hub data: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }

            // Never null: a failed request or parse gives an empty or partial array.
            return results;
        }

        /// <summary>
        /// Returns a specific hub based on the id
        /// </summary>
        public JObject GetHub(string hubId)
        {
            _logging.Add("Attempting to retrieve hub");

            bool hubFound = false;
            JObject results = new JObject();
            string sResponse = string.Empty;
            // Only values with the a. or b. prefixes are tried as a direct id. Anything else, such
            // as a plain hub name, goes straight to the name search below.
            if (hubId.StartsWith("a.") || hubId.StartsWith("b."))
            {
                if (RestHelper.GetWebRequest(apiRestClient, "/project/v1/hubs/" + hubId,
                    new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
                {
                    try
                    {
                        // A direct hit returns at once with just id and name. It has no allHubs
                        // list, so GetProject(JObject, string) will not search other hubs for it.
                        JObject hubJson = (JObject)JsonConvert.DeserializeObject<JObject>(sResponse)["data"];
                        results["id"] = hubJson["id"].ToString();
                        results["name"] = hubJson["attributes"]["name"].ToString();
                        _logging.Add("Hub found: " + hubId);
                        return results;
                    }
                    catch (Exception ex)
                    {
                        _logging.Add("Unable to parse the retrieved hub data: " + ex.Message, true);
                    }
                }
                else
                {
                    _logging.Add("Unable to retrieve hub data: " + sResponse, true);
                }
            }

            // allHubs is created before the search so that GetProject(JObject, string) can later
            // try other hubs sharing this hub's name.
            results["allHubs"] = new JArray();
            _logging.Add("Unable to retrieve the individual hub based on " + hubId + ", searching by name", true);
            
            // GetAllHubs makes its own request, and matching here is by hub name, ignoring case.
            // The hubFound guard keeps the first match when several hubs share a name, while the
            // loop still runs on to stash every hub.
            foreach (JObject hub in GetAllHubs())
            {
                if (!hubFound && hub["name"].ToString().Equals(hubId, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        results["id"] = hub["id"].ToString();
                        results["name"] = hub["name"].ToString();
                        _logging.Add("Hub found: " + hubId, true);
                        hubFound = true;
                    }
                    catch (Exception ex)
                    {
                        _logging.Add("Unable to parse the all hub data: " + ex.Message, true);
                    }
                }

                //stash hubs so the available ones can be returned
                try
                {
                    // Every hub, matched or not, is copied into allHubs with only its id and name.
                    JArray allHubs = (JArray)results["allHubs"];
                    JObject tmpHub = new JObject();
                    tmpHub.Add("id", hub["id"].ToString());
                    tmpHub.Add("name", hub["name"].ToString());
                    allHubs.Add(tmpHub);
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to parse the all hub data for additional: " + ex.Message, true);
                }
            }

            // When nothing matched, the returned object holds only allHubs and no id or name, so
            // reading hub["id"] from it gives null.
            if (!hubFound)
            {
                _logging.Add("Unable to find the hub: " + hubId, true);
            }

            return results;
        }

        #endregion

        #region Project Management

        /// <summary>
        /// Returns all projects for the specific Hub
        /// </summary>
        public JArray GetAllProjects(JObject hub)
        {
            // Precondition: hub must carry an id, as GetHub's result does when a hub was found;
            // ToString on a missing id throws.
            return GetAllProjects(hub["id"].ToString());
        }

        /// <summary>
        /// Returns all projects for the specific Hub
        /// </summary>
        public JArray GetAllProjects(string hubId)
        {
            _logging.Add("Attempting to retrieve all projects for hub " + hubId);

            JArray results = new JArray();
            string sResponse = string.Empty;
            if (RestHelper.GetWebRequest(apiRestClient, "/project/v1/hubs/" + hubId + "/projects",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
            {
                try
                {
                    JObject responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    // DeserializeObject gives null for an empty body. This check turns that case
                    // into an empty result instead of an exception.
                    if (responseJson != null)
                    {
                        foreach (JObject projectJson in (JArray)responseJson["data"])
                        {
                            JObject project = new JObject();
                            //non BIM360 could be a.; BIM could be b.
                            project["id"] = projectJson["id"].ToString();
                            project["name"] = projectJson["attributes"]["name"].ToString();
                            results.Add(project);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to parse the retrieved project data: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }
            return results;
        }

        /// <summary>
        /// Gets BIM360 project based on a project id
        /// </summary>
        public JObject GetProject(JObject hub, string projectId)
        {
            // The hub's own id is tried first. Other hubs are searched only when that fails and
            // the hub carries allHubs, which only GetHub's name search adds.
            JObject project = GetProject(hub["id"].ToString(), projectId);
            if (project == null && hub["allHubs"] != null)
            {
                _logging.Add("Unable to find the project in: " + hub["id"], true);
                foreach (JObject hubJson in (JArray)hub["allHubs"])
                {
                    // Only hubs whose name equals this hub's name, ignoring case, are tried,
                    // including the one already tried above. Example: if two hubs are both named
                    // "Design" and only the second holds the project, both are visited until the
                    // second returns it.
                    if (hubJson["name"].ToString().Equals(hub["name"].ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        _logging.Add("Searching for the project in: " + hubJson["id"] + " - " + hubJson["name"], true);
                        project = GetProject(hubJson["id"].ToString(), projectId);
                        if (project != null)
                        {
                            _logging.Add("Project found in: " + hubJson["id"], true);
                            return project;
                        }
                    }
                }
                // No same-named hub held the project.
                return null;
            }
            else
            {
                // Reached when the project was found, or when it was not and there is no allHubs
                // list; in the second case this is null.
                return project;
            }
        }

        /// <summary>
        /// Gets BIM360 project based on a project id
        /// </summary>
        public JObject GetProject(string hubId, string projectId)
        {
            _logging.Add("Attempting to retrieve all projects for hub " + hubId);

            // Values with an a. or b. prefix are first requested directly as a project id. On a
            // failed request or a parse error the method falls through to listing every project in
            // the hub.
            if (projectId.StartsWith("a.") || projectId.StartsWith("b."))
            {
                string sResponse = string.Empty;
                if (RestHelper.GetWebRequest(apiRestClient, "/project/v1/hubs/" + hubId + "/projects/" + projectId,
                    new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
                {
                    try
                    {
                        JObject projectJson = (JObject)JsonConvert.DeserializeObject<JObject>(sResponse)["data"];
                        JObject results = new JObject();
                        results["id"] = projectJson["id"].ToString();
                        results["name"] = projectJson["attributes"]["name"].ToString();
                        _logging.Add("Project found: " + projectId);
                        return results;
                    }
                    catch (Exception ex)
                    {
                        _logging.Add("Unable to parse the retrieved project data: " + ex.Message, true);
                    }
                }

                _logging.Add("Unable to retrieve the project based on " + projectId + ", searching by name", true);
            }

            // Fallback: compares projectId with each project's name and id, ignoring case. A name,
            // or an id the direct request rejected, can still match here, and the first hit wins.
            // The result has only id and name.
            foreach (JObject project in GetAllProjects(hubId))
            {
                //also check the id in case the wrong value is passed - return value as this might be what it actually is
                if (project["name"].ToString().Equals(projectId, StringComparison.OrdinalIgnoreCase) ||
                        project["id"].ToString().Equals(projectId, StringComparison.OrdinalIgnoreCase))
                {
                    _logging.Add("Project found: " + projectId, true);
                    return project;
                }
            }
            
            _logging.Add("Unable to find the project: " + projectId, true);

            return null;
        }

        #endregion

        #region Folder Management

        /// <summary>
        /// Gets the root folders for the BIM360 project
        /// </summary>
        public JArray GetRootFolders(JObject hub, JObject project)
        {
            _logging.Add("Attempting to retrieve all root folders for hub " + hub["id"] + " in project " + project["id"]);

            JArray results = new JArray();
            string sResponse = string.Empty;
            // hub and project must carry id. The JToken values are concatenated into the path
            // through their string form.
            if (RestHelper.GetWebRequest(apiRestClient, "/project/v1/hubs/" + hub["id"] + "/projects/" + project["id"] + "/topFolders",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
            {
                try
                {
                    JObject responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    string folderName = string.Empty;
                    foreach (JObject folderJson in (JArray)responseJson["data"])
                    {
                        try
                        {
                            // An empty start attribute makes GetFolderNameValue read
                            // attributes.displayName and attributes.name directly on this item.
                            folderName = GetFolderNameValue(folderJson,"");
                            // Names that parse as a GUID are skipped; the log text treats them as
                            // possibly deleted folders. Example: a folder named with a hyphenated
                            // 36-character GUID is dropped, while "Project Files" is kept.
                            if (!IsValidFolderName(folderName))
                            {
                                 _logging.Add($"Skipping folder with invalid name (possible deleted folder): {folderName}");
                                 continue;
                            }

                            JObject folder = new JObject();
                            folder["id"] = folderJson["id"].ToString();
                            folder["type"] = JSONHelper.LookupJSONValue(folderJson, "attributes.extension.type", null);
                            folder["name"] = folderName;
                            // Only the type folders:autodesk.bim360:Folder, ignoring case, gives
                            // uploadType BIM360. Every other type gives A360, which GetFile maps
                            // to the core item and version types instead of the bim360 ones.
                            if (folder["type"].ToString().Equals("folders:autodesk.bim360:Folder", StringComparison.OrdinalIgnoreCase))
                            {
                                folder["uploadType"] = "BIM360";
                            }
                            else
                            {
                                folder["uploadType"] = "A360"; //this is a non bim360 folder (probably)
                            }
                            results.Add(folder);
                        }
                        catch (Exception)
                        {
                            // A single malformed item is logged with its full JSON and skipped, so
                            // the rest of the list is still returned.
                            _logging.Add("Unable to parse data for folder: "+ folderJson.ToString(),true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The outer catch covers a body that is not JSON or has no data array. Folders
                    // parsed before the failure stay in results.
                    _logging.Add("Unable to parse response to find top folders. Details: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }
            return results;
        }

        /// <summary>
        /// This is the same thing that happens in the GetFolder method but just without getting the children.
        /// The child one can be used in the future for uploads we there might be necessary
        /// </summary>
        public JObject GetParentFolderStructure(JObject hub, JObject project, string folderId, JObject childFolder = null)
        {
            _logging.Add("Retrieving folder from ShareURL");
            try
            {
                // GetFolder resolves folderId either as an id or as a slash-separated path. Only
                // its GetFolderById route adds parent_id, so folders found through the name
                // listings come back without it.
                JObject folder = GetFolder(hub, project, folderId);
                if (folder != null)
                {
                    //when a folder is selected using the folder picker that does not include the project data the parent will not be included so need to call
                    //we aren't going to include group-xxx parents by looking for the root folder by name
                    JObject tmpFolder;
                    // Refetching by id supplies parent_id and naming_standard_ids for folders that
                    // came from a name listing.
                    if (folder["parent_id"] == null)
                    {
                        tmpFolder = GetFolderById(hub, project, folder["id"].ToString());
                    }
                    else
                    {
                        tmpFolder = folder;
                    }

                    // Walk-up trace for root > A > B, starting at B. B's parent A is fetched with
                    // child B. A's parent is the root folder, whose name ends in -root-folder, so
                    // A is returned with A.child = B. The result is the top ancestor below the
                    // root, with each lower level nested under child.
                    if (!tmpFolder["name"].ToString().EndsWith("-root-folder", StringComparison.OrdinalIgnoreCase))
                    {
                        if (childFolder != null)
                        {
                            tmpFolder["child"] = childFolder;
                        }
                        // A folder without a parent id ends the walk and becomes the top of the
                        // returned chain.
                        if (tmpFolder["parent_id"] != null && !String.IsNullOrEmpty(tmpFolder["parent_id"].ToString()))
                        {
                            return GetParentFolderStructure(hub, project, tmpFolder["parent_id"].ToString(), tmpFolder);
                        }
                        else
                        {
                            return tmpFolder;
                        }
                    }
                    else
                    {
                        return childFolder;
                    }
                }
                else
                {
                    // At the first level, a missing folder makes the call return null. Higher up,
                    // the chain built so far is returned instead.
                    if (childFolder == null)
                    {
                        _logging.Add("Unable to find the selected folder: " + folderId, true);
                        return null;
                    }
                    else
                    {
                        return childFolder;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the rate-limit ones that GetFolderById rethrows, is
                // logged here and turned into null.
                _logging.Add($"Error retrieving selected folder {folderId}: {ex.Message}", true);
                return null;
            }
        }

        /// <summary>
        /// Gets all of the child folders for the specific folder
        /// </summary>
        public JArray GetChildFolders(JObject hub, JObject project, string folderId)
        {
            _logging.Add("Attempting to retrieve all root folders for hub " + hub["id"] + " in project " + project["id"]);

            JArray results = new JArray();
            string sResponse = string.Empty;
            //https://forge.autodesk.com/en/docs/data/v2/developers_guide/examples/get_list_items_and_versions_in_folder/#get-folder-contents
            if (RestHelper.GetWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/folders/" + folderId + "/contents?filter[extension.type]=folders:autodesk.bim360:Folder",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
            {
                try
                {
                    JObject responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    string folderName = string.Empty;
                    foreach (JObject folderJson in (JArray)responseJson["data"])
                    {
                        try
                        {
                            if (folderJson["type"].ToString().Equals("folders", StringComparison.OrdinalIgnoreCase))
                            {
                                folderName = GetFolderNameValue(folderJson,"");
                                if (!IsValidFolderName(folderName))
                                {
                                   _logging.Add($"Skipping folder with invalid name (possible deleted folder): {folderName}");
                                   continue;
                                }

                                JObject folder = new JObject();
                                folder["id"] = folderJson["id"].ToString();
                                folder["type"] = JSONHelper.LookupJSONValue(folderJson, "attributes.extension.type", null);
                                folder["name"] = folderName;
                                if (folder["type"].ToString().Equals("folders:autodesk.bim360:Folder", StringComparison.OrdinalIgnoreCase))
                                {
                                    folder["uploadType"] = "BIM360";
                                }
                                else
                                {
                                    folder["uploadType"] = "A360"; //this is a non bim360 folder (probably)
                                }
                                results.Add(folder);
                            }
                        }
                        catch (Exception)
                        {
                            _logging.Add("Unable to parse data for folder: "+ folderJson.ToString(), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to parse response to find top folders. Details: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }
            return results;
        }

        /// <summary>
        /// Returns the id of the first child folder whose resolved name equals folderSearchName
        /// after lower-casing both. Returns null when none matches, the request fails or the reply
        /// cannot be parsed. Unlike GetChildFolders, it does not skip GUID-named folders.
        /// </summary>
        public string GetChildFolderByName(JObject hub, JObject project, string folderId, string folderSearchName)
        {
            string sResponse = string.Empty;
            if (RestHelper.GetWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/folders/" + folderId + "/contents?filter[extension.type]=folders:autodesk.bim360:Folder",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
            {
                try
                {
                    JObject responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    foreach (JObject folderJson in (JArray)responseJson["data"])
                    {
                        try
                        {
                            if (folderJson["type"].ToString().Equals("folders", StringComparison.OrdinalIgnoreCase))
                            {
                                string folderIdResult = folderJson["id"].ToString();
                                if (GetFolderNameValue(folderJson,"").ToLower() == folderSearchName.ToLower())
                                {
                                    return folderIdResult;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            _logging.Add("Unable to parse data for folder: " + folderJson.ToString(), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to parse response to find top folders. Details: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }
            //it wasn't found, so return null
            return null;
        }


        /// <summary>
        /// this method retrieves all the child folders of the selected folder recursively such as
        ///f1
        ///f1\f1.1
        ///f1\f1.1\1.1.1
        ///f1\f1.1\1.1.2
        ///f1\f1.2
        /// </summary>
        public IList<string> GetAllChildFolders(JObject hub, JObject project, string folderId, string folderRelative)
        {
            _logging.Add("Attempting to retrieve all child folders for hub " + hub["id"] + " in project " + project["id"] + " under folder: " + folderId);
            // A ConcurrentBag is used because the Parallel.ForEach body adds to it from several
            // threads. Its order is arbitrary, which is why the list is sorted at the end.
            ConcurrentBag<string> foldersRelativePaths = new ConcurrentBag<string>();

            //retry only on the 429 rate limit error
            HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () =>
            {
                JArray childFolders = GetChildFolders(hub, project, folderId);
                if (childFolders.Count > 0)
                {
                    Parallel.ForEach<JToken>(childFolders, f =>
                    {

                        // Example: folderRelative "/f1/" and child "f1.1" give "/f1/f1.1". TrimEnd
                        // removes every trailing slash, so the separator is never doubled. An
                        // empty folderRelative gives "/f1.1".
                        string currentRelativePath = folderRelative.TrimEnd('/') + "/" + f["name"];
                        foldersRelativePaths.Add(currentRelativePath);
                        // Each child recurses with its own path, and its whole subtree list is
                        // merged in. The recursion stops at folders whose child listing is empty.
                        IList<string> tmpFoldersRelativePaths = GetAllChildFolders(hub, project, f["id"].ToString(), currentRelativePath);
                        if (tmpFoldersRelativePaths != null && tmpFoldersRelativePaths.Count > 0)
                        {
                            foreach (string fRelativePath in tmpFoldersRelativePaths)
                            {
                                foldersRelativePaths.Add(fRelativePath);
                            }
                        }
                    });
                }
            }, new List<Type> { typeof(RateLimitException) });


            // Sorting with the default string comparer puts "/f1" ahead of "/f1/f1.1", giving the
            // tree-like order shown in the summary.
            return foldersRelativePaths.OrderBy(s => s).ToList();
        }


        /// <summary>
        /// This method assumes the folderPath is a relative "null starting path" based on the project root and as multiple calls are executed to get the
        /// child structures in a relative path they are not the same thing but still a relative path
        /// </summary>
        public JObject GetFolderAtRelativePath(JObject hub, JObject project, string folderPath, string parentFolderId)
        {
            // Splits on backslashes and drops empty segments, so "\A\\B\" becomes [A, B].
            // folderPath needs at least one non-empty segment, because folders[0] is read on both
            // the found and the create path.
            List<string> folders = folderPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Each level lists the parent's children and matches the first segment by name,
            // ignoring case. Example: "A\B\C" finds A under the given parent, then resolves "B\C"
            // under A, then "C" under B, and returns C.
            foreach (JObject childFolder in GetChildFolders(hub, project, parentFolderId))
            {
                if (childFolder["name"].ToString().Equals(folders[0], StringComparison.OrdinalIgnoreCase))
                {
                    if (folders.Count > 1)
                    {
                        //continue searching
                        return GetFolderAtRelativePath(hub, project, string.Join("\\", folders.Skip(1)), childFolder["id"].ToString());
                    }
                    else
                    {
                        //return the current one as this is the last entry in the list
                        return childFolder;
                    }
                }
            }

            //if it is not found...create a new folder
            //create the root folder and create the next one down
            JObject folder = CreateFolder(hub, project, parentFolderId, folders[0]);
            // A missing segment is created under the current parent, and the rest of the path is
            // resolved under the new folder, so every missing level down to the last is created.
            // CreateFolder throws on an unparseable reply and returns null on a failed request,
            // which makes this method return null.
            if (folder != null)
            {
                if (folders.Count > 1)
                {
                    //create the next one down
                    return GetFolderAtRelativePath(hub, project, string.Join("\\", folders.Skip(1)), folder["id"].ToString());
                }
                else
                {
                    // When the last segment had to be created, the caller gets the raw data node
                    // of the create reply, not the id/name/type/uploadType shape returned for a
                    // folder that was found.
                    return folder;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets info for the specific folder.  JSON on the folder isn't nested with an array
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-folders-folder_id-GET/
        /// This checks the Id first and if it isn't successful, it tries by name
        /// The name options use the prior folders to find them by name since it isn't 100% sure the folder will be in the root folder each time its referenced
        /// </summary>
        public JObject GetFolder(JObject hub, JObject project, string folderId, string parentFolderId = null)
        {
            // A null or empty folderId returns null without any request.
            if (!string.IsNullOrEmpty(folderId))
            {
                //try to get the folder by the id first
                JObject folder = null;
                // Only a top-level call whose value contains a colon is tried as an id first.
                // Recursive calls always pass a parent id, so deeper segments are matched by name
                // only.
                if (parentFolderId == null && folderId.Contains(":"))
                {
                    folder = GetFolderById(hub, project, folderId);
                }

                if (folder == null)
                {
                    //try by the name
                    _logging.Add($"Attempting to locate folder: {folderId}");
                    // Example: "Project Files/Drawings/Issued" splits into three names. The first
                    // is matched among the root folders, then "Drawings/Issued" recurses with that
                    // folder as the parent.
                    string[] folderNames = folderId.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    JArray children;
                    if (string.IsNullOrEmpty(parentFolderId))
                    {
                        //note the name is likely to be different when using display name vs the actual name that is available for the root folders
                        _logging.Add($"Retrieving root folders: {folderNames[0]}");
                        children = GetRootFolders(hub, project); //every time, this is super slow sometimes
                    }
                    else
                    {
                        _logging.Add($"Retrieving child folders: {folderNames[0]}");
                        children = GetChildFolders(hub, project, parentFolderId);
                    }

                    // Matching ignores case. If no child matches at this level, the whole value at
                    // this level is sent to GetFolderById; in a recursive call that is the
                    // remaining sub-path.
                    foreach (JObject childFolder in children)
                    {
                        if (folderNames[0].Equals(childFolder["name"].ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            if (folderNames.Length > 1)
                            {
                                //find the next iteration of folders to continue drilling down
                                string nextFolderName = string.Join("/", folderNames.Skip(1).Take(folderNames.Length - 1));
                                _logging.Add($"Searching children in: {nextFolderName}");
                                return GetFolder(hub, project, nextFolderName, childFolder["id"].ToString());
                            }
                            else
                            {
                                return childFolder; //the last one in the list > return the folder
                            }
                        }
                    }

                    //if we didn't locate it that was, try by the id
                    folder = GetFolderById(hub, project, folderId);
                    if (folder == null)
                    {
                        _logging.Add($"Folder not located: {folderId}", true);
                    }
                }

                // Folders returned through the name walk have no parent_id. Only the id route adds
                // it.
                return folder;
            }
            return null;
        }

        /// <summary>
        /// Creates a new folder based on a specific name
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-folders-POST/
        /// </summary>
        public JObject CreateFolder(JObject hub, JObject project, string parentFolderId, string folderName)
        {
            // The request body is built by BIM360DataHelper from the parent id and the new folder
            // name.
            string jsonString = BIM360DataHelper.GetCreateNewFolderJSON(parentFolderId, folderName);
            string sResponse;
            if (RestHelper.PostWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/folders",
                new Dictionary<string, string> { { "Authorization", "Bearer " + _oauthToken.AuthToken } }, out sResponse,
                    new List<Parameter> { new Parameter("application/vnd.api+json", jsonString, ParameterType.RequestBody, true) }))
            {
                try
                {
                    JObject responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    // A null parse result is turned into an exception so that it takes the same
                    // path as any other parse error.
                    if (responseJson == null)
                    {
                        throw new ApplicationException(); //go to catch block
                    }

                    try
                    {
                        // Returns the reply's data node as it is, in the server's form, rather
                        // than the simplified folder shape built elsewhere.
                        // GetFolderAtRelativePath reads only its id.
                        return (JObject)responseJson["data"];
                    }
                    catch
                    {
                        throw new Exception("Unable to to retrieve the new folder data: " + folderName);
                    }
                }
                catch (Exception ex)
                {
                    // The inner throw is caught by this same handler and wrapped again. After a
                    // successful request, every failure is thrown, while a failed request is only
                    // logged and returns null, so callers must handle both.
                    throw new Exception("Unable to to create the new folder: " + ex.Message);
                }
            }
            else
            {
                _logging.Add(sResponse, true);
            }
            return null;
        }

        /// <summary>
        /// Returns details on a folder with the specified id
        /// </summary>
        public JObject GetFolderById(JObject hub, JObject project, string folderId)
        {
            try
            {
                string sResponse = string.Empty;
                if (RestHelper.GetWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/folders/" + folderId,
                    new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
                {
                    _logging.Add("Folder successfully located");
                    JObject responseJson = JObject.Parse(sResponse);

                    //handle naming standard folder structures
                    string[] namingStandardIds = responseJson["data"]?["attributes"]?["extension"]?["data"]?["namingStandardIds"]?.ToObject<string[]>();
                    JObject folder = new JObject();
					JArray array = new JArray();
                    if (namingStandardIds != null)
                    {
                        foreach (string item in namingStandardIds)
                        {
                            array.Add(item);
                        }
                    }

                    // Paths start at data because in this reply the folder is the top-level data
                    // object, not an element of an array.
                    folder["id"] = JSONHelper.LookupJSONValue(responseJson, "data.id", null);

                    //The naming standard folder structure has it at the attributes folder level so account for both when looking for the title string
                    folder["name"] = GetFolderNameValue(responseJson,"data");
                    folder["type"] = JSONHelper.LookupJSONValue(responseJson, "data.attributes.extension.type", null);
                    // GetParentFolderStructure follows this id upward.
                    folder["parent_id"] = JSONHelper.LookupJSONValue(responseJson, "data.relationships.parent.data.id", null);
					folder["naming_standard_ids"] = array;

                    if (folder["type"].ToString().Equals("folders:autodesk.bim360:Folder", StringComparison.OrdinalIgnoreCase))
                    {
                        folder["uploadType"] = "BIM360";
                    }
                    else
                    {
                        folder["uploadType"] = "A360"; //this is a non bim360 folder (probably)
                    }

                    return folder;
                }
                // A failed request logs and falls through to return null.
                _logging.Add("Folder not located by id", true);
            }
            catch (RateLimitException)
            {
                throw;
            }
            catch (RetryableRESTException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logging.Add("Error retrieving folder: " + ex.Message, true);
            }

            return null;
        }

        /// <summary>
        /// Retrieves the folder value from the object on display name over name since depending on context it is named differently in BIM 360.
        /// In Naming Standards though it has to look for the value in folder -> attributes level
        /// </summary>
        internal string GetFolderNameValue(JObject folderJSON, string startAttribute = "")
        {
            // startAttribute prefixes both paths. Empty reads the item's own attributes; "data"
            // reads the data object of a whole reply.
            string displayName = JSONHelper.LookupJSONValue(folderJSON, String.IsNullOrEmpty(startAttribute) ? "attributes.displayName" : String.Concat(startAttribute, ".attributes.displayName"), null);
            string name = JSONHelper.LookupJSONValue(folderJSON,  String.IsNullOrEmpty(startAttribute) ? "attributes.name" : String.Concat(startAttribute,".attributes.name"), null);
            string debugLine = "GetFolderNameValue()" + " displayName: " + displayName + ", name: " + name;
            //Defaulting folder name for name first and decided based on the rules
            string folderName = name;
            // The comparison ignores case. When name and displayName match, name is returned and
            // nothing is logged.
            if (String.Compare(name, displayName, true) != 0)
            {   //if name is not equal display name and name has group-{{number}} the we should return display name
                // Example: name "group-12345" with displayName "Project Files" returns "Project
                // Files". Name "Plans" with displayName "New Folder" keeps "Plans". Name "Plans"
                // with displayName "Plans v2" also keeps name, because only the group pattern
                // switches to the display name.
                Regex rgx = new Regex($"^group-[0-9]+$", RegexOptions.IgnoreCase);
                if (rgx.Match(name).Success)
                {
                    _logging.AddDebug(debugLine + " - " + "Folder name: " + name + " is a group-xxxxx name format. The display name with: " + displayName + " will be used instead.");
                    folderName = displayName;
                }
                else if (String.Compare(displayName, "new folder", true) == 0)
                {
                    _logging.AddDebug(debugLine + " - " + "The display name: " + displayName + " is equals to 'new folder' and it is not valid. It will be used name instead with value: " + name + ".");
                    folderName = name;
                }


                // Whenever the two values differ, the decision is logged with the flag set, even
                // when name is kept.
                _logging.Add(debugLine + " - " + "Folder name: " + name + " is different than display name: " + displayName + ". Based on the rules it will be returned " + folderName + ".", true);
            }
            return folderName;
        }

        /// <summary>
        /// Validates a folder name for validity as well as being set to deleted, not guid value
        /// </summary>
        private bool IsValidFolderName(string folderName)
        {
            // Only a value that Guid.TryParse accepts is rejected. Null and empty strings pass,
            // since TryParse returns false for them.
            if (Guid.TryParse(folderName, out _))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region File Management

        /// <summary>
        /// Gets all files within the specified folder
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-folders-folder_id-contents-GET/
        /// </summary>
        public JArray GetAllFiles(JObject hub, JObject project, JObject folder, bool getCustomAttributes)
        {
            JArray allFiles = new JArray();
            
            // The first page path is built from the ids. Later pages replace it with the path and
            // query of the server's next link, so every page goes through apiRestClient's base
            // address.
            string nextLink = "/data/v1/projects/" + project["id"] + "/folders/" + folder["id"] + "/contents";
            Boolean getNextLink = true;
            int numberTimesFunctionCalled = 0;
            while (getNextLink)
            {
                // At most 50 successful pages are read. After that the loop stops without any log,
                // and the files gathered so far are returned.
                if (numberTimesFunctionCalled < 50)
                { //max api call of 50
                    string sResponse = string.Empty;
                    if (RestHelper.GetWebRequest(apiRestClient, nextLink,
                        new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
                    {
                        try
                        {
                            numberTimesFunctionCalled++;
                            // A null result from an empty body is thrown so that the catch below
                            // ends paging with a log entry. Files from earlier pages are kept.
                            JObject fileResult = JsonConvert.DeserializeObject<JObject>(sResponse);
                            if (fileResult == null)
                            {
                                throw new ApplicationException("Unable to parse file response: " + sResponse);
                            }
                            else
                            {
                                if (fileResult["data"] != null)
                                {
                                    JArray filesJson = (JArray)fileResult["data"];
                                    // An empty data array ends paging, even if the reply still has
                                    // a next link.
                                    if (filesJson.Count > 0)
                                    {
                                        foreach (JObject fileJson in filesJson)
                                        {
                                            JObject file = new JObject();
                                            string name = string.Empty;
                                            // LookupJSONValue gets displayName as a second path
                                            // here. The catch keeps a lookup failure from dropping
                                            // the item; name then stays empty.
                                            try
                                            {
                                                //try to use the attributes name first otherwise try for displayName
                                                name = JSONHelper.LookupJSONValue(fileJson, "attributes.name", "attributes.displayName");
                                            }
                                            catch (Exception){ /*ignore errors, as it isn't always set */ }

                                            var displayName = JSONHelper.LookupJSONValue(fileJson, "attributes.displayName", null);
                                            var type = JSONHelper.LookupJSONValue(fileJson, "attributes.extension.type", null);

                                            file["id"] = fileJson["id"].ToString(); //item version needed for setting metadata
                                            file["name"] = name;
                                            file["displayName"] = displayName;
                                            file["type"] = type;
                                            file["customAttributes"] = new JArray();

                                            // Each file scans the whole included array of its
                                            // page. A versions entry whose
                                            // relationships.item.data.id equals the item id
                                            // supplies versionId. If several match, the last one
                                            // wins; if none matches, versionId is absent and
                                            // GetCustomAttributes sends the item id instead.
                                            JArray included = (JArray)fileResult["included"];
                                            if (included != null)
                                            {
                                                foreach (JObject versionJson in included)
                                                {
                                                    if (JSONHelper.LookupJSONValue(versionJson, "type", null).ToString().Equals("versions", StringComparison.OrdinalIgnoreCase)
                                                        && JSONHelper.LookupJSONValue(versionJson, "relationships.item.data.id", null).Equals(file["id"].ToString(), StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        file["versionId"] = versionJson["id"];
                                                    }
                                                }
                                            }

                                            allFiles.Add(file);
                                        }
                                    }
                                    else
                                    {
                                        getNextLink = false; //breakout, no more results
                                    }
                                }
                                else
                                {
                                    getNextLink = false; //breakout
                                }

                                if (getNextLink)
                                {
                                    if (fileResult["links"] != null && fileResult["links"]["next"] != null && fileResult["links"]["next"]["href"] != null)
                                    {
                                        try
                                        {
                                            // Only the path and query of the absolute next URL are
                                            // kept, so the request goes through the shared client.
                                            // A malformed URL ends paging with a log entry.
                                            Uri nextLinkUrl = new Uri(fileResult["links"]["next"]["href"].ToString());
                                            nextLink = nextLinkUrl.PathAndQuery;
                                        }
                                        catch (Exception ex)
                                        {
                                            _logging.Add("Error generating next link URL: " + ex.Message,true);
                                            getNextLink = false;
                                        }
                                    }
                                    else
                                    {
                                        _logging.Add("Retrieved all folder files");
                                        getNextLink = false;
                                    }
                                }
                                else
                                {
                                    _logging.Add("Retrieved all folder files");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            _logging.Add("Unable to parse response to found files", true);
                            getNextLink = false;
                        }
                    }
                    else
                    {
                        _logging.Add(sResponse, true);
                        getNextLink = false;
                    }
                }
                else
                {
                    getNextLink = false;
                }
            }

            // Attributes for every listed file are fetched in one call wrapped in a rate-limit
            // retry. GetCustomAttributes logs other errors and returns null, and the listing is
            // then still returned without attributes.
            if (getCustomAttributes)
            {
                _logging.Add("Dalrafen hash defined so retrieving attributes");

                JArray allFileAttributes = null;
                HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () =>
                {
                    allFileAttributes = GetCustomAttributes(hub, project, folder, allFiles);
                }, new List<Type> { typeof(RateLimitException) }); //try to get the file attributes with retry on rate limit exceeded then continue execution
                
                _logging.Add((allFileAttributes?.Count ?? 0).ToString() + " attributes located for the target folder files", true);
                
                //if getting attributes were an issue, we still want the upload to occur
                if (allFileAttributes != null)
                {
                    foreach (JObject file in allFiles)
                    {
                        foreach (JObject fileAttribute in allFileAttributes)
                        {
                            // Each file's versionId is compared exactly, case-sensitively, with
                            // the id of each attribute entry, and the first hit wins. Files
                            // without a match keep the empty customAttributes array set above.
                            if (file["versionId"] != null && file["versionId"].ToString().Equals(fileAttribute["id"].ToString()))
                            {
                                file["customAttributes"] = fileAttribute["customAttributes"];
                                break;
                            }
                        }
                    }
                }
            }

            return allFiles;
        }

        /// <summary>
        /// Attempts to locate a file to determine add or update
        /// </summary>
        public JObject GetFile(JObject hub, JObject project, JObject folder, JArray files, string fileLocation, bool logIfDoesntExist = false)
        {
            // Precondition: folder must carry uploadType, as the objects from GetRootFolders,
            // GetChildFolders and GetFolderById do. Exactly "A360" (case-sensitive) selects the
            // core File types, and any other value selects the bim360 ones. An existing item must
            // have the chosen type to count as a match.
            string expectedUploadType;
            string expectedVersion;
            //https://forge.autodesk.com/en/docs/data/v2/developers_guide/upload/
            if (folder["uploadType"].ToString().Equals("A360"))
            {
                expectedUploadType = "items:autodesk.core:File";
                expectedVersion = "versions:autodesk.core:File";
            }
            else
            {
                expectedUploadType = "items:autodesk.bim360:File";
                expectedVersion = "versions:autodesk.bim360:File";
            }

            //look for a file with the same name in the folder already
            string filename = Path.GetFileName(fileLocation);
            // Example: "C:\out\run.bat" becomes "run.bat.unsupported". That renamed value is both
            // the name searched for below and the filename returned.
            if (IsUnsupportedUpload(filename)) {
                filename += ".unsupported";
            }
            _logging.Add("Getting file: " + filename);
            JObject file = new JObject();
            // The local file is opened only to read its length. FileShare.ReadWrite lets the open
            // succeed while another process has the file open for writing. A missing file throws
            // here, before any matching.
            using (FileStream fileStream = System.IO.File.Open(fileLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file["filename"] = filename;
                file["fileLocation"] = fileLocation;
                file["fileSize"] = fileStream.Length;
                file["uploadType"] = expectedUploadType; //by default if this needs to be added to 
                file["version"] = expectedVersion; //by default if this needs to be added to 
                file["customAttributes"] = new JArray();
            }

            // A match on either name or displayName counts, ignoring case. A match with the wrong
            // item type is only logged and the search goes on, so a later entry with the right
            // type can still match.
            foreach (JObject BIM360File in files)
            {
                string name = string.Empty;
                try
                {
                    name = BIM360File["name"].ToString();
                }
                catch (Exception){ /*ignore errors, as it isn't always set */ }
                var displayName = BIM360File["displayName"].ToString();
                //if the filename matches the file in the current hub folder, it is an update
                if ((!string.IsNullOrEmpty(name) && name.ToString().Equals(filename, StringComparison.OrdinalIgnoreCase)) ||
                    (!string.IsNullOrEmpty(displayName) && displayName.ToString().Equals(filename, StringComparison.OrdinalIgnoreCase)))
                {
                    string fileType = BIM360File["type"].ToString();
                    //confirm the type - .rvt /> items:autodesk.bim360:File - .dwg /> items:autodesk.core:File
                    if (fileType.Equals(expectedUploadType, StringComparison.OrdinalIgnoreCase))
                    {
                        // Copying id, versionId and customAttributes onto the new object marks it
                        // as an existing item. An object without an id stands for a new file.
                        file["id"] = BIM360File["id"].ToString();
                        file["name"] = displayName;
                        file["type"] = fileType;
                        file["versionId"] = BIM360File["versionId"];
                        file["customAttributes"] = BIM360File["customAttributes"];
                        return file; //we have updated the blank file with the necessary data - return it so the code knows the difference
                    }
                    else
                    {
                        _logging.Add("The filename '" + filename + "' exists but has a different extension: " + fileType, true);
                    }
                }
            }

            if (logIfDoesntExist)
            {
                // files is converted to its JSON text in this message, so the whole listing goes
                // into the log.
                _logging.Add("NOTE: We did not find a match for file " + filename + " in the files list: " + files, true);
            }

            // When nothing matched, the object has no id but still carries filename, fileLocation,
            // fileSize and the default upload and version types for a first upload.
            return file;
        }

        /// <summary>
        /// Example: the list becomes the pattern \.(ade|adp|...)$, so "Setup.EXE" and "a.tar.js"
        /// match, while "report.pdf" and a bare "exe" with no dot do not. The pattern is rebuilt on
        /// every call.
        /// </summary>
        public static Boolean IsUnsupportedUpload(string filename)
        {
            var fileExt = string.Join("|",Array.ConvertAll(UnsupportedDocUploadExtensions, ext => ext.TrimStart('.') ));
            var regex = @"\.("+fileExt+")$";
            return Regex.IsMatch(filename,regex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Creates an S3 URL where the file contents will be posted
        /// V2 uses the OSS based resource (V1 useds Standard Storage)
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-storage-POST/
        /// </summary>
        public bool CreateAStorageLocation(JObject project, JObject folder, JObject file, out string storageLocationId)
        {
            string sResponse = string.Empty;
            storageLocationId = string.Empty;
            // The body is built from the folder and file objects. file is expected to carry
            // filename, as GetFile sets it.
            string jsonString = BIM360DataHelper.GetJSONForStorageLocation(folder, file);
            if (RestHelper.PostWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/storage",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse,
                    new List<Parameter> { new Parameter("application/vnd.api+json", jsonString, ParameterType.RequestBody, true) }))
            {
                try
                {
                    var responseJson2 = JsonConvert.DeserializeObject<JObject>(sResponse);
                    if (responseJson2 == null)
                    {
                        throw new ApplicationException(); //go to catch block
                    }

                    // Success needs a non-empty data.id, which is passed out through
                    // storageLocationId. A parsed reply without it returns false rather than
                    // throwing.
                    storageLocationId = JSONHelper.LookupJSONValue(responseJson2, "data.id", null);
                    if (!string.IsNullOrEmpty(storageLocationId))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // Any exception after a successful request becomes a new Exception naming the
                    // file, and the original message is dropped. Only a failed request is logged
                    // with the permission hint.
                    throw new Exception("Unable to parse response when creating a storage location for file " + Path.GetFileName(file["filename"].ToString()));
                }
            }
            else
            {
                _logging.Add("Unable to create a storage location. Verify the current oAuth user has permissions to write to this BIM360 folder. Details: " + sResponse, true);
            }
            return false;
        }

        /// <summary>
        /// Sends the specific file to the target address - S3
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/signeds3upload-GET/
        /// </summary>
        public bool AddFilesToBucketOneSend(string bucketKey, FileUploadInfo fileUploadInfo)
        {
            var sResponse = string.Empty;
            // The object key is URL-encoded here, and this encoded form is what goes to the
            // signed-URL request and to completeUpload.
            String encodedKey = HttpUtility.UrlEncode(fileUploadInfo.Key);


            var bim360SignedS3urlGenerator = new BIM360SignedS3UrlGenerator(apiRestClient, _logging);
            SignedS3UrlUploadInfo urlUploadInfo =
                bim360SignedS3urlGenerator.GetSignedUploadUrl(
                    _oauthToken.AuthToken, new Tuple<string, string>(bucketKey, encodedKey), 1, 0, "");

            // Exactly one signed URL is expected. Any other count throws before anything is read
            // from the stream.
            if (urlUploadInfo.Urls.Count != 1)
            {
                throw new Exception($"Incorrect number '{urlUploadInfo.Urls.Count}' returned when retrieving signed upload urls for {encodedKey}");
            }

            List<Parameter> parameters = new List<Parameter>();
            // ReadAllBytes pulls the whole stream into memory, so the entire file is held in
            // memory for this single PUT.
            parameters.Add(new Parameter("requestBody", fileUploadInfo.InputStream.ReadAllBytes(), ParameterType.RequestBody, true));

            // A fresh RestClient is used because the signed URL is absolute. Content-Length comes
            // from fileUploadInfo.Length, so that value must equal the number of bytes read from
            // the stream.
            if (RestHelper.PutWebRequest(new RestClient(), urlUploadInfo.Urls[0],
                new Dictionary<string, string>()
                {
                    {"Content-Type", "application/stream"},
                    {"Content-Length", $"{fileUploadInfo.Length}"}
                },//have to set the exact content-length, but cannot be manually changed via requests lib https://github.com/dotnet/runtime/issues/22843
                out sResponse,
                parameters, null, uploadTImeout))
            {

                try
                {
                    // No ETag list is passed for a single-part upload. Success means a non-null
                    // reply with a non-empty location.
                    SignedS3CompletedUpload responseJson = completeUpload(urlUploadInfo.UploadKey, fileUploadInfo.Length, null, bucketKey, encodedKey);

                    return responseJson != null && !string.IsNullOrEmpty(responseJson.location);
                }
                catch (Exception)
                {
                    throw new Exception("Unable to parse response to send file " + encodedKey.ToString());
                }
                finally {
                    // A failure to close the stream is logged and swallowed, so it cannot replace
                    // the result or the exception from the try block.
                    try
                    {
                        fileUploadInfo.InputStream.Close();
                    }
                    catch (Exception)
                    {
                        _logging.Add("Unable to close file stream for : " + fileUploadInfo.Key,true);
                    }
                }
            }
            else
            {
                // A failed PUT logs the response and returns false.
                _logging.Add(sResponse, true);
            }

            return false;
        }

        /// <summary>
        /// The new send file upload requires that we create N links (max of 25) based on the total file content.
        /// This encodes the URL to meet BIM 360 requirements.
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/signeds3upload-GET/
        /// https://forge.autodesk.com/en/docs/data/v2/developers_guide/chunk_upload/#upload-a-file
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/buckets-:bucketKey-objects-:objectName-signeds3upload-POST/#response-body-schema
        /// https://forge.autodesk.com/en/docs/data/v2/developers_guide/complete/#complete-the-upload-process
        /// This uses an HTTP Method for starting the upload
        /// </summary>
        public bool AddFilesToBucketChunked(string bucketKey, FileUploadInfo fileUploadInfo)
        {
            var apiMaxUrls = BIM360DataHelper.SIGNED_URL_MAX_COUNT; //can't add or remove numbers to the above api hard limit do to 413 content size exception via gateway - unless we change that in production - which isn't worth it

            int urlsNeeded = BIM360DataHelper.SIGNED_URL_MAX_COUNT;
            // The part count starts at SIGNED_URL_MAX_COUNT. It is lowered only when the file
            // length divided by TWO_HUNDRED_MB_IN_BYTES is below that maximum; larger files keep
            // the maximum count.
            if (fileUploadInfo.Length / BIM360DataHelper.TWO_HUNDRED_MB_IN_BYTES < apiMaxUrls)
            {
                urlsNeeded = (int)Math.Ceiling((double)(fileUploadInfo.Length / BIM360DataHelper.TWO_HUNDRED_MB_IN_BYTES));
            }
            // The byte-range helper is built from the total length and the part count. Each loop
            // pass reads the size it reports for the current part, then advances it with
            // SetNextIteration.
            FileUploadInfoByteRangesUtil fileUploadInfoByteRanges = new FileUploadInfoByteRangesUtil(
                fileUploadInfo.Length,urlsNeeded);

            IList<string> etags = new List<string>();
            BIM360SignedS3UrlGenerator bim360SignedS3urlGenerator = new BIM360SignedS3UrlGenerator(apiRestClient, _logging);
            SignedS3UrlUploadInfo urlUploadInfo = null;
            urlUploadInfo =
                bim360SignedS3urlGenerator.GetSignedUploadUrl(_oauthToken.AuthToken,
                    new Tuple<string, string>(bucketKey, fileUploadInfo.Key), 1, urlsNeeded, "");

            // Disposing the BinaryReader also disposes the input stream, so the caller's stream is
            // closed when this block ends, whether it returns or throws.
            using (BinaryReader myFile = new BinaryReader(fileUploadInfo.InputStream)) {
                var iteration = 0;
                // Parts are sent in the order of the returned URLs, each read from the current
                // stream position, so URL order must match part order. One failed part throws and
                // leaves the upload uncompleted.
                foreach (var url in urlUploadInfo.Urls)
                {
                    iteration++;
                    byte[] content = myFile.ReadBytes((int)fileUploadInfoByteRanges.CurrentIterationByteRange());
                    string sResponse = "";

                    RestClient restClient = new RestClient();

                    List<Parameter> parameters = new List<Parameter>();
                    parameters.Add(new Parameter("application/octet-stream",
                        content, ParameterType.RequestBody, true));

                    if (RestHelper.PutWebRequest(restClient, url, new Dictionary<string, string>()
                            {
                                {"Content-Type", "application/stream"},
                                {"Session-Id",fileUploadInfo.SessionId}
                            },
                            out sResponse, parameters, "ETag",uploadTImeout))
                    {
                        // The "ETag" argument makes sResponse hold that response header rather
                        // than the body. An empty value means the part cannot be confirmed, so it
                        // throws.
                        if (string.IsNullOrEmpty(sResponse))
                        {
                            throw new ApplicationException($"{iteration} iteration failed: no Etag returned");
                        }

                        // Quotes are stripped only when the value starts with one, and Replace
                        // then removes every quote. Example: "\"a1b2\"" becomes a1b2.
                        if (sResponse.StartsWith("\""))
                        {
                            sResponse = sResponse.Replace("\"", "");
                        }

                        // ETags are collected in part order, and the whole list goes into the
                        // completion request.
                        etags.Add(sResponse);
                        fileUploadInfoByteRanges.SetNextIteration(iteration);
                    }
                    else
                    {
                        _logging.AddDebug($"Error uploading {iteration} chunk to s3: {sResponse}");
                        throw new Exception("Unable to parse response to send file " + fileUploadInfo.Key);
                    }
                }

                // Completion is sent only after every part succeeded, and its reply decides the
                // return value.
                SignedS3CompletedUpload responseJson = completeUpload(urlUploadInfo.UploadKey, fileUploadInfo.Length, etags, bucketKey, fileUploadInfo.Key);

                return responseJson != null && !string.IsNullOrEmpty(responseJson.location);
            }
        }

        private SignedS3CompletedUpload completeUpload(string uploadKey, long fileSize, IList<string> eTags, string bucketKey, string objectKey)
        {
            try
            {
                // The body combines the upload key from the signed-URL step, the total size and
                // the ETags. The ETags are null on the single-part path.
                var completeUploadJSON = BIM360DataHelper.getCompleteUploadJSON(uploadKey, fileSize,eTags);

                if (String.IsNullOrEmpty(completeUploadJSON))
                {
                    throw new ApplicationException("No json for Direct-To-S3 upload complete request!");
                }

                string sResponse = string.Empty;
                // The bucket and object keys are URL-encoded into the path. This PostWebRequest
                // overload takes the JSON string directly as the body.
                if (RestHelper.PostWebRequest(apiRestClient, $"oss/v2/buckets/{HttpUtility.UrlEncode(bucketKey)}/objects/{HttpUtility.UrlEncode(objectKey)}/signeds3upload",
                        new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken }, { "Content-Type", "application/json" } }, out sResponse,
                        completeUploadJSON))
                {
                    try
                    {
                        // The reply is mapped onto SignedS3CompletedUpload. Both upload methods
                        // test its location field.
                        return JsonConvert.DeserializeObject<SignedS3CompletedUpload>(sResponse);
                    }
                    catch (Exception)
                    {
                        throw new Exception($"Error while completing direct-to-s3 upload for {uploadKey}");
                    }
                }    
            }catch (Exception e)
            {
                // Every exception, including the ones thrown inside this try, is wrapped once more
                // with the upload key in the message and the original as the inner exception. Null
                // is returned only when the POST reports failure.
                throw new Exception($"Error while completing direct-to-s3 upload: {uploadKey}",e);
            }
            
            return null;
        }

        /// <summary>
        /// Add or updates a specific file using the storage id
        /// </summary>
        public bool CreateFirstVersion(JObject project, JObject folder, JObject file, string storageId)
        {
            string sResponse = string.Empty;
            // The body needs the storage id from CreateAStorageLocation and is posted to the items
            // endpoint, creating the item together with its first version.
            string jsonString = BIM360DataHelper.GetCreateNewVersionJSON(project, folder, file, storageId);
            bool createdWithoutError;
            if (RestHelper.PostWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/items",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse,
                new List<Parameter> { new Parameter("application/vnd.api+json", jsonString, ParameterType.RequestBody, true) }))
            {
                try
                {
                    //https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-items-POST/
                    var responseJson = JsonConvert.DeserializeObject<JObject>(sResponse);
                    if (responseJson == null)
                    {
                        throw new ApplicationException(); //go to catch block
                    }

                    // A reply without data.id counts as a parse failure and is thrown as one.
                    var newItemId = JSONHelper.LookupJSONValue(responseJson, "data.id", null);
                    if (string.IsNullOrEmpty(newItemId))
                    {
                        throw new ApplicationException("Unable to parse the response for the new file id" + file["filename"].ToString()); //go to catch block
                    }

                    createdWithoutError = true;
                }
                catch (Exception)
                {
                    throw new Exception("Unable to parse response to create a new file version " + file["filename"].ToString()); 
                }
            }
            else
            {
                // Conflicts are recognised only by the text 409 in the lower-cased response. A
                // reply that also contains "previous version still in process" gets its own
                // advice. Either way false is returned.
                if (sResponse.ToLower().Contains("409"))
                {
                    if (sResponse.ToLower().Contains("previous version still in process"))
                    {
                        _logging.Add("BIM360 platform is currently busy processing a different document upload FOR THE SAME FILE.  Check the BIM360 project to verify the either the document is uploaded or cancelled before running this task again.", true);
                    }
                    else
                    {
                        _logging.Add("The specified resource already exists, has been modified, or is in the middle of being uploaded, updated, or copied in BIM360.  Check the BIM360 project to verify..", true);
                    }
                }
                else
                {
                    _logging.Add(sResponse, true);
                }

                return false;
            }
            // Only the success branch sets this, and it sets it to true; every other path returns
            // false or throws.
            return createdWithoutError;

        }

        /// <summary>
        /// https://forge.autodesk.com/en/docs/data/v2/reference/http/projects-project_id-versions-POST/
        /// </summary>
        public bool UpdateFileVersion(JObject project, JObject folder, JObject file, string storageId)
        {
            string sResponse = string.Empty;
            // Unlike CreateFirstVersion, any reply that parses to a non-null object is accepted,
            // and no id is checked.
            string jsonString = BIM360DataHelper.GetJSONForUpdatingVersion(folder, file, storageId);

            bool createdWithoutError;
            if (RestHelper.PostWebRequest(apiRestClient, "/data/v1/projects/" + project["id"] + "/versions",
                new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse,
                new List<Parameter> { new Parameter("application/vnd.api+json", jsonString, ParameterType.RequestBody, true) }))
            {
                try
                {
                    var responseJson2 = JsonConvert.DeserializeObject<JObject>(sResponse);
                    if (responseJson2 == null)
                    {
                        throw new ApplicationException(); //go to catch block
                    }

                    createdWithoutError = true;
                }
                catch (Exception)
                {
                    throw new Exception("Unable to parse response to update the new file version " + file["filename"].ToString()); 
                }
            }
            else
            {
                _logging.Add(sResponse, true);
                return false;
            }

            return createdWithoutError; //success
        }

        #endregion

        #region Attribute Management

        /// <summary>
        /// Retrieves the custom attributes for the specified files in batches of 50
        /// https://forge.autodesk.com/en/docs/bim360/v1/reference/http/projects-project_id-versions-batch-get-POST/
        /// </summary>
        public JArray GetCustomAttributes(JObject hub, JObject project, JObject folder, JArray files)
        {
            try
            {
                var results = new JArray();
                string sResponse = string.Empty;

                var projectId = project["id"].ToString();
                // The b. prefix is removed for these docs paths. Example: "b.1234" becomes "1234".
                if (projectId.StartsWith("b.", StringComparison.OrdinalIgnoreCase))
                {
                    projectId = projectId.Substring("b.".Length);
                }

                // Example: 120 files give batches for indexes 0-49, 50-99 and 100-119. max caps
                // the last batch at files.Count.
                for (int i = 0; i < files.Count; i += 50)
                {
                    //build the request files batch - no more than 50 files at a time
                    int max = (i + 50);
                    if (max > files.Count)
                    {
                        max = files.Count;
                    }
                    JArray versionItems = new JArray();
                    for (int j = i; j < max; j++)
                    {
                        JObject fileJson = (JObject)files[j];
                        // A version id is sent when present; otherwise the item id is sent in its
                        // place.
                        if (fileJson["versionId"] != null && !string.IsNullOrEmpty(fileJson["versionId"].ToString()))
                        {
                            versionItems.Add(fileJson["versionId"].ToString());
                        }
                        else
                        {
                            versionItems.Add(fileJson["id"].ToString());
                        }
                    }

                    // A rejected batch is skipped without a log entry and the loop moves on, so
                    // results may cover only some files. A reply that is not JSON throws, and the
                    // whole call returns null.
                    if (RestHelper.PostWebRequest(apiRestClient,
                        "/bim360/docs/v1/projects/" + projectId + "/versions:batch-get",
                        new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} },
                        out sResponse,
                        new List<Parameter> { new Parameter("application/vnd.api+json", new JObject(new JProperty("urns", versionItems)).ToString(), ParameterType.RequestBody, true) }))
                    {
                        var responseJson = JObject.Parse(sResponse);
                        foreach (JObject attributesJson in responseJson["results"])
                        {
                            JObject attributes = new JObject();
                            // Each result is reduced to its urn as id plus customAttributes, which
                            // GetAllFiles matches against versionId.
                            attributes["id"] = attributesJson["urn"].ToString();
                            attributes["customAttributes"] = attributesJson["customAttributes"];
                            results.Add(attributes);
                        }
                    }
                }

                return results;
            }
            catch(Exception ex)
            {
                // Every exception, rate-limit ones included, is logged here and turned into null.
                _logging.Add("Error retrieving custom attributes: " + ex.Message, true);
            }

            return null;
        }

        /// <summary>
        /// Returns the custom attribute definitions for the folder
        /// https://forge.autodesk.com/en/docs/bim360/v1/reference/http/projects-project_id-folders-folder_id-custom-attribute-definitions-GET/
        /// </summary>
        public JArray GetCustomAttributes(JObject hub, JObject project, JObject folder)
        {
            try
            {
                string sResponse = string.Empty;

                var projectId = project["id"].ToString();
                if (projectId.StartsWith("b.", StringComparison.OrdinalIgnoreCase))
                {
                    projectId = projectId.Substring("b.".Length);
                }

                JArray allFileAttributes = new JArray();
                string nextLink = "/bim360/docs/v1/projects/" + projectId + "/folders/" + folder["id"] + "/custom-attribute-definitions";
                Boolean getNextLink = true;
                int numberTimesFunctionCalled = 0;
                while (getNextLink)
                {
                    // At most 50 successful pages are read. nextUrl from pagination is followed as
                    // path and query through the shared client.
                    if (numberTimesFunctionCalled < 50) { //max api call of 50
                        if (RestHelper.GetWebRequest(apiRestClient, nextLink,
                            new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} }, out sResponse))
                    {
                            _logging.AddDebug("Custom attributes successfully located");
                            numberTimesFunctionCalled++;
                            var responseJson = JObject.Parse(sResponse);
                            if (responseJson["results"] != null)
                            {
                                // An empty results array ends paging.
                                if (((JArray)responseJson["results"]).Count > 0)
                                {
                                    foreach (JObject attributesJson in ((JArray)responseJson["results"]))
                                    {
                                        JObject attributes = new JObject();
                                        // Only the id, name and type of each definition are kept.
                                        attributes["id"] = attributesJson["id"].ToString();
                                        attributes["name"] = attributesJson["name"].ToString();
                                        attributes["type"] = attributesJson["type"].ToString();
                                        allFileAttributes.Add(attributes);
                                    }
                                }
                                else
                                {
                                    getNextLink = false; //breakout, no more results
                                }
                            }
                            else
                            {
                                getNextLink = false; //breakout
                            }

                            if (getNextLink)
                            {
                                if (responseJson["pagination"] != null && responseJson["pagination"]["nextUrl"] != null)
                                {
                                    try
                                    {
                                        Uri nextLinkUrl = new Uri(responseJson["pagination"]["nextUrl"].ToString());
                                        nextLink = nextLinkUrl.PathAndQuery;
                                    }
                                    catch (Exception ex)
                                    {
                                        _logging.Add("Error generating next link URL: " + ex.Message,true);
                                        getNextLink = false;
                                    }
                                }
                                else
                                {
                                    _logging.Add("Retrieved all custom attributes");
                                    getNextLink = false;
                                }
                            }
                            else
                            {
                                _logging.Add("Retrieved all custom attributes");
                            }
                    }
                    else
                    {
                        //if one batch failed, there will be no attributes - abort
                        _logging.Add("Custom attributes could not be located: " + sResponse, true);
                        // A failed page stops paging. Definitions from earlier pages are still
                        // returned.
                        getNextLink = false;
                    }
                    }
                    else
                    {
                        //reached the maximum configured pages
                        getNextLink = false; //breakout
                    }
                }

                // The counter counts successful pages only.
                _logging.Add(numberTimesFunctionCalled.ToString() + " pages of attributes retrieved");

                return allFileAttributes;
            }
            catch (Exception ex)
            {
                _logging.Add("Error retrieving custom attributes: " + ex.Message, true);
            }

            return null;
        }

        /// <summary>
        /// Updates a specific set of custom attributes to a file based on the version's id
        /// The attributes parameter must follow this format:
        /// [
        ///     {
        ///         "name": "My new attribute",
        ///         "type": "string",
        ///         "value": "new attribute value"
        ///     }
        /// ]
        /// https://forge.autodesk.com/en/docs/bim360/v1/reference/http/projects-project_id-versions-version_id-custom-attributes-batch-update-POST/#response
        /// in the body
        /// </summary>
        public bool UpdateCustomAttributes(JObject hub, JObject project, JObject folder, JObject file, JArray customAttributes)
        {
            try
            {
                // Without a versionId nothing is sent, and true is returned so that the caller
                // does not treat it as a failure.
                if (file["versionId"] != null) { 
                    var projectId = project["id"].ToString();
                    if (projectId.StartsWith("b.", StringComparison.OrdinalIgnoreCase))
                    {
                        projectId = projectId.Substring("b.".Length);
                    }
                    string sResponse = string.Empty;
                    // versionId is URL-encoded because it goes into a path segment.
                    // customAttributes is passed as the body object in the shape described in the
                    // summary.
                    if (RestHelper.PostWebRequest(apiRestClient,
                            "/bim360/docs/v1/projects/" + projectId + "/versions/" + HttpUtility.UrlEncode(file["versionId"].ToString()) + "/custom-attributes:batch-update",
                            new Dictionary<string, string>() { { "Authorization", "Bearer " + _oauthToken.AuthToken} },
                            out sResponse,
                            new List<Parameter> { new Parameter("application/json", customAttributes, ParameterType.RequestBody, true) }))
                    {
                        _logging.Add($"{customAttributes.Count} Custom Attributes successfully updated for " + file["filename"]?.ToString(), true);
                        return true;
                    }
                    else
                    {
                        // A rejected request logs and falls through to return false.
                        _logging.Add("Custom attributes could not be updated: " + sResponse, true);
                    }
                }
                else
                {
                    _logging.Add("Custom Attribute Update: Unable to find a file version to update: " + file, true);
                    return true; //older versions due to retaining the id, so TaskAction won't tell critical failure, won't hurt anything
                }
            }
            catch (Exception ex)
            {
                _logging.Add("Error updating custom attributes for " + file["filename"]?.ToString()+ " / " +file["versionId"]?.ToString() + ": " + ex.Message, true);
                // The exception is logged with the file's name and version, then rethrown
                // unchanged.
                throw;
            }
            return false;
        }

        /// <summary>
        /// This gets the custom attribute metadata definitions for the specified naming standards folder
        /// This uses the V1 version of the API
        /// https://forge.autodesk.com/en/docs/bim360/v1/developers_guide/aconex_integration/#get-naming-standards
        /// </summary>
        /// <param name="projectId">Id of the Project to query</param>
        /// <param name="namingStandardId">Id of the naming standards folder to query</param>
        /// <returns>NamingStandardsMetadata object that contains the file metadata to submit to Aconex</returns>
        public NamingStandardsMetadata GetNamingStandardAttributeDefinitions(string projectId, string namingStandardId)
        {
            var headers = new Dictionary<string, String>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);

            string sResponse;
            // Replace strips b. so the path uses the bare project id. This GetWebRequest overload
            // takes an extra dictionary, which is passed empty.
            if (RestHelper.GetWebRequest(apiRestClient, $"/bim360/docs/v1/projects/{projectId.Replace("b.","")}/naming-standards/{namingStandardId}", headers,
                    new Dictionary<string, String>(), out sResponse))
            {
                // The body is mapped straight onto NamingStandardsMetadata. Nothing here catches a
                // body that does not fit, so that exception reaches the caller.
                return JsonConvert.DeserializeObject<NamingStandardsMetadata>(sResponse);
            }
            else
            {
                _logging.Add(
                    $"Getting Custom Attribute Definitions for BIM360 item {namingStandardId} returned error: ",true);
                // On a failed request, null is returned after logging.
                return null;
            }
        }
        #endregion
    }
}
