using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Telsavia.Tasks
{
    public class FTPClient
    {
        private string _server;
        private NetworkCredential _creds;

        public FTPClient(string server, string user, string password)
        {
            if (server.ToUpper().StartsWith("FTP://"))
            {
                //stripp out ftp:// part... totally wrong order in task, but fixing here
                server = server.Substring(6);
            }
            _server = server;
            _creds = new NetworkCredential(user, password);
        }

        /// <summary>
        /// Two listings are fetched. The name-only list gives exact entry names, and the detailed
        /// list is used only to tell which of those names are directories. Names that never match a
        /// directory line stay in filenames.
        /// </summary>
        public void GetFolderContents(string folder, out string[] folders, out string[] filenames)
        {
            List<string> rawlist = new List<string>();

            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = _creds;
            using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                string entry;
                while ((entry = sr.ReadLine()) != null)
                {
                    //raw dump, which might contain the folders too
                    rawlist.Add(entry);
                }
            }
            var flist = new List<string>();

            // A second request with the same URL is needed because a FtpWebRequest object can only
            // be sent once.
            var requestDir = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
            requestDir.Credentials = _creds;
            requestDir.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

            using (StreamReader sr = new StreamReader(requestDir.GetResponse().GetResponseStream()))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // A leading "d" is the Unix permission column of a directory, and "<DIR>" is
                    // the Windows-style listing marker.
                    if (line.StartsWith("d") || line.Contains("<DIR>"))
                    {
                        //this is a directory... remove it from the rawlist
                        var folderName = rawlist.Where(f => line.EndsWith(" " + f)).OrderByDescending(f => f.Length).FirstOrDefault();
                        if (!String.IsNullOrEmpty(folderName))
                        {
                            // Moving the name from rawlist to flist keeps each matched entry in
                            // only one of the two output arrays.
                            rawlist.Remove(folderName);
                            flist.Add(folderName);
                        }
                    }
                }
                //split to directories and filenames
            }
            folders = flist.ToArray();
            filenames = rawlist.ToArray();
        }

        /// <summary>
        /// Lists the folder and reads the whole reply, and success means it exists. Status 550
        /// (file unavailable) returns false. Any other error, or a failure with no response, is
        /// rethrown.
        /// </summary>
        public bool DirectoryExists(string folder)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(folder));
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = _creds;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    using (var resposneStream = new StreamReader(response.GetResponseStream()))
                    {
                        resposneStream.ReadToEnd();
                    }
                }
                return true;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    if (((FtpWebResponse)(ex.Response)).StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        //no such folder
                        return false;
                    }
                }
                throw;
            }

        }

        /// <summary>
        /// Returns true only when the server answers 257 (pathname created). Any other success code
        /// gives false.
        /// </summary>
        public bool CreateDirectory(string targetFolder)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFolder));
            //problems with fixing leading and trailing "/" for CreateDir
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Credentials = _creds;
            using (var response = (FtpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == FtpStatusCode.PathnameCreated)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uploads to targetFolder plus the local file's name. The whole file is read into memory
        /// first so ContentLength can be set before the request stream opens.
        /// </summary>
        public void UploadFile(string targetFolder, string filepath)
        {
            var filename = Path.GetFileName(filepath);
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFolder) + "/" + filename);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.UseBinary = true;
            request.Timeout = 450000; //timeout after 7.5 minutes
            request.Credentials = _creds;
            var fileinfo = new FileInfo(filepath);
            //we could use stream if we don't wnat to get the bytes into memory
            var contents = File.ReadAllBytes(filepath);
            request.ContentLength = contents.Length;
            // The bytes are written before GetResponse, which finishes the transfer and returns
            // the server's final reply.
            using (Stream datastream = request.GetRequestStream())
            {
                datastream.Write(contents, 0, contents.Length);
                datastream.Close();
            }
            ((FtpWebResponse)request.GetResponse()).Close();
        }

        /// <summary>
        /// Saves ftpFolder/filename into targetFolder under the same name and returns that local
        /// path.
        /// </summary>
        public string DownloadFile(string ftpFolder, string filename, string targetFolder)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(ftpFolder) + "/" + filename);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.Credentials = _creds;
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            var destFile = Path.Combine(targetFolder, filename);
            // The local file is deleted only after the server has answered. It has to be removed
            // because FileMode.CreateNew throws when the file exists.
            if (File.Exists(destFile))
            {
                File.Delete(destFile);
            }
            Stream responseStream = response.GetResponseStream();
            using (FileStream writeStream = new FileStream(destFile, FileMode.CreateNew))
            {
                responseStream.CopyTo(writeStream);
                writeStream.Close();
            }
            response.Close();
            return destFile;
        }

        /// <summary>
        /// targetFile is a full remote path, folder included. Returns true only for status 250
        /// (file action OK).
        /// </summary>
        public bool DeleteFile(string targetFile)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _server + fixFolder(targetFile));
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            request.Credentials = _creds;
            using (var response = (FtpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == FtpStatusCode.FileActionOK)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ensures a leading slash, so "a/b" becomes "/a/b" and "/a/b" is returned as is. Trailing
        /// slashes are left untouched.
        /// </summary>
        private string fixFolder(string folder)
        {
            if (folder.StartsWith("/"))
            {
                //is intended to be a root folder on this server... so already 'fixed' if starts with a slash.
                return folder;
            }
            return "/" + folder;
        }
    }
}
