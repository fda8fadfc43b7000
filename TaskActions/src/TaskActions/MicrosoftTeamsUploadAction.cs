/*
 * Uploads each output file of a task to a folder in Microsoft 365 through the Microsoft Graph REST
 * API. Initialize reads the target folder setting, rejects Teams links, loads the OAuth token and
 * resolves the folder to a drive id and item id with GetFolderDetails. Execute then chooses a
 * single PUT or a chunked upload session for each file based on its size. The token, folder
 * setting and resolved folder ids are kept in fields, so Initialize must succeed before either
 * upload method runs. Every step writes progress and errors to a shared StringBuilder that is
 * returned as the action message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using RestSharp;
using TaskActionAPI;


namespace TaskActions
{
    public class MicrosoftTeamsUploadAction : ITaskActionProcessor
    {


        private int _requestTimeout = 1800000;


        /// <summary>
        /// Shared bearer token for every Graph call; GetOAuthUser, Initialize and
        /// ValidationOauthToken each replace it with a fresh GetToken result.
        /// </summary>
        private Token _oauthToken;
        /// <summary>
        /// Holds the "driveId" and "folderId" keys built by GetFolderDetails; both upload methods
        /// index it directly, so it must be filled by a successful Initialize first.
        /// </summary>
        private Dictionary<string, string> _folderDetails;
        private string _folderPath;
        /// <summary>
        /// True when the configured folder is an absolute http or https URL; GetFolderDetails then
        /// resolves it through the shares endpoint instead of as a path under the user's drive
        /// root.
        /// </summary>
        private bool _isFolderPathShareURL;
        /// <summary>
        /// Size cutoff in bytes: files larger than this use an upload session, and it is also the
        /// size of each chunk sent in that session.
        /// </summary>
        private const int MAX_CHUNK = 4000000;
        /// <summary>
        /// Base client for the Graph calls; upload-session chunks go through a separate client
        /// built from the session URL's host.
        /// </summary>
        private RestClient _graphAPIClient = new RestClient("https://graph.microsoft.com");



        public bool TestBeforeExecute()
        {
            return true;
        }

        public string GetName()
        {
            return "Microsoft Teams Upload";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Returns if the action execution is Synchronous or not.
        /// If the action does not need to wait for a result to proceed,
        /// such as emails and other non-essential actions, it should override this
        /// method and return false.
        /// </summary>
        /// <returns></returns>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// This method should return the OAuth user that the action configuration specifies.
        /// </summary>
        /// <param name="actionConfig">The action configuration to use in determining the oauth user.</param>
        /// <returns>The oauth user that this action configuration should be using.</returns>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            // Also stores the token in the field, so this call changes the token the next requests
            // will use.
            _oauthToken = actionConfig.GetToken("MicrosoftOffice365", actionConfig.CurrentProjectId);

            if (_oauthToken != null)
            {
                return _oauthToken.AuthenticatedBy;
            }

            return string.Empty;
        }

        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            StringBuilder log = new StringBuilder();
            // Runs the same checks as Execute, including the live Graph folder lookup, so a
            // passing test shows the folder can be reached with the current token.
            bool success = Initialize(log, action);
            message = log.ToString();
            return success;
        }


        /// <summary>
        /// Returns true once initialization succeeds and every file is uploaded. Per-file
        /// failures are written to the message, and a failure on one file does not stop the
        /// loop over the rest.
        /// </summary>
        public bool Execute(TaskActionConfig action, Task t, out string message)
        {
            StringBuilder log = new StringBuilder();
            // On failure the log already says which check failed, and no file is touched.
            if (Initialize(log, action) == true)
            {
                bool allUploaded = true;
                //Loop over all the files
                foreach (string eachOutputFile in t.OutputFiles)
                {
                    FileInfo uploadFileInformation = new FileInfo(eachOutputFile);

                    try
                    {
                        //Determine if it should be uploaded in chunks or all at once
                        if (uploadFileInformation.Length > MAX_CHUNK)
                        {
                            // The &= keeps the overall result false once any file fails, while the
                            // loop still tries the files that remain.
                            allUploaded &= UploadChunked(log, uploadFileInformation);
                        }
                        else
                        {
                            allUploaded &= UploadSimple(log, uploadFileInformation);
                        }
                    }
                    catch (Exception e)
                    {
                        // UploadSimple and UploadChunked throw on a failed PUT, so those failures
                        // are logged here and do not stop the loop.
                        log.AppendLine("Error Uploading file: " + uploadFileInformation.FullName + ": " + e.Message);
                        allUploaded = false;
                    }
                }
                message = log.ToString();
                return allUploaded;
            }
            message = log.ToString();
            return false;
        }


        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            throw new Exception("Unable to retrieve action method: " + methodName);
        }



        /// <summary>
        /// Initializes the action from its configuration and checks access to the target folder.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private bool Initialize(StringBuilder log, TaskActionConfig action)
        {
            bool configGood = GetConfiguration(action);
            if (configGood == false)
            {
                log.AppendLine("A valid configuration cannot be found.");
                return false;
            }

            if (string.IsNullOrEmpty(_folderPath))
            {
                log.AppendLine("You must specify a shared folder.");
                return false;
            }

            // Compared in lower case so any casing of the Teams host is rejected; such links must
            // be replaced by the SharePoint URL of the folder.
            if (_folderPath.ToLower().Contains("//teams.microsoft.com/"))
            {
                log.AppendLine("Microsoft Teams links are not supported. Please use the SharePoint link.");
                return false;
            }

            // The token is loaded again here, even if GetOAuthUser ran earlier, so that the checks
            // below see the current stored token.
            _oauthToken = action.GetToken("MicrosoftOffice365", action.CurrentProjectId);
            if (_oauthToken == null)
            {
                log.AppendLine("You must authenticate Dalrafen with Teams.");
                return false;
            }

            log.AppendLine("Checking Teams Authenticated by " + _oauthToken.AuthenticatedBy);
            if (_oauthToken.IsInvalid)
            {
                log.AppendLine(
                    "Your Teams access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
                return false;
            }

            // May replace _oauthToken with a null result, which is why the null check is repeated
            // just after this call.
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                log.AppendLine("Unable to refresh Teams access, try reauthenticating.");
                return false;
            }

            try
            {
                log.AppendLine("Attempting to retrieve folder " + _folderPath + " from Teams");
                // Any exception here, including a reply without the expected JSON fields, is
                // reported only as an inaccessible folder.
                _folderDetails = GetFolderDetails(log);

                // A null result means the lookup failed or its reply could not be parsed;
                // GetFolderDetails has already logged the reason.
                return _folderDetails != null ? true : false;
            }
            catch (Exception e)
            {
                log.AppendLine("The selected Teams folder cannot be accessed.");
                return false;
            }
        }


        /// <summary>
        /// Using the folder path or share url, get the drive id and folder id
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetFolderDetails(StringBuilder log)
        {
            string response;
            bool success;

            //Depending on the situation, we either have a path or a share url... no other option
            if (_isFolderPathShareURL)
            {
                log.AppendLine("Retrieving folder from ShareURL");
                // Graph expects a sharing URL as an id: UTF-8 bytes in base64 with the padding
                // removed, '/' changed to '_', '+' changed to '-', and "u!" in front.
                string encodedSharedURL = Convert.ToBase64String(Encoding.UTF8.GetBytes(_folderPath));
                string encodedSharedURLConcat = "u!" + encodedSharedURL.TrimEnd('=').Replace('/', '_').Replace('+', '-');

                // HttpUtility.UrlEncode turns spaces into '+', which is not valid in a path
                // segment, so each '+' it produces is changed to "%20".
                success = RestHelper.GetWebRequest(_graphAPIClient,
                    "/v1.0/shares/" + HttpUtility.UrlEncode(encodedSharedURLConcat).Replace("+", "%20") + "/driveItem",
                    new Dictionary<string, string>()
                    {
                        {"Authorization", "bearer " + _oauthToken.AuthToken}
                    }, out response);
            }
            else
            {
                log.AppendLine("Retrieving folder from relative path");
                // The cleaned relative path is treated as starting at the root of the signed-in
                // user's own drive; for example "Shared Documents/Reports" becomes
                // "Shared%20Documents%2fReports".
                success = RestHelper.GetWebRequest(_graphAPIClient,
                    "/v1.0/me/drive/root:/" + HttpUtility.UrlEncode(_folderPath).Replace("+", "%20"),
                    new Dictionary<string, string>()
                    {
                        {"Authorization", "bearer " + _oauthToken.AuthToken}
                    }, out response);
            }

            if (success)
            {
                log.AppendLine("The selected Teams folder exists.");

                JObject responseAsJSON;
                try
                {
                    responseAsJSON = JObject.Parse(response);
                }
                catch (Exception e)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }

                // The drive id comes from the item's parent reference and the folder id is the
                // item's own id; a reply missing either field throws here and is caught in
                // Initialize.
                return new Dictionary<string, string>
                {
                    {"driveId", responseAsJSON["parentReference"]["driveId"].ToString()},
                    {"folderId", responseAsJSON["id"].ToString()}
                };
            }
            else
            {
                log.AppendLine(response);
                return null;
            }
        }


        /// <summary>
        /// Reads the whole file into one array, which is acceptable because Execute only sends
        /// files of at most MAX_CHUNK bytes here. Returns true on success and throws if the PUT
        /// fails.
        /// </summary>
        private bool UploadSimple(StringBuilder log, FileInfo uploadFileInformation)
        {
            //Read the fill into memory (we already check if needs to use chunking, so it shouldn't be anything we might get OutOfMemory on)
            using (var fileStream = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
            {
                using (var memReader = new BinaryReader(fileStream))
                {
                    // The cast to int cannot overflow because the length is at most MAX_CHUNK.
                    byte[] fileData = memReader.ReadBytes((int)uploadFileInformation.Length);

                    string response;

                    var binaryStreamList = new List<Parameter>
                    {
                        new Parameter("application/octet-stream", fileData, ParameterType.RequestBody)
                    };

                    //Perform the call
                    if (!RestHelper.PutWebRequest(_graphAPIClient,
                            "/v1.0/drives/" + _folderDetails["driveId"] + "/items/" + _folderDetails["folderId"] + ":/" +
                            HttpUtility.UrlEncode(uploadFileInformation.Name).Replace("+", "%20") + ":/content",
                            new Dictionary<string, string>()
                            {
                                {"Authorization", "Bearer " + _oauthToken.AuthToken},
                                {"Content-Type", "text/plain"}
                            }, out response, binaryStreamList))
                    {
                        throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " +
                                                  response);
                    }

                    return true;
                }
            }
        }


        /// <summary>
        /// Creates a Graph upload session for the file, then streams the file to the session URL in
        /// MAX_CHUNK pieces. Returns false when the session cannot be created or has no upload URL,
        /// and throws if a chunk PUT fails.
        /// </summary>
        private bool UploadChunked(StringBuilder log, FileInfo uploadFileInformation)
        {
            log.AppendLine("Creating the upload session");

            //Step one, create an upload session
            JObject uploadSessionRequestData = new JObject
            {
                new JProperty("@microsoft.graph.conflictBehavior", "replace"),
                new JProperty("fileSystemInfo",
                new JObject { new JProperty("@odata.type", "microsoft.graph.fileSystemInfo") }),
                    new JProperty("name", uploadFileInformation.Name)
            };

            string response;
            if (RestHelper.PostWebRequest(_graphAPIClient,
                    "/v1.0/" +
                    "/drives/" + _folderDetails["driveId"] + "/items/" + _folderDetails["folderId"] + ":/" +
                    HttpUtility.UrlEncode(uploadFileInformation.Name).Replace("+", "%20") + ":/createUploadSession",
                    new Dictionary<string, string>()
                    {
                        {"Authorization", "bearer " + _oauthToken.AuthToken},
                        {"Content-Type", "application/json"}
                    }, out response, new List<Parameter>()
                    {
                        new Parameter("application/json", uploadSessionRequestData, ParameterType.RequestBody)
                    }))
            {
                JObject responseAsJSON;
                try
                {
                    responseAsJSON = JObject.Parse(response);
                }
                catch (Exception e)
                {
                    log.AppendLine("Unable to parse the response selected folder data");
                    return false;
                }

                // The upload URL is absolute and may point to a host other than the Graph host, so
                // the chunks are not sent through _graphAPIClient.
                string uploadURL = responseAsJSON["uploadUrl"].ToString();

                if (!string.IsNullOrEmpty(uploadURL))
                {
                    Uri endpoint = new Uri(uploadURL);

                    // A client is made for the session URL's scheme and host; each chunk request
                    // then uses the URL's path and query string as its resource.
                    var endpointClient = new RestClient(endpoint.Scheme + "://" + endpoint.Host);

                    byte[] chunk = null;
                    // Holds the total file length for the "/total" part of every Content-Range
                    // header; only remain counts down.
                    long remainingBytes = uploadFileInformation.Length;

                    log.AppendLine("Calling UploadInChunks/Single File: " + uploadFileInformation.Name + " Size: " + uploadFileInformation.Length.ToString("N0"));

                    long remain = remainingBytes;
                    int chunkCnt = 0;

                    long bytesSent = 0;

                    using (var fileStream = new FileStream(uploadFileInformation.FullName, FileMode.Open, FileAccess.Read))
                    {
                        using (var memReader = new BinaryReader(fileStream))
                        {
                            // The chunks are sent in order and read from the stream one after
                            // another, so bytesSent always matches the stream position at the
                            // start of each chunk.
                            while (remain > 0)
                            {
                                chunkCnt++;
                                // Example: a 10,000,000-byte file is sent as chunks of 4,000,000,
                                // 4,000,000 and 2,000,000 bytes.
                                int chunkSize = (int)Math.Min(remain, MAX_CHUNK);
                                chunk = memReader.ReadBytes(chunkSize);
                                log.AppendLine("  => " + uploadFileInformation.Name + " Chunk #" + chunkCnt);

                                remain -= chunkSize;

                                string requestMethod = endpoint.PathAndQuery;

                                string responseText;

                                var binaryStreamList = new List<Parameter>
                                {
                                    new Parameter("application/octet-stream", chunk, ParameterType.RequestBody)
                                };

                                // For that example the ranges are "bytes 0-3999999/10000000",
                                // "bytes 4000000-7999999/10000000" and "bytes
                                // 8000000-9999999/10000000"; the end offset is inclusive, hence
                                // chunkSize-1.
                                if (!RestHelper.PutWebRequest(endpointClient, requestMethod,
                                        new Dictionary<string, string>()
                                        {
                                            {"Authorization", "Bearer " + _oauthToken.AuthToken},
                                            {"Content-Length", chunkSize.ToString()},
                                            {"Content-Range", "bytes " + bytesSent + "-" + (bytesSent+(chunkSize-1)) + "/" + remainingBytes.ToString()}
                                        }, out responseText, binaryStreamList))
                                {
                                    throw new SystemException("Error uploading file: " + uploadFileInformation.FullName + ": " +
                                                              responseText);
                                }

                                // Advanced only after a successful PUT, because a failed chunk
                                // throws out of the whole upload.
                                bytesSent += chunkSize;
                            }
                        }
                    }

                    log.AppendLine("Upload of file complete");
                    return true;
                }
                else
                {
                    log.AppendLine("Unable to locate the upload URL");
                    return false;
                }
            }
            else
            {
                log.AppendLine("Unable to create the upload session");
                return false;
            }
        }

        private void ValidationOauthToken(TaskActionConfig action)
        {
            // determine that if token exist and expiry date is about to happened
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                _oauthToken = action.GetToken("MicrosoftOffice365", action.CurrentProjectId);
            }
        }

        private bool GetConfiguration(TaskActionConfig config)
        {
            try
            {
                // If reading the parameter throws, for example when it is absent, the
                // configuration counts as missing and Initialize stops with its own message.
                _folderPath = config.Parameters["targetFolderPath"];
            }
            catch (Exception e)
            {
                return false;
            }

            Uri uri;
            // Only absolute http and https URLs count as share links; anything else, such as
            // "\Shared Documents\Reports\", is handled as a drive path.
            _isFolderPathShareURL = Uri.TryCreate(_folderPath, UriKind.Absolute, out uri)
                                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

            if (!_isFolderPathShareURL)
            {
                // Backslashes become slashes and leading or trailing slashes and spaces are
                // removed, so "\Shared Documents\Reports\ " becomes "Shared Documents/Reports".
                _folderPath = _folderPath.Replace('\\', '/');
                _folderPath = _folderPath.Trim('/', ' ');
            }
            return true;
        }
    }
}
