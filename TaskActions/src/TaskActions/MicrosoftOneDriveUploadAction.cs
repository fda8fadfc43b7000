/*
 * Uploads each output file of a task to a OneDrive or SharePoint folder through the Microsoft
 * Graph API, and answers folder-browsing requests for the setup screen. TestConfiguration and
 * Execute both run Initialize, which reads the target folder path, fetches the OAuth token and
 * re-fetches it when it is near expiry, then resolves the folder to a drive id and item id stored
 * in _folderDetails. Execute then sends each file with a single PUT or, above 4,000,000 bytes, in
 * chunks through an upload session. Both upload paths read _folderDetails and _oauthToken, so
 * Initialize must succeed first. ExecuteMethod skips Initialize and serves named folder lookups
 * with its own token checks, returning JSON text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TaskActionAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Web;
using RestSharp;

namespace TaskActions
{
    /// <summary>
    /// Upload a file to a OneDrive location
    /// </summary>
    public class MicrosoftOneDriveUploadAction : ITaskActionProcessor
    {
        #region Private Fields

        /// <summary>
        /// Token used by every Graph call. GetOAuthUser, ExecuteMethod and Initialize set it, and
        /// ValidationOauthToken replaces it when it is close to expiry.
        /// </summary>
        private TaskActionAPI.Token _oauthToken = null;
        /// <summary>
        /// Holds "driveId" and "folderId" of the resolved target folder. Initialize fills it
        /// through GetFolderDetails, and both upload methods index it directly.
        /// </summary>
        private Dictionary<string, string> _folderDetails = null;
        /// <summary>
        /// Target folder taken from the "targetFolderPath" parameter and normalized by
        /// GetConfiguration. It is either an absolute http(s) share URL or a drive-relative path
        /// without leading or trailing slashes.
        /// </summary>
        private string _folderPath = null;
        /// <summary>
        /// True when _folderPath parsed as an absolute http or https URL. It chooses between the
        /// shares lookup and the relative-path lookup in GetFolderDetails.
        /// </summary>
        private bool _isFolderPathShareURL = false;

        /// <summary>
        /// Single client for all Graph calls except chunk uploads, which go to the host named in
        /// the upload session URL.
        /// </summary>
        private RestSharp.RestClient _graphAPIClient = new RestSharp.RestClient("https://graph.microsoft.com");

        /// <summary>
        /// Size boundary in bytes: files larger than this use an upload session, and each session
        /// chunk is at most this long.
        /// </summary>
        private const int MAX_CHUNK = 4000000;

        #endregion Private Fields

        /// <summary>
        /// Get the name of this action
        /// </summary>
        public string GetName()
        {
            return "Microsoft OneDrive Upload";
        }
        public string GetDisplayName()
        {
            return GetName();
        }


        /// <summary>
        /// Whether this action runs synchronously
        /// Synchronous is Blocking
        /// </summary>
        /// <returns>true if the action is synchronous</returns>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            // Returns false for every configuration, so the action is treated as non-blocking.
            return false;
        }

        /// <summary>
        /// Gets the OAuth User email, if being used
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            // Side effect: the fetched token is also stored in _oauthToken for later calls on this
            // instance.
            _oauthToken = actionConfig.GetToken("MicrosoftOffice365", actionConfig.CurrentProjectId);

            if (_oauthToken != null)
                return _oauthToken.AuthenticatedBy;

            // When no token is stored for the project, this returns an empty string rather than
            // null.
            return String.Empty;
        }

        /// <summary>
        /// Test this action to make sure it is setup and configured correctly.  If it fails the test
        /// return a message as to why.  Dalrafen will display a pass/fail message for the test to the action 
        /// setup user
        /// </summary>

        /// <param name="action">The Action Configuration</param>
        /// <param name="message">Message output to the user</param>
        /// <returns>true/false if test passed</returns>
        public bool TestConfiguration(TaskActionAPI.TaskActionConfig action, out String message)
        {
            StringBuilder log = new StringBuilder();

            // Runs the same checks as Execute, including the Graph folder lookup, so a passing
            // test means the folder was reachable with the current token.
            bool result = Initialize(log, action);

            message = log.ToString();

            return result;
        }

        /// <summary>
        /// Execute this action
        /// </summary>
        /// <param name="action">The Action Configuration</param>
        /// <param name="t">The Parent Task</param>
        /// <param name="message">input a message to accompany the resulting status</param>
        /// <returns></returns>
        public bool Execute(TaskActionConfig action, Task t, out String message)
        {
            StringBuilder log = new StringBuilder();

            // Initialize must succeed before any upload, since it fills _folderDetails and
            // _oauthToken, which both upload methods use.
            bool result = Initialize(log, action);

            if (result)
            {
                bool allUploaded = true;
                // Files are uploaded one at a time in the order of t.OutputFiles. A failure on one
                // file does not stop the rest.
                foreach (String sourceFile in t.OutputFiles)
                {
                    FileInfo uploadFileInfo = new FileInfo(sourceFile);

                    try
                    {
                        // The test is strictly greater: a file of exactly 4,000,000 bytes still
                        // goes through UploadSimple, while 4,000,001 bytes starts an upload
                        // session.
                        if (uploadFileInfo.Length > MAX_CHUNK)
                            allUploaded &= UploadChunked(log, uploadFileInfo);
                        else
                            allUploaded &= UploadSimple(log, uploadFileInfo);
                    }
                    catch (Exception ex)
                    {
                        // Both upload methods throw when a PUT is rejected, so this catch turns
                        // HTTP errors as well as file errors into a log line and a false result.
                        log.AppendLine("Error Uploading file: " + uploadFileInfo.FullName + ": " + ex.Message);
                        allUploaded = false;
                    }
                }

                message = log.ToString();
                // Once Initialize has passed, false is returned if any file failed. The failures
                // are in the message.
                return allUploaded;
            }
            else
            {
                message = log.ToString();
                return false;
            }
        }

        /// <summary>
        /// Execute method from action
        /// </summary>
        /// <param name="actionConfig">The action configuration</param>
        /// <param name="methodName">The <see cref="string"/> method name</param>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            // Unlike Execute, this path does not call Initialize, and it reports token problems by
            // throwing rather than by returning a message.
            StringBuilder localLog = new StringBuilder();
            _oauthToken = actionConfig.GetToken("MicrosoftOffice365", actionConfig.CurrentProjectId);
            if (_oauthToken == null)
            {
                throw new Exception("You must authenticate Dalrafen with OneDrive.");
            }
            localLog.AppendLine("Checking OneDrive Authenticated by " + _oauthToken.AuthenticatedBy);

            if (_oauthToken.IsInvalid)
            {
                throw new Exception("Your OneDrive access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
            }

            // May replace _oauthToken with a fresh one when the current token expires within ten
            // minutes.
            ValidationOauthToken(actionConfig);

            // Method names match case-insensitively because of ToLower; for example,
            // "GetRootFolders" reaches the "getrootfolders" case.
            switch (methodName.ToLower())
            {
                case "getsharedfolder":
                    if (!actionConfig.Parameters.ContainsKey("folderPath"))
                    {
                        throw new Exception("Missing parameter folderPath which is required for retrieving shared folders");
                    }
                    // Returns the driveItem JSON behind a share URL, or an empty string when the
                    // lookup or parsing failed.
                    var sharedFolderResult = GetSharedFolder(actionConfig.Parameters["folderPath"], localLog);
                    log = localLog.ToString();

                    return sharedFolderResult != null ? sharedFolderResult.ToString() : string.Empty;
                case "getrootfolders":
                    {
                        // Returns the JSON array of items at the signed-in user's drive root.
                        var driveFolders = GetRootFolders(localLog);
                        log = localLog.ToString();
                        return driveFolders != null ? driveFolders.ToString() : string.Empty;
                    }
                case "getfolderchildren":
                    if (!actionConfig.Parameters.ContainsKey("folderId"))
                    {
                        throw new Exception("Missing parameter folderId which is required for retrieving shared folders");
                    }
                    // folderId is a drive item id, in the form found in the "id" fields of the
                    // root or children listings.
                    var folderChildrenResult = GetFolderChildren(actionConfig.Parameters["folderId"], localLog);
                    log = localLog.ToString();

                    return folderChildrenResult != null ? folderChildrenResult.ToString() : string.Empty;
                case "getallchildfolders":
                    IList<string> folderList = new List<string>();
                    // Both branches fill folderList in place and return it, and the result is
                    // serialized as a JSON array of folder paths.
                    string folderPath = actionConfig.Parameters["folderPath"];
                    // isUrl is compared as text with "True", the form bool.ToString produces. Any
                    // other value takes the relative-path branch.
                    if(actionConfig.Parameters["isUrl"].ToString() == "True")
                        folderList = GetSharedFolderWithChildren(folderPath, folderList, localLog);
                    else
                        folderList = GetRelativeFolderWithChildren(folderPath, folderList, localLog);

                    log = localLog.ToString();
                    return folderList != null ? JsonConvert.SerializeObject(folderList) : string.Empty;
                default:
                    throw new Exception("Unable to retrieve action method: " + methodName);
            }
        }
        #region Private Methods

        /// <summary>
        /// Validation of the action against OneDrive.
        /// </summary>
        /// <param name="log"> log accumulator </param>
        /// <param name="action">  configuration state</param>
        /// <returns> true - valid, false- not valid </returns>
        private bool Initialize(StringBuilder log, TaskActionConfig action)
        {
            // Is the action a valid configuration?

            if (!GetConfiguration(action))
            {
                // GetConfiguration fails only when the targetFolderPath parameter cannot be read.
                log.AppendLine("A valid configuration cannot be found.");
                return false;
            }

            // Relative paths are trimmed first, so a value such as "/" becomes empty and is
            // rejected here.
            if (string.IsNullOrEmpty(_folderPath))
            {
                log.AppendLine("You must specify a shared folder.");
                return false;
            }

            // The check runs on the lowercased path, so a Teams link in any casing is rejected
            // while SharePoint links pass.
            if(_folderPath.ToLower().Contains(@"//teams.microsoft.com/"))
            {
                log.AppendLine("Microsoft Teams links are not supported. Please use the SharePoint link.");
                return false;
            }

            // The token is looked up per project, so each project can hold its own Office 365
            // authorization.
            _oauthToken = action.GetToken("MicrosoftOffice365", action.CurrentProjectId);
            if(_oauthToken == null)
            {
                log.AppendLine("You must authenticate Dalrafen with OneDrive.");
                return false;
            }

            log.AppendLine("Checking OneDrive Authenticated by " + _oauthToken.AuthenticatedBy);

            if (_oauthToken.IsInvalid)
            {
                log.AppendLine("Your OneDrive access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
                return false;
            }


            // Re-fetches the token if it expires within ten minutes. The null check below covers a
            // re-fetch that returns nothing.
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                log.AppendLine("Unable to refresh OneDrive access, try reauthenticating.");
                // Could not refresh the token
                return false;
            }


            try
            {
                log.AppendLine("Attempting to retrieve folder " + _folderPath + " from OneDrive");
                // Any exception from the Graph lookup, or from reading the response fields, lands
                // in the catch below and is reported as an inaccessible folder.
                _folderDetails = GetFolderDetails( log);

                // A null result means the lookup failed or its response would not parse, and the
                // reason is already in log.
                if (_folderDetails != null)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                log.AppendLine("The selected OneDrive folder cannot be accessed.");
                return false;
            }
        }

        #region Get OneDrive Folders

        /// <summary>
        /// Resolves _folderPath to the two ids the upload URLs need: the drive that holds the
        /// folder and the folder's own item id.
        /// </summary>
        private Dictionary<string, string> GetFolderDetails(StringBuilder log)
        {
            JObject selectedFolderObject;
            // First check if the folder path is the URL for the shared folder
            if(_isFolderPathShareURL)
            {
                log.AppendLine("Retrieving folder from ShareURL");
                selectedFolderObject = GetSharedFolder(_folderPath, log);
            }
            else
            {
                // THIS IS FROM THE ROOT DRIVE NOT A SHARED DRIVE, LIKE FROM SHAREPOINT
                log.AppendLine("Retrieving folder from relative path");
                selectedFolderObject = GetRelativeFolder(_folderPath, log);
            }

            // The ids come from parentReference.driveId and id of the returned item. A response
            // missing either one throws here, and Initialize catches it.
            if (selectedFolderObject != null)
            {
                log.AppendLine("The selected OneDrive folder exists.");

                // Return the details
                return new Dictionary<string, string>()
                {
                    {"driveId", selectedFolderObject["parentReference"]["driveId"].ToString()},
                    {"folderId", selectedFolderObject["id"].ToString()}
                };
            }
            return null;
        }

        /// <summary>
        /// Get the details for a Shared Drive Folder
        /// </summary>
        /// <param name="folderPath">The folder sharepoint share URL</param>
        /// <param name="log">The <see cref="StringBuilder"/> log to record</param>
        /// <returns>The Folder <see cref="JObject"/></returns>
        private JObject GetSharedFolder(string folderPath, StringBuilder log)
        {
            log.AppendLine("Retrieving folder from ShareURL");
            // Encodes the share URL the way the Graph shares API expects: base64 of the UTF-8
            // bytes with padding removed, '/' and '+' swapped for '_' and '-', and "u!" in front.
            // Example: a 5-byte URL yields 8 base64 characters ending in one '=', which is trimmed
            // to leave 7.
            var shareUrlBytes = Encoding.UTF8.GetBytes(folderPath);
            var encodedUrl = "u!" + Convert.ToBase64String(shareUrlBytes)
                    .TrimEnd('=').Replace('/', '_').Replace('+', '-');
            string responseString;
            JObject selectedFolder;
            // A GET on the driveItem behind the share, authorized with the bearer token.
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/shares/" + HttpUtility.UrlEncode(encodedUrl).Replace("+", "%20") + "/driveItem", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The selected OneDrive folder exists.");
                try
                {
                    selectedFolder = JObject.Parse(responseString);
                    return selectedFolder;
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }
            }
            // On a failed request the raw response text is logged; it may be empty.
            log.AppendLine(responseString);
            return null;
        }

        /// <summary>
        /// Walks the folders below a share URL depth-first, adding each subfolder's path to
        /// folderList, which is both the accumulator and the return value. The checks at entry and
        /// after each recursive call stop the walk once the list holds more than 50 entries, so it
        /// ends with at most 51 names.
        /// </summary>
        private IList<string> GetSharedFolderWithChildren(string folderPath, IList<string> folderList, StringBuilder log)
        {
            if (folderList.Count > 50)
                return folderList;

            log.AppendLine("Retrieving folder from ShareURL");
            var shareUrlBytes = Encoding.UTF8.GetBytes(folderPath);
            var encodedUrl = "u!" + Convert.ToBase64String(shareUrlBytes)
                    .TrimEnd('=').Replace('/', '_').Replace('+', '-');
            string responseString;
            // $expand=children returns the item together with its direct children in one response.
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/shares/" + HttpUtility.UrlEncode(encodedUrl).Replace("+", "%20") + "/driveItem?$expand=children", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The selected OneDrive folder exists.");
                try
                {
                    var folder = JObject.Parse(responseString);
                    // A share with no children property, such as a file, adds nothing to the list.
                    if (folder["children"] == null)
                        return folderList;

                    foreach(var childLink in folder["children"])
                    {
                        // Only care about links that are actually folders, not files
                        if (childLink["folder"] != null)
                        {
                            var folderName = childLink["name"].ToString();
                            if (childLink["parentReference"] != null && childLink["parentReference"]["path"] != null)
                            {
                                // parentReference.path has the form "/drive/root:/Docs". The text
                                // after the first ':' plus the name gives "/Docs/Child".
                                folderName = childLink["parentReference"]["path"].ToString().Split(new char[] { ':' })[1] + "/" + folderName;
                            }
                            folderList.Add(folderName);
                            // Each subfolder is revisited through its own webUrl as a share URL,
                            // which costs one request per folder. The return value is ignored
                            // because the list is changed in place.
                            GetSharedFolderWithChildren(childLink["webUrl"].ToString(), folderList, log);
                            if(folderList.Count > 50)
                            {
                                return folderList;
                            }
                        }
                    }

                    return folderList;
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return folderList;
                }
            }
            log.AppendLine(responseString);
            return folderList;
        }

        /// <summary>
        /// Builds a flat list of names under a drive item by requesting its children and recursing
        /// into every child, files included, with one request per item.
        /// </summary>
        private IList<string> GetAllFolderChildren(JToken folderObject, StringBuilder log)
        {
            List<string> folderList = new List<string>();
            log.AppendLine("Retrieving folder children fom from OneDrive");
            string responseString;
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/me/drive/items/" + folderObject["id"]?.ToString() + "/children", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The OneDrive folder children retrieved.");
                try
                {
                    // The names are read from the "children" property of the parsed response.
                    var children = JObject.Parse(responseString)["children"];

                    foreach(var child in children)
                    {
                        folderList.Add(child["name"].ToString());
                        folderList.AddRange(GetAllFolderChildren(child, log));
                    }
                    
                    return folderList;
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return folderList;
                }
            }
            log.AppendLine(responseString);
            return folderList;
        }

        /// <summary>
        /// Get the root folders of the OneDrive
        /// </summary>
        /// <param name="log">The <see cref="StringBuilder"/> log to record</param>
        /// <returns>The Folder <see cref="JArray"/></returns>
        private JArray GetRootFolders(StringBuilder log)
        {
            // Lists the direct children of the signed-in user's drive root. The items arrive in
            // the response's "value" array.
            log.AppendLine("Retrieving root folders from OneDrive");
            string responseString;
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/me/drive/root/children", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The OneDrive root folders retrieved.");

                JObject result;
                try
                {
                    result = JObject.Parse(responseString);
                    
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }

                // A response without "value" gives null here.
                return (JArray)result["value"];

            }
            log.AppendLine(responseString);
            return null;
        }

        /// <summary>
        /// Get the children of a OneDrive folder
        /// </summary>
        /// <param name="folderId">The folder id</param>
        /// <param name="log">The <see cref="StringBuilder"/> log to record</param>
        /// <returns>The Folder <see cref="JArray"/></returns>
        private JArray GetFolderChildren(string folderId, StringBuilder log)
        {
            // Lists the direct children of one item in the signed-in user's drive, found by its
            // id. Failures return null with the reason logged.
            log.AppendLine("Retrieving folder children fom from OneDrive");
            string responseString;
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/me/drive/items/" + folderId + "/children", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The OneDrive folder children retrieved.");

                JObject result;
                try
                {
                    result = JObject.Parse(responseString);

                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }

                return (JArray)result["value"];

            }
            log.AppendLine(responseString);
            return null;
        }

        /// <summary>
        /// Looks up a drive item by path under the signed-in user's root; for example, a folder
        /// named "My Files" is requested as root:/My%20Files.
        /// </summary>
        private JObject GetRelativeFolder(string folderPath, StringBuilder log)
        {
            log.AppendLine("Retrieving folder from relative path");
            string responseString;
            JObject selectedFolder;
            // UrlEncode writes spaces as '+', which a URL path would not read as a space, so they
            // are changed to "%20". A literal '+' is already encoded as "%2b" and is not affected.
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/me/drive/root:/" + HttpUtility.UrlEncode(_folderPath).Replace("+", "%20"), new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The selected OneDrive folder exists.");
                try
                {
                    selectedFolder = JObject.Parse(responseString);

                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }
            }
            else
            {
                log.AppendLine(responseString);
                return null;
            }
            return selectedFolder;
        }

        /// <summary>
        /// Lists the direct children of a drive-relative folder through the ":/children" path form,
        /// adds each subfolder's path, then recurses into it through GetSharedFolderWithChildren
        /// using the child's webUrl. Each recursive call returns without adding once the list holds
        /// more than 50 entries.
        /// </summary>
        private IList<string> GetRelativeFolderWithChildren(string folderPath, IList<string> folderList, StringBuilder log)
        {
            log.AppendLine("Retrieving folder from relative path");
            string responseString;
            if (RestHelper.GetWebRequest(_graphAPIClient, "/v1.0/me/drive/root:/" + HttpUtility.UrlEncode(folderPath).Replace("+", "%20") + ":/children", new Dictionary<string, string>() {
                {"Authorization", "bearer " + _oauthToken.AuthToken}
            }, out responseString))
            {
                log.AppendLine("The selected OneDrive folder exists.");
                try
                {
                    var folder = JObject.Parse(responseString);
                    // Here the children come back in the "value" array, not in "children" as with
                    // the expanded share lookup.
                    if (folder["value"] == null)
                        return folderList;

                    foreach (var childLink in folder["value"])
                    {
                        // Only care about links that are actually folders, not files
                        if (childLink["folder"] != null)
                        {
                            var folderName = childLink["name"].ToString();
                            if (childLink["parentReference"] != null && childLink["parentReference"]["path"] != null)
                            {
                                folderName = childLink["parentReference"]["path"].ToString().Split(new char[] { ':' })[1] + "/" + folderName;
                            }
                            folderList.Add(folderName);
                            GetSharedFolderWithChildren(childLink["webUrl"].ToString(), folderList, log);
                        }
                    }

                    return folderList;
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return folderList;
                }
            }
            log.AppendLine(responseString);
            return folderList;
        }

        #endregion Get OneDrive Folder

        /// <summary>
        /// Upload a simple file as a put
        /// </summary>
        /// <param name="log"> log accumulator</param>
        /// <param name="uploadFileInformation"> file to upload </param>
        /// <returns></returns>
        private bool UploadSimple(StringBuilder log, FileInfo uploadFileInformation)
        {
            // Upload the file as a simple put
            using (FileStream fs = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // Reads the whole file into memory in one call; files that reach this method
                    // are at most MAX_CHUNK bytes.
                    byte[] imageBinary = br.ReadBytes((int)uploadFileInformation.Length);

                    string responseString;

                    // The PUT addresses the file by name inside the target folder, using the drive
                    // and folder ids that Initialize resolved.
                    if (!RestHelper.PutWebRequest(_graphAPIClient, "/v1.0/drives/" + _folderDetails["driveId"] + "/items/" + _folderDetails["folderId"] + ":/" + HttpUtility.UrlEncode(uploadFileInformation.Name).Replace("+", "%20") + ":/content", new Dictionary<string, string>() {
                        { "Authorization", "Bearer " + _oauthToken.AuthToken },
                        { "Content-Type", "text/plain" },
                    }, out responseString, new List<Parameter>() { new Parameter("application/octet-stream", imageBinary, ParameterType.RequestBody, true) }))
                    {

                        // Throws rather than returning false, so Execute's catch logs the error
                        // and marks the run as failed.
                        throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " + responseString);
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Upload a large file as large chunks
        /// </summary>
        /// <param name="log"> log accumulator</param>
        /// <param name="uploadFileInformation"> file to upload </param>
        /// <returns></returns>
        private bool UploadChunked(StringBuilder log, FileInfo uploadFileInformation)
        {
            // Large files go through a Graph upload session: one POST creates it, then the bytes
            // are sent in ordered PUTs to the returned uploadUrl.
            log.AppendLine("Creating the upload session");

            // Get the upload URL
            var jsonBody = new JObject()
            {
                { "@microsoft.graph.conflictBehavior", "replace" },
                { "fileSystemInfo", new JObject()
                    {
                        { "@odata.type", "microsoft.graph.fileSystemInfo" }
                    }
                },
                {"name", uploadFileInformation.Name }
            };

            string responseString;

            // The session is created for the file name inside the resolved folder. The body asks
            // to replace an existing item of the same name.
            if (RestHelper.PostWebRequest(_graphAPIClient, "/v1.0//drives/" + _folderDetails["driveId"] + "/items/" + _folderDetails["folderId"] + ":/" + HttpUtility.UrlEncode(uploadFileInformation.Name).Replace("+", "%20") + ":/createUploadSession", new Dictionary<string, string>()
            {
                {"Authorization", "bearer " + _oauthToken.AuthToken},
                {"Content-Type", "application/json"},
            }, out responseString, new List<Parameter>() { new Parameter("application/json", jsonBody, ParameterType.RequestBody, true) }))
            {
                JObject result;
                try
                {
                    // A body that is not JSON fails the file with a false return instead of an
                    // exception.
                    result = JObject.Parse(responseString);
                }
                catch (Exception)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return false;
                }

                // A response without uploadUrl throws here, and Execute's catch turns that into a
                // logged failure.
                string uploadURL = result["uploadUrl"].ToString(); // Retrieve the upload URL
                if (!string.IsNullOrEmpty(uploadURL))
                {
                    Uri uploadUri = new Uri(uploadURL);
                    // The chunk requests go to the scheme and host of uploadURL, with its path and
                    // query sent on each PUT.
                    RestClient client = new RestClient(uploadUri.Scheme + "://" + uploadUri.Host);

                    byte[] imageBinary = null;

                    long fileSize = uploadFileInformation.Length;

                    log.AppendLine("Calling UploadInChunks/Single File: " + uploadFileInformation.Name + " Size: " + uploadFileInformation.Length.ToString("N0"));

                    // tempFileLength counts the bytes still to send, and offSet is the position of
                    // the next chunk's first byte.
                    long tempFileLength = fileSize;
                    int chunkNo = 0;

                    int offSet = 0;
                    using (FileStream fs = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
                    {
                        using (BinaryReader br = new BinaryReader(fs))
                        {
                            while (tempFileLength > 0)
                            {
                                chunkNo++;
                                // bytes is a binary array, with the chunk (upto 4000000 long)

                                int chunkSize;

                                // Example: a 10,000,000-byte file is sent as chunks of 4,000,000,
                                // 4,000,000 and 2,000,000 bytes.
                                if (tempFileLength < MAX_CHUNK)
                                    chunkSize = (int)tempFileLength;
                                else
                                    chunkSize = MAX_CHUNK;

                                // Chunks are read in sequence from one open stream, so each read
                                // continues where the previous one stopped.
                                imageBinary = br.ReadBytes(chunkSize);

                                log.AppendLine("  => " + uploadFileInformation.Name + " Chunk #" + chunkNo);

                                tempFileLength -= chunkSize;

                                // Content-Range is inclusive; for the 10,000,000-byte file the
                                // ranges are bytes 0-3999999/10000000, 4000000-7999999/10000000
                                // and 8000000-9999999/10000000.
                                if (!RestHelper.PutWebRequest(client, uploadUri.PathAndQuery, new Dictionary<string, string>() {
                                    { "Authorization", "Bearer " + _oauthToken.AuthToken },
                                    { "Content-Length", chunkSize.ToString() },
                                    { "Content-Range", "bytes " + offSet + "-" + (offSet + chunkSize - 1) + "/" + fileSize },
                                }, out responseString, new List<Parameter>() { new Parameter("application/octet-stream", imageBinary, ParameterType.RequestBody, true) }))
                                {
                                    // A failed chunk aborts the whole file, and chunks already
                                    // sent are not resent.
                                    throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " + responseString);
                                }

                                // offSet is used for Content-Range, offSet is where the chunk start in a binary array
                                offSet += chunkSize;
                            }
                        }
                    }
                    log.AppendLine("Upload of file complete");
                    return true;
                }
                log.AppendLine("Unable to locate the upload URL");
                return false;
            }
            // Covers a failed session POST, logging the response text when there is any.
            log.AppendLine("Unable to create the upload session " + (String.IsNullOrEmpty(responseString) ? "." : ": " + responseString));
            return false;
        }


        /// <summary>
        /// Validate the oauth token
        /// </summary>
        /// <param name="action"> the action config</param>
        private void ValidationOauthToken(TaskActionConfig action)
        {
            // Refreshes when the token expires within the next ten minutes, including a token that
            // has already expired. The new value comes from the same per-project lookup and may be
            // null.
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                // need to refresh the token
                _oauthToken = action.GetToken("MicrosoftOffice365", action.CurrentProjectId);
            }
        }

        /// <summary>
        /// Get the stored configuration
        /// </summary>
        /// <param name="config"> Configuration to store </param>
        /// <returns></returns>
        private bool GetConfiguration(TaskActionConfig config)
        {
            try
            {
                // A lookup that throws, such as one for a missing key, is reported as no
                // configuration.
                _folderPath = config.Parameters["targetFolderPath"];
            }
            catch (Exception)
            {
                return false;
            }
            Uri uriResult;
            // Only absolute http or https URLs count as share URLs. Anything else, including other
            // schemes, is treated as a path inside the user's drive.
            _isFolderPathShareURL = Uri.TryCreate(_folderPath, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            if (!_isFolderPathShareURL)
            {
                // Example: "\Reports\Monthly\ " becomes "/Reports/Monthly/ " and then
                // "Reports/Monthly". Share URLs are kept unchanged.
                _folderPath = _folderPath.Replace('\\', '/');
                // Remove any leading/trailing forward slashes
                _folderPath = _folderPath.Trim(new char[] { '/',' '});
            }

            return true;
        }

        #endregion Private Methods

        public bool TestBeforeExecute()
        {
            // Always returns true, so nothing is checked before Execute runs.
            return true;
        }
    }
}
