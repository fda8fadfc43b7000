// File: FTPClient.cs

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TaskActions
{
	/// <summary>
	/// Class that manages FTP Client/Servers calls
	/// </summary>
	public class FTPClient
	{
		/// <summary>
		/// The Server address (DNS or IP)
		/// </summary>
		private string _server;

		/// <summary>
		/// The authentication information (user/password) for accessing the FTP Server
		/// </summary>
		private NetworkCredential _creds;

		/// <summary>
		/// Method CTOR to set up for FTP calls
		/// </summary>
		/// <param name="server">The name/address of the server</param>
		/// <param name="user">The user to authenticate by</param>
		/// <param name="password">The password of the user</param>
		public FTPClient(string server, string user, string password)
		{
			if (server.ToUpper().StartsWith("FTP://")) // They included this, but we don't need it
			{
				server = server.Substring(6);
			}

			_server = server;
			_creds = new NetworkCredential(user, password);
		}

		/// <summary>
		/// Given a folder, get the list of subforders and files
		/// </summary>
		/// <param name="folder">Folder to retrieve contents from</param>
		/// <param name="folders">List of subfolders in this folder</param>
		/// <param name="filenames">List of filenames in the folder</param>
		public void GetFolderContents(string folder, out string[] folders, out string[] filenames)
		{
			var files = new List<string>();

			var listRequest = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
			listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
			listRequest.Credentials = _creds;

			// NLST returns bare names, one per line; ReadLine returning null ends the loop at
			// end of stream.
			using (var listResponse = new System.IO.StreamReader(listRequest.GetResponse().GetResponseStream()))
			{
				string entry;
				while ((entry = listResponse.ReadLine()) != null)
				{
					files.Add(entry);
				}
			}

			var directories = new List<string>();

			var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
			request.Credentials = _creds;
			request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

			using (var response = new System.IO.StreamReader(request.GetResponse().GetResponseStream()))
			{
				string line;
				while ((line = response.ReadLine()) != null)
				{
					// A line counts as a directory when it starts with "d", as in a UNIX listing,
					// or contains "<DIR>", as in a Windows one.
					if (line.StartsWith("d") || line.Contains("<DIR>")) // directory from UNIX or Windows
					{
						// The name is matched as the line's last field against the NLST list, the
						// longest match first, so "a" does not match a line ending in "data".
						// A line that matches nothing is skipped.
						var fnd = files.Where(f => line.EndsWith(" " + f)).OrderByDescending(f => f.Length).FirstOrDefault();
						if (fnd != null)
						{
							files.Remove(fnd);
							directories.Add(fnd);
						}
					}
				}
			} // END using Response

			folders = directories.ToArray();
			filenames = files.ToArray();

		} // END public void GetFolderContents(string folder, out string[] folders, out string[] filenames)

		/// <summary>
		/// Determine if the directory on the FTP server exists.  We do so by retrieving the list of file names in the folder
		/// </summary>
		/// <param name="folder">Folder to check</param>
		/// <returns>True if exists, false if not</returns>
		public bool DirectoryExists(string folder)
		{
			try
			{
				var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
				request.Method = WebRequestMethods.Ftp.ListDirectory;
				request.Credentials = _creds;

				using (var resp = (FtpWebResponse)request.GetResponse())
				{
					var sr = new System.IO.StreamReader(resp.GetResponseStream());
					sr.ReadToEnd();
				}

				return true; // If we get here, no exception happened - return true
			}
			catch (WebException e)
			{
				// Only status 550 (file unavailable) means "does not exist"; authentication or
				// connection errors are rethrown instead of being read as a missing folder.
				if (e.Response != null && ((FtpWebResponse)e.Response).StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
				{
					return false;
				}

				// Other errors... Blow up
				throw;
			}
		}

		/// <summary>
		/// Create a directory on the FTP server
		/// </summary>
		/// <param name="targetFolder">Directory to create</param>
		/// <returns>true if created, false if not</returns>
		public bool CreateDirectory(string targetFolder)
		{
			var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFolder));
			request.Method = WebRequestMethods.Ftp.MakeDirectory;
			request.Credentials = _creds;

			using (var resp = (FtpWebResponse)request.GetResponse())
			{
				// Any status other than PathnameCreated returns false, while an error reply makes
				// GetResponse throw.
				if (resp.StatusCode == FtpStatusCode.PathnameCreated)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Upload a file to an FTP server
		/// </summary>
		/// <param name="targetFolder">Folder to upload to</param>
		/// <param name="filepath">Filepath to upload</param>
		public void UploadFile(string targetFolder, string filepath)
		{
			var targetFile = System.IO.Path.GetFileName(filepath);

			var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFolder) + "/" + targetFile);
			request.Method = WebRequestMethods.Ftp.UploadFile;
			request.Credentials = _creds;
			var fileInfo = new System.IO.FileInfo(filepath);
			// ContentLength is set from the file size before the body is written.
			request.ContentLength = fileInfo.Length;
			var bufferLength = 4096;
			var buffer = new byte[bufferLength];
			int bytesRead;

			var stream = fileInfo.OpenRead();
			var postStream = request.GetRequestStream();
			// Read returns zero only at end of file, so a short read just writes fewer bytes. An
			// empty file sends no data but still creates the remote file.
			bytesRead = stream.Read(buffer, 0, bufferLength);
			while (bytesRead != 0)
			{
				postStream.Write(buffer, 0, bytesRead);
				bytesRead = stream.Read(buffer, 0, bufferLength);
			}
			// The request stream must be closed before GetResponse to end the transfer; an
			// exception before this point leaves both streams open.
			postStream.Close();
			stream.Close();
			((FtpWebResponse)request.GetResponse()).Close();
		}

		/// <summary>
		/// Delete file on FTP site
		/// </summary>
		public bool DeleteFile(string targetFile)
		{
			var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFile));
			request.Method = WebRequestMethods.Ftp.DeleteFile;
			request.Credentials = _creds;

			using (var resp = (FtpWebResponse)request.GetResponse())
			{
				if (resp.StatusCode == FtpStatusCode.FileActionOK)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Make sure the folder starts with a /
		/// </summary>
		/// <param name="folder">Folder to fix</param>
		/// <returns>Folder name with / prepended if it wasn't there before</returns>
		private string fixFolder(string folder)
		{
			if (folder.StartsWith("/"))
			{
				return folder;
			}

			return "/" + folder;
		}
	} // END public class FTPClient

} // END namespace TaskActions
