// File: FTPAction.cs

using System;
using System.Linq;
using System.Text;
using TaskActionAPI;

namespace TaskActions
{
	/// <summary>
	/// Interface to FTP-based task action
	/// </summary>
	public class FTPAction : ITaskActionProcessor
	{
		#region ITaskActionProcessor Members

		/// <summary>
		/// Get the name of this action
		/// </summary>
		/// <returns>Name of task action</returns>
		public string GetName()
		{
			return "Post to FTP";
		}

		/// <summary>
		/// Get the user-friendly display name for this action
		/// </summary>
		/// <returns>Action display name</returns>
		public string GetDisplayName()
		{
			return GetName();
		}

		/// <summary>
		/// Determine if this task is to be executed synchronously, or if it is asynchronous
		/// AKA - don't hang around to wait for it to finish
		///
		/// For FTP, don't wait
		///
		/// </summary>
		/// <param name="actionConfig">TaskActionConfig of this instance</param>
		/// <returns>True if synchronous, False if not</returns>
		public bool GetIsSynchronous(TaskActionConfig actionConfig)
		{
			// Always false, so the runner does not wait for the upload to finish.
			return false;
		}

		/// <summary>
		/// FTP doesn't need a user... return empty
		/// </summary>
		/// <param name="actionConfig"></param>
		/// <returns></returns>
		public string GetOAuthUser(TaskActionConfig actionConfig)
		{
			// FTP authenticates with the configured user and password, so there is no OAuth user
			// to report.
			return string.Empty;
		}

		/// <summary>
		/// Determine if this task action can be successfully tested, meaning no 
		/// ApplicationException from TestConfiguration or Execute
		/// </summary>
		/// <returns>True if it can be tested, False if not</returns>
		public bool TestBeforeExecute()
		{
			return true;
		}

		/// <summary>
		/// Test TaskActionConfig properties and see if they will connect OK
		/// </summary>
		/// <param name="action">TaskAction Configuration</param>
		/// <param name="message">Details if Configuration isn't OK</param>
		/// <returns>true if config is OK, false if not</returns>
		public bool TestConfiguration(TaskActionConfig action, out string message)
		{
			var errMsg = new StringBuilder();

			// ApplicationException carries the expected configuration failures and is reported by
			// its message alone; any other exception is reported with its type name so unexpected
			// failures stand out.
			try
			{
				// Get parameters from configuration
				getConfiguration(action);

				errMsg.AppendLine("Attempting to connect");

				// Try to contact FTP server, getting the contents of the folder
				var ftp = new FTPClient(_server, _user, _pass);

				// If it contains dynamic tags, then we won't be able to determine if it contains anything
				if (_folder.Contains('['))
				{
					// A folder with placeholders such as [Project] can only be resolved from a
					// Task in Execute, so the existence check is skipped and the test still
					// reports success.
					errMsg.AppendLine("Because the folder contains dynamic entries, we cannot check it here.");
					message = "Configuration is PROBABLY good: " + Environment.NewLine + errMsg.ToString();
					return true;
				}

				// A missing folder fails the test here, although Execute would try to create it.
				if (!ftp.DirectoryExists(_folder))
				{
					throw new ApplicationException("The folder does not exist: " + _folder);
				}
				else
				{
					errMsg.AppendLine("Folder exists. Checking contents:");

					string[] foldernames;
					string[] filenames;

					ftp.GetFolderContents(_folder, out foldernames, out filenames); // Get the folders and filenames in the folder
					// The null checks guard the listing output; GetFolderContents itself always
					// returns arrays, possibly empty.
					if (foldernames != null)
					{
						errMsg.AppendLine("Sub-Folder(s): ");
						foreach (var f in foldernames)
						{
							errMsg.AppendLine("  " + f);
						}
					}

					errMsg.AppendLine();
					if (filenames != null)
					{
						errMsg.AppendLine("File(s): ");
						foreach (var f in filenames)
						{
							errMsg.AppendLine("  " + f);
						}
					}

					message = "Configuration is Good: " + Environment.NewLine + errMsg.ToString();
					return true;

				} // END if

			} // END try

			catch (ApplicationException e)
			{
				errMsg.AppendLine(e.Message);
				message = errMsg.ToString();
				return false;
			}
			catch (Exception e)
			{
				errMsg.AppendLine("Exception: " + e.GetType().Name + ": " + e.Message);
				message = errMsg.ToString();
				return false;
			}

		} // END public bool TestConfiguration(TaskAction action, out string message)

