/*
 * Uploads a task's output files into a Box folder through the Box REST API, using an OAuth token
 * that the task configuration supplies. Execute and TestConfiguration both call GetConfiguration
 * first to fill _folder, then validate or refresh the token and call AddAuthenticationHeader,
 * because every request helper sends the shared _headers dictionary. GetParentFolderId turns
 * _folder into a Box folder id. A plain path is resolved by a folder search and, if allowed, by
 * creating the missing folders; a URL is resolved by reading the id out of its path. Each file is
 * first posted as new content, and when Box reports a name conflict the file is uploaded again as
 * a new version of the existing item.
 */
using System.Diagnostics;
using System.Net;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TaskActionAPI;


namespace TaskActions
{
    /// <summary>
    /// Fields set by one call, such as _folder, _headers and _logging, stay on the instance and are
    /// read by later calls, so the configuration and token steps must run before any lookup or
    /// upload.
    /// </summary>
    public class BoxUploadAction : ITaskActionProcessor
    {
        private Logging _logging;
        private bool? _useSSL;
        /// <summary>
        /// Holds the normalized target folder from GetConfiguration; Execute then replaces its
        /// bracket keywords, and GetParentFolderId reads it.
        /// </summary>
        private string _folder;

        public string GetName()
        {
            return "Box Upload";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            //handling uploads synchronously for now
            return false;
        }

        public bool TestBeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Returns who authenticated the Box token for the current project, or an empty string when
        /// no token exists.
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            var token = actionConfig.GetToken("Box", actionConfig.CurrentProjectId);
            
