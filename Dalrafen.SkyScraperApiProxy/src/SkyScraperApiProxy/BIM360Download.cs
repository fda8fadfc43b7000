/*
 * Downloads a model from BIM 360 storage by URN, either to disk or into memory, and can unzip the
 * result. DownloadItem checks the URN and target folder, then resolves a storage location (the one
 * passed in, or a BIM360Storage lookup). It hands the bucket and key to a signed-URL generator and
 * a direct S3 downloader. The file is then size-checked against the downloader's ExpectedSize.
 * unzipRevitFiles then extracts zips recursively into a sibling folder, and copyFromSubFolders
 * moves the extracted files up. The shared HTTPClientRequest has RetryAllRequests on only for the
 * length of each call, and failures come back as (false, message) results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalrafen.SkyScraperMonitor.Utils;
using log4net;
using System.IO;
using System.IO.Compression;
namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360Download
    {
        /// <summary>
        /// UnzipYes extracts and moves every extracted file beside the download. UnzipNo leaves the
        /// file as downloaded. UnzipMainDocOnly still extracts everything, but moves up only the
        /// file whose name matches the download, and the rest is deleted with the extraction
        /// folder.
        /// </summary>
        public enum UnzipOptions
        {
            UnzipYes,
            UnzipNo,
            UnzipMainDocOnly
        }

        /// <summary>
        /// Called at the start of each download and also passed to the helpers, which can call it
        /// again during the transfer.
        /// </summary>
        private readonly Func<string>  _getAccessToken;
        private readonly HTTPClientRequest _reqRespHelper;
        private readonly ILog _log;

        /// <summary>
        /// Static, so extractions from every instance in the process run one at a time.
        /// </summary>
        private static readonly object _lockUnzipRevitFiles = new object();
        /// <summary>
        /// Passed to the S3 downloader on every call so it can verify the SHA-1 checksum.
        /// </summary>
        private readonly bool _checkSHA1Checksum = true;

        public BIM360Download(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
        {
            _getAccessToken = getAccessToken;
            _reqRespHelper = reqRespHelper;
            _log = log;
        }

        /// <summary>
        /// Returns (true, "") when the file is downloaded, sized correctly and unpacked as asked.
        /// Otherwise it returns (false, message), because every exception is caught and turned into
        /// a result.
        /// </summary>
        [SuppressMessage("Bug", "HAA0601:Value type to reference type conversion causing boxing allocation", Justification = "<Pending>")]
        [SuppressMessage("Bug", "HAA0603:Delegate allocation from a method group", Justification = "<Pending>")]
        [SuppressMessage("Bug", "HAA0402:Delegate allocation (lambda or anonymous method)", Justification = "<Pending>")]
        public Tuple<bool, string> DownloadItem(string projectId, string projectScope, string modelUrn, string destinationFile, UnzipOptions unzip = UnzipOptions.UnzipYes, string storageLocation = "")
        {
            try
            {
                // The URN is checked first, so bad input fails before a token is requested or the
                // file system is touched.
                if (!BIM360Utils.IsFormattedUrn(modelUrn))
                {
                    throw new ApplicationException("Model Urn is not properly formatted: " + modelUrn);
                }

                // A token failure thrown here is an AccessTokenException, which is not an
                // ApplicationException, so it lands in the second catch below.
                var accessToken = _getAccessToken();

                // A bare file name such as "model.rvt" gives an empty folder and fails here. The
                // download needs a path that includes a folder.
                var destDir = Path.GetDirectoryName(destinationFile);
                if (string.IsNullOrEmpty(destDir))
                {
                    throw new ApplicationException("Unable to find target folder " + destDir);
                }

                // The flag lives on a helper that is shared with other callers, so the finally
                // block below switches it back off even when the download fails.
                _reqRespHelper.RetryAllRequests = true;
                try
                {
                    // A file sitting at the folder's path is removed so the folder can be created.
                    // Failures are ignored here and surface later when the download tries to
                    // write.
                    if (File.Exists(destDir))
                    {
                        File.Delete(destDir);
                    }

                    if (!Directory.Exists(destDir))
                    {
                        Directory.CreateDirectory(destDir);
                    }
                }
                catch
                {
                    //Do Nothing.....
                }
                
                // An old copy of the target is removed so the downloaded file is not mixed with
                // it. If deletion fails, this is only logged and the download goes ahead.
                if (File.Exists(destinationFile))
                {
                    _log.Debug("Cleaning up existing target: " + destinationFile);
                    try
                    {
                        File.Delete(destinationFile);
                    }
                    catch (Exception ex)
                    {
                        _log.Info("Unable to delete existing model: " + destinationFile + " Exception: " + ex.ToString());
                    }
                }

                var bucketKeyPair = BIM360Storage.GetBucketAndObjectKey(getStorageLocation(storageLocation, modelUrn, destinationFile, projectId));

                // The downloader records ExpectedSize during Download, so processDownloadedFile
                // has to run after Download to get the real expected length.
                var signedUrlGen = new BIM360SignedS3UrlGenerator(bucketKeyPair, projectScope, _getAccessToken, _reqRespHelper, _log);
                var downloadHelper = new BIM360DownloadDirectToS3(_getAccessToken, _reqRespHelper, _log);

                downloadHelper.Download(signedUrlGen, destinationFile, _checkSHA1Checksum, projectScope);
                return processDownloadedFile(destinationFile, downloadHelper.ExpectedSize, unzip);

            }
            catch (ApplicationException adaex)
            {
                // Handles the URN and folder errors raised above, the storage lookup errors and
                // ForgeApiException, which derives from ApplicationException.
                _log.Error("Error while downloading from BIM360: " + Path.GetFileName(destinationFile), adaex);
                return
                    new Tuple<bool, string>(false,
                        $"Error downloading {Path.GetFileName(destinationFile)}. {adaex.GetType()} : {adaex.Message}");
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting BIM360 storage item: " + Path.GetFileName(destinationFile), ex);
                return
                    new Tuple<bool, string>(false,
                        $"Error downloading {Path.GetFileName(destinationFile)}. {ex.GetType()} : {ex.Message}");
            }
            finally
            {
                _reqRespHelper.RetryAllRequests = false;
            }
        }

        /// <summary>
        /// Same checks and retry handling as DownloadItem, but keeps the bytes in memory. Here
        /// fileName is used only for the storage lookup and for messages, and errors come back as a
        /// failed S3DownloadBytesResults.
        /// </summary>
        [SuppressMessage("Bug", "HAA0601:Value type to reference type conversion causing boxing allocation", Justification = "<Pending>")]
        [SuppressMessage("Bug", "HAA0603:Delegate allocation from a method group", Justification = "<Pending>")]
        [SuppressMessage("Bug", "HAA0402:Delegate allocation (lambda or anonymous method)", Justification = "<Pending>")]
        public S3DownloadBytesResults DownloadBytes(string projectId, string projectScope, string modelUrn, string fileName, string storageLocation = "")
        {
            try
            {
                if (!BIM360Utils.IsFormattedUrn(modelUrn))
                {
                    throw new ApplicationException("Model Urn is not properly formatted: " + modelUrn);
                }

                // The returned token is not kept. A token failure still throws here and is turned
                // into a failed result before any download work starts.
                _getAccessToken();

                _reqRespHelper.RetryAllRequests = true;
                var downloadHelper = new BIM360DownloadDirectToS3(_getAccessToken, _reqRespHelper, _log);
                var results = downloadHelper.DownloadBytes(getStorageLocation(storageLocation, modelUrn, fileName, projectId), _checkSHA1Checksum, projectScope);
                // ExpectedSize is known only after DownloadBytes has run, so it is copied onto the
                // results afterwards.
                results.ExpectedSize = downloadHelper.ExpectedSize;
                return results;
            }
            catch (ApplicationException adaex)
            {
                _log.Error("Error while downloading from BIM360: " + Path.GetFileName(fileName), adaex);
                return new S3DownloadBytesResults(false,
                    $"Error downloading {fileName}. {adaex.GetType()} : {adaex.Message}");
            }
            catch (Exception ex)
            {
                _log.Error("Uncaught error while getting BIM360 storage item: " + fileName, ex);
                return new S3DownloadBytesResults(false,
                   $"Error downloading {fileName}. {ex.GetType()} : {ex.Message}");
            }
            finally
            {
                _reqRespHelper.RetryAllRequests = false;
            }
        }

        /// <summary>
        /// A non-empty storageLocation is used as given. Otherwise BIM360Storage looks it up, and
        /// an Item2 of -999 or lower marks failure, with details carried in Item1. For example,
        /// ("loc", 200) returns "loc". ("msg", -1000) throws with "Details msg" appended. A null
        /// response or an empty Item1 throws without details.
        /// </summary>
        [SuppressMessage("Bug", "HAA0601:Value type to reference type conversion causing boxing allocation", Justification = "<Pending>")]
        [SuppressMessage("Bug", "HAA0603:Delegate allocation from a method group", Justification = "<Pending>")]
        private string getStorageLocation(string storageLocation, string modelUrn, string fileName, string projectId)
        {
            if (!string.IsNullOrEmpty(storageLocation))
            {
                return storageLocation;
            }

            _log.Info("Looking up storage location " + fileName);
            var stor = new BIM360Storage(_getAccessToken, _reqRespHelper, _log);
            var resp = stor.GetStorageLocation(modelUrn, fileName, projectId);
            if (resp == null || string.IsNullOrEmpty(resp.Item1) || (resp.Item2 <= -999))
            {
                _log.Info("Unable to find storage location for: " + fileName);
                if (resp != null && resp.Item2 <= -999)
                {
                    throw new ApplicationException("Unable to find storage location for: " + fileName + " using Forge API. Details " + resp.Item1);
                }
                throw new ApplicationException("Unable to find storage location for: " + fileName + " using Forge API");
            }

            return resp.Item1;
        }

        /// <summary>
        /// Sizes must match exactly: for example, an expected size of 1048576 with a file of
        /// 1048000 bytes fails before any extraction. Exceptions from extraction, and IOExceptions
        /// from moving extracted files, are caught below and become a failed result.
        /// </summary>
        private Tuple<bool, string> processDownloadedFile(string destinationLocation, long expectedSize, UnzipOptions unzip)
        {
            if (!File.Exists(destinationLocation))
            {
                _log.Warn("Download file " + destinationLocation + " does not exist!");
                return new Tuple<bool, string>(false, "Download file " + destinationLocation + " does not exist!");
            }

            var fi = new FileInfo(destinationLocation);

            _log.Debug($"The file {destinationLocation} has been processed.  FileSize: {fi.Length}");

            if (fi.Length != expectedSize)
            {
                _log.Warn("Downloaded file " + destinationLocation + " size " + fi.Length + " does not match expected size " + expectedSize);
                return new Tuple<bool, string>(false, "Downloaded file " + destinationLocation + " size " + fi.Length + " does not match expected size " + expectedSize);
            }



            try
            {
                lock (_lockUnzipRevitFiles)
                {
                    // UnzipMainDocOnly also counts as unzipping here. The difference between it
                    // and UnzipYes applies only when the extracted files are moved.
                    unzipRevitFiles(destinationLocation, unzip != UnzipOptions.UnzipNo);
                }

                // A new extracted file that cannot be moved out makes the result a failure. Other
                // errors while moving extracted files are ignored.
                try
                {
                    if (unzip != UnzipOptions.UnzipNo)
                    {
                        copyFromSubFolders(destinationLocation, unzip);
                    }
                }
                catch (IOException)
                {
                    throw;
                }
                catch
                {
                    //Do nothing
                }


                return new Tuple<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                _log.Warn("Failure to unzip download storage item " + Path.GetFileName(destinationLocation) + " failed.  Exception: " + ex.Message);
                return new Tuple<bool, string>(false, $"Failure to unzip download storage item {Path.GetFileName(destinationLocation)} failed.  Details: {ex.GetType()} : {ex.Message}");
            }
        }

        /// <summary>
        /// Calls itself on each extracted file, so zips nested inside zips are unpacked to any
        /// depth. For C:\dl\model.rvt, it extracts into C:\dl\model\. The download is first renamed
        /// to model.zip, and that zip is deleted after extraction. Files that are not zips, or that
        /// have a listed extension, are left untouched.
        /// </summary>
        private void unzipRevitFiles(string parentFullFileName, bool unzip)
        {
            if (!unzip)
            {
                return;
            }

            // Path.GetExtension always returns a leading dot, so only the dotted entries here can
            // match.
            var exceptionExtension = new List<string>() { ".dwf", ".docx", ".xlsx", ".pptx", "dwfx", "docx", "xlsx", "pptx", ".dwg", ".dst", ".dwfx" };

            if (exceptionExtension.Contains(Path.GetExtension(parentFullFileName).ToLower()) || !ZipUtil.IsZipFile(parentFullFileName, _log))
            {
                _log.Debug("Download storage item " + Path.GetFileName(parentFullFileName) + " does not need to be unzipped, finished.");
                return;
            }

            // If this folder cannot be created, extraction falls back to the download's own
            // folder, and copyFromSubFolders then has no subfolder to move files from.
            var unzipdir = Path.Combine(Path.GetDirectoryName(parentFullFileName), Path.GetFileNameWithoutExtension(parentFullFileName));

            try
            {
                Directory.CreateDirectory(unzipdir);
            }
            catch
            {
                unzipdir = Path.GetDirectoryName(parentFullFileName);
            }

            var target = Path.Combine(Path.GetDirectoryName(parentFullFileName), Path.GetFileNameWithoutExtension(parentFullFileName) + ".zip");
            _log.Debug("Unzipping file: " + target + " to folder : " + unzipdir);

            // A .zip download already has the target name and is not renamed. If another file
            // already holds that name, the download is renamed to a unique .zip name instead.
            if (File.Exists(target) && !string.Equals(Path.GetFullPath(target), Path.GetFullPath(parentFullFileName), StringComparison.OrdinalIgnoreCase))
            {
                target = Path.Combine(Path.GetDirectoryName(parentFullFileName), Path.GetFileNameWithoutExtension(parentFullFileName) + "_" + Guid.NewGuid().ToString("N") + ".zip");
            }
            // If Rename throws, File.Move is tried with the same target. When the download already
            // ends in .zip, target is the same file and no rename happens.
            if (!File.Exists(target))
            {
                try
                {
                    new FileInfo(parentFullFileName).Rename(Path.GetFileName(target));
                }
                catch
                {
                    File.Move(parentFullFileName, target);
                }
            }
           

            var filesInSubFolder = new List<string>();

            // The trailing separator keeps the prefix check below from accepting a sibling folder.
            // For example, with root C:\dl\model\, the path C:\dl\model2\a.rvt does not match.
            var unzipRoot = Path.GetFullPath(unzipdir);
            if (!unzipRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                unzipRoot += Path.DirectorySeparatorChar;
            }

            using (ZipArchive archive = ZipFile.OpenRead(target))
            {

                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    try
                    {
                        // An entry such as "..\x.rvt" resolves to C:\dl\x.rvt, falls outside the
                        // root and is rejected. That exception, like any failure on a single
                        // entry, is logged and the entry is skipped.
                        var destinationFile = Path.GetFullPath(Path.Combine(unzipdir, entry.FullName));
                        if (!destinationFile.StartsWith(unzipRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Entry resolves outside the target folder: " + entry.FullName);
                        }

                        var destinationDirectory = Path.GetDirectoryName(destinationFile);
                        if (!string.IsNullOrEmpty(destinationDirectory))
                        {
                            // Nested entry paths need their subfolders created before
                            // ExtractToFile can write into them.
                            Directory.CreateDirectory(destinationDirectory);
                        }

                        // Overwrite is on, so a file already in the extraction folder is replaced.
                        entry.ExtractToFile(destinationFile, true);
                        filesInSubFolder.Add(destinationFile);
                    }
                    catch (Exception ex)
                    {
                        _log.Warn(string.Format("Unable to unzip {0} in {1}. Details: {2} : {3}. Skipping.", entry.FullName, Path.GetFileName(target), ex.GetType(), ex.Message));
                    }
                }
            }

            // Once the zip is deleted, the original download is gone from its folder until
            // copyFromSubFolders moves the matching extracted file back up.
            if (File.Exists(target))
            {
                _log.Debug("Cleaning up zip: " + target);
                try
                {
                    File.Delete(target);
                }
                catch (Exception ex)
                {
                    _log.Debug("Unable to delete existing model: " + target + " Exception: " + ex.ToString());
                }
            }

            if (filesInSubFolder.Count > 0)
            {
                _log.Debug(string.Format("Unzipping: {0} children : ", filesInSubFolder.Count) + string.Join(", ", filesInSubFolder));
            }

            // Each child is checked again with the same rules, and a child that is itself a zip is
            // extracted into a folder beside it, inside unzipdir.
            foreach (var child in filesInSubFolder)
            {
                unzipRevitFiles(child, unzip);
            }
        }


        /// <summary>
        /// Moves every file under the extraction folder, searched recursively, up into the
        /// download's folder, using only its file name. The file named like the download always
        /// replaces an existing copy. Other existing files are replaced only by a newer extracted
        /// file, and new files are simply moved. The folder is then deleted, unless a new file
        /// failed to move. In that case the folder is kept and an IOException is thrown at the end.
        /// </summary>
        private void copyFromSubFolders(string parentFilename, UnzipOptions unzipOptions)
        {
            var moveFailed = false;
            try
            {
                var unzipdir = Path.Combine(Path.GetDirectoryName(parentFilename), Path.GetFileNameWithoutExtension(parentFilename));
                if (!Directory.Exists(unzipdir))
                {
                    return;
                }

                // Logged here to help track down these errors in the field.
                _log.Debug("Iterating through " + unzipdir + " subfolder");
                var files = Directory.GetFiles(unzipdir, "*.*", SearchOption.AllDirectories);

                var counter = 1;
                var logthis = "";
                foreach (var t in files)
                {
                    // Subfolder structure is dropped, so two extracted files with the same name in
                    // different subfolders map to the same destination. The second one is then
                    // handled as an existing file.
                    var parentDestinatationFilename = Path.Combine(Path.GetDirectoryName(parentFilename), Path.GetFileName(t));

                    // logthis keeps growing, and the finally block logs it after every file, so
                    // each debug message repeats all earlier entries.
                    if (counter == 1)
                    {
                        logthis = $"Files in BIM360 Docs Zip Download {Environment.NewLine} => {counter++}: {t}";
                    }
                    else
                    {
                        logthis += $"{Environment.NewLine} => {counter++}: {t}";
                    }


                    var parentFilenameCopy = false;
                    // For the download C:\dl\model.rvt, the extracted file C:\dl\model\model.rvt
                    // maps back to C:\dl\model.rvt and is treated as the main document.
                    if (parentDestinatationFilename.Equals(parentFilename, StringComparison.OrdinalIgnoreCase))
                    {
                        parentFilenameCopy = true;
                    }

                    try
                    {
                        // This continue still runs the finally block, so skipped files appear in
                        // the log.
                        if (unzipOptions == UnzipOptions.UnzipMainDocOnly && !parentFilenameCopy)
                        {
                            continue;
                        }

                        if (File.Exists(parentDestinatationFilename))
                        {
                            if (parentFilenameCopy)
                            {
                                // when we are going to copy the source part.
                                _log.Debug("Replacing existing copy of the main document in the destination with this unzipped one: " +
                                            parentDestinatationFilename + ".");
                                try
                                {
                                    File.Delete(parentDestinatationFilename);
                                    File.Move(t, parentDestinatationFilename);
                                }
                                catch
                                {
                                    //Do nothing
                                }
                                continue;
                            }

                            var fiNew = new FileInfo(t);
                            var fi = new FileInfo(parentDestinatationFilename);
                            // An older or equally old extracted file is left in the subfolder and
                            // is removed when the folder is deleted.
                            if (fiNew.LastWriteTime > fi.LastWriteTime)
                            {
                                try
                                {
                                    File.Delete(parentDestinatationFilename);
                                    File.Move(t, parentDestinatationFilename);
                                }
                                catch
                                {
                                    //Do nothing
                                }
                            }
                        }
                        else
                        {
                            //copy it anyways.
                            try
                            {
                                // Only a failed move of a new file sets moveFailed. Failed
                                // replacements above are ignored.
                                File.Move(t, parentDestinatationFilename);
                            }
                            catch
                            {
                                moveFailed = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other error on this file gets one more plain move attempt, and the
                        // original error is logged either way.
                        try
                        {
                            File.Move(t, parentDestinatationFilename);
                        }
                        catch
                        {
                            //Do nothing
                        }
                        _log.Warn(" => Error copying file " + t + " to destination folder: " + Path.GetDirectoryName(parentFilename) + " Error: " + ex.GetType().Name + ":  " + ex.Message);
                    }
                    finally
                    {
                        _log.Debug(logthis);

                    }
                }


                try
                {
                    // Removes whatever was not moved, including all other files under
                    // UnzipMainDocOnly. Kept when a new file could not be moved out.
                    if (!moveFailed)
                    {
                        Directory.Delete(unzipdir, true);
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn(" => Error deleting subfolder: " + unzipdir + " Error: " + ex.GetType().Name + ":  " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // The moveFailed check below still runs after this catch, so a new file that could
                // not be moved out still ends in an exception.
                _log.Warn("Error during the zip subfolder cleanup process: " + ex.GetType().Name + ": " + ex.Message);
            }

            // Thrown after cleanup so that processDownloadedFile reports a failure instead of a
            // success.
            if (moveFailed)
            {
                throw new IOException("Unable to move extracted files out of the subfolder for " + Path.GetFileName(parentFilename));
            }
        }
    }
}