		/// <summary>
		/// Execute this task action
		/// We will be sending the input files to the specified folder
		/// </summary>
		/// <param name="action">TaskActionConfig configuration for processing</param>
		/// <param name="t">Task</param>
		/// <param name="message">Any errors that occured if the return is false</param>
		/// <returns>True if success, False if not. The error message text will go in message</returns>
		public bool Execute(TaskActionConfig action, Task t, out string message)
		{
			var errMsg = new StringBuilder();
			try
			{
				// Get parameters from configuration
				getConfiguration(action);

				// Placeholders are replaced in this order, so [Project] is handled before
				// [ProjectId] and [ProjectFolder].
				if (_folder.Contains('[')) // This contains some dynamic element so fix it up
				{
					// Replace the dynamic fields with what we know
					_folder = ActionUtilities.ReplaceKeyword(_folder, "[Project]", t.ProjectName);
					_folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectId]", t.ProjectId);
					_folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectFolder]", t.ProjectWorkingFolder);
					_folder = ActionUtilities.ReplaceKeyword(_folder, "[Server]", t.Server);
					// [Date] uses local time in yyyyMMdd form; for example, the fifth of March in
					// year 2024 gives 20240305.
					_folder = ActionUtilities.ReplaceKeyword(_folder, "[Date]", System.DateTime.Now.ToString("yyyyMMdd"));
					// The custom date and project substring forms are handled after the fixed
					// keywords, and their messages go to the task log.
					_folder = ActionUtilities.ReplaceCustomDate(_folder, t.AddToLog);
					_folder = ActionUtilities.ReplaceProjectSubstring(_folder, t.ProjectName, t.AddToLog);
				}

				// Prepare for ftp:
				errMsg.AppendLine("Posting to FTP Server: " + _server + " as " + _user);
				// Listing, folder creation and uploads each open their own request with the same
				// credentials.
				var ftp = new FTPClient(_server, _user, _pass);

				// Create folder (if it doesn't exist)
				if (!ftp.DirectoryExists(_folder))
				{
					errMsg.AppendLine("Creating folder: " + _folder);
					// A failed create only adds a warning; the upload that follows still runs and
					// fails on its own if the folder is truly missing.
					if (!ftp.CreateDirectory(_folder))
					{
						errMsg.AppendLine("Warning: unable to create folder!");
					}
				}

				// Send to FTP
				errMsg.AppendLine("Uploading " + t.OutputFiles.Count + " file(s) to " + _server);
				// Files are sent one at a time, so the first failure stops the rest while earlier
				// files stay on the server.
				foreach (var filepath in t.OutputFiles)
				{
					// FileInfo.Length throws for a missing file, so a bad path fails before the
					// upload starts.
					errMsg.AppendLine("Uploading file: " + System.IO.Path.GetFileName(filepath) + " Size: " + new System.IO.FileInfo(filepath).Length);
					ftp.UploadFile(_folder, filepath);
				}

				// Success!
				errMsg.AppendLine("Files uploaded successfully");

				message = errMsg.ToString();
				return true;
			}
			catch (Exception e)
			{
				errMsg.AppendLine(e.Message);
				message = errMsg.ToString();
				return false;
			}

		} // END public bool Execute(TaskActionConfig action, Task t, out string message)

		/// <summary>
		/// Get the Configuration parameters from the action
		/// </summary>
		/// <param name="action"></param>
		private void getConfiguration(TaskActionConfig action)
		{
			// The fields are set again on every call, so each Test or Execute reads the current
			// configuration and Execute may overwrite _folder with the resolved path.
			_server = ActionUtilities.GetParam(action, "server");
			_user = ActionUtilities.GetParam(action, "user");
			_pass = ActionUtilities.GetParam(action, "password");
			_folder = ActionUtilities.GetParam(action, "folder");

			// Check to make sure we have the configuration
			if (string.IsNullOrEmpty(_server))
			{
				throw new ApplicationException("You must specify a server!");
			}

			if (string.IsNullOrEmpty(_user))
			{
				throw new ApplicationException("You must specify a user!");
			}

			// Folder is not checked; an empty folder becomes the server root once FTPClient adds
			// the leading slash.
			if (string.IsNullOrEmpty(_pass))
			{
				throw new ApplicationException("You must specify a password!");
			}


		} // END private void getConfiguration(TaskActionConfig action)

		/// <summary>
		/// The FTP client user
		/// </summary>
		private string _user;

		/// <summary>
		/// The server to send the file to
		/// </summary>
		private string _server;

		/// <summary>
		/// The password for the FTP client user
		/// </summary>
		private string _pass;

		/// <summary>
		/// The folder to place the file(s)
		/// </summary>
		private string _folder;

		/// <summary>
		/// Execute the method specified in methodName
		/// They should map 1..1 to methods defined in GetTaskActionMethods()
		/// Return a string that contains the response to the method invocation (if any)
		/// If not, return string.Empty
		/// The optional out parameter log will be written to the log if provided
		/// </summary>
		/// <param name="actionConfig">TaskActionConfig of this instance</param>
		/// <param name="methodName">Method name to execute - case sensitive</param>
		/// <param name="log">Specify a log message</param>
		/// <returns>A string response to call (if any)</returns>
		public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
		{
			// No methods are offered, so every name throws.
			throw new Exception("Unable to retrieve action method: " + methodName);
		}
		#endregion ITaskActionProcessor Members
	} // END public class FTPAction : ITaskActionProcessor

} // END namespace TaskActions
