/*
 * Uploads a task's output files to a Dropbox folder through the Dropbox HTTP API v2.
 * TestConfiguration and Execute both turn the targetFolder parameter into the shared _folder
 * field, load the project's Dropbox token and refresh it through ValidationOauthToken. Execute
 * then expands bracketed keywords, checks the folder with FolderExists, creates it when missing,
 * and hands the output files to UploadMultiple. Each file goes to SimpleUploadFile or, above
 * MAX_CHUNK bytes, to UploadInChunks. Both send their requests through executeContentRequest,
 * which wraps them in HttpHelper.RetryOnException, while folder calls go through executeRequest to
 * the API host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using TaskActionAPI;
using TaskActions.Helpers;

namespace TaskActions
{
	public class DropboxUploadAction : ITaskActionProcessor
	{
		/// <summary>
		/// Target folder after normalising: it starts with "/", or it is empty for the root.
		/// TestConfiguration and Execute set it again on each call and the later steps read it, so
		/// an instance holds the folder of its latest call.
		/// </summary>
		private string _folder;
		
		/// <summary>
		/// Host for folder metadata calls such as list and create. File bytes go to the separate
		/// content host in _uploadClient.
		/// </summary>
		private readonly RestClient _client = new RestClient("https://api.dropboxapi.com");
		private readonly RestClient _uploadClient = new RestClient("https://content.dropboxapi.com");

        /// <summary>
        /// Per-request timeout for chunk uploads: 10 × 60 × 1000 = 600,000 ms, which is ten
        /// minutes.
        /// </summary>
        private readonly int _uploadTimeout = 10 * 60 *1000;
        
		/// <summary>
		/// Size limit in bytes. Files larger than 50,000,000 bytes are sent in chunks of at most
		/// this size, and files of this size or smaller go in one request.
		/// </summary>
		private const int MAX_CHUNK = 50000000;

		// Dropbox reads the Dropbox-API-Arg header as JSON with its non-ASCII characters escaped as \uXXXX.
		private static readonly JsonSerializerSettings _headerJson = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };

		/// <summary>
		/// Replaced at the start of TestConfiguration and Execute. In Execute it is bound to the
		/// task, so upload messages from every helper go to that task's log.
		/// </summary>
		private Logging _logging;
		public string GetName()
		{
			return "Dropbox Upload";
		}

		public string GetDisplayName()
		{
			return GetName();
		}

		public bool TestBeforeExecute()
		{
			return false;
		}

		public bool GetIsSynchronous(TaskActionConfig actionConfig)
		{
			return false;
		}

		/// <summary>
		/// Returns the account that authorised the project's Dropbox token, or an empty string when
		/// the project has none.
		/// </summary>
		public string GetOAuthUser(TaskActionConfig actionConfig)
		{
			Token token = actionConfig.GetToken("Dropbox", actionConfig.CurrentProjectId);
			if (token == null)
			{
				return string.Empty;
			}

			return token.AuthenticatedBy;
		}

		/// <summary>
		/// Checks the token and the target folder without uploading anything. A missing folder
		/// still returns true because Execute creates it later. Only a missing, invalid or
		/// unrefreshable token, or an exception from the folder check, returns false; message
		/// collects the step-by-step report.
		/// </summary>
		public bool TestConfiguration(TaskActionConfig action, out string message)
		{
			_logging = new Logging();
			_folder = ActionUtilities.GetParam(action, "targetFolder");
			// Dropbox paths use forward slashes and must start at the root, so "Reports\\Out"
			// becomes "/Reports/Out"; the root itself is the empty path.
			_folder = _folder.Replace("\\", "/");
			if (!_folder.StartsWith("/")) _folder = "/" + _folder;
			if (_folder == "/") _folder = "";
			Token token = action.GetToken("Dropbox", action.CurrentProjectId);
			if (token == null)
			{
				message = "Dropbox must be authorized by the Dalrafen Administrator on the Server Settings/OAuth page.";
				return false;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Attempting Connection with account: " + token.AuthenticatedBy);

			if (token.IsInvalid)
			{
				message = sb.ToString();
				return false;
			}

			// ValidationOauthToken reloads the token when it expires within ten minutes. A null
			// result means the reload found no token.
			token = ValidationOauthToken(action, token);
			if (token == null)
			{
				sb.AppendLine("Unable to access Dropbox, try reauthenticating.");
				message = sb.ToString();
				return false;
			}

			sb.AppendLine("A valid configuration is available");
			sb.AppendLine("Note: currrent Dropbox Token will expire: " + token.Expires.ToLocalTime()
				+ " (server local time)");
			string folder = _folder;
			// A folder containing '[' holds keywords that only Execute can expand, so the test
			// lists the root folder instead.
			if (_folder.Contains("["))
			{
				sb.AppendLine("NOTE: Folder is dynamic, so it won't be specifically tested now. Will create it later.");
				folder = ""; // foldername will be added
			}

			try
			{
				bool exists = FolderExists(token, folder, out string resp);
				if (exists)
				{
					if (folder != "")
					{
						sb.AppendLine("Confirmed folder exists: " + _folder);
					}
					else
					{
						sb.AppendLine("Confirmed that the root folder exists."); 
					}
					message = sb.ToString();
					return true; //folder exists
				}
				else
				{
					sb.AppendLine("Folder " + _folder + " does not exist?");
					sb.AppendLine("But we will attempt to create it when the action runs.");
					message = sb.ToString();
					return true; // try to create it on execute
				}
			}
			catch (Exception ex)
			{
				sb.AppendLine("Error during connection test: " + ex.GetType().Name + ": " + ex.Message);
			}
			message = sb.ToString();
			return false;
		}

		/// <summary>
		/// Uploads every output file of task t. The steps run in order: normalise the folder, get
		/// and refresh the token, expand keywords, make sure the folder exists, then upload.
		/// Returns false with a message when the token or folder step fails, or when any file
		/// upload fails.
		/// </summary>
		public bool Execute(TaskActionConfig action, TaskActionAPI.Task t, out string message)
		{
			_logging = new Logging(t, GetName());
			message = "";
			_folder = ActionUtilities.GetParam(action, "targetFolder");
			_folder = _folder.Replace("\\", "/");
			if (!_folder.StartsWith("/")) _folder = "/" + _folder;
			if (_folder == "/") _folder = "";
			Token token = action.GetToken("Dropbox", t.ProjectId);
			if (token == null)
			{
				message = "Dropbox must be authorized by the Dalrafen Administrator on the Server Settings/OAuth page.";
				return false;
			}

			if (token.IsInvalid)
			{
				message = "Your Dropbox access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.";
				return false;
			}

			t.AddToLog("Validating dropbox token "+token.AuthenticatedBy);
			StringBuilder sb = new StringBuilder();
			token = ValidationOauthToken(action, token);
			if (token == null)
			{
				sb.AppendLine("Unable to access Dropbox, try reauthenticating.");
				message = sb.ToString();
				return false;
			}

			sb.AppendLine("A valid configuration is available");
			sb.AppendLine("Note: currrent Dropbox Token will expire: " + token.Expires.ToLocalTime()
				+ " (server local time)");

			t.AddToLog($"Connecting to Dropbox as {token.AuthenticatedBy}");
			//Perform dynamic replacements on _folder
			if (_folder.Contains('['))
			{
				// Keywords are expanded only here, after the token check. For example,
				// "/Out/[Project]" for a project named Alpha becomes "/Out/Alpha", and [Date]
				// becomes the local date as eight digits in yyyyMMdd form. The custom-date and
				// project-substring helpers receive t.AddToLog for their messages.
				_folder = ActionUtilities.ReplaceKeyword(_folder, "[Project]", t.ProjectName);
				_folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectId]", t.ProjectId);
				_folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectFolder]", t.ProjectWorkingFolder);
				_folder = ActionUtilities.ReplaceKeyword(_folder, "[Server]", t.Server);
				_folder = ActionUtilities.ReplaceKeyword(_folder,"[Date]", DateTime.Now.ToString("yyyyMMdd"));
				_folder = ActionUtilities.ReplaceCustomDate(_folder, t.AddToLog);
				_folder = ActionUtilities.ReplaceProjectSubstring(_folder, t.ProjectName, t.AddToLog);
			}

			// The expanded path is checked again here. Any answer other than 200 leads to a create
			// call, and the action stops if that create fails.
			bool exists = FolderExists(token, _folder, out string resp);
			if (!exists)
			{
				t.AddToLog($"Creating folder: {_folder}");
				bool created = CreateFolder(token, _folder, out resp);
				if (!created)
				{
					t.AddToLog($"Unable to create requested folder: {resp}");
					t.AddToLog("Quitting Action");
					message = $"Unable to create requested folder: {resp}";
					return false; 
				}
			}
			
			// The folder path is HTML-attribute-encoded before it goes into the link markup
			// written to the task log.
			_logging.Add( "Delivering file(s) to =><a href=\"https://dropbox.com/work/" + 
				HttpUtility.HtmlAttributeEncode(_folder) + "\" target=\"_blank\"  rel=\"noopener noreferrer\">Dropbox</a>",true);
			
			// Parallel upload is on by default. Setting the NO_DROPBOX_PARALLEL environment
			// variable to "true", in any letter case, turns it off whatever the InParallel
			// parameter says.
			bool parallel = ActionUtilities.GetParamBool(action, "InParallel", true);
			var environmentParallel = Environment.GetEnvironmentVariable("NO_DROPBOX_PARALLEL");
			if (!string.IsNullOrEmpty(environmentParallel)
			    && environmentParallel.ToLower() == "true")
			{
				parallel = false;
			}

			_logging?.Add($"Preparing to upload. Parallel uploads: {(parallel? "Enabled" : "Disabled")}",true);
			// mute is always passed as false from this call.
			bool results = UploadMultiple(action, token, t.OutputFiles, _folder, parallel, false);
			if (!results)
			{
				message = "Encountered Errors during upload. See logging for more details.";
			}
			return results;
		}



		public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
		{
			// There are no callable methods for this action, so every name throws.
			throw new Exception("Unable to retrieve action method: " + methodName);
		}

		#region "Execute Helpers"
		// checks if folder exists, code is 200 if so: https://www.dropbox.com/developers/documentation/http/documentation#files-list_folder
		internal bool FolderExists(Token t, string folder, out string msg)
		{
			// Any answer other than 200 counts as false, not only a missing path, and msg then
			// holds status, description and body joined by "/". An empty folder string lists the
			// root.
			msg = "";
			var request = new RestRequest("/2/files/list_folder", Method.POST);
			request.AddHeader("Authorization", $"Bearer {t.AuthToken}");
			request.AddHeader("Content-Type", "application/json");
			request.AddJsonBody(new Dictionary<string,dynamic>
			{
				{"path", folder},
				{"recursive", false},
				{"include_media_info", false},
				{"include_deleted", false},
				{"include_has_explicit_shared_members", false},
			});
			var resp = executeRequest(request);
			if (resp.StatusCode == HttpStatusCode.OK)
			{
				return true;
			}

			msg = resp.StatusCode.ToString() + "/" + resp.StatusDescription + "/"+ resp.Content;
			return false;
		}

		/// <summary>
		/// Creates the folder at the exact path because autorename is off. Returns true on 200;
		/// otherwise errMsg holds the response body.
		/// </summary>
		internal bool CreateFolder(Token t, string folder, out string errMsg)
		{
			errMsg = "";
			var request = new RestRequest("/2/files/create_folder", Method.POST);
			request.AddHeader("Authorization", $"Bearer {t.AuthToken}");
			request.AddHeader("Content-Type", "application/json");
			request.AddJsonBody(new Dictionary<string, dynamic>
			{
				{"path", folder},
				{"autorename", false},
			});
			
			var resp = executeRequest(request);
			if (resp.StatusCode == HttpStatusCode.OK)
			{
				return true;
			}
			errMsg = resp.Content;
			return false;
		}

		internal bool IsValidFolderFormat(string folder)
		{
			Regex pattern = new Regex(@"(/(.|[\r\n])*)?|(ns:[0-9]+(/.*)?)");
			return pattern.IsMatch(folder);
		}
		/// <summary>
		/// Uploads each local file into targetFolder under its own file name. Returns true only
		/// when no file failed. A failure is logged and counted rather than thrown, so other files
		/// still upload. Two local files with the same name map to the same Dropbox path, and
		/// whichever upload finishes last overwrites the other.
		/// </summary>
		internal bool UploadMultiple(
			TaskActionConfig action,
			Token t, 
			IList<string> localPaths, 
			string targetFolder, 
			bool inParallel,
			bool mute)
		{
			// In the parallel branch these counters are raised with Interlocked because the
			// iterations run on several threads.
			int numSuccess = 0, numFail = 0;
			//upload in parallel by default, unless one thread cannot refresh
			if (inParallel)
			{
				Parallel.ForEach(localPaths, (file, state) =>
				{
					try
					{



						// Every file re-checks the token, so a token that expires during a long
						// batch is reloaded before its upload. A failed reload stops the loop and
						// counts this file as failed; files not yet started are skipped.
						var token = ValidationOauthToken(action, t);
						if (token == null)
						{
							_logging.Add("Dropbox authentication token could not be refeshed",true);
							state.Stop();
							Interlocked.Increment(ref numFail);
							return;
						}
						
						//target path consists of base folder=[targetFolder] + filename 
						var thisTargetPath = targetFolder.TrimEnd('/') + "/" + Path.GetFileName(file);
						//Upload file (simple if it is small) => ref: https://www.dropbox.com/developers/documentation/http/documentation#files-upload
						var fi = new FileInfo(file);
                        _logging?.Add($"Uploading File {fi.Name} Size: {fi.Length:N0}",true);
						// Files above MAX_CHUNK take the session upload, and the rest are sent in
						// one request. For the target path, a targetFolder of "/Out" or "/Out/"
						// with the file "C:\tmp\a.csv" gives "/Out/a.csv", and the root folder ""
						// gives "/a.csv".
						var id = fi.Length > MAX_CHUNK ? UploadInChunks(token, file, thisTargetPath, mute) : SimpleUploadFile(token, file, thisTargetPath, mute);
					 	_logging?.Add($"=> Upload of {fi.Name} completed with id {id}",true);
						Interlocked.Increment(ref numSuccess);
					}
					catch (Exception e)
					{
						_logging?.Add("Error uploading file " + Path.GetFileName(file) + ": " + e.GetType().Name + ": " + e.Message, true);
						Interlocked.Increment(ref numFail);
					}
				});
			}
			else
			{
				// In the sequential branch, t is replaced by each refreshed token for later files.
				// A failed refresh returns false at once, without the summary log line.
				foreach (var file in localPaths)
				{
					try
					{
						t = ValidationOauthToken(action, t);
						if (t == null)
						{
							_logging.Add("Dropbox authentication token could not be refeshed",true);
							return false;
						}
						//target path consists of base folder=[targetFolder] + filename 
						var thisTargetPath = targetFolder.TrimEnd('/') + "/" + Path.GetFileName(file);
						//Upload file (simple if it is small) => ref: https://www.dropbox.com/developers/documentation/http/documentation#files-upload
						var fi = new FileInfo(file);
                        _logging?.Add($"Uploading File {fi.Name} Size: {fi.Length:N0}",true);
						var id = fi.Length > MAX_CHUNK ? UploadInChunks(t, file, thisTargetPath, mute) : SimpleUploadFile(t, file, thisTargetPath,mute);
						_logging?.Add($"=> Upload of {fi.Name} completed with id {id}",true);
						numSuccess++;
					}
					catch (Exception e)
					{
						_logging?.Add("Error uploading file " + Path.GetFileName(file) + ": " + e.GetType().Name + ": " + e.Message, true);
						numFail++;
					}
				}

			}

			// Success means zero failures, so an empty file list returns true with a count of 0.
			if (numFail == 0)
			{
				_logging?.Add($"Successfully uploaded all {numSuccess} file(s).", true);
				return true;
			}

			_logging?.Add("Encountered Errors during upload: " +
							$"Successful: {numSuccess} Failed: {numFail}", true);
			return false;
		}

		// https://www.dropbox.com/developers/documentation/http/documentation#files-upload
		internal string SimpleUploadFile(Token t, string localPath, string targetFilePath, bool mute)
		{
			var request = new RestRequest("/2/files/upload", Method.POST);
			request.AddHeader("Authorization", $"Bearer {t.AuthToken}");
			request.AddHeader("Content-Type", "application/octet-stream");
			request.AddHeader("Dropbox-API-Arg", JsonConvert.SerializeObject(
				new { path = targetFilePath, mode = "overwrite", autorename = false, mute }, _headerJson));
			var fi = new FileInfo(localPath);
			_logging?.Add($"Calling Simple Upload/Single File: {fi.Name}: {fi.Length} bytes",true);
			byte[] file = null;
			using (var fs = new FileStream(localPath, FileMode.Open, FileAccess.Read))
			{
				using (var reader = new BinaryReader(fs))
				{
					// The int cast holds because UploadMultiple sends only files of at most
					// MAX_CHUNK bytes here. The whole file is held in memory for the request.
					file = reader.ReadBytes((int) fi.Length);
				}
			}

			request.AddHeader("Content-Length", fi.Length.ToString());
			//Per documentation - do not reset the ContentType
			request.Parameters.Add(new Parameter("application/octet-stream", file, ParameterType.RequestBody));
			//upload file in this request
			var resp = executeContentRequest(request);
			_logging?.Add($"  => Completed upload: ({resp.StatusCode}) Response : {resp.Content}",false);
			if (resp.StatusCode == HttpStatusCode.OK)
			{
				var fileDetails = JObject.Parse(resp.Content);
				if (fileDetails["id"] == null)
				{
					return "UNKNOWN";
				}

				return fileDetails["id"].ToString();
			}

			throw new SystemException("Failure to upload file: " + localPath + " Code: " +
				resp.StatusCode + "/" + resp.StatusDescription + "/" + resp.Content);
		}

		/// <summary>
		/// Uploads a file larger than MAX_CHUNK through an upload session. The first chunk starts
		/// the session, middle chunks append at the running offset, and the last chunk finishes it
		/// and commits the target path. For example, a 120,000,000-byte file is sent as start
		/// 50,000,000 at offset 0, then append 50,000,000 at offset 50,000,000, then finish
		/// 20,000,000 at offset 100,000,000.
		/// </summary>
		internal string UploadInChunks(Token t, string localPath, string targetFilePath, bool mute)
		{
			//chunked files upload => ref API: https://www.dropbox.com/developers/documentation/http/documentation#files-upload_session-start
			//ref Tutorial: https://www.dropbox.com/lp/developers/reference/stories/large_file_upload_c
			var commonHeaders = new Dictionary<string, string>
				{ { "Authorization", "Bearer " + t.AuthToken }, { "Content-Type", "application/octet-stream" } };
			var fi = new FileInfo(localPath);
			var buffer = new byte[0] {};
			var remainingBytes = fi.Length;
			_logging?.Add($"Calling UploadInChunks/Single File: {fi.Name}: {fi.Length:N0}",true);
			int chunkNumber = 0;
			long offset = 0;
			string uploadSessionId = null;
			//Read Data from the file until you reach the end of the file. 
			using (var fs = new FileStream(localPath, FileMode.Open, FileAccess.Read))
			{
				using (var reader = new BinaryReader(fs))
				{
					while (remainingBytes > 0)
					{
						chunkNumber++;
						var lengthToRead = (int)Math.Min(remainingBytes, MAX_CHUNK);
						buffer = reader.ReadBytes(lengthToRead);
						Trace.WriteLine("  => " + fi.Name + " Chunk #" + chunkNumber);
						remainingBytes -= lengthToRead;
						
						// first chunk
						if (chunkNumber <= 1)
						{
							// Every later chunk needs the session id from this start response.
							// UploadMultiple sends only files above MAX_CHUNK, so there are at
							// least two chunks and the start chunk is never also the final one.
							var startReq = new RestRequest("/2/files/upload_session/start", Method.POST);
							foreach(var kvp in commonHeaders)
								startReq.AddHeader(kvp.Key, kvp.Value);
							
							startReq.AddHeader("Dropbox-API-Arg", "{\"close\": false}");
							startReq.AddHeader("Content-Length", lengthToRead.ToString());
							startReq.Parameters.Add(new Parameter("application/octet-stream", buffer, ParameterType.RequestBody));
							startReq.Timeout = _uploadTimeout;
							var firstResp = executeContentRequest(startReq);
							if (firstResp.StatusCode != HttpStatusCode.OK)
							{
								throw new SystemException("Error uploading file: " + localPath + ": Code: " +
														  firstResp.StatusCode + "/" + firstResp.StatusDescription + "/" + firstResp.Content);
							}
							var startResults = JObject.Parse(firstResp.Content);
							uploadSessionId = startResults["session_id"].ToString();
							
						} 
						// not last chunk
						else if (remainingBytes > 0)
						{
							var appendReq = new RestRequest("/2/files/upload_session/append_v2", Method.POST);
							foreach (var kvp in commonHeaders)
								appendReq.AddHeader(kvp.Key, kvp.Value);
							if (string.IsNullOrEmpty(uploadSessionId))
							{
								throw new SystemException($"Cannot continue with upload of {localPath} because there was no session info!");
							}

							// The offset tells Dropbox where this chunk begins; it is the total
							// length of all earlier chunks.
							appendReq.AddHeader("Dropbox-API-Arg", "{\"cursor\": {\"session_id\": \"" +
								uploadSessionId + "\",\"offset\": " + offset + "},\"close\": false }");
							appendReq.AddHeader("Content-Length", lengthToRead.ToString());
							appendReq.Parameters.Add(new Parameter("application/octet-stream", buffer, ParameterType.RequestBody));
							appendReq.Timeout = _uploadTimeout;
							{
								var appendResp = executeContentRequest(appendReq);
								if (appendResp.StatusCode != HttpStatusCode.OK)
								{
									throw new SystemException("Error uploading file: " + localPath + ": Code: " +
															  appendResp.StatusCode + "/" + appendResp.StatusDescription + "/" +
															  appendResp.Content);
								}
							}
						} 
						// last chunk
						else
						{
							var finishReq = new RestRequest("/2/files/upload_session/finish", Method.POST);
							foreach (var kvp in commonHeaders)
								finishReq.AddHeader(kvp.Key, kvp.Value);

							if (string.IsNullOrEmpty(uploadSessionId))
							{
								throw new SystemException($"Cannot continue with upload of {localPath} because there was no session info!");
							}

							// The finish header commits the path with mode overwrite. It is
							// serialised with _headerJson so that non-ASCII characters in the path
							// are escaped.
							finishReq.AddHeader("Dropbox-API-Arg", JsonConvert.SerializeObject(new {
								cursor = new { session_id = uploadSessionId, offset },
								commit = new { path = targetFilePath, mode = "overwrite", autorename = false, mute } }, _headerJson));
							finishReq.AddHeader("Content-Length", lengthToRead.ToString());
							finishReq.Parameters.Add(new Parameter("application/octet-stream", buffer, ParameterType.RequestBody));
							finishReq.Timeout = _uploadTimeout;
							{
								var finishResp = executeContentRequest(finishReq);
								_logging?.Add($"  => Completed Chunked Upload  ({finishResp.StatusCode}) Response : {finishResp.Content}",false);
								if (finishResp.StatusCode != HttpStatusCode.OK)
								{
									throw new SystemException("Error uploading file: " + localPath + ": Code: " +
															  finishResp.StatusCode + "/" + finishResp.StatusDescription + "/" +
															  finishResp.Content);
								}

								var fileDetails = JObject.Parse(finishResp.Content);
								return fileDetails["id"] != null ? fileDetails["id"].ToString() : "UNKNOWN";
							}
						}
						// The offset advances only after the start and append chunks, because the
						// finish branch returns before reaching this line.
						offset += lengthToRead;
					}
				}
			}

			// Reached only when the loop ends without sending a final chunk.
			throw new ApplicationException("Not sure how we got to the end of chunked upload with no file id?");
		}

		/// <summary>
		/// Returns the token unchanged unless it expires within ten minutes of the current UTC
		/// time. In that case it reloads the stored Dropbox token for the action's current project,
		/// which may be null. For example, a token expiring in 8 minutes is reloaded, and one
		/// expiring in 15 minutes is kept.
		/// </summary>
		private Token ValidationOauthToken(TaskActionConfig action, Token oauthToken)
		{
			if (oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
			{
				oauthToken = action.GetToken("Dropbox", action.CurrentProjectId);
			}
			return oauthToken;
		}
		#endregion "Execute Helpers"

		#region "Rest Actions"
		/// <summary>
		/// General purpose rest call code that wraps the RestSharp execution flow
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		private IRestResponse executeRequest(RestRequest req)
		{
			// Returns the response as it is; callers check the status themselves.
			return _client.Execute(req);
		}

		/// <summary>
		/// General mechanism for making hte call and waiting for upload
		/// Note in this case the _uploadClient uses a different service endpoint to the dropbox api 
		/// via its servers (hence the different BaseUrl ) to perform the upload
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		private IRestResponse executeContentRequest(RestRequest req)
		{
			// Holds the response of the latest attempt, which is what the caller receives.
			IRestResponse response = new RestResponse();
			HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () =>
			{
				response = _uploadClient.Execute(req);
				// A 429 response throws a RateLimitException carrying any Retry-After seconds,
				// so the call is retried after that wait.
				if ((int)response.StatusCode == 429)
				{
					var limit = new RateLimitException("Rate Limit Exception Exceeded.");
					var header = response.Headers.FirstOrDefault(h => h.Name.ToUpper() == "RETRY-AFTER");
					if (header != null && int.TryParse(header.Value.ToString(), out var i))
					{
						limit.DelaySeconds = i;
					}
					throw limit;
				}
				// Transport failures are turned into exceptions so the retry helper sees them.
				// Other HTTP error statuses are returned to the caller unchanged.
				if (response.ErrorException != null)
				{
					throw new Exception("REST API Connectivity Issue: " + response.ErrorException.GetType().Name +
										": " +
										response.ErrorException.Message, response.ErrorException);
				}
			},new List<Type> {typeof(RateLimitException)});
			return response;
		}
		#endregion
		
	}
}
