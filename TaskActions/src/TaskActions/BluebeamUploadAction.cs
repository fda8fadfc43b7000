/*
 * Uploads a task's PDF output files into a Bluebeam session, and answers a "getsessions" method
 * call with that account's session list. Each entry point loads the project's Bluebeam token and
 * re-reads it if it has less than ten minutes left. The API entry points then fetch a client id
 * from a health endpoint, because every API request sends it as a header. Execute then checks the
 * configured session id against the live sessions and reads that session's files. For each PDF it
 * either picks a -vN name or deletes a file of the same name, then requests an upload URL, PUTs
 * the bytes there and confirms the upload. All HTTP calls go through one retry helper and share
 * the instance fields for token, client id, session id and log.
 */
using DalrafenAconexApi;
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using TaskActionAPI;
using TaskActions.Models;
using Task = System.Threading.Tasks.Task;

namespace TaskActions
{
    public class BluebeamUploadAction : TaskActionAPI.ITaskActionProcessor
    {
        /// <summary>
        /// 5,400,000 ms is 90 minutes; it bounds each single send through the shared client,
        /// including the full file PUT.
        /// </summary>
        static readonly int _requestTimeout = 5400000;

        /// <summary>
        /// One client serves every request of this instance; auth and client_id headers go on each
        /// HttpRequestMessage, so the client itself holds no token state.
        /// </summary>
        private HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(_requestTimeout) };
        
        private string _baseUrl = "https://api.bluebeam.com/";
        /// <summary>
        /// Set by each entry point from the project's token store; CheckOauthTokenExpiration may
        /// replace it or set it to null, and callers treat null as failure.
        /// </summary>
        private Token _oauthToken;
        /// <summary>
        /// Recreated at the start of every entry point, so log text never carries over between
        /// calls; the retry helper and ValidSessionId also write to it.
        /// </summary>
        private Logging _logging;
        /// <summary>
        /// Filled by GetClientId, which the API entry points run before any session request builds
        /// its headers.
        /// </summary>
        private string _clientId;
        /// <summary>
        /// Read from the sessionId action parameter; it forms every session-specific URL below.
        /// </summary>
        private string _sessionId;
        /// <summary>
        /// From the createNewVersion parameter: true gives each upload a -vN suffix, false replaces
        /// an existing file of the same name.
        /// </summary>
        private bool _applyVersion;

        /// <summary>
        /// Returns whether the method executes synchronously or not.
        /// </summary>
        /// <param name="actionConfig">A task action configuration node</param>
        /// <returns>False as execution is asynchronous</returns>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// Get the name (registration name) of a specific ITaskProcessor implementing class.  Each class must have
        /// a unique identifier.  It is recommend that the dll name space plus the class name is used.
        /// </summary>
        public string GetName()
        {
            return "Bluebeam Upload";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Returns the supplied authorized user
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            // Also caches the token in the field; an empty string means no Bluebeam token exists
            // for the current project.
            this._oauthToken = actionConfig.GetToken("Bluebeam", actionConfig.CurrentProjectId);
            if (this._oauthToken != null)
                return _oauthToken.AuthenticatedBy;
            return string.Empty;
        }

        /// <summary>
        /// Test if the action can run before even testing arguments.  This is useful
        /// to stop any process early if we have already tested and know it can't work.
        /// </summary>
        /// <returns>True or False</returns>
        public bool TestBeforeExecute()
        {
            return true;

        }

        /// <summary>
        /// Tests the configuration to see if the action is properly configured.  This is used for:
        /// 1. Verify that the action is properly configured before we actually run the action
        /// 2. Used by administrators to test configuration on demand without executing
        /// </summary>
        /// <param name="action">The task action node</param>
        /// <param name="message">Error message if the configuration is wrong</param>
        /// <returns>False if the configuration is wrong</returns>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            // A plain Logging with no task, so the returned message carries the collected log
            // text.
            _logging = new Logging();

            this._oauthToken = action.GetToken("Bluebeam", action.CurrentProjectId);
            if (this._oauthToken == null)
            {
                message = "You must authenticate Dalrafen with Bluebeam.";
                return false;
            }

