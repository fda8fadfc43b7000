/*
 * Builds public URLs for two web applications from the SSL and public-name settings, and lists a
 * server directory for browsing. GetFolderStructure returns folders first and then, when
 * selectFile is true, the files that match a comma-separated extension filter; each group is
 * sorted by Name. Any IO failure is logged and rethrown as a generic exception that names the path
 * and the current Windows account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using AdministratorConsole.Core.Models.DB;
using ServerItem = AdministratorConsole.Core.Models.DB.ServerItem;

namespace AdministratorConsole.Core.Helpers
{
	public class ServerHelper
	{
		private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static string GetHostServerURL(SystemSetting useSSL, SystemSetting serverPublicName)
		{
			bool useSSLConnection = false;
			if (useSSL != null)
			{
				useSSLConnection = useSSL.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
			}

			string serverName = Environment.MachineName;
			if (serverPublicName != null)
			{
				serverName = serverPublicName.Value;
			}

			string protocol;
			if (useSSLConnection)
				protocol = "https://";
			else
				protocol = "http://";

			return protocol + serverName + "/CentralAdministrator";
		}

		/// <summary>
		/// Builds the URL the same way as GetHostServerURL but with a different application path.
		/// </summary>
		public static string GetODataURL(SystemSetting useSSL, SystemSetting serverPublicName)
		{
			bool useSSLConnection = false;
			if (useSSL != null)
			{
				useSSLConnection = useSSL.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
			}

			string serverName = Environment.MachineName;
			if (serverPublicName != null)
			{
				serverName = serverPublicName.Value;
			}

			string protocol;
			if (useSSLConnection)
				protocol = "https://";
			else
				protocol = "http://";

			return protocol + serverName + "/DalrafenReporting";
		}

		public static string[] GetAllServerDrives()
		{
			return Environment.GetLogicalDrives();
		}

		public static IList<ServerItem> GetFolderStructure(string path, string fileFilters, bool selectFile)
		{
			string[] filterArr = new string[0];
			if (!string.IsNullOrEmpty(fileFilters))
			{
				filterArr = fileFilters.Split(',');
			}

			for (int i = 0; i < filterArr.Length; i++)
			{
				// Filters are normalised for comparison, so "XML, Csv" becomes "xml" and "csv".
				filterArr[i] = filterArr[i].Trim().ToLower();
			}

			List<ServerItem> fileList = new List<ServerItem>();

			try
			{
				//get directories
				var tmpList = new List<ServerFolder>();
				var dirInfo = new DirectoryInfo(path);
				var folders = dirInfo.GetDirectories();
				foreach (var folder in folders)
				{
					if (Directory.Exists(folder.FullName))
					{
						var dirItem = new ServerFolder();
						dirItem.Path = folder.FullName;
						tmpList.Add(dirItem);
					}
				}

				//list the directories (in alphabetical order first)
				fileList.AddRange(tmpList.OrderBy(f => f.Name));

				//get files
				if (selectFile)
				{
					List<ServerFile> tmpFileList = new List<ServerFile>();
					var filInfo = new DirectoryInfo(path);
					var files = filInfo.GetFiles();
					foreach (var file in files)
					{
						if (File.Exists(file.FullName))
						{
							bool filterAccepted = false;
							if (filterArr.Length != 0)
							{
								// The extension is lowercased and its dot is removed, so
								// "Report.XML" gives "xml"; a file with no extension gives "",
								// which only matches an empty filter entry such as the one
								// produced by "xml,".
								string fileNameExt = Path.GetExtension(file.FullName).Trim().ToLower().TrimStart('.');
								filterAccepted = filterArr.Contains(fileNameExt);
							}
							else
							{
								filterAccepted = true; //accept all
							}

							if (filterAccepted)
							{
								var fileItem = new ServerFile();
								fileItem.Path = file.FullName;
								tmpFileList.Add(fileItem);
							}
						}
					}

					//list the files (in alphabetical order)
					fileList.AddRange(tmpFileList.OrderBy(f => f.Name));
				}
			}
			catch (Exception ex)
			{
				_Log.Info("GetFolderStructure(" + path + "): Unable to retrieve path files", ex);
				// The original exception goes only to the log; the thrown exception carries no
				// inner exception.
				throw new Exception(path + " could not be reached. This could be due to the directory not existing or insufficient privileges for the Dalrafen account: " + WindowsIdentity.GetCurrent().Name);
			}

			return fileList;
		}
	}
}
