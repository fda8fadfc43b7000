/*
 * Uploads a task's output files to an Egnyte folder chosen by the folderId parameter, and answers
 * folder-browsing calls. GetConfiguration copies projectId and folderId into fields. Initialize
 * then loads the token and checks that the folder can be reached and is not a root folder, and
 * TestConfiguration runs only that check. Execute sends the files one at a time through
 * EgnyteDataAccess, using chunks above CHUNK_SIZE bytes. ExecuteMethod returns JSON for root
 * folders, for subfolders, or for the root list with the selected folder's ancestor chain built by
 * GetParentFolderStructure.
 */
using System;
using System.Linq;
using System.Text;
using log4net;
using Newtonsoft.Json.Linq;
using RestSharp;
using TaskActionAPI;
using System.IO;
using System.Threading.Tasks;
using TaskActions.Egnyte;

namespace TaskActions
{
	public class EgnyteUploadAction : ITaskActionProcessor
	{
		public static string EgnyteDevAPI = "https://{domain}.egnyte.com";

		/// <summary>
		/// GetConfiguration fills these from the parameters, and a missing key leaves the value
		/// from an earlier call in place.
		/// </summary>
		private string _projectId;
		private string _folderId;
		private Token _oauthToken;
		/// <summary>
		/// 10 × 1024 × 1024 = 10,485,760 bytes. Larger files go through UploadChunked with this
		/// chunk size, and the rest go through UploadSimple.
		/// </summary>
		private int CHUNK_SIZE = 10 * 1024 * 1024;
		
		private Logging _logging;
		public string GetName()
		{
			return "Egnyte Upload";
		}

		public string GetDisplayName()
		{
			return GetName();
		}

		public bool TestBeforeExecute()
		{
			return true;
		}

		public bool GetIsSynchronous(TaskActionConfig actionConfig)
		{
			return false;
		}

		/// <summary>
		/// Also keeps the loaded token in _oauthToken, which later calls overwrite.
		/// </summary>
		public string GetOAuthUser(TaskActionConfig actionConfig)
		{
			_oauthToken = actionConfig.GetToken("Egnyte", actionConfig.CurrentProjectId);
			if (_oauthToken != null)
			{
				return _oauthToken.AuthenticatedBy;
			}

			return string.Empty;
		}

		/// <summary>
		/// Answers folder queries chosen by methodName, compared without regard to case. An unknown
		/// name returns empty strings. Throws when the project has no Egnyte token.
		/// </summary>
		public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
		{
			_logging = new Logging();
			_oauthToken = actionConfig.GetToken("Egnyte", actionConfig.CurrentProjectId);
			if (_oauthToken == null)
			{
				throw new Exception("Error loading OAuth token for Egnyte");
			}
			GetConfiguration(actionConfig);

			var provider = new EgnyteDataAccess(_logging, _oauthToken);
			StringBuilder logging = new StringBuilder();
			switch (methodName.ToLower())
			{
				case "getrootfolders":
					var rootData = provider.GetRootFolders(logging);
					log = logging.ToString();
					return rootData.ToString();
				case "getfolders":
					var foldersData = provider.GetFolders(logging, _folderId);
					log = logging.ToString();
					return foldersData.ToString();
				// Returns the root folder list with the selected folder's ancestor chain placed
				// under "child" of the matching root. For example, with C selected under B under
				// root A, the chain is A{child: B{child: C}}, and root A in the list gets child B.
				case "getchildfolder":
				{
					if (string.IsNullOrEmpty(_folderId))
					{
						logging.AppendLine("Unable to retrieve the selected folder id.");
						log = logging.ToString();
						return string.Empty;
					}
					logging.AppendLine("Retrieving folders from Egnyte");
					var rootFolder = provider.GetRootFolders(logging);

					var parentFolder = GetParentFolderStructure(logging, _folderId);
					if (parentFolder != null)
					{
						// find the parent folder, and set the child to this parent's child
						if(parentFolder != null)
						{
							var parentId = parentFolder["id"].ToString();
							foreach (var data in rootFolder)
							{
								if (data["id"].ToString().Equals(parentId, StringComparison.OrdinalIgnoreCase))
								{
									data["child"] = parentFolder["child"];
									break;
								}
							}

						}
					}
					else
					{
						logging.AppendLine("Unable to retrieve folder structure");
					}
					log = logging.ToString();
					return rootFolder.ToString();
				}
			}
			log = string.Empty;
			return string.Empty;
		}

		/// <summary>
		/// Runs only Initialize. An exception it lets through becomes a false result carrying its
		/// message.
		/// </summary>
		public bool TestConfiguration(TaskActionConfig action, out string message)
		{
			_logging = new Logging();
			StringBuilder log = new StringBuilder();
			try
			{
				bool results = Initialize(log, action);
				message = log.ToString();
				return results;
			}
			catch (Exception e)
			{
				log.AppendLine("Error running test: " + e.Message);
			}
			message = log.ToString();
			return false;
		}