            _logging.Add($"Checking BIM360 authenticated by {_oauthToken.AuthenticatedBy}", true);
            if (_oauthToken.IsInvalid)
            {
                message = "Your Bluebeam access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.";
                message = _logging.ToString();
                return false;
            }

            // May swap in a fresher token or null it out; it runs after the null and IsInvalid
            // checks because it reads the token's expiry.
            CheckOauthTokenExpiration(action);

            if (this._oauthToken == null)
            {
                _logging.Add("Unable to refresh Bluebeam access, try reauthenticating.", true);
                message = _logging.ToString();
                return false;
            }

            _logging.Add($"Checking Bluebeam Session Id {_sessionId}", true);
            // Only presence is checked here; whether the session actually exists is verified in
            // Execute through ValidSessionId.
            _sessionId = ActionUtilities.GetParam(action, "sessionId");
            if (string.IsNullOrEmpty(_sessionId))
            {
                message = "You must specify a Session Id.";
                return false;
            }

            //If we make it here, everything is good.
            _logging.Add("A valid configuration is available", true);
            message = _logging.ToString();
            return true;
        }    

        /// <summary>
        /// Executes a wrapped method.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            _logging = new Logging();
            try
            {
                // Same token checks as TestConfiguration, but failures are thrown, and the catch
                // below rewraps them with the log appended.
                this._oauthToken = actionConfig.GetToken("Bluebeam", actionConfig.CurrentProjectId);
				if (this._oauthToken == null)
				{
					throw new Exception($"A Bluebeam token is not available.");
				}
				
				if (_oauthToken.IsInvalid)
				{
					throw new Exception("Your Bluebeam access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
				}

                CheckOauthTokenExpiration(actionConfig);

                if (this._oauthToken == null)
                {
                    throw new Exception($"Unable to refresh Bluebeam access, try reauthenticating.");
                }

                // Task.Run plus .Result blocks this synchronous method until the client id is
                // known; it must be set before GetSessions builds its headers.
                var result = Task.Run(() => GetClientId()).Result;
                if (!result)
                {
                    throw new Exception("Unable to retrieve Bluebeam client id.");
                }

                // Trimmed and lower-cased first, so " GetSessions " matches too.
                if (methodName.Trim().ToLower() == "getsessions")
                {
                    _logging.Add("Retrieving sessions from Bluebeam", true);
                    var response = Task.Run(() => GetSessions()).Result;
                    if (response != null)
                    {
                        if (response.IsSuccessStatusCode == false)
                            throw new Exception($"Failed to retrieve sessions: {response.Content}");

                        // Each session becomes an {id, value} pair, so a session named "Site A"
                        // serialises as {"id":...,"value":"Site A"} in a JSON array.
                        var sessions = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionGetResponse>(response.Content.ReadAsStringAsync().Result).Sessions;
                        var output = sessions.Select(s => new { id = s.Id, value = s.Name }).ToList();

                        log = _logging.ToString();

                        return Newtonsoft.Json.JsonConvert.SerializeObject(output);
                    }
                }

                // Reached for any unknown method name and also when GetSessions returned null
                // after all its retries.
                throw new Exception($"Unable to retrieve action method: {methodName}");
                
            }
            catch (Exception e)
            {
                log = _logging.ToString();
                // The original exception is kept as InnerException, and the message embeds the log
                // so the caller sees the HTTP trace.
                throw new Exception($"Error executing method \"{methodName}\": {e.Message}:{log}", e);
            }
        }

        /// <summary>
        /// This is the main execution method of this class.  This is the method that will be called
        /// when the action is triggered
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        public bool Execute(TaskActionConfig action, TaskActionAPI.Task t, out string message)
        {
            // This Logging is bound to the task, unlike the plain one the other entry points
            // create.
            this._logging = new Logging(t, GetName());
            this._sessionId = ActionUtilities.GetParam(action, "sessionId");
            // Compared after lower-casing, so "True" or "TRUE" enables versioning; any other value
            // disables it.
            this._applyVersion = ActionUtilities.GetParam(action, "createNewVersion").ToLower() == "true" ? true : false;

            // Lazy query over OutputFiles, keeping names that end in .pdf in any case; Count() and
            // the loop below each enumerate it again.
            var outputFiles = t.OutputFiles.Where(file => file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase));
            if (outputFiles.Count() <= 0)
            {
                this._logging.Add("Skipping the Bluebeam upload action, no PDF files in output", true);
                message = this._logging.ToString();
                return false;
            }

            // When no token exists the message is a fixed text without the log, unlike the later
            // checks, which return the log.
            this._oauthToken = action.GetToken("Bluebeam", t.ProjectId);
            if (this._oauthToken == null)
            {
                message = "You must authenticate Dalrafen with Bluebeam.";
                return false;
            }

            this._logging.Add($"Checking Bluebeam authenticated by {this._oauthToken.AuthenticatedBy}", true);
            if (this._oauthToken.IsInvalid)
            {
                this._logging.Add("Your Bluebeam access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.", true);
                message = _logging.ToString();
                return false;
            }

            // A token with under ten minutes left is re-read once; if it is still near expiry the
            // field becomes null and the action stops below.
            CheckOauthTokenExpiration(action);

            if (this._oauthToken == null)
            {
                this._logging.Add("The Bluebeam access token has expired and may need refreshing", true);
                message = _logging.ToString();
                return false;
            }

            // Blocks on .Result; the client id must be set before ValidSessionId and every later
            // request.
            if (!this.GetClientId().Result)
            {
                this._logging.Add("Unable to retrieve Bluebeam client id.", true);
                message = _logging.ToString();
                return false;
            }

            this._logging.Add($"Checking Bluebeam Session Id {_sessionId}", true);
            // Stops the action before any file is touched if the configured id is not among the
            // sessions the token can see.
            if (!this.ValidSessionId().Result)
            {
                this._logging.Add("You must have a valid/active Bluebeam session id.", true);
                message = _logging.ToString();
                return false;
            }

            var getSessionFilesResponse = this.GetSessionFiles().Result;
            if (getSessionFilesResponse == null)
            {
                this._logging.Add("Unable to retrieve Session files.", true);
                message = _logging.ToString();
                return false;
            }

            // The session file list is read once, before the loop, so files uploaded earlier in
            // this run are not seen when later PDFs are versioned or matched.
            var sessionFiles = JsonConvert.DeserializeObject<SessionFilesGetResponse>(getSessionFilesResponse.Content.ReadAsStringAsync().Result);

            _logging.Add("Delivering file(s) to =><a href=\"https://app.bluebeam.com/sessions/" + _sessionId + "/editor\" target=\"_blank\"  rel=\"noopener noreferrer\">Bluebeam Session</a>", true);

            var uploadFailed = false;
            foreach (var outputFilePath in outputFiles)
            {
                var fileName = Path.GetFileName(outputFilePath);

                if (!fileName.ToLower().EndsWith(".pdf"))
                {
                    this._logging.Add($"Skipping a non-PDF output file: {fileName}", true);
                    continue;
                }

                // Size is integer-divided twice, so 5,500,000 bytes logs as 5MB and any file under
                // 1 MiB logs as 0MB.
                this._logging.Add($"Uploading: {fileName} with size {(new FileInfo(outputFilePath).Length / 1024 / 1024)}MB", true);

                if (this._applyVersion)
                {
                    // Example: with plan-v1.pdf and plan-v3.pdf in the session, plan.pdf is
                    // uploaded as plan-v4.pdf.
                    int version = GetVersionToUpload(outputFilePath, sessionFiles);
                    fileName = $"{Path.GetFileNameWithoutExtension(outputFilePath)}-v{version}{Path.GetExtension(outputFilePath)}";
                }
                else
                {
                    List<SessionFile> existingFiles = new List<SessionFile>();
                    if (sessionFiles.TotalCount > 0)
                    {
                        // Contains is a substring match, so plan.pdf also matches old-plan.pdf;
                        // only an exact name match is deleted below.
                        existingFiles = sessionFiles.Files.Where(s => s.Name.Contains(fileName)).ToList();
                    }

                    if (existingFiles.Count > 0)
                    {
                        this._logging.Add($"An existing copy of the file is in the session and versioning is not enabled for this post task action. Deleting the old file and uploading the new task output file", true);
                        var existingFile = existingFiles.FirstOrDefault(i => i.Name == fileName);
                        // If only partial matches exist, existingFile is null, no delete is sent
                        // and the failure line is logged; the upload still goes ahead either way.
                        var deleteResponse = existingFile == null ? null : DeleteSessionFile(existingFile.Id).Result;
                        if (deleteResponse == null)
                        {
                            this._logging.Add("Unable to delete the existing file", true);
                        }
                    }
                }

                // Upload is three steps: register the name with the session to get an id and
                // upload URL, PUT the bytes to that URL, then confirm by id; a null at any step
                // marks the run failed and moves on to the next file.
                var getUploadUrlResponse = this.GetUploadUrl(fileName, outputFilePath).Result;
                if (getUploadUrlResponse == null)
                {
                    this._logging.Add("Did not get a valid upload url for the file", true);
                    uploadFailed = true;
                    continue;
                }

                var uploadResult = JsonConvert.DeserializeObject<UploadUrlResponse>(getUploadUrlResponse.Content.ReadAsStringAsync().Result);

                var awsUploadResponse = this.UploadFile(uploadResult.UploadUrl, outputFilePath).Result;
                if (awsUploadResponse == null)
                {
                    this._logging.Add("Was unable to successfully upload the file", true);
                    uploadFailed = true;
                    continue;
                }

                // Confirmation uses the id returned when the upload URL was requested, not a
                // session file id from the earlier list.
                var confirmUploadResponse = this.ConfirmFileUpload(uploadResult.Id).Result;
                if (confirmUploadResponse == null)
                {
                    this._logging.Add("There was an issue uploading the file to Bluebeam", true);
                    uploadFailed = true;
                    continue;
                }
            }

            // False is returned if any file failed inside the loop; the details are in the log.
            if (uploadFailed)
            {
                message = _logging.ToString();
                return false;
            }

            // On success the message is only this line; the collected log goes through the
            // task-bound Logging.
            message = $"{this.GetName()}: Completed.";
            return true;
        }

        /// <summary>
        /// Returns one more than the highest -vN found among session files whose names contain this
        /// file's base name. maxVersion starts at 1, so a match with no suffix (plan.pdf itself)
        /// still yields 2, and no matches yield 1.
        /// </summary>
        private int GetVersionToUpload(string filePath, SessionFilesGetResponse sessionFiles)
        {
            List<SessionFile> existingFiles = new List<SessionFile>();
            if (sessionFiles.TotalCount > 0)
            {
                existingFiles = sessionFiles.Files.Where(s => s.Name.Contains(Path.GetFileNameWithoutExtension(filePath))).ToList();
            }

            if (existingFiles.Count > 0)
            {
                int maxVersion = 1;
                // Anchored at the end of the extensionless name, so plan-v12.pdf gives 12 but
                // plan-v2-final.pdf gives no version.
                var versionPattern = @"v(\d+)$";

                foreach (var file in existingFiles)
                {
                    var fileName = Path.GetFileNameWithoutExtension(file.Name);
                    var match = System.Text.RegularExpressions.Regex.Match(fileName, versionPattern);
                    if (match.Success && int.TryParse(match.Groups[1].Value, out var version))
                    {
                        if (version > maxVersion)
                        {
                            maxVersion = version;
                        }
                    }
                }

                return maxVersion + 1;
            }

            return 1;
        }

        private void CheckOauthTokenExpiration(TaskActionConfig action)
        {
            // A token with 9 minutes left counts as expiring and is re-read from the store; if the
            // re-read token also has 10 minutes or less, the field is nulled, which every caller
            // checks.
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                this._oauthToken = action.GetToken("Bluebeam", action.CurrentProjectId);
                if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
                {
                    this._oauthToken = null;
                }
            }
        }

        /// <summary>
        /// True only when the configured id appears in the sessions visible to the token; a failed
        /// request or an empty list gives false.
        /// </summary>
        private async Task<bool> ValidSessionId()
        {
            var getSessionsResponse = await GetSessions();
            if (getSessionsResponse == null)
            {
                this._logging.Add("Unable to retrieve the active sessions", true);
                return false;
            }

            var sessionsResult = JsonConvert.DeserializeObject<SessionGetResponse>(getSessionsResponse.Content.ReadAsStringAsync().Result);
            if (sessionsResult.TotalCount > 0)
            {
                var sessionCheck = sessionsResult.Sessions.Where(s => s.Id.Equals(_sessionId)).ToList();
                if (sessionCheck.Count == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        // generalized retry helper
        private async Task<HttpResponseMessage> ExecuteRequestWithRetries(string methodName, Func<HttpRequestMessage> GetRequest)
        {
            int maxRetries = 3;
            int delay = 1000; // 1 second initial delay
            int attempt = 1;

            while (attempt <= maxRetries)
            {
                try
                {
                    //This is a new Http request for each attempt as the HttpClient will dispose of
                    //the request after it has executed.
                    var response = await _httpClient.SendAsync(GetRequest());
                    // Any 2xx status counts as success and ends the loop at once.
                    if (response.IsSuccessStatusCode)
                    {
                        return response;
                    }

                    this._logging.Add($"Request failed, retrying -- Reason: {response.StatusCode} : {response.ReasonPhrase}", true);

                    // Transient error codes that warrant retry
                    if (response.StatusCode == HttpStatusCode.RequestTimeout ||
                        response.StatusCode == HttpStatusCode.InternalServerError ||
                        response.StatusCode == HttpStatusCode.BadGateway ||
                        response.StatusCode == HttpStatusCode.ServiceUnavailable ||
                        response.StatusCode == HttpStatusCode.GatewayTimeout ||
                        response.StatusCode == (HttpStatusCode)429) // Rate limited
                    {
                        // Backoff is 1 s after the first transient failure and 2 s after the
                        // second; no wait follows the last attempt. Other non-success statuses
                        // skip the wait but are still resent on the next pass.
                        if (attempt < maxRetries)
                        {
                            await Task.Delay(delay);
                            delay *= 2; // exponential backoff
                        }
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Network failures are logged with inner exception and stack, then retried
                    // with no delay.
                    this._logging.Add($"{methodName} HttpRequestException: {ex.GetType().Name} : {ex.Message}", true);
                    if (ex.InnerException != null) this._logging.Add($" ==> InnerException: {ex.InnerException.GetType().Name} : {ex.InnerException.Message}", true);
                    this._logging.Add($"StackTrace: {ex.StackTrace}", true);
                }
                catch (Exception ex)
                {
                    // A client timeout surfaces here as TaskCanceledException and is retried like
                    // any other exception.
                    this._logging.Add($"{methodName} Exception: {ex.GetType().Name} : {ex.Message}", true);
                    if (ex.InnerException != null) this._logging.Add($" ==> InnerException: {ex.InnerException.GetType().Name} : {ex.InnerException.Message}", true);
                    this._logging.Add($"StackTrace: {ex.StackTrace}", true);
                }

                attempt++;
            }

            // Null is the one failure signal that every caller checks.
            return null;
        }

        private async Task<HttpResponseMessage> GetSessions()
        {
            return await ExecuteRequestWithRetries("GetSessions", () =>
            {
                // Lists the sessions of the token's user, which GetSessions and ValidSessionId
                // compare against the configured session id.
                var requestUrl = $"{_baseUrl}publicapi/v1/sessions";
                return new HttpRequestMessage(HttpMethod.Get, requestUrl)
                {
                    Headers =
                    {
                        { "Authorization", $"Bearer {_oauthToken.AuthToken}" },
                        { "client_id", _clientId }
                    }
                };
            });
        }

        private async Task<HttpResponseMessage> GetSessionFiles()
        {
            return await ExecuteRequestWithRetries("GetSessionFiles", () =>
            {
                // Same path as GetUploadUrl, but GET lists the session's files, read into
                // SessionFilesGetResponse.
                var requestUrl = $"{_baseUrl}publicapi/v1/sessions/{_sessionId}/files";
                return new HttpRequestMessage(HttpMethod.Get, requestUrl)
                {
                    Headers =
                    {
                        { "Authorization", $"Bearer {_oauthToken.AuthToken}" },
                        { "client_id", _clientId }
                    }
                };
            });
        }

        private async Task<HttpResponseMessage> DeleteSessionFile(int fileId)
        {
            return await ExecuteRequestWithRetries("DeleteSessionFile", () =>
            {
                // fileId comes from a SessionFile in the list fetched before the upload loop.
                var requestUrl = $"{_baseUrl}publicapi/v1/sessions/{_sessionId}/files/{fileId}";
                return new HttpRequestMessage(HttpMethod.Delete, requestUrl)
                {
                    Headers =
                    {
                        { "Authorization", $"Bearer {_oauthToken.AuthToken}" },
                        { "client_id", _clientId }
                    }
                };
            });
        }

        private async Task<HttpResponseMessage> GetUploadUrl(string fileName, string filePath)
        {
            return await ExecuteRequestWithRetries("GetUploadUrl", () =>
            {
                var requestUrl = $"{_baseUrl}publicapi/v1/sessions/{_sessionId}/files";
                // Registers the file name with the session; the response body holds the id and
                // upload URL used by UploadFile and ConfirmFileUpload.
                var formData = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Name", fileName),
                    new KeyValuePair<string, string>("Source", filePath),
                    new KeyValuePair<string, string>("Content-Type", "application/x-www-form-urlencoded") 
                };

                var req = new HttpRequestMessage(HttpMethod.Post, requestUrl)
                {
                    Headers =
                    {
                        { "Authorization", $"Bearer {_oauthToken.AuthToken}" },
                        { "client_id", _clientId }
                    }
                };

                req.Content = new FormUrlEncodedContent(formData);
                return req;
            });
        }

        private async Task<HttpResponseMessage> UploadFile(string uploadUrl, string filePath)
        {
            return await ExecuteRequestWithRetries("UploadFileToAWS", () =>
            {
                // The upload URL is used as returned, with no Authorization or client_id header.
                var req = new HttpRequestMessage(HttpMethod.Put, uploadUrl);
                // The whole file is read into memory again on each attempt, since every retry
                // needs fresh content.
                var fileBytes = System.IO.File.ReadAllBytes(filePath);
                req.Content = new ByteArrayContent(fileBytes);
                // Standard S3 header asking the store to encrypt the object at rest with AES-256.
                req.Content.Headers.Add("x-amz-server-side-encryption", "AES256");
                req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                return req;
            });              
        }

        private async Task<HttpResponseMessage> ConfirmFileUpload(int fileId)
        {
            return await ExecuteRequestWithRetries("ConfirmFileUpload", () =>
            {
                var requestUrl = $"{_baseUrl}publicapi/v1/sessions/{_sessionId}/files/{fileId}/confirm-upload";
                return new HttpRequestMessage(HttpMethod.Post, requestUrl)
                {
                    Headers =
                    {
                        { "Authorization", $"Bearer {_oauthToken.AuthToken}" },
                        { "client_id", _clientId }
                    }
                };
            });
        }

        private async Task<bool> GetClientId()
        {
            // The health endpoint is called without auth headers; its JSON is read as HealthCheck
            // and only ClientId is kept.
            var response = await ExecuteRequestWithRetries("GetClientId", () =>
            {
                var requestUrl = $"https://auth.vendor.example/health/bluebeamhealth";
                return new HttpRequestMessage(HttpMethod.Get, requestUrl);
            });
            // Only 200 counts here; another 2xx the helper accepts still gives false and leaves
            // the client id unset.
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                var healthCheckResponse = JsonConvert.DeserializeObject<HealthCheck>(response.Content.ReadAsStringAsync().Result);
                _clientId = healthCheckResponse.ClientId;
                return true;
            }
            return false;
        }
    }
}
