using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using log4net;
using Newtonsoft.Json.Linq;
using RestSharp;
using TaskActionAPI;
using System.Net;

namespace TaskActions
{
    /// <summary>
    /// Task step that copies a task's output files into one cloud drive folder. It also serves
    /// folder listings for the folder picker through ExecuteMethod. Uploads depend on Initialize
    /// having set _folderId and _oauthToken for the current run.
    /// </summary>
    public class GoogleDriveUploadAction : ITaskActionProcessor
    {
        private readonly int _requestTimeout = 1800000;
        private readonly RestClient _googleAPIClient = new RestClient("https://www.googleapis.com");

        private Token _oauthToken;
        private string _folderId;
        /// <summary>
        /// Size limit in bytes, used two ways. Files above it go through the resumable path, and it
        /// is also the largest chunk sent per request. For example, a 10,000,000 byte file goes up
        /// as 4,000,000 + 4,000,000 + 2,000,000.
        /// </summary>
        private const int MAX_CHUNK = 4000000;
        private Logging _logging;
        private StringBuilder _logBuilder;

        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Test the action before Execute is called.
        /// </summary>
        /// <returns>Returns true to continue</returns>
        public bool TestBeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Gets the unique internal name for this action
        /// </summary>
        /// <returns>"Google Drive Upload"</returns>
        public String GetName()
        {
            return "Google Drive Upload";
        }

        /// <summary>
        /// Gets the displayed name to represent this action
        /// </summary>
        /// <returns>String of this task's display name</returns>
        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Gets an indication as to whether or not this action is sync which means it doesn't get logged as a Task
        /// </summary>
        /// <param name="actionConfig"></param>
        /// <returns>This returns False, as this action can be a Task and will be logged.</returns>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// Gets the OAuth login Provider used for this action
        /// </summary>
        /// <returns>The email address of the authorized OAuth provider if Verified, otherwise ""</returns>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            // Caches the token in the field as well, so later calls on this instance use whatever
            // was fetched last.
            _oauthToken = actionConfig.GetToken("GoogleDrive", actionConfig.CurrentProjectId);

            return (_oauthToken != null) ? _oauthToken.AuthenticatedBy : string.Empty;
        }