            if (token != null)
            {
                return token.AuthenticatedBy;
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs its checks in a fixed order and returns at the first failure. A failed folder
        /// lookup at the end still returns true, with the reason added to the message.
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            GetConfiguration(action);
            
            if (string.IsNullOrEmpty(_folder))
            {
                message = "You must specify a folder.";
                return false;
            }

            // A '[' marks keywords that only Execute can fill in from task data, so the real
            // folder cannot be looked up yet.
            if (_folder.Contains('['))
            {
                message = "Because the folder contains dynamic entries, we cannot check it now.";
                return true;
            }
            
            var token = action.GetToken("Box", action.CurrentProjectId);
            
            if (token == null)
            {
                message = "You must authenticate Dalrafen with Box.";
                return false;
            }

            
            var sb = new StringBuilder();
            sb.AppendLine("Checking Box Authenticated by " + token.AuthenticatedBy);

            // An invalid token fails the test at once, before any refresh is tried.
            if (token.IsInvalid)
            {
                sb.AppendLine("Your Box access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
                message = sb.ToString();
                return false;
            }

            // Gets a fresh token when the current one expires within ten minutes; a null result
            // means no usable token was returned.
            token = ValidationOauthToken(action, token, action.CurrentProjectId);

            if(token == null)
            {
                sb.AppendLine("Unable to access Box, try reauthenticating.");
                message = sb.ToString();
                return false;
            }

            sb.AppendLine("A valid configuration is available");
            sb.AppendLine($"Note: currrent Box Token will expire: {token.Expires.ToLocalTime().ToString()} (server local time)");

            // Must run before CanListRootFolder and GetParentFolderId, since both send the
            // Authorization header held in _headers.
            AddAuthenticationHeader(token);
            
            string responseContent = string.Empty;
            // Listing at most one item of the root folder (id 0) proves that the token can reach
            // the API at all.
            if (!CanListRootFolder(action, token, out responseContent))
            {
                sb.AppendLine("Unable to access Box, try reauthenticating. (" + responseContent + ")");
                message = sb.ToString();
                return false;
            }

            string outputMessage;

            // Passing false makes the test look the folder up only, so checking the configuration
            // never creates folders in Box.
            var folderId = GetParentFolderId(false, out outputMessage);

            if (!string.IsNullOrEmpty(folderId))
            {
                sb.AppendLine("Successfully accessed folder: " + _folder);
            }
            else
            {
                sb.AppendLine(outputMessage ?? "");
            }
            
            message = sb.ToString();
            return true;
        }

        /// <summary>
        /// Each file is handled in its own try block, so one failed file does not stop the rest;
        /// any failure sets success to false and the message switches to the counts form.
        /// </summary>
        public bool Execute(TaskActionConfig action, global::TaskActionAPI.Task t, out string message)
        {
            var token = action.GetToken("Box", t.ProjectId);

            if (token != null)
            {
                var success = true;

                GetConfiguration(action);

                // Keywords are filled from the task, e.g. "Reports/[Project]" for project "Alpha"
                // becomes "Reports/Alpha"; [Date] becomes the local date as eight digits, year,
                // month, day.
                if (_folder.Contains('['))
                {
                    _folder = ActionUtilities.ReplaceKeyword(_folder, "[Project]", t.ProjectName);
                    _folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectId]", t.ProjectId);
                    _folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectFolder]", t.ProjectWorkingFolder);
                    _folder = ActionUtilities.ReplaceKeyword(_folder, "[Server]", t.Server);
                    _folder = ActionUtilities.ReplaceKeyword(_folder, "[Date]", DateTime.Now.ToString("yyyyMMdd"));
                    _folder = ActionUtilities.ReplaceCustomDate(_folder, t.AddToLog);
                    _folder = ActionUtilities.ReplaceProjectSubstring(_folder, t.ProjectName, t.AddToLog);
                }

                var uploadedFileCount = 0;
                var errorCount = 0;
                var uploadedCount = 0;

                var isFirstFile = true;
                
                // With no output files the loop does not run, so success stays true and the
                // message reports 0 files.
                foreach (var filePath in t.OutputFiles)
                {
                    try
                    {
                        // Counted before anything can throw, so this is the number of attempts,
                        // not of successes.
                        uploadedFileCount++;
                        var fileName = Path.GetFileName(filePath);
                        var targetFilePath = _folder + "/" + fileName;

                        // The token is checked again before each file because uploads can run
                        // long; a null token returns at once and skips the remaining files.
                        token = ValidationOauthToken(action, token, t.ProjectId);

                        if(token == null)
                        {
                            message = "Box authentication token could not be refeshed";
                            return false;
                        }

                        AddAuthenticationHeader(token);
                        
                        // Resolved once per file with folder creation allowed; the out message
                        // written here is replaced by the final summary at the end.
                        var parentId = GetParentFolderId(true, out message, t);
                        
                        // Only the first file writes the log entry that links to the target
                        // folder's id.
                        if (isFirstFile)
                        {
                            _logging = new Logging(t, GetName());
                            _logging.Add($"Delivering file(s) to =><a href=\"https://app.box.com/folder/{parentId}\" target=\"_blank\"  rel=\"noopener noreferrer\">Box</a>", true);
                            
                            isFirstFile = false;
                        }
                        
                        // These become the multipart form fields sent next to the file content.
                        var parameters = new Dictionary<string, object>();
                        parameters.Add("name", fileName);
                        parameters.Add("parent_id", parentId);

                        t.AddToLog($"Starting upload of {targetFilePath} to folder ID {parentId}");

                        var responseContent = string.Empty;
                        JObject joResponse = null;

                        // Up to three attempts with a 500 ms pause after each failure. Both a
                        // parsed reply and an unparsable one leave the loop, and an unparsable
                        // reply leaves joResponse null, which leads to the exception below.
                        for (int retries = 0; retries < 3; retries++)
                        {
                            if (PostFileWebRequest("/api/2.0/files/content", _headers, parameters, fileName, filePath, out responseContent))
                            {
                                try
                                {
                                    joResponse = JObject.Parse(responseContent);
                                    break;
                                }
                                catch (Exception)
                                {
                                    t.AddToLog($"Failure {retries}: Unable to parse post file response for upload of {targetFilePath}: {responseContent}");
                                    break;
                                }
                            }

                            t.AddToLog($"Failure {retries}: Unable to upload file to box: {targetFilePath}");
                            System.Threading.Thread.Sleep(500);
                        }

                        if (joResponse != null)
                        {
                            // ExecuteRequest counts HTTP 409 as success, so a name clash arrives
                            // here as a parsed body whose code is item_name_in_use.
                            if (joResponse["code"] != null && ((string)joResponse["code"]).ToLower() == "item_name_in_use")
                            {
                                //it already exists, try to get the file ID and uploading a new version
                                string fileId = string.Empty;
                                bool versionUploaded = false;

                                try
                                {
                                    // If the conflict details are missing, SelectToken yields null
                                    // and ToString throws, which the catch below turns into a
                                    // parse error.
                                    fileId = joResponse.SelectToken("context_info.conflicts.id")
                                        .ToString();

                                    //file ID found, update the file
                                    if (!string.IsNullOrEmpty(fileId))
                                    {

                                        t.AddToLog(
                                            $"A existing file version found and so uploading a new version for file the file with ID {fileId}");

                                        for (int retries = 0; retries < 3; retries++)
                                        {
                                            // Posts the same file to the existing file's content
                                            // endpoint, which uploads a new version, again up to
                                            // three times with 500 ms pauses.
                                            if (PostFileWebRequest($"/api/2.0/files/{fileId}/content", _headers,
                                                parameters, fileName, filePath, out responseContent))
                                            {
                                                //upload file operation success
                                                versionUploaded = true;
                                                break;
                                            }

                                            t.AddToLog($"Failure {retries}: Unable to overwrite file in box: {targetFilePath}");
                                            System.Threading.Thread.Sleep(500);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    throw new Exception("Unable to parse file ID for uploaded file");
                                }

                                // Reached only when no exception was thrown; an empty id or a
                                // failed version upload still fails this file.
                                if (string.IsNullOrEmpty(fileId))
                                {
                                    throw new Exception("Unable to find existing file ID for upload of " + targetFilePath);
                                }

                                if (!versionUploaded)
                                {
                                    throw new Exception($"Unable to upload new version of '{targetFilePath}': {responseContent}");
                                }
                            }
                        }
                        else
                        {
                            throw new Exception($"Unable to post file '{targetFilePath}': {responseContent}" );
                        }

                        t.AddToLog($"Upload of file: {filePath} to {_folder} complete");
                        uploadedCount++;
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        success = false;
                        t.AddToLog($"Unable to upload file: {filePath} to {_folder} Exception: {ex.GetType().Name}: {ex.Message}");
                    }
                }

                // When success holds, every attempt succeeded, so the attempt count equals the
                // upload count.
                if (success)
                {
                    message = uploadedFileCount.ToString() + " File(s) successfully uploaded to folder: " + _folder;
                }
                else
                {
                    message = $"{uploadedFileCount} File(s) attempted to upload: {uploadedCount} successful, {errorCount} errors.";
                }

                return success;
            }
            else
            {
                message = "Box authentication not activated";
                return false;
            }
        }

        /// <summary>
        /// The action exposes no extra methods, so any name throws.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            //no specific methods
            throw new Exception("Unable to retrieve action method: " + methodName);
        }
        