		public bool Execute(TaskActionConfig action, TaskActionAPI.Task t, out string message)
		{
			_logging = new Logging(t, GetName());
			StringBuilder log = new StringBuilder();
			try
			{
				bool res = Initialize(log, action);
				if (res)
				{
					var provider = new EgnyteDataAccess(_logging, _oauthToken);
					var folder = provider.GetFolderDetails(log, _folderId);
					if (folder != null)
					{
						_logging.Add("Delivering file(s) to =><a href=\"https://tenant.egnyte.example/navigate/folder/" + 
							_folderId + "\" target=\"_blank\"  rel=\"noopener noreferrer\">Egnyte</a>",true);
						bool allUploaded = true;
						foreach (var file in t.OutputFiles)
						{
							var info = new FileInfo(file);
							try
							{
								// The target path is the Egnyte folder's own path plus the local
								// file name.
								var path = folder["path"] + "/" + info.Name;
								if (info.Length > CHUNK_SIZE)
								{
									provider.UploadChunked(log, path, file, CHUNK_SIZE);
								}
								else
								{
									provider.UploadSimple(log, path, file);
								}
							}
							catch (Exception e)
							{
								// An error on one file is logged and the loop goes on. Execute
								// returns false when any file fails.
								log.AppendLine("Error Uploading file: " + info.FullName + ": " + e.Message);
								allUploaded = false;
							}

							// A half-second pause follows every file, whether or not its upload
							// failed.
							System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.5)).Wait();
						}
						message = log.ToString();
						return allUploaded;
					}
					log.AppendLine("Unable to locate folder: " + _folderId);
				}
				message = log.ToString();
				return false;
			}
			catch (Exception e)
			{
				log.AppendLine("Error running task: " + e.Message);
			}
			message = log.ToString();
			return false;
		}

		/// <summary>
		/// The checks run in this order: folder id, token present, token valid, then a folder
		/// lookup. Each failure appends a reason to log and returns false. A folder lookup that
		/// returns null gives false without a message of its own here.
		/// </summary>
		private bool Initialize(StringBuilder log, TaskActionConfig action)
		{
			GetConfiguration(action);
			if (string.IsNullOrEmpty(_folderId))
			{
				log.AppendLine("You must specify a shared folder.");
				return false;
			}
			_oauthToken = action.GetToken("Egnyte", action.CurrentProjectId);
			if (_oauthToken == null)
			{
				log.AppendLine("You must authenticate Dalrafen with Egnyte.");
				return false;
			}

			log.AppendLine("Checking Egnyte Authenticated by " + _oauthToken.AuthenticatedBy);
			if (_oauthToken.IsInvalid)
			{
				log.AppendLine("Your Egnyte access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
				return false;
			}

			try
			{
				var provider = new EgnyteDataAccess(_logging, _oauthToken);
				log.AppendLine("Attempting to retrieve folder " + _folderId + " from Egnyte");
				var folder = provider.GetFolderDetails(log, _folderId);
				if (folder != null)
				{
					log.AppendLine("Checking this is not a root folder");
					var roots = provider.GetRootFolders(log);
					foreach (JObject data in roots)
					{
						// cant upload to root folder, only folder contained in it
						if (data["id"] != null && data["id"].ToString() == folder["id"]?.ToString())
						{
							log.AppendLine("This is a root folder and cannot be uploaded to");
							return false;
						}
					}
					log.AppendLine("This is a valid folder for upload!");
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				log.AppendLine("The selected Egnyte folder cannot be accessed.");
				return false;
			}
		}

		/// <summary>
		/// Walks up from folderId through parent_id until that is missing, empty or "nil", nesting
		/// each folder under its parent as "child". Returns the topmost folder with the chain below
		/// it, or null on any exception. It makes one details request per level.
		/// </summary>
		private JObject GetParentFolderStructure(StringBuilder log, string folderId, JObject childFolder = null)
		{
			log.AppendLine("Retrieving folder from ShareURL: " + folderId);
			try
			{
				var provider = new EgnyteDataAccess(_logging, _oauthToken);
				var folderData = provider.GetFolderDetails(log, folderId);

				// if there is a child folder, set it on this one to re-create the tree
				if (childFolder != null)
				{
					folderData["child"] = childFolder;
				}
				// if there is a parent folder, go/find it, else return this object
				if (folderData["parent_id"] != null && !string.IsNullOrEmpty(folderData["parent_id"].ToString()) &&
					!folderData["parent_id"].ToString().Equals("nil", StringComparison.OrdinalIgnoreCase))
				{
					return GetParentFolderStructure(log, folderData["parent_id"].ToString(), folderData);
				}
				else
				{
					return folderData;
				}
			}
			catch (Exception e)
			{
				log.AppendLine("Unable to parse the response selected folder data");
			}
			return null;
		}

		private void GetConfiguration(TaskActionConfig config)
		{
			if (config.Parameters.ContainsKey("projectId"))
			{
				try
				{
					_projectId = config.Parameters["projectId"];
				}
				catch (Exception e)
				{
				}
			}
			if (config.Parameters.ContainsKey("folderId"))
			{
				try
				{
					_folderId = config.Parameters["folderId"];
				}
				catch (Exception e)
				{
				}
			}
		}
	}

}