        /// <summary>
        /// This method is different from "execute" in that it's extensible, allowing each subclass to define their own
        /// callable methods. This allows a single action to perform different operations than just the standard
        /// "execute" method. An example of this would be a method "Task.GetExportRecords" to execute an API call to
        /// retrieve a list of data to return to the caller. This method can then be called to test, without executing
        /// the entire task. When this method supported by the sub class, it needs to be listed in supportedMethdods()
        /// </summary>
        /// <param name="actionConfig">Configuration to run the task action</param>
        /// <param name="methodName">The method to execute.</param>
        /// <param name="logout">Output parameter for log information</param>
        /// <returns></returns>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string logout)
        {
            _logBuilder = new StringBuilder();

            _oauthToken = actionConfig.GetToken("GoogleDrive", actionConfig.CurrentProjectId);

            if (_oauthToken == null)
            {
                throw new Exception("A Google Drive token is not available.");
            }

            log("Checking Google Drive Authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                throw new Exception("Your Google Drive access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
            }

            // Fetches the token again if it expires within ten minutes. The fetch can yield null,
            // which is why the null check is repeated below.
            ValidationOauthToken(actionConfig);

            if (_oauthToken == null)
            {
                throw new Exception("Unable to refresh Google Drive access, try reauthenticating.");
            }

            // Method names are trimmed and compared case-insensitively, so " GetFolders" and
            // "getfolders" reach the same branch.
            switch (methodName.Trim().ToLower())
            {
                case "getchildfolder":
                    {
                        //Get selected Google Drive Folder ID
                        log("Retrieving child folder from Google Drive", true);
                        string selectedFolderId = GetConfiguration(actionConfig);
                        if (!string.IsNullOrEmpty(selectedFolderId))
                        {
                            //Get Root Drive Folder ID
                            string rootFolderId = GetRootFolderId(_logBuilder);
                            //Get a list of Drive Folders
                            if (!string.IsNullOrEmpty(rootFolderId))
                            {
                                log("Retrieving folders from Google Drive", true);
                                JArray folders = GetChildFolders(_logBuilder, rootFolderId);

                                // Walks from the selected folder up to the top of its parent
                                // chain. The result is nested with the outermost ancestor first,
                                // e.g. Root{child: A{child: B}}.
                                JObject selectedFolder = GetParentFolderStructure(_logBuilder, selectedFolderId);
                                if (selectedFolder != null)
                                {
                                    // Skips the root level. What remains is the top-level folder
                                    // that should also appear in the root listing above.
                                    selectedFolder = (JObject)selectedFolder["child"];
                                    if(selectedFolder != null)
                                    {
                                        //Addint a shard directory as a "child" so the selection is available per structure
                                        //This is an workaroun for the UI selector
                                        string selectedFolderUpdateId = selectedFolder["id"].ToString();
                                        // Hangs the rest of the selected path under the matching
                                        // top-level entry, so the picker can open down to the
                                        // saved selection. If no entry matches, the listing is
                                        // returned unchanged.
                                        foreach (JObject folder in folders)
                                        {
                                            if (folder["id"].ToString().Equals(selectedFolderUpdateId, StringComparison.OrdinalIgnoreCase))
                                            {
                                                folder["child"] = selectedFolder["child"];
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        log("Unable to retrieve any child folders to the drive", true);
                                    }
                                }
                                else
                                {
                                    log("Unable to retrieve folder structure", true);
                                }
                                logout = _logBuilder.ToString();
                                return folders.ToString();
                            }
                            else
                            {
                                log("Unable to retrieve the Google Drive folder id.", true);
                                logout = _logBuilder.ToString();
                                return string.Empty;
                            }
                        }
                        else
                        {
                            log("Unable to retrieve the selected folder id.", true);
                            logout = _logBuilder.ToString();
                            return string.Empty;
                        }
                    }
                case "getfolder":
                    //Get configuration folder ID
                    log("Retrieving folder from Google Drive", true);
                    string folderId = GetConfiguration(actionConfig);
                    JObject folder2 = GetFolderDetails(_logBuilder, folderId);
                    logout = _logBuilder.ToString();
                    return folder2.ToString();
                case "getfolders":
                    {
                        //Get configuration folder ID
                        string folderId2 = GetConfiguration(actionConfig);

                        // With no configured folder, the listing starts at the drive root.
                        if (string.IsNullOrEmpty(folderId2))
                        {
                            //Look for the root
                            log("Parent folder ID not located. Attempting to find the root", true);
                            folderId2 = GetRootFolderId(_logBuilder);
                            log("Root folder ID located: " + folderId2, true);
                        }

                        // Empty string is returned both when no folder id can be found and when
                        // the listing fails. Callers cannot tell these cases apart from the return
                        // value alone.
                        if (!string.IsNullOrEmpty(folderId2))
                        {
                            log("Retrieving folders from from Google Drive", true);
                            JArray folders = GetChildFolders(_logBuilder, folderId2);
                            if (folders != null)
                            {
                                logout = _logBuilder.ToString();
                                return folders.ToString();
                            }
                            else
                            {
                                log("Folders could not be retrieved from Google Drive", true);
                                logout = _logBuilder.ToString();
                                return string.Empty;
                            }
                        }
                        else
                        {
                            log("Unable to retrieve the Google Drive folder id.", true);
                            logout = _logBuilder.ToString();
                            return string.Empty;
                        }
                    }
                default:
                    throw new Exception("Unable to retrieve action method: " + methodName);
            }
        }

        /// <summary>
        /// Return whether or not the configuration is valid
        /// </summary>
        /// <param name="action">The action config of the task running</param>
        /// <param name="message">Return string to display to the user</param>
        /// <returns></returns>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            _logBuilder = new StringBuilder();
            // Uses the same checks as Execute, so a passing test means the folder was reachable
            // with the current token.
            bool response = Initialize(_logBuilder, action);
            message = _logBuilder.ToString();

            log(message, false);

            return response;
        }

        /// <summary>
        /// When the task is run and passes TestBeforeExecute, this method is invoked
        /// </summary>
        /// <param name="action">Configuration to run the task action</param>
        /// <param name="t">The calling task</param>
        /// <param name="message">Output parameter to record text to display to the user</param>
        /// <returns>True if the test passes, False if the test fails</returns>
        public bool Execute(TaskActionConfig action, Task t, out string message)
        {
            _logging = new Logging(t, GetName());
            _logBuilder = new StringBuilder();

            if (Initialize(_logBuilder, action))
            {
                string sharedFolderUrl = string.Empty;
                // folderPath only feeds the link shown in the task log here. The target folder
                // itself comes from Initialize via GetConfiguration.
                if (action.Parameters.ContainsKey("folderPath"))
                {
                    sharedFolderUrl = action.Parameters["folderPath"];
                }

                //Make sure the Output Directory exists and have files to upload
                if (!string.IsNullOrEmpty(sharedFolderUrl)
                    && Uri.TryCreate(sharedFolderUrl, UriKind.Absolute, out Uri sharedFolderUri)
                    && (sharedFolderUri.Scheme == Uri.UriSchemeHttps || sharedFolderUri.Scheme == Uri.UriSchemeHttp))
                {
                    _logging.Add("Delivering file(s) to =><a href=\"" + HttpUtility.HtmlAttributeEncode(sharedFolderUrl) + "\" target=\"_blank\"  rel=\"noopener noreferrer\">Google Drive</a>", true);
                }

                int cnt = 0, successCnt = 0;
                // Each file is uploaded on its own. A failure is logged and the loop moves on;
                // Execute returns false when any file fails, and the summary line gives the counts.
                foreach (string fileName in t.OutputFiles)
                {
                    //Get the Information on the file to upload
                    var fileInformation = new FileInfo(fileName);

                    try
                    {
                        //Upload the file: if it's greater than 4mb, use chunking
                        if (fileInformation.Length > MAX_CHUNK)
                        {
                            if (!UploadChunked(_logBuilder, fileInformation))
                            {
                                throw new SystemException("Unable to complete the upload");
                            }
                        }
                        else
                        {
                            UploadSimple(_logBuilder, fileInformation);
                        }

                        // cnt is incremented on both the success and failure paths, so each
                        // attempt gets its own position number.
                        log(string.Format("Uploaded: {0}/{1} - {2}", ++cnt, t.OutputFiles.Count, fileInformation.Name), true);
                        successCnt++;
                    }
                    catch (Exception e)
                    {
                        log(string.Format("Upload Failed: {0}/{1} - {2}", ++cnt, t.OutputFiles.Count, fileInformation.Name), true);
                        log("Error Uploading file: " + fileInformation.FullName + ": " + e.Message, true);
                    }
                }

                log(string.Format("Completed Google Drive Upload: {0}/{1} successfully uploaded", successCnt, t.OutputFiles.Count), true);
                message = _logBuilder.ToString();
                return successCnt == cnt;
            }
            else
            {
                message = _logBuilder.ToString();
                return false;
            }
        }

        /// <summary>
        /// Gets the Google Drive folder id from the task config
        /// </summary>
        /// <param name="config">The config (from the task) to read the drive name from.</param>
        /// <returns></returns>
        private string GetConfiguration(TaskActionConfig config)
        {
            // An explicit folderId takes precedence over anything in folderPath.
            if(config.Parameters.ContainsKey("folderId"))
            {
                try
                {
                    return config.Parameters["folderId"];
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else if (config.Parameters.ContainsKey("folderPath"))
            {
                try
                {
                    var uri = new Uri(config.Parameters["folderPath"]);

                    // Split the query string and take the value with an "id=" GET param
                    var query = uri.Query.Trim('?').Split('&');

                    foreach (var q in query)
                    {
                        if(q.StartsWith("id=", StringComparison.OrdinalIgnoreCase))
                        {
                            return q.Substring(3);
                        }
                    }

                    // Otherwise the last path segment is used: "/drive/folders/XYZ" gives "XYZ". A
                    // trailing slash yields an empty string, which Initialize rejects.
                    string[] segments = uri.AbsolutePath.Split('/');
                    if (segments.Length > 0)
                    {
                        return segments[segments.Length - 1];
                    }
                }
                catch (Exception e)
                {
                    return null;
                }
            }

            // Null means neither key is present. Callers treat null and empty the same way.
            return null;
        }

        /// <summary>
        /// Validates Google Drive configuration set for the task
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private bool Initialize(StringBuilder logger, TaskActionConfig action)
        {
            // _folderId set here is the upload target for every later upload call in this run.
            _folderId = GetConfiguration(action);

            if (string.IsNullOrEmpty(_folderId))
            {
                log("A valid configuration cannot be found.", true);
                return false;
            }

            if (string.IsNullOrEmpty(_folderId))
            {
                log("You must specify a shared folder.", true);
                return false;
            }

            _oauthToken = action.GetToken("GoogleDrive", action.CurrentProjectId);

            if (_oauthToken == null)
            {
                log("You must authenticate Dalrafen with Google Drive.", true);
                return false;
            }            
            
            log("Checking Google Drive Authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                log("Your Google Drive access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.", true);
                return false;
            }

            // May replace the token, or leave it null, if it is close to expiry.
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                log("Unable to refresh Google Drive access, try reauthenticating.", true);
                return false;
            }


            try
            {
                log("Attempting to retrieve folder " + _folderId + " from Google Drive", true);
                // A metadata fetch of the folder is the access check. Either a failed request or
                // an unparsable response makes Initialize return false.
                var response = GetFolderDetails(logger, _folderId);
                if (response == null)
                {
                    return false;
                }
            }
            catch (Exception http)
            {
                log("The selected Google Drive folder cannot be accessed.", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the id of the root folder
        /// </summary>
        /// <param name="logBuilder"></param>
        /// <returns></returns>
        private string GetRootFolderId(StringBuilder logBuilder)
        {
            log("Retrieving root folder from from Google Drive", false);
            Dictionary<string,string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);

            // "root" is the drive's alias for the signed-in user's top folder. The result is null
            // when the request fails or the reply has no id.
            if (RestHelper.GetWebRequest(_googleAPIClient, "/drive/v3/files/root?supportsAllDrives=true", headers, out string response))
            {
                JObject folderResponse = JObject.Parse(response);

                if(folderResponse["id"] != null)
                {
                    return folderResponse["id"].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Get the folder meta data from Google Drive
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="folderId">The Google Drive id for the requested folder</param>
        /// <returns>JObject containing the Google Drive information for the Google Drive folder or null.</returns>
        private JObject GetFolderDetails(StringBuilder logger, string folderId)
        {
            log("Retrieving folder from ShareURL: " + folderId, false);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);

            // Returns the raw folder metadata. Null means either the request failed or the body
            // was not JSON.
            if (RestHelper.GetWebRequest(_googleAPIClient, $"/drive/v3/files/{folderId}" +
                "?supportsAllDrives=true&includeItemsFromAllDrives=true&corpora=allDrives", headers, out string response))
            {
                log("The selected Google Drive folder exists.", false);
                try
                {
                    return JObject.Parse(response);
                }
                catch (Exception e)
                {
                    log("Unable to parse the response selected folder data", true);
                    log("Response Info: " + response, false);
                    return null;
                }
            }
            else
            {
                log("Unable to retrieve selected folder data", true);
                return null;
            }
        }

        /// <summary>
        /// Get the folder items matching the folderId parent from Google Drive
        /// </summary>
        /// <param name="logBuilder"></param>
        /// <param name="folderId">The Google Drive id for the requested folder</param>
        /// <returns>JArray of the child folders for thre child folder</returns>
        private JArray GetChildFiles(StringBuilder logBuilder, string folderId)
        {
            log("Retrieving folders from from Google Drive", false);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);

            // Lists every child item, files and folders alike, including trashed ones, so callers
            // can check the "trashed" flag. Only the first page is read, with up to 1000 items.
            if (RestHelper.GetWebRequest(_googleAPIClient, $"/drive/v3/files" +
                "?q=" + HttpUtility.UrlEncode("parents='" + folderId + "'") + 
                "&supportsAllDrives=true&includeItemsFromAllDrives=true&corpora=allDrives" +
                "&fields=" + HttpUtility.UrlEncode("files/id,files/name,files/parents,files/trashed") +
                "&pageSize=1000", headers, out string response))
            {
                log("Folders successfully retrieved from Google Drive", false);

                try
                {
                    JObject folderResponse = JObject.Parse(response);

                    if (folderResponse["files"] != null)
                    {
                        // Null is returned when the reply has no "files" array or cannot be
                        // parsed, as well as on request failure.
                        return (JArray)folderResponse["files"];
                    }
                }
                catch (Exception e)
                {
                    log("Error parsing drive folders: " + e.Message, true);
                    log("FolderResponse: " + response, false);
                }

                return null;
            }
            else
            {
                log("Folders could not be retrieved from Google Drive", false);
                return null;
            }
        }

        /// <summary>
        /// Get the folder items matching the folderId parent from Google Drive
        /// </summary>
        /// <param name="logBuilder"></param>
        /// <param name="folderId">The Google Drive id for the requested folder</param>
        /// <returns>JArray of the child folders for thre child folder</returns>
        private JArray GetChildFolders(StringBuilder logBuilder, string folderId)
        {
            log("Retrieving folders from from Google Drive", false);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);
            
            // Lists only child folders. The parents clause and the mimeType clause are encoded
            // separately and joined with an encoded " and ". Only the first page of up to 1000 is
            // read.
            if (RestHelper.GetWebRequest(_googleAPIClient, $"/drive/v3/files" +
                "?q=" + HttpUtility.UrlEncode("parents='" + folderId + "'") + "%20and%20" +
                        HttpUtility.UrlEncode("mimeType='application/vnd.google-apps.folder'") +
                "&trashed=false&supportsAllDrives=true&includeItemsFromAllDrives=true&corpora=allDrives" +
                "&fields=" + HttpUtility.UrlEncode("files/id,files/name,files/parents") +
                "&pageSize=1000", headers, out string response))
            {
                log("Folders successfully retrieved from Google Drive", false);

                try
                {
                    JObject folderResponse = JObject.Parse(response);

                    if (folderResponse["files"] != null)
                    {
                        return (JArray)folderResponse["files"];
                    }
                }
                catch (Exception e)
                {
                    log("Error parsing drive folders: " + e.Message, true);
                }
                
                return null;
            }
            else
            {
                log("Folders could not be retrieved from Google Drive", true);
                return null;
            }
        }

        /// <summary>
        /// Returns a JObject which is the parent/child structure starting at the current parentId
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="folderId">The Google Drive id for the requested folder or next parent</param>
        /// <param name="childFolder">The folder that's the child</param>
        /// <returns>JObject data for the full parent chain to Google Drive root folder or null.</returns>
        private JObject GetParentFolderStructure(StringBuilder logger, string folderId, JObject childFolder = null)
        {
            // Recursive. Each call fetches one folder, attaches the previously fetched folder as
            // its "child", then moves to that folder's first parent. It returns the outermost
            // ancestor, with the selected folder nested innermost. If any level fails, the whole
            // result is null.
            log("Retrieving folder from ShareURL: " + folderId, false);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);

            if (RestHelper.GetWebRequest(_googleAPIClient, $"/drive/v3/files/{folderId}" +
                $"?supportsAllDrives=true&includeItemsFromAllDrives=true&corpora=allDrives" +
                $"&fields=" + HttpUtility.UrlEncode("id,name,parents"), headers, out string response))
            {
                log("The selected Google Drive folder exists.", false);
                try
                {
                    JObject responseData = JObject.Parse(response);

                    if (childFolder != null)
                    {
                        //Join the parent and child
                        responseData["child"] = childFolder;
                    }

                    // Only the first parent is followed when an item lists several. Recursion
                    // stops at an item with no parents.
                    if(responseData["parents"] != null && ((JArray)responseData["parents"]).Count() > 0)
                    {
                        //Get the next parent
                        return GetParentFolderStructure(logger, ((JArray)responseData["parents"]).First().ToString(), responseData);
                    }

                    return responseData;

                }
                catch (Exception e)
                {
                    log("Unable to parse the response selected folder data", true);
                    log("Folder Exception: " + e + " Response: " + response, false);

                    return null;
                }
            }
            else
            {
                log("Unable to retrieve selected folder data", true);
                return null;
            }
        }

        /// <summary>
        /// Attempts to retrieve the drive file id by name
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="folderId">The Google Drive id for the requested folder</param>
        /// <param name="filename">The name of the file to lookup</param>
        /// <returns>The drive file id or null</returns>
        private string GetFileId(StringBuilder logger, string folderId, string filename)
        {
            // Lists the configured upload folder, _folderId, and takes the first item whose name
            // matches case-insensitively.
            string driveFileId = null;
            bool trashed = false;

            foreach (JObject item in GetChildFiles(logger, _folderId))
            {
                if (item["name"].ToString().Equals(filename, StringComparison.OrdinalIgnoreCase))
                {
                    driveFileId = item["id"].ToString();
                    Boolean.TryParse(item["trashed"]?.ToString(), out trashed);
                    break;
                }
            }

            // A match that is in the trash counts as absent, so a new file is created rather than
            // a version of the trashed one.
            if (driveFileId != null && !trashed)
            {
                log(filename + " already exists, adding new version", false);
                return driveFileId;
            }

            log(filename + " being added as a new upload", false);
            return null;
        }

        /// <summary>
        /// Attempts to create the placeholder file
        /// https://stackoverflow.com/questions/18124907/using-google-drive-multiple-versions-of-a-file-with-the-google-api
        /// </summary>
        /// <param name="log"></param>
        /// <param name="uploadFileInformation">File Information for the file to go into that folder</param>
        /// <returns>The resource Id of the placeholder; required for adding a new version to an existing file.</returns>
        private string CreateFileInPlace(StringBuilder log, FileInfo uploadFileInformation)
        {
            // Creates a metadata-only file in the target folder. The content is then written to
            // this id, the same way a new version is added to an existing file.
            var request = "/drive/v3/files?supportsAllDrives=true";
            var headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + _oauthToken.AuthToken);
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("application/json", new JObject
            {
                new JProperty("name", uploadFileInformation.Name),
                new JProperty("parents", new JArray()
                {
                    _folderId
                })
            }, ParameterType.RequestBody, true));

            if(!RestHelper.PostWebRequest(_googleAPIClient, request, headers, out string response, parameters, null))
            {
                throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " + response);
            }

            // The reply must carry "id". Its absence surfaces as an exception that the per-file
            // loop in Execute catches.
            return JObject.Parse(response)["id"].ToString();
        }

        /// <summary>
        /// Upload the file as a single file transfer
        /// </summary>
        /// <param name="sblog"></param>
        /// <param name="uploadFileInformation"></param>
        /// <returns></returns>
        private bool UploadSimple(StringBuilder sblog, FileInfo uploadFileInformation)
        {
            string driveFileId = GetFileId(sblog, _folderId, uploadFileInformation.Name);
            
            if (driveFileId == null)
            {
                driveFileId = CreateFileInPlace(sblog, uploadFileInformation);
            }

            //Open the file
            using (FileStream fileStream = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    // The whole file is read into memory. This path only sees files of MAX_CHUNK
                    // bytes or fewer, so the int cast cannot overflow here.
                    byte[] data = reader.ReadBytes((int)uploadFileInformation.Length);

                    // A media upload to an existing id replaces the content and adds a new
                    // version, leaving the name and parent unchanged.
                    string request = $"/upload/drive/v3/files/{driveFileId}?supportsAllDrives=true&uploadType=media";
                    var headers = new Dictionary<string, string>
                    { 
                        { "Authorization", "Bearer " + _oauthToken.AuthToken },
                        { "Content-Length", data.Length.ToString() }
                    };
                    var parameters = new List<Parameter>()
                    {
                        new Parameter("application/octet-stream", data, ParameterType.RequestBody, true)
                    };

                    //Upload the single file
                    if(!RestHelper.PatchWebRequest(_googleAPIClient, request, headers, out string response, parameters, null))
                    {
                        throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " + response);
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// https://developers.google.com/drive/v3/web/resumable-upload
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="uploadFileInformation"></param>
        /// <returns></returns>
        private bool UploadChunked(StringBuilder logger, FileInfo uploadFileInformation)
        {
            string driveFileId = GetFileId(logger, _folderId, uploadFileInformation.Name);

            RestRequest request;

            //Build the request
            if (driveFileId != null)
            {
                request = new RestRequest($"/upload/drive/v3/files/{driveFileId}?supportsAllDrives=true&uploadType=resumable", Method.PATCH);
            }
            else
            {
                request = new RestRequest($"/upload/drive/v3/files?supportsAllDrives=true&uploadType=resumable", Method.POST);
                request.AddHeader("Content-Type", "application/json; charset=UTF-8");
                request.AddParameter(new Parameter("application/json", new JObject
                {
                    new JProperty("name", uploadFileInformation.Name),
                    new JProperty("parents", new JArray()
                    {
                        _folderId
                    })
                }, ParameterType.RequestBody, true));
            }

            request.ReadWriteTimeout = RestHelper.RequestTimeout;
            request.Timeout = RestHelper.RequestTimeout;
            request.AddHeader("Authorization", "Bearer " + _oauthToken.AuthToken);

            IRestResponse response = _googleAPIClient.Execute(request);

            // The session URI arrives in the Location header of a 200 reply. Any other status, or
            // a missing header, falls through to the failure log and returns false.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                string locationUrl = null;

                for (int i = 0; i < response.Headers.Count; i++)
                {
                    if (response.Headers[i].Name.Equals("Location", StringComparison.OrdinalIgnoreCase))
                    {
                        locationUrl = response.Headers[i].Value.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(locationUrl))
                {
                    var locationUri = new Uri(locationUrl);

                    byte[] data = null;
                    long fileBytesLeft = uploadFileInformation.Length;

                    log("Calling UploadInChunks/Single File: " + uploadFileInformation.Name + " Size: " + uploadFileInformation.Length.ToString("N0"), false);

                    bool isLastChunk = false;
                    //Total chunks is unknown as new chunks can be added even if one appears to be the last
                    long totalBytesLeft = fileBytesLeft;
                    long startPosition = 0;
                    int chunkCnt = 0;
                    using (FileStream stream = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            while (!isLastChunk)
                            {
                                //Setup next chunk
                                chunkCnt++;

                                // The last chunk is whatever remains. For a 10,000,000 byte file
                                // it is 2,000,000.
                                int chunkSize = (int)Math.Min(totalBytesLeft, MAX_CHUNK);
                                data = reader.ReadBytes(chunkSize);

                                log("  => " + uploadFileInformation.Name + " Chunk #" + chunkCnt, false);

                                //Send the next chunk
                                request = new RestRequest(locationUri.PathAndQuery, Method.PUT);
                                request.ReadWriteTimeout = RestHelper.RequestTimeout;
                                request.Timeout = RestHelper.RequestTimeout;
                                request.AddHeader("Authorization", "Bearer " + _oauthToken.AuthToken);
                                request.AddHeader("Content-Type", "application/zip");
                                request.AddHeader("Content-Length", data.Length.ToString());
                                // Byte positions are inclusive. For example, the first chunk of a
                                // 10,000,000 byte file sends "bytes 0-3999999/10000000".
                                request.AddHeader("Content-Range", "bytes " + startPosition + "-" +
                                                            (startPosition + data.Length - 1) + "/" + uploadFileInformation.Length);
                                request.AddParameter(new Parameter("application/zip", data, ParameterType.RequestBody, true));

                                response = _googleAPIClient.Execute(request);
                                string chunkResponseData = null;
                                for (int i = 0; i < response.Headers.Count; i++)
                                {
                                    if (response.Headers[i].Name.Equals("Range", StringComparison.OrdinalIgnoreCase))
                                    {
                                        chunkResponseData = response.Headers[i].Value.ToString();
                                    }
                                }

                                if (!string.IsNullOrEmpty(chunkResponseData))
                                {
                                    // The reader position is reset to the byte after the end value
                                    // in the server's Range header, so the next read starts where
                                    // the server says it stands. Without the header the position
                                    // does not change.
                                    startPosition = long.Parse(chunkResponseData.Split('-').Last()) + 1;
                                }

                                totalBytesLeft = uploadFileInformation.Length - startPosition;
                                reader.BaseStream.Position = startPosition;

                                // 308 means the session expects more bytes. Any other status ends
                                // the loop: 200 counts as success and everything else throws with
                                // the response details.
                                if (response.StatusCode != (HttpStatusCode)308)
                                {
                                    isLastChunk = true;
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        var restResponse = formatRestResponse(response);
                                        throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + " : " + restResponse);
                                    }
                                }
                            }
                        }                    
                    }
                }
            }

            // Reached only when the session could not be opened or had no Location.
            log("Unable to complete the upload : " + uploadFileInformation.Name, true);
            return false;
        }
        

        /// <summary>
        /// Formats the rest response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private String formatRestResponse(IRestResponse response)
        {
            // Puts status, target URI, body and any transport error into one line, for the
            // exception message.
            string formattedMessage = $" Error: " +
                $"{response.StatusDescription}: " +
                $"to {response.ResponseUri?.ToString()}: " +
                $"{response.Content}{Environment.NewLine}";

            if (response.ErrorException != null)
            {
                formattedMessage += $" Exception: " +
                    $"{response.ErrorException.GetType().Name}: " +
                        response.ErrorException.Message;
            }

            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                formattedMessage += " Message: " + response.ErrorMessage;
            }

            return formattedMessage;
        }

        /// <summary>
        /// Validates and obtains OAauth access token
        /// </summary>
        /// <param name="action"></param>
        private void ValidationOauthToken(TaskActionConfig action)
        {
            // Ten-minute margin before expiry. Only the token store is asked again; the token is
            // not refreshed here. If the store still holds an old token, the same one comes back.
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                _oauthToken = action.GetToken("GoogleDrive", action.CurrentProjectId);
            }
        }

        /// <summary>
        /// Handles logging anywhere sent in the action
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="visible"></param>
        private void log(string msg, bool visible)
        {
            // Every message goes to the task log when one is attached, marked for the main log or
            // the detailed log by "visible". Only visible messages reach _logBuilder, which
            // becomes the text returned to the user. All messages also go to log4net.
            if(_logging != null)
            {
                _logging.Add(msg, visible);
            }

            if(_logBuilder != null && visible)
            {
                _logBuilder.AppendLine(msg);
            }

            _Log.Info("DRIVE: " + msg);
        }
    }
}