        /// <summary>
        /// Reads targetFolder, turns backslashes into slashes and trims slashes and spaces from
        /// both ends, e.g. " \Reports\Daily\ " becomes "Reports/Daily". Any exception is swallowed,
        /// so _folder keeps whatever value it held at that point.
        /// </summary>
        void GetConfiguration(TaskActionConfig config)
        {
            try
            {
                _folder = ActionUtilities.GetParam(config, "targetFolder");
                _folder = _folder.Replace('\\', '/');
                _folder = _folder.Trim('/', ' ');
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// An empty folder means the root, id "0". Otherwise the folder is classified: relative
        /// paths go to getFolderByPath, and URLs have their id read by getFolderByURL. Failures
        /// come back as an empty id, with the reason in message.
        /// </summary>
        private string GetParentFolderId(bool generateFolderIfMissing, out string message, global::TaskActionAPI.Task t = null)
        {
            if (_folder.Length > 0)
            {
                BoxTargetType? targetType = null;
                
                try
                {
                    targetType = GetTargetType(_folder);
                }
                catch (Exception ex)
                {
                    message = ex.ToString();
                    return string.Empty;
                }

                if (targetType != null)
                {
                    if (targetType == BoxTargetType.Relative)
                    {
                        // The null-conditional call lets TestConfiguration use this method without
                        // a task, and then nothing is logged.
                        t?.AddToLog(_folder + " is determined to be a relative path");
                        
                        message = string.Empty;

                        try
                        {
                            return getFolderByPath(_folder, generateFolderIfMissing);
                        }
                        catch (Exception ex)
                        {
                            message = ex.Message;
                            
                            return string.Empty;
                        }
                    }
                    
                    t?.AddToLog(_folder + " is determined to be a URL");

                    message = string.Empty;
                    
                    //in a link, try to get it via the URL
                    return getFolderByURL(_folder, targetType.Value);
                }

                message = "Unable to determine target type";
                return string.Empty;
            }

            message = string.Empty;
            return "0";
        }

        /// <summary>
        /// Walks the path one segment at a time, creating each folder under parentId or reusing the
        /// one that already exists, then recursing with the rest. For example, "/A/B" from "0" gets
        /// A's id and then B's id under A, and returns B's id. An empty path returns parentId
        /// unchanged.
        /// </summary>
        private string GetFolderId(string parentId, string path)
        {
            string[] pathParts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (pathParts.Length > 0)
            {
                string folderName = pathParts[0];
                string[] remainder = pathParts.Skip(1).ToArray();
                string responseContent = string.Empty;

                // Creation may fail because of a name clash; that 409 reply still counts as
                // success, and its body carries the existing folder's id.
                bool createSuccess = PostWebRequest("/2.0/folders", _headers, new { name = folderName, parent = new { id = parentId } }, out responseContent);


                JObject joResponse = null;
                try
                {
                    joResponse = JObject.Parse(responseContent);
                }
                catch (Exception)
                {
                    throw new Exception("Unable to parse post file response for upload of " + folderName);
                }


                string _folderid = string.Empty;
                try
                {
                    // A reply with a top-level id is taken as the folder just created; otherwise
                    // the id of the first conflicting item is used.
                    if (createSuccess && joResponse["id"] != null)
                    {
                        _folderid = joResponse.SelectToken("id")
                            .ToString();
                    }
                    else
                    {
                        _folderid = joResponse.SelectToken("context_info.conflicts[0].id")
                            .ToString();
                    }
                }
                catch (Exception)
                {
                    throw new Exception("Unable parse folder ID of " + path);
                }


                if (string.IsNullOrEmpty(_folderid))
                {
                    throw new Exception("Unable find folder ID of " + _folderid);
                }

                return GetFolderId(_folderid, string.Join("/", remainder));
            }

            return parentId;

        }

        /// <summary>
        /// Any text that does not start with "http" (ignoring case) is treated as a relative path.
        /// For URLs, the first path segment decides: "files" gives FreeURL, "folder" gives
        /// SubscriptionURL, and anything else throws.
        /// </summary>
        BoxTargetType GetTargetType(string folderPath)
        {
            //if the link is complicated we cannot derrive the foldeId, call the API
            if (folderPath.ToLower().StartsWith("http"))
            {
                //user shared link urls are https://xxx.app.box.com/folder/111111111?s=xxxxx

                //enterprise folder URLs look like this https://xxx.app.box.com/files/0/f/111111/Content_Demo
                Uri source = null;
                try
                {
                    source = new Uri(folderPath);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                if (source != null)
                {
                    string[] parts = source.AbsolutePath.Trim('/', ' ').Split('/');
                    
                    if (parts.Length > 0)
                    {
                        switch (parts[0].Trim().ToLower())
                        {
                            case "files":
                                return BoxTargetType.FreeURL;
                            case "folder":
                                return BoxTargetType.SubscriptionURL;
                            default:
                                throw new Exception(
                                    $"Unable to determine link type from '{folderPath}'");
                        }
                    }

                    throw new Exception($"Unable to parse target path location from '{folderPath}'");
                }
            }

            return BoxTargetType.Relative;
        }

        /// <summary>
        /// AbsolutePath starts with "/", so the split's first element is empty.
        /// "/files/0/f/456/Name" gives six parts, and FreeURL takes parts[4], "456"; "/folder/123"
        /// takes the last part, "123".
        /// </summary>
        string getFolderByURL(string folderPath, BoxTargetType boxTargetType)
        {
            //user shared link urls are https://xxx.app.box.com/folder/111111111?s=xxxxx

            //enterprise folder URLs look like this https://xxx.app.box.com/files/0/f/111111/Content_Demo
            Uri source = new Uri(folderPath);
            string[] parts = source.AbsolutePath.Split('/');

            if (boxTargetType == BoxTargetType.FreeURL)
            {
                return parts[parts.Length - 2];
            }

            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Searches folders by the last path segment. For each hit it rebuilds the full path from
        /// path_collection, skipping the root, adds the hit's name and compares it to folderPath
        /// ignoring case. For example, "Reports/Daily" becomes "/Reports/Daily", which matches a
        /// "Daily" hit whose ancestors are the root and "Reports".
        /// </summary>
        string getFolderByPath(string folderPath, bool generateFolderIfMissing)
        {
            string[] pathParts = folderPath.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

            if (pathParts.Length == 1 && string.IsNullOrEmpty(pathParts[0]))
            {
                return "0"; //root level
            }

            // A leading slash is added because the paths rebuilt from search results always start
            // with one.
            if (!folderPath.StartsWith("/"))
            {
                folderPath = "/" + folderPath;
            }

            //if the path ends in / then remove it
            folderPath = folderPath.TrimEnd('/');


            Trace.WriteLine("Searching for folder: " + folderPath);

            var fileName = pathParts.Last();
            string responseContent = "";

            Dictionary<string, string> urlParameters = new Dictionary<string, string>(){{"query", fileName},{"type","folder"}};

            if (GetWebRequest("/2.0/search", _headers, urlParameters, out responseContent))
            {
                JObject searchResponse = JObject.Parse(responseContent);
                JToken tokenCount = searchResponse.SelectToken("total_count");

                // A missing or zero total_count means no candidates, so the folder is created or
                // an error is thrown right away.
                if (tokenCount == null || tokenCount.ToString() == "0")
                {
                    Trace.WriteLine("Did not find search result for " + fileName + ": " +
                                    (tokenCount == null ? null : tokenCount.ToString()));
                    
                    if (generateFolderIfMissing)
                    {
                        // Creates from the root; segments that already exist are reused through
                        // the conflict reply, so a partly existing path is fine.
                        return GetFolderId("0", folderPath);
                    }

                    throw new Exception("Unable to find the selected folder");
                }

                Trace.WriteLine(
                    "Found " + (tokenCount == null ? null : tokenCount.ToString()) + " potential matches.");

                //Iterate through results potentially matching the relative path

                foreach (var item in searchResponse["entries"] as JArray)
                {
                    var entries = (item["path_collection"] as JObject)["entries"] as JArray;

                    StringBuilder folders = new StringBuilder();

                    for (int z = 0; z < entries.Count; z++)
                    {
                        var id = entries[z]["id"];

                        // The root folder (id "0") is left out, so rebuilt paths start with its
                        // first child.
                        if (id != null && !id.ToString().Equals("0"))
                        {
                            folders.Append("/");
                            var name = entries[z]["name"];
                            folders.Append(name.ToString());
                        }
                    }

                    // Trailing slashes are trimmed before joining, so the ancestor path and the
                    // item name are joined by exactly one slash.
                    if (string.Concat((folders.ToString().TrimEnd('/') + "/" + item["name"]?.ToString()).ToString())
                        .ToUpper() == folderPath.ToUpper())
                    {
                        //found the request folder
                        string pathId = item["id"].ToString();

                        Trace.WriteLine("Found id for " + folderPath + "  = " + pathId);

                        return pathId;
                    }
                }

                // Hits with the right name but under a different parent do not count, so in that
                // case the path is created, or the lookup fails.
                if (generateFolderIfMissing)
                {
                    return GetFolderId("0", folderPath);
                }

                throw new Exception("Unable to find the selected folder: " + folderPath);
            }

            //request error, cannot determine the pathId
            throw new Exception("Unable to search for selected folder: " + folderPath);
        }

        
        /// <summary>
        /// Expires is compared with the current UTC time plus ten minutes, so a token that will
        /// expire soon is replaced before a long request. The replacement can be null, which
        /// callers treat as failure.
        /// </summary>
        private Token ValidationOauthToken(TaskActionConfig action, Token oauthToken, string projectId)
        {
            if (oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                //get a fresh token
                oauthToken = action.GetToken("box", action.CurrentProjectId);
            }

            return oauthToken;
        }
        
        /// <summary>
        /// Sets or overwrites the bearer header in the shared dictionary, so a refreshed token
        /// takes effect for every later request.
        /// </summary>
        void AddAuthenticationHeader(Token oauthToken)
        {
            if (!_headers.ContainsKey("Authorization"))
            {
                _headers.Add("Authorization", "Bearer " + oauthToken.AuthToken);
            }
            else
            {
                _headers["Authorization"] = "Bearer " + oauthToken.AuthToken;
            }
        }
        
        /// <summary>
        /// The query asks for one item at offset zero, which keeps the probe as small as possible.
        /// </summary>
        private bool CanListRootFolder(TaskActionConfig action, Token token, out string listResponse)
        {   
           return GetWebRequest("/2.0/folders/0/items?limit=1&offset=0", _headers, out listResponse);
        }

        //http call to box
        bool GetWebRequest(string url, IDictionary<string, string> headers, out string responseContent)
        {
            //make the http request and add the required headers
            RestSharp.RestRequest req = new RestSharp.RestRequest(url, Method.GET);

            // Both timeouts use _requestTimeout, which is in milliseconds.
            req.ReadWriteTimeout = _requestTimeout;
            req.Timeout = _requestTimeout;

            foreach (string key in headers.Keys)
            {
                req.AddHeader(key, headers[key]);
            }

            return ExecuteRequest(apiRestClient, req, out responseContent);
        }
        
        /// <summary>
        /// Same as the overload above, but adds each entry of parms as a URL query parameter, as
        /// the folder search needs.
        /// </summary>
        bool GetWebRequest(string url, IDictionary<string, string> headers, IDictionary<string, string> parms, out string responseContent)
        {
            //make the http request and add the required headers
            RestSharp.RestRequest req = new RestSharp.RestRequest(url, Method.GET);

            req.ReadWriteTimeout = _requestTimeout;
            req.Timeout = _requestTimeout;

            foreach (string key in headers.Keys)
            {
                req.AddHeader(key, headers[key]);
            }

            foreach (var parm in parms)
            {
                req.AddQueryParameter(parm.Key, parm.Value);
            }
            
            return ExecuteRequest(apiRestClient, req, out responseContent);
        }
        
        /// <summary>
        /// The object is serialized as a JSON body; GetFolderId passes a name and a nested parent
        /// id.
        /// </summary>
        bool PostWebRequest(string url, IDictionary<string, string> headers, object parameters, out string responseContent)
        {
            //make the http request and add the required headers
            RestSharp.RestRequest req = new RestSharp.RestRequest(url, Method.POST);
            
            req.ReadWriteTimeout = _requestTimeout;
            req.Timeout = _requestTimeout;
            
            req.RequestFormat = DataFormat.Json;

            foreach (string key in headers.Keys)
            {
                req.AddHeader(key, headers[key]);
            }
            
            req.AddBody(parameters);

            return ExecuteRequest(apiRestClient, req, out responseContent);
        }
        
        /// <summary>
        /// Builds a multipart form: the fields from parameters, then the file read from filePath.
        /// It is sent through uploadRestClient rather than the API client.
        /// </summary>
        bool PostFileWebRequest(string url, IDictionary<string, string> headers, IDictionary<string, object> parameters, string fileName, string filePath, out string responseContent)
        {
            //make the http request and add the required headers
            RestSharp.RestRequest req = new RestSharp.RestRequest(url, Method.POST);

            req.ReadWriteTimeout = _requestTimeout;
            req.Timeout = _requestTimeout;

            req.AddHeader("Content-Type", "multipart/form-data");

            foreach (string key in headers.Keys)
            {
                req.AddHeader(key, headers[key]);
            }

            foreach (string parm in parameters.Keys)
            {   
                req.AddParameter(parm, parameters[parm]);
            }

            // The file part is named after the file, and its content comes from the path on disk.
            req.AddFile(fileName, filePath);

            return ExecuteRequest(uploadRestClient, req, out responseContent);
        }

        /// <summary>
        /// Callers get the raw body on 200, 201 or 409, so they must inspect it to tell a conflict
        /// from a success. Any other status yields false, with the resource, status, error and body
        /// joined into responseContent for logs and messages.
        /// </summary>
        bool ExecuteRequest(RestSharp.RestClient restClient, RestSharp.RestRequest restRequest, out string responseContent)
        {
            IRestResponse response = restClient.Execute(restRequest);

            //treat Created, OK and Conflict as success
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.Conflict)
            {
                responseContent = response.Content;
                return true;
            }
            else
            {
                responseContent = "Unable to execute the request: " + restRequest.Resource + " (" + response.StatusCode.ToString() + "): " + response.ErrorMessage + " " + response.Content;
                
                return false;
            }
            
        }
        
        RestClient authRestClient = new RestClient("https://auth.vendor.example");
        /// <summary>
        /// Search, folder and listing calls go through apiRestClient, and file content posts go
        /// through uploadRestClient.
        /// </summary>
        RestClient apiRestClient = new RestClient("https://api.box.com");
        RestClient uploadRestClient = new RestClient("https://upload.box.com");

        string _server = Environment.MachineName;
        /// <summary>
        /// 1800000 ms is 30 minutes, applied to every request.
        /// </summary>
        int _requestTimeout = 1800000;
        /// <summary>
        /// Shared by all request helpers; it holds the Authorization header set by
        /// AddAuthenticationHeader.
        /// </summary>
        Dictionary<string, string> _headers = new Dictionary<string, string>();
    }
}
