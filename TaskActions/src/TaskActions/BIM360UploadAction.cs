/*
 * Uploads a task's output files to a BIM360/ACC hub, project and folder, and answers configuration
 * queries that list hubs, projects and folders. Execute reads the token and configuration, then
 * resolves the hub, project and base folder. It can build a subfolder path from keywords or
 * per-file metadata, and it pairs XML attribute files with the files they describe. For each file
 * it finds the target folder, compares a stored hash, uploads the file and creates a version, then
 * writes hash and mapped custom attributes. Instance fields carry the token, the data access
 * object, the configuration and a cache of resolved folders between these steps.
 */
using TaskActions.Helpers;
using System;
using TaskActionAPI;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalrafenAconexApi;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using TaskActions.Models;
using TaskActions.BIM360;
using System.Data;

namespace TaskActions
{
    /// <summary>
    /// One instance keeps its state between calls: the token, the data access object, the
    /// configuration fields and the target-folder cache. For that reason TestConfiguration, Execute
    /// and ExecuteMethod each build a new logger, reload the token and recreate the data access
    /// object before making any service calls.
    /// </summary>
    public class BIM360UploadAction : ITaskActionProcessor
    {
        #region Properties
        /// <summary>
        /// Read from the action config under the "BIM360" key for the current project.
        /// ValidationOauthToken may replace it or set it to null, so every caller checks it for
        /// null after validating.
        /// </summary>
        private Token _oauthToken;
        /// <summary>
        /// Built from the current logger and token only after the token has passed its checks; all
        /// hub, project, folder and file calls go through it.
        /// </summary>
        private BIM360DataAccess _bim360DataAccess;
        /// <summary>
        /// When true, each file is placed in a subfolder that matches its directory relative to
        /// task.OutputRootFolder. This only applies when no dynamic path and no metadata path are
        /// in use (see GetTargetFolder).
        /// </summary>
        private bool _rebuildRelativePath = false;
        /// <summary>
        /// Set in Execute when the dynamic path still contains a [METADATA token after keyword
        /// substitution. The folder path is then resolved separately for every file, inside the
        /// upload loop.
        /// </summary>
        private bool _metadataUsedForFiles = false;
        /// <summary>
        /// Hub, project and folder values come from the action parameters, trimmed of slashes and
        /// spaces. The hub and project can be overridden by task parameters when useMetadataTarget
        /// is set.
        /// </summary>
        private string _hubId;
        private string _projectId;
        private string _folderId;
        /// <summary>
        /// Null means no dynamic path is configured. Any non-null value, including an empty string,
        /// makes _hasDynamicPath true.
        /// </summary>
        private string _dynamicPath = null;
        private bool _hasDynamicPath { get { return _dynamicPath != null; } }
        /// <summary>
        /// Recreated by each entry point. Its ToString() output is returned to the caller as the
        /// message or log.
        /// </summary>
        private Logging _logging;
        #endregion
        /// <summary>
        /// Also used as the logger name in Execute and as the prefix of the completion message.
        /// </summary>
        public string GetName()
        {
            return "BIM360 Upload";
        }

        public string GetDisplayName()
        {
            return "BIM360/ACC Upload";
        }

        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// Loads the token into _oauthToken as a side effect. Returns an empty string when no token
        /// is stored for the current project.
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            _oauthToken = actionConfig.GetToken("BIM360", actionConfig.CurrentProjectId);

            if (_oauthToken != null)
                return _oauthToken.AuthenticatedBy;

            return string.Empty;
        }

        public bool TestBeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Checks are made in order: token present, token not invalid, token still fresh, hub
        /// given, project given, hub found, project found, folder given and well formed, folder
        /// found. The method returns true only when a non-empty folder resolves. A missing folder
        /// fails with "A valid destination folder was not provided".
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            // A logger with no task attached, so the messages only reach the returned string.
            _logging = new Logging();

            _oauthToken = action.GetToken("BIM360", action.CurrentProjectId);

            if (_oauthToken == null)
            {
                message = "You must authenticate Dalrafen with BIM360.";
                return false;
            }

            _logging.Add("Checking BIM360 authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                message = "Your BIM360 access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.";
                message = _logging.ToString();
                return false;
            }

            // May set _oauthToken to null when the token expires within ten minutes and no fresher
            // token is stored; the null check below handles that case.
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                _logging.Add("Unable to refresh BIM360 access, try reauthenticating.", true);
                message = _logging.ToString();
                return false;
            }

            _bim360DataAccess = new BIM360DataAccess(_logging, _oauthToken);

            // No task is passed here, so the useMetadataTarget override is skipped and only the
            // configured hub and project are checked.
            GetConfiguration(_bim360DataAccess, action);

            if (string.IsNullOrEmpty(_hubId))
            {
                message = "You must specify a hub.";
                return false;
            }

            if (string.IsNullOrEmpty(_projectId))
            {
                message = "You must specify a project.";
                return false;
            }

            JObject hub = null;
            // Only RateLimitException is listed as retryable here, with a count of 3 and a
            // four-second interval. Execute also lists RetryableRESTException for the same calls.
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { hub = _bim360DataAccess.GetHub(_hubId);  }, new List<Type> { typeof(RateLimitException) });

            if (hub == null)
            {
                _logging.Add("Unable to find hub " + _hubId + " in BIM360", true);
                message = _logging.ToString();
                return false;
            }

            JObject project = null;
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { project = _bim360DataAccess.GetProject(hub, _projectId); }, new List<Type> { typeof(RateLimitException) });

            if (project == null)
            {
                _logging.Add("Unable to find project " + _projectId + " in BIM360", true);
                message = _logging.ToString();
                return false;
            }
            // _folderId has already been trimmed of slashes and spaces and uses forward slashes,
            // so a configured "\\ProjectFiles\\Arch\\" reaches this point as "ProjectFiles/Arch".
            if (!string.IsNullOrEmpty(_folderId))
            {
                // Rejects web addresses (the check is case-insensitive because of ToUpper) and UNC
                // paths starting with two backslashes, since the folder must be a path inside the
                // project, such as "/ProjectFiles/Arch".
                if (_folderId.ToUpper().StartsWith("HTTP") || _folderId.StartsWith("\\\\"))
                {
                    _logging.Add("Folder is not the correct path format for BIM360 " + _folderId + ".  Correct example: /ProjectFiles/Arch", true);
                    message = _logging.ToString();
                    return false;
                }

                JObject folder = null;
                HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folder = _bim360DataAccess.GetFolder(hub, project, _folderId); }, new List<Type> { typeof(RateLimitException) });

                if (folder == null)
                {
                    _logging.Add("Unable to find folder in BIM360 " + _folderId, true);
                    message = _logging.ToString();
                    return false;
                }

                _logging.Add("A valid configuration is available", true);
                message = _logging.ToString();
                return true;
            }


            _logging.Add("A valid destination folder was not provided", true);
            message = _logging.ToString();
            return false;
        }

        /// <summary>
        /// Same token checks as TestConfiguration, but the reasons are written to the logger rather
        /// than to a message. Returns false when the token is missing, marked invalid, or cannot be
        /// refreshed within the ten-minute window.
        /// </summary>
        private bool GetToken(TaskActionConfig action)
        {
            _oauthToken = action.GetToken("BIM360", action.CurrentProjectId);

            if (_oauthToken == null)
            {
                _logging.Add("You must authenticate Dalrafen with BIM360.", true);
                return false;
            }

            _logging.Add("Checking BIM360 authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                _logging.Add("Your BIM360 access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.", true);
                return false;
            }
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                _logging.Add("The BIM360 has expired and may need refreshing", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the destination, adjusts the file list, uploads each file independently, then
        /// writes hash and attribute metadata. An error on one file is counted and logged, and the
        /// loop moves on. A missing hub, project, base folder, file listing or token ends the whole
        /// run with false.
        /// </summary>
        public bool Execute(TaskActionConfig action, Task task, out string message)
        {
            
            // The logger is tied to the task, so messages also reach the task's own log.
            _logging = new Logging(task,GetName());
            if (!GetToken(action))
            {
                message = _logging.ToString();
                return false;
            }

            _bim360DataAccess = new BIM360DataAccess(_logging, _oauthToken);

            // Passing the task enables the useMetadataTarget override of the hub and project, and
            // logs the task's OutputRootFolder.
            GetConfiguration(_bim360DataAccess, action, task);

            JObject hub = null;
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { hub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });

            if (hub == null)
            {
                _logging.Add($"Unable to find hub {_hubId} in BIM360", true);
                message = _logging.ToString();
                return false;
            }

            JObject project = null;
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { project = _bim360DataAccess.GetProject(hub, _projectId); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });

            if (project == null)
            {
                _logging.Add($"Unable to find project {_projectId} in BIM360", true);
                message = _logging.ToString();
                return false;
            }

            // Keywords are replaced in a fixed order: project name, project id, project working
            // folder, server, today's date as yyyyMMdd, target relative path, custom dates,
            // project substrings, then task parameters. Any [METADATA token left after this is
            // resolved per file later.
            if (_hasDynamicPath)
            {
                #region _dynamicPath parsing
                _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[Project]", task.ProjectName);
                _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[ProjectId]", task.ProjectId);
                _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[ProjectFolder]", task.ProjectWorkingFolder);
                _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[Server]", task.Server);
                _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[Date]", DateTime.Now.ToString("yyyyMMdd"));
                // Example: a Target of "Project Files\Arch\model.rvt" gives the directory "Project
                // Files\Arch", and removing "Project Files" leaves "\Arch" for
                // [TargetRelativePath]. When the target lacks "Project Files", the keyword stays
                // in the path.
                if (task.Target.Contains("Project Files"))
                {
                    _dynamicPath = ActionUtilities.ReplaceKeyword(_dynamicPath, "[TargetRelativePath]", Path.GetDirectoryName(task.Target).Replace("Project Files", ""));
                }
                _dynamicPath = ActionUtilities.ReplaceCustomDate(_dynamicPath, task.AddToLog);
                _dynamicPath = ActionUtilities.ReplaceProjectSubstring(_dynamicPath, task.ProjectName, task.AddToLog);

                // Checked in upper case so "[TaskParam" in any casing triggers the replacement.
                if (_dynamicPath.ToUpper().Contains("[TASKPARAM"))
                {
                    _dynamicPath = ActionUtilities.ReplaceTaskParam(_dynamicPath, task);
                }

                // Only a flag is set here. The template is kept in dynamicPathTemplate and
                // resolved against each file's metadata inside the upload loop.
                if (_dynamicPath.ToUpper().Contains("[METADATA"))
                {
                    _metadataUsedForFiles = true;
                    // take the Metadata later on in each file pos
                }
                #endregion
            }
            // Getting all files through a stream can cause the parent process from not letting go! ie. dynamic bim360 path from attribute
            List<String> TaskFiles = task.OutputFiles.ToList();
            // Filled by MetadataHelper from the copied file list and read later by
            // parseFolderWithMetadata, once per uploaded file.
            var allMetadata = new Dictionary<String, String>();
            if (_metadataUsedForFiles)
            {
                MetadataHelper.updateFilesAndMetadata(TaskFiles, allMetadata);

                // An empty dictionary only produces a warning. Files whose metadata token cannot
                // be resolved are skipped one by one in the loop.
                if (allMetadata.Count == 0)
                {
                    task.AddToLog("WARNING: No metadata files were found for ANY files to assist with folder path naming.");
                }
            }


            JObject baseFolder = null;
            // The base folder is the configured target folder. Every dynamic or relative path is
            // built beneath it.
            HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => { baseFolder = _bim360DataAccess.GetFolder(hub, project, _folderId); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });
            if (baseFolder == null)
            {
                _logging.Add($"Unable to find folder in BIM360 {_folderId} with authorization {_oauthToken.Name}", true);
                message = _logging.ToString();
                return false;
            }
            // Without metadata tokens, the dynamic path is the same for all files, so its folder
            // chain is created once here and replaces the base folder. With metadata, this happens
            // per file instead.
            if (_hasDynamicPath && !_metadataUsedForFiles)
            {
                baseFolder = CreateRelativePath(hub, project, baseFolder);
            }

            var success = true;
            var filesDelivered = 0;
            var numberOfErrors = 0;
            var numberOfFilesSkipped = 0;

            // The custom attributes are read from the (possibly dynamic) base folder. They decide
            // whether hash comparison is on and are passed to attribute mapping at the end.
            var customAttributes = _bim360DataAccess.GetCustomAttributes(hub, project, baseFolder);

            JObject includeDalrafenHashAttribute = null;
            // The first attribute whose name matches the hash attribute name, ignoring case, turns
            // on hash comparison. When none matches, every file is uploaded unconditionally.
            foreach (JObject customAttribute in customAttributes)
            {
                if (customAttribute["name"].ToString().Equals("DalrafenHash", StringComparison.OrdinalIgnoreCase))
                {
                    includeDalrafenHashAttribute = customAttribute;
                    break;
                }
            }

            _logging.Add($"Retrieving all files in the target folder: {_folderId}", false);
            JArray allFiles = null;
            // The hash flag is passed so the listing includes custom attributes. The per-file loop
            // compares those attributes with the local checksum.
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { allFiles = _bim360DataAccess.GetAllFiles(hub, project, baseFolder, includeDalrafenHashAttribute != null); }, new List<Type> { typeof(RateLimitException) });

            if (allFiles == null)
            {
                _logging.Add($"Unable retrieve all the files in {_folderId} with authorization {_oauthToken.Name}", true);
                message = _logging.ToString();
                return false;
            }
            // get the root folder files
            AddRelativeFolder(string.Empty, baseFolder, allFiles);

            // The listing was just cached under the empty relative path. GetTargetFolder falls
            // back to that root entry whenever no subfolder applies.
            _logging.Add($"{allFiles.Count} file(s) currently exist in the target folder", true);

            // Holds pairs of an XML attribute file and the output file it describes. These pairs
            // are removed from the upload list and used for attribute mapping after the uploads.
            var attributeMappingDetails = new List<AttributeMappingDetail>();

            // GetProjectUrn builds the page address from the project id and the base folder id.
            // For a project id starting with "a." the address is empty.
            _logging.Add("Delivering file(s) to => <a href=\"" + GetProjectUrn(_projectId, baseFolder["id"].ToString()) + "\" target=\"_blank\"  rel=\"noopener noreferrer\">BIM360</a>", true);

            // The loop walks backwards so that RemoveAt(i) only shifts entries that have already
            // been visited.
            for (int i = task.OutputFiles.Count - 1; i >= 0; i--)
            {
                if (Path.GetExtension(task.OutputFiles[i]).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    var attributeXMLFile = task.OutputFiles[i];
                    AttributeMappingDetail attributeMappingDetail = null;
                    foreach (var file in task.OutputFiles)
                    {
                        // A file is never paired with its own XML file because of the inequality
                        // check below. The first other output file that Matches accepts is used,
                        // and the search stops there.
                        if (AttributeMappingDetail.Matches(file, attributeXMLFile))
                        {
                            if (attributeXMLFile != file)
                            {
                                attributeMappingDetail = new AttributeMappingDetail() { AttributeXMLFile = task.OutputFiles[i], Actualfile = file };
                                break;
                            }
                        }
                    }
                    // Only an XML file that found a partner is removed from the upload list. An
                    // unpaired XML file is uploaded like any other output.
                    if (attributeMappingDetail != null)
                    {
                        attributeMappingDetails.Add(attributeMappingDetail);
                        task.OutputFiles.RemoveAt(i);
                    }

                }

            }

            // Collects the file path and computed hash of each uploaded file. These are written as
            // hash attributes only after all uploads, once the file listing has been refreshed.
            JArray fileDetailsToRecordChanges = new JArray();
            _logging.Add($"{attributeMappingDetails.Count} metadata attribute files located", false);

            _logging.Add($"Uploading files to {baseFolder["type"].ToString()} Hub {_hubId}, Project {_projectId}.", true);
            // _dynamicPath is overwritten for each file when metadata is used, so the unresolved
            // template is kept here. The original base folder is kept in rootFolder, so every
            // file's path starts from the same folder.
            string dynamicPathTemplate = _dynamicPath;
            JObject rootFolder = baseFolder;
            // Files are uploaded in case-insensitive path order. The sort produces a separate
            // sequence, so the list itself is not reordered.
            foreach (var fileLocation in task.OutputFiles.OrderBy(f => f.ToLower()))
            {
                try
                {
                    // Counted before any work, so this is the file's position in the progress
                    // message. It includes files that are later skipped or fail.
                    filesDelivered++;

                    if (_metadataUsedForFiles)
                    {
                        // Each file's path is resolved from the template and that file's metadata.
                        // The resolved folder then replaces the root cache entry, so
                        // GetTargetFolder returns it for this file.
                        _dynamicPath = MetadataHelper.parseFolderWithMetadata(fileLocation, allMetadata, dynamicPathTemplate, task);

                        // A metadata token that is still present means the lookup failed. The file
                        // is skipped without counting as an error, and the overall result stays
                        // successful.
                        if (_dynamicPath.ToLower().Contains("[metadata"))
                        {
                            _logging.Add($"WARNING: Metadata property not successfully parsed {_dynamicPath}", true);
                            _logging.Add($"WARNING: Did not upload : {fileLocation}", true);
                            continue;
                        }
                        baseFolder = CreateRelativePath(hub, project, rootFolder);
                        AddRelativeFolder(string.Empty, baseFolder, allFiles);
                    }

                    JObject selectedFolder = null;
                    // With rebuildRelativePath, the output root is passed so the file's
                    // subdirectory is reproduced under the base folder. Otherwise an empty root
                    // makes GetTargetFolder return the root cache entry.
                    if (_rebuildRelativePath)
                    {
                        selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), task.OutputRootFolder, fileLocation, includeDalrafenHashAttribute != null);
                    }
                    else
                    {
                        selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), string.Empty, fileLocation, includeDalrafenHashAttribute != null);
                    }

                    // Thrown inside the try, so this file is counted as an error and the loop
                    // continues with the next one.
                    if (selectedFolder == null)
                        throw new Exception("Unable to retrieve target folder: " + fileLocation);

                    var fileName = Path.GetFileName(fileLocation);
                    // The destination shown in the log is the resolved dynamic path when one
                    // applies, and the configured folder otherwise.
                    if (_rebuildRelativePath || _hasDynamicPath)
                    {
                        _logging.Add(string.Format(string.Format("Uploading file {0}/{1} - {2} to {3}", filesDelivered, task.OutputFiles.Count, fileName, _dynamicPath)), true);
                    }
                    else
                    {
                        _logging.Add(string.Format("Uploading file {0}/{1} - {2} to {3}", filesDelivered, task.OutputFiles.Count, fileName, _folderId), true);
                    }

                    try
                    {
                        //we need to reset the token again as newly uploaded files have not refershed the token in the action
                        ValidationOauthToken(action);

                        // The token is checked again before each file so that long runs stop
                        // cleanly once the token can no longer be renewed. Losing the token here
                        // ends the whole run with false.
                        if (_oauthToken == null)
                        {
                            _logging.Add("BIM360 authentication token could not be refeshed", true);
                            message = _logging.ToString();
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logging.Add($"Error validating OAuth token: {ex.Message}", true);
                        message = _logging.ToString();
                        return false;
                    }

                    _logging.Add($"Attempting to retrieve file for BIM360: {fileLocation}", false);
                    JObject file = null;
                    // Looks the file up in the selected folder's cached listing by its local path.
                    // A file object without an "id" means no matching item exists yet, which later
                    // selects a first version instead of a new one.
                    HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { file = _bim360DataAccess.GetFile(hub, project, (JObject)selectedFolder["folder"], (JArray)selectedFolder["files"], fileLocation); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });


                    if (file == null)
                    {
                        throw new Exception("Unable to retrieve file: " + fileLocation);
                    }
                    // By default every file is uploaded. The hash is left empty unless hash
                    // comparison is enabled for this folder.
                    file["needsUpdating"] = true;
                    file["hash"] = string.Empty;

                    // The upload is skipped only when the stored hash attribute equals the local
                    // checksum, ignoring case. A missing attribute or a different value keeps
                    // needsUpdating true.
                    if (includeDalrafenHashAttribute != null)
                    {
                        file["hash"] = EncryptionHelper.FileHashCheckSum(fileLocation);
                        foreach (JObject attribute in (JArray)file["customAttributes"])
                        {
                            if (attribute["name"].ToString().Equals("DalrafenHash", StringComparison.OrdinalIgnoreCase)
                                && attribute["value"].ToString().Equals(file["hash"].ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                file["needsUpdating"] = false;
                                break;
                            }
                        }
                    }

                    if ((bool)file["needsUpdating"])
                    {
                        _logging.Add($"Creating the storage location for {fileName} on BIM360", false);
                        var storageId = string.Empty;
                        // Storage creation waits six seconds between attempts and also retries on
                        // IOException. Returning false without an exception is turned into an
                        // exception so the helper can retry it.
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(6), () => { if (!_bim360DataAccess.CreateAStorageLocation(project, (JObject)selectedFolder["folder"], file, out storageId)) { throw new Exception("Unable to create a storage location in BIM360"); } }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException), typeof(IOException) });

                        _logging.Add($"Uploading {fileName} to BIM360", false);
                        var addedToStorage = false;
                        // AddFileToStorage picks a single or chunked upload by file size. False
                        // after the retries raises an ApplicationException below, counting the
                        // file as an error.
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { addedToStorage = AddFileToStorage(_bim360DataAccess, project, (JObject)selectedFolder["folder"], file, storageId); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });
                        if (addedToStorage)
                        {
                            _logging.Add($"{fileName} uploaded to BIM360", false);
                            // An item without an id has never been uploaded, so a first version is
                            // created. An existing item gets a new version on top of its history.
                            if (file["id"] == null)
                            {
                                _logging.Add($"Creating first version of {fileName}", true);
                                HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { if (!_bim360DataAccess.CreateFirstVersion(project, (JObject)selectedFolder["folder"], file, storageId)) { throw new ApplicationException("Unable to create first version."); } }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });
                            }
                            else
                            {
                                _logging.Add($"Creating a new version of {fileName}", true);
                                HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { if (!_bim360DataAccess.UpdateFileVersion(project, (JObject)selectedFolder["folder"], file, storageId)) { throw new ApplicationException("Unable to create a new version."); } }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });
                            }
                        }
                        else
                        {
                            throw new ApplicationException("Unable to add the file to storage location.");
                        }
                        // Only uploaded files are recorded. Files skipped because their hash
                        // matched already carry the correct attribute.
                        if (includeDalrafenHashAttribute != null)
                        {
                            fileDetailsToRecordChanges.Add(new JObject
                                        {
                                            { "file", fileLocation },
                                            { "hash", file["hash"].ToString() }
                                        });
                        }
                    }
                    else
                    {
                        _logging.Add($"{fileName} has not been modified since to previous upload to BIM360", true);
                    }

                    // Reached only by files that finished without an exception, whether uploaded
                    // or unchanged. The final log reports this count as "successful".
                    numberOfFilesSkipped++;
                }
                catch (IOException)
                {
                    // A locked local file is reported with the name of the locking application,
                    // when FileLockingHelper can find one. The loop continues with the next file.
                    numberOfErrors++;
                    success = false;
                    _logging.Add($"Unable upload file: {fileLocation}. The process cannot access the file because it is being used by another process: {TaskActions.Helpers.FileLockingHelper.FindLockerAppName(fileLocation)}", true);
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with its exception type and message. Only the
                    // files that fail are affected.
                    numberOfErrors++;
                    success = false;
                    _logging.Add($"Unable to upload file: {fileLocation} to {_folderId} Exception: {ex.GetType().Name}: {ex.Message}", true);
                    continue;
                }
            }

            // The cached folders and listings date from before the uploads, so they are cleared
            // and re-read. The hash and attribute updates can then find the items and versions
            // just created. Without either feature, this block is skipped.
            if (includeDalrafenHashAttribute != null || attributeMappingDetails.Count > 0)
            {
                ClearRelativeFiles();
                allFiles = null;
                HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => { allFiles = _bim360DataAccess.GetAllFiles(hub, project, baseFolder, includeDalrafenHashAttribute != null); }, new List<Type> { typeof(RateLimitException) });

                if (allFiles == null)
                {
                    _logging.Add($"Unable retrieve all the files in {_folderId} with authorization {_oauthToken.Name}", true);
                    message = _logging.ToString();
                    return false;
                }
                // get the root folder files
                AddRelativeFolder(string.Empty, baseFolder, allFiles);

                // Hash attributes are written in a separate pass after every upload has finished.
                // Each recorded file is looked up again in the refreshed listing.
                if (includeDalrafenHashAttribute != null)
                {
                    foreach (JObject updateDalrafenHash in fileDetailsToRecordChanges)
                    {
                        JObject selectedFolder = null;
                        if (_rebuildRelativePath)
                        {
                            selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), task.OutputRootFolder, updateDalrafenHash["file"].ToString(), includeDalrafenHashAttribute != null);
                        }
                        else
                        {
                            // Without rebuildRelativePath, the empty file location leaves no
                            // relative path, so the root cache entry is returned.
                            selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), task.OutputRootFolder, string.Empty, includeDalrafenHashAttribute != null);
                        }
                        if (selectedFolder != null)
                        {
                            JObject file = null;
                            HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => { file = _bim360DataAccess.GetFile(hub, project, (JObject)selectedFolder["folder"], (JArray)selectedFolder["files"], updateDalrafenHash["file"].ToString()); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });

                            if (file != null)
                            {
                                // Sends one attribute update: the id of the hash attribute found
                                // on the base folder, together with the checksum recorded for this
                                // file. A file that can no longer be found is passed over
                                // silently.
                                _bim360DataAccess.UpdateCustomAttributes(
                                    hub,
                                    project,
                                    (JObject)selectedFolder["folder"],
                                    file,
                                    new JArray
                                    {
                            new JObject
                            {
                                { "id", (int)includeDalrafenHashAttribute.GetValue("id") },
                                { "value", updateDalrafenHash["hash"].ToString() }
                            }
                                    });
                            }
                        }
                    }
                }
                // Called whenever this block runs, even when only hash comparison brought the code
                // here. With no XML pairs, it does nothing beyond its folder-attribute check.
                AttributeMapping(action, task, attributeMappingDetails, customAttributes, hub, project, baseFolder);
            }

            // success is false if any file raised an error. Files skipped for unresolved metadata
            // do not change it.
            if (success)
            {
                if (_rebuildRelativePath || _hasDynamicPath)
                {
                    _logging.Add($"{filesDelivered.ToString()} File(s) successfully uploaded to {_dynamicPath}", true);
                }
                else
                {
                    _logging.Add($"{filesDelivered.ToString()} File(s) successfully uploaded to {_folderId}", true);
                }
            }
            else
            {
                _logging.Add($"{filesDelivered.ToString()} File(s) attempted to upload: {numberOfFilesSkipped.ToString()} successful, {numberOfErrors.ToString()} errors.", true);
            }
            // The message is the same whatever the outcome. The detailed counts and errors go only
            // to the logger, and the return value carries the result.
            message = GetName() + ": Completed.";
            return success;
        }

        /// <summary>
        /// Applies values from each paired XML file to the custom attributes of the uploaded file
        /// it describes. A failure on one pair is logged and the next pair is tried. A failure
        /// outside the loop is logged, and the method returns without throwing.
        /// </summary>
        private void AttributeMapping(
            TaskActionConfig action,
            Task task,
            List<AttributeMappingDetail> attributeMappingDetails,
            JArray currentFolderAttributes,
            JObject hub,
            JObject project,
            JObject baseFolder)
        {
            // The folder's custom attributes come from the listing taken before the uploads. When
            // there are none, nothing can be mapped, whether or not XML files were paired.
            if (currentFolderAttributes != null && currentFolderAttributes.Count > 0)
            {
                try
                {
                    if (attributeMappingDetails.Count > 0)
                    {
                        _logging.Add("Re-retrieving latest file versions....", false);

                        // The mapping configuration is stored on the action under "BIM360". An
                        // empty value or a parse failure stops all mapping for this run, with a
                        // log entry.
                        var metaMap = action.GetMetadataMapping("BIM360");
                        if (string.IsNullOrEmpty(metaMap))
                        {
                            _logging.Add($"Unable to locate mapping config xml", true);
                            return;
                        }
                        // The project name is passed while parsing, so the configuration can
                        // depend on the project.
                        var attributeMappingConfig = AttributeMappingConfig.Parse(metaMap, task.ProjectName);

                        if (attributeMappingConfig == null)
                        {
                            _logging.Add($"Unable to generate mapping config", true);
                            return;
                        }
                        _logging.Add($"Found {currentFolderAttributes.Count} BIM360 Custom Attributes on this folder: ", true);
                        _logging.Add(string.Join(",", currentFolderAttributes.Select(s => s["name"].ToString())), true);

                        foreach (var attributeMappingDetail in attributeMappingDetails)
                        {
                            try
                            {
                                // Pairs built in Execute always set both paths. This check guards
                                // against incomplete entries.
                                if (attributeMappingDetail.AttributeXMLFile != null && attributeMappingDetail.Actualfile != null)
                                {
                                    JObject selectedFolder = null;
                                    // The folder is chosen the same way as for the hash pass: by
                                    // relative path under rebuildRelativePath, otherwise the root
                                    // cache entry.
                                    if (_rebuildRelativePath)
                                    {
                                        selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), task.OutputRootFolder, attributeMappingDetail.Actualfile, false);
                                    }
                                    else
                                    {
                                        selectedFolder = GetTargetFolder(hub, project, baseFolder["id"].ToString(), task.OutputRootFolder, string.Empty, false);
                                    }
                                    JObject file = null;
                                    HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => { file = _bim360DataAccess.GetFile(hub, project, (JObject)selectedFolder["folder"], (JArray)selectedFolder["files"], attributeMappingDetail.Actualfile, true); }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });

                                    if (file == null)
                                    {
                                        _logging.Add("Unable to locate file from BIM360: " + attributeMappingDetail.Actualfile, true);
                                        continue;
                                    }

                                    // The XML file is read into a name-to-value dictionary using
                                    // the mapping configuration, then applied. The whole step is
                                    // retried on the listed exceptions.
                                    HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => {
                                        if (UpdateAttributeMappings(hub, project, baseFolder, file, currentFolderAttributes, AttributeXMLMapper.GetEnvironmentDataFromXMLFile(attributeMappingDetail.AttributeXMLFile, attributeMappingConfig)))
                                        {
                                            _logging.Add("Attributes mapped successfully in BIM360: " + attributeMappingDetail.Actualfile, false);
                                        }
                                        else
                                        {
                                            _logging.Add("Attributes could not be mapped in BIM360: " + attributeMappingDetail.Actualfile, true);
                                        }
                                        
                                    }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });
                                }
                            }
                            catch (Exception ex)
                            {
                                // The full exception, not just its message, is logged for the
                                // failing file. The loop then moves on to the next pair.
                                _logging.Add("Unable to update the custom attributes for file " + Path.GetFileName(attributeMappingDetail.Actualfile) + ": " + ex, true);
                            }

                        }
                    }                    
                }
                catch (Exception ex)
                {
                    _logging.Add("Unable to update attribute mappings: " + ex.Message, true);
                }
            }
            else
            {
                _logging.Add("There are no custom attributes on this folder.", true);
            }
        }

        /// <summary>
        /// Walks the segments of _dynamicPath below the given folder. An existing child folder is
        /// reused by name, and a missing one is created. The method then fetches and returns the
        /// deepest folder. Without a dynamic path, the given folder is returned unchanged.
        /// </summary>
        private JObject CreateRelativePath(JObject hub, JObject project, JObject baseFolder)
        {
            if (!_hasDynamicPath)
            {
                return baseFolder;
            }
            // Both slash types separate segments, and empty segments are dropped. For example, "
            // Arch\\Level 1/ " gives the segments "Arch" and "Level 1".
            var paths = _dynamicPath.Trim().Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

            var parentId = baseFolder["id"].ToString();
            string found = null;
            foreach (var path in paths)
            {
                // Each lookup uses the id reached by the previous segment, so the folders are
                // nested in path order. Lookups and creations here are not wrapped in the retry
                // helper.
                found = _bim360DataAccess.GetChildFolderByName(hub, project, parentId, path);
                if (found == null)
                {
                    parentId = _bim360DataAccess.CreateFolder(hub, project, parentId, path)["id"].ToString();
                }
                else
                {
                    parentId = found;
                }
                found = null;
            }
            JObject folder = null;
            // Only the final folder object is fetched. The segment loop tracked ids alone.
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folder = _bim360DataAccess.GetFolderById(hub, project, parentId) ; }, new List<Type> { typeof(RateLimitException), typeof(RetryableRESTException) });

            return folder;
        }

        /// <summary>
        /// Builds the documents web address for a project, optionally pointing at one folder.
        /// </summary>
        private string GetProjectUrn(string projId, string folderId)
        {
            var target = string.Empty;
            // Project ids starting with "a." get no address, and the caller's link is then empty.
            if (projId.ToLower().StartsWith("a."))
            {
                return "";
            }
            else if (projId.ToLower().StartsWith("b."))
            {
                // The "b." prefix is removed. For example, "b.1234" becomes "1234". Any other
                // prefix leaves target empty, so the address has no project part.
                target = projId.Substring(2, projId.Length - 2);
            }
            if (string.IsNullOrEmpty(folderId))
            {
                return "https://docs.b360.autodesk.com/projects/"+target;
            }
            return "https://docs.b360.autodesk.com/projects/" + target+"/folders/"+folderId;
        }

        /// <summary>
        /// Runs a named query for the configuration screens and returns its result as a JSON
        /// string. The string is empty when a lookup returns null. Missing hubs, projects and
        /// folders, a missing token and an unknown method name throw. The log is set only in the
        /// cases that finish.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            _logging = new Logging();

            _oauthToken = actionConfig.GetToken("BIM360", actionConfig.CurrentProjectId);

            if (_oauthToken == null)
            {
                throw new Exception("A Bim360 token is not available.");
            }

            _logging.Add("Checking BIM360 Authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                throw new Exception("Your BIM360 access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
            }

            ValidationOauthToken(actionConfig);

            if (_oauthToken == null)
            {
                throw new Exception("Unable to refresh BIM360 access, try reauthenticating.");
            }

            _bim360DataAccess = new BIM360DataAccess(_logging, _oauthToken);

            GetConfiguration(_bim360DataAccess, actionConfig);

            string results = string.Empty;

            // Method names are matched after trimming and lower-casing, so "GetAllHubs" and "
            // getallhubs " select the same case.
            switch (methodName.Trim().ToLower())
            {
                case "getallhubs":
                    {
                        JArray hubs = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { hubs = _bim360DataAccess.GetAllHubs(); }, new List<Type> { typeof(RateLimitException) });
                        log = _logging.ToString();
                        if (hubs == null)
                            break;

                        results = JsonConvert.SerializeObject(hubs);

                        break;
                    }
                // When the hub is not found, the project list stays null and the result is an
                // empty string rather than an exception.
                case "getallprojects":
                    {
                        JArray allProjects = null;
                        JObject hub = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { hub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException) });
                        if (hub != null)
                        {
                            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { allProjects = _bim360DataAccess.GetAllProjects(hub); }, new List<Type> { typeof(RateLimitException) });
                        }

                        log = _logging.ToString();
                        if (allProjects == null)
                            break;

                        results = JsonConvert.SerializeObject(allProjects);
                        break;
                    }
                // With a folder configured, its direct children are listed. Otherwise the
                // project's root folders are returned.
                case "getfolders":
                    {
                        JObject folderHub = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folderHub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException) });
                        if (folderHub == null)
                            throw new Exception("Unable to find the selected hub");

                        JObject folderProject = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folderProject = _bim360DataAccess.GetProject(folderHub, _projectId); }, new List<Type> { typeof(RateLimitException) });
                        if (folderProject == null)
                        {
                            throw new Exception("Unable to find the selected project");
                        }

                        JArray folders = null;
                        if (!string.IsNullOrEmpty(_folderId))
                        {
                            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folders = _bim360DataAccess.GetChildFolders(folderHub, folderProject, _folderId); }, new List<Type> { typeof(RateLimitException) });
                        }
                        else
                        {
                            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folders = _bim360DataAccess.GetRootFolders(folderHub, folderProject); }, new List<Type> { typeof(RateLimitException) });
                        }
                        log = _logging.ToString();
                        if (folders == null)
                            break;

                        results = JsonConvert.SerializeObject(folders);
                        break;
                    }
                case "getfolder":
                    {
                        JObject childFolderHub = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { childFolderHub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException) });

                        if (childFolderHub == null)
                            throw new Exception("Unable to find the selected hub");

                        JObject childFolderProject = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { childFolderProject = _bim360DataAccess.GetProject(childFolderHub, _projectId); }, new List<Type> { typeof(RateLimitException) });

                        if (childFolderProject == null)
                        {
                            throw new Exception("Unable to find the selected project");
                        }

                        JObject folder = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folder = _bim360DataAccess.GetFolder(childFolderHub, childFolderProject, _folderId); }, new List<Type> { typeof(RateLimitException) });
                        
                        if (folder == null)
                            throw new Exception("Unable to find the selected folder");

                        log = _logging.ToString();
                        results = JsonConvert.SerializeObject(folder);
                        break;
                    }
                // Returns the project's root folders as a JSON tree. The root that contains the
                // configured folder gets the path down to that folder attached under "child".
                case "getchildfolder":
                    {
                        _logging.Add("Retrieving child folder from BIM360", true);
                        JObject parentFolderHub = null;

                        if (string.IsNullOrEmpty(_folderId))
                            throw new Exception("A selected folder was not provided");

                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { parentFolderHub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException) });
                        
                        if (parentFolderHub == null)
                            throw new Exception("Unable to find the selected hub");

                        JObject parentFolderProject = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { parentFolderProject = _bim360DataAccess.GetProject(parentFolderHub, _projectId); }, new List<Type> { typeof(RateLimitException) });

                        if (parentFolderProject == null)
                        {
                            throw new Exception("Unable to find the selected project: " + this._projectId);
                        }

                        _logging.Add("Retrieving folders from BIM360", true);
                        JArray rootFolders = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { rootFolders = _bim360DataAccess.GetRootFolders(parentFolderHub, parentFolderProject); }, new List<Type> { typeof(RateLimitException) });

                        if (rootFolders == null)
                        {
                            throw new Exception("Unable to find any root folders for hub Id: " + this._hubId + " and project: " + this._projectId);
                        }

                        JObject childFolderStructure = null;
                        // The structure returned here starts at the root ancestor of the selected
                        // folder. Its id is matched against the root folders below.
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { childFolderStructure = _bim360DataAccess.GetParentFolderStructure(parentFolderHub, parentFolderProject, _folderId); }, new List<Type> { typeof(RateLimitException) });
                        
                        if (childFolderStructure == null)
                        {
                            _logging.Add("Unable to retrieve any child folders for the folder: " + _folderId, true);
                        }

                        var childFolderRootId = childFolderStructure["id"].ToString();
                        bool found = false;
                        // The "child" branch is copied onto the matching root entry of the list
                        // that is returned. If no root matches, the call throws.
                        foreach (JObject folder in rootFolders)
                        {
                            if (folder["id"].ToString().Equals(childFolderRootId, StringComparison.OrdinalIgnoreCase))
                            {
                                folder["child"] = childFolderStructure["child"];
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            throw new Exception("Unable to find the selected child folder: " + _folderId);
                        }

                        log = _logging.ToString();
                        results = rootFolders.ToString();
                        break;
                    }
                // Lists every folder below the configured folder as path strings, built with "/"
                // as the separator.
                case "getallchildfolders":
                    {
                        JObject folderHub = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folderHub = _bim360DataAccess.GetHub(_hubId); }, new List<Type> { typeof(RateLimitException) });

                        if (folderHub == null)
                            throw new Exception("Unable to find the selected hub: " + _hubId);

                        JObject folderProject = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folderProject = _bim360DataAccess.GetProject(folderHub, _projectId); }, new List<Type> { typeof(RateLimitException) });
                        
                        if (folderProject == null)
                        {
                            throw new Exception("Unable to find the selected project: " + _projectId);
                        }
                        IList<string> folderList = null;
                        JObject folder = null;
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folder = _bim360DataAccess.GetFolder(folderHub, folderProject, _folderId); }, new List<Type> { typeof(RateLimitException) });

                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () => { folderList = _bim360DataAccess.GetAllChildFolders(folderHub, folderProject, folder["id"].ToString(), "/"); }, new List<Type> { typeof(RateLimitException) });

                        log = _logging.ToString();
                        if (folderList != null)
                        {
                            results = JsonConvert.SerializeObject(folderList);
                        }
                        break;
                    }
                default:
                    {
                        throw new Exception("Unable to retrieve action method: " + methodName);
                    }
            }
            // Remains an empty string for the cases that found nothing.
            return results;
        }

        /// <summary>
        /// Turns a name-to-value dictionary into custom attribute updates for one file. Keys are
        /// matched against the folder's attribute names, ignoring case. Date values are converted
        /// to ISO 8601, and naming standard attributes are left out. Returns false only when the
        /// folder attributes are null. Returns true without sending anything when no name matches.
        /// </summary>
        private bool UpdateAttributeMappings(JObject hub, JObject project, JObject folder, JObject file, JArray currentFolderAttributes, Dictionary<string, string> mappings)
        {
            if (currentFolderAttributes != null)
            {
                int mappedCount = 0;
                JArray sendMappings = new JArray();
                _logging.Add($"Mapped Metadata Fields: {mappings.Keys.Count}: " + string.Join(",", mappings.Keys.ToList()), true);
                
                List<string> namingNames = new List<string>();
                // The naming standard field names of a folder are loaded once per project and
                // folder id, and cached in the static dictionary for later files and runs.
                if (!_NamingStandardAttributeNames.ContainsKey(_projectId + (string)folder["id"]))
                {
                    foreach (var fields in (JArray)_bim360DataAccess.GetFolder(hub, project, (string)folder["id"])["naming_standard_ids"])
                    {
                        if (!string.IsNullOrEmpty(fields.ToString()))
                            foreach (var namingFields in _bim360DataAccess.GetNamingStandardAttributeDefinitions(_projectId, fields.ToString()).definition.fields)
                                namingNames.Add(namingFields.name);
                    }
                    _NamingStandardAttributeNames[_projectId + (string)folder["id"]] = namingNames;

                }
                List<string> skippedNamingAttrList = new List<string>();

                // Every key is compared with every folder attribute. A key that matches no
                // attribute is ignored.
                foreach (var key in mappings.Keys)
                {
                    foreach (JObject attribute in currentFolderAttributes)
                    {

                        if (attribute["name"].ToString().Equals(key, StringComparison.OrdinalIgnoreCase))
                        {
                            mappedCount++;

                            if (attribute["type"] != null)
                            {
                                if (attribute["type"].ToString().Equals("date", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Values that DateTime.TryParse cannot read are sent
                                    // unchanged, and a note is logged.
                                    if (DateTime.TryParse(mappings[key], out DateTime parsedDate))
                                    {
                                        var oldVal = mappings[key];
                                        var newVal = parsedDate.ToString("o"); // Files REST currently expect ISO8601
                                        mappings[key] = newVal;
                                        _logging.Add($"NOTE: changed date value from "+oldVal+" to "+newVal+" to be ISO8601 compliant", true);
                                    }
                                    else
                                    {
                                        _logging.Add($"NOTE: Date attribute {attribute["type"]} had value of '{mappings[key]}' which could not be converted to an ISO8601 date.", true);
                                    }
                                }
                            }
                            else
                            {
                                _logging.Add("ODD: current folder custom attribute does not contain a type?" + attribute["name"].ToString(), true);
                            }

                            // Naming standard attributes are still counted in mappedCount but are
                            // not sent. Their count is logged once after the loop.
                            if (_NamingStandardAttributeNames.ContainsKey(_projectId + (string)folder["id"]) && _NamingStandardAttributeNames[_projectId + (string)folder["id"]].Contains(key))
                            {
                                skippedNamingAttrList.Add(key);
                                continue;
                            }
                            sendMappings.Add(new JObject
                            {
                                { "id", (int)attribute["id"] },
                                { "value", mappings[key] }
                            });
                        }
                    }
                }

                if (skippedNamingAttrList.Count > 0)
                {
                    _logging.Add($"NOTE: Skipped updating {skippedNamingAttrList.Count} attribute(s) due to them being Naming Standard Attributes", true);
                }

                // mappedCount includes skipped naming attributes, so the update request can be
                // sent with an empty list.
                if (mappedCount > 0)
                {
                    _logging.Add($"{mappedCount} Custom attributes successfully generated for sending", false);
                    return _bim360DataAccess.UpdateCustomAttributes(hub, project, folder, file, sendMappings);
                }
                else
                {
                    _logging.Add("BIM360 Custom attributes did not map to any provided attributes", true);
                    return true;
                }
            }
            else
            {
                _logging.Add("Custom attributes could not be retrieved", true);
                return false;
            }

        }

        /// <summary>
        /// Splits the storage id into a bucket name and an object name, then uploads the local file
        /// named in file["fileLocation"] to that location.
        /// </summary>
        private bool AddFileToStorage(BIM360DataAccess bim360DataAccess, JObject project, JObject folder, JObject file, string storageId)
        {
            var bucketAndObjectNames = BIM360DataHelper.GetBucketAndObjectNameFromId(storageId);
            // A storage id that does not split into exactly two parts is rejected before any
            // upload starts.
            if (bucketAndObjectNames.Length != 2)
            {
                throw new ApplicationException("Incorrect format for storage id " + storageId);
            }
            FileUploadInfo fileUploadInfo = FileUploadInfo.CreateFromFile(bucketAndObjectNames[0], file["fileLocation"].ToString());

            // Files larger than 524288000 bytes (500 MiB) are sent in chunks. Files at or below
            // that size go in one request.
            if ((long)file["fileSize"] > 524288000L)
            {
                return bim360DataAccess.AddFilesToBucketChunked(bucketAndObjectNames[1], fileUploadInfo);
            }
            else
            {
                return bim360DataAccess.AddFilesToBucketOneSend(bucketAndObjectNames[1], fileUploadInfo);
            }
        }

        /// <summary>
        /// Copies hub, project, folder, relative-path and dynamic-path settings from the action
        /// parameters into fields, and sets the default hub from the server settings. Parameters
        /// that are absent leave the field's previous value. Any exception ends the method
        /// silently, keeping whatever fields were already set.
        /// </summary>
        private void GetConfiguration(BIM360DataAccess bim360DataAccess, TaskActionConfig config, Task task = null)
        {
            try
            {
                if (config.Parameters.ContainsKey("targetHub"))
                {
                    _hubId = ActionUtilities.GetParam(config, "targetHub");
                    // Example: " /myhub/ " becomes "myhub". Only slashes and spaces at the ends
                    // are removed.
                    _hubId = _hubId.Trim(new char[] {'/',' '});
                }
                if (config.Parameters.ContainsKey("targetProject"))
                {
                    _projectId = ActionUtilities.GetParam(config, "targetProject");
                    _projectId = _projectId.Trim(new char[] { '/', ' ' });
                }

                if (config.Parameters.ContainsKey("targetFolder"))
                {
                    _folderId = ActionUtilities.GetParam(config, "targetFolder");
                    // Backslashes become forward slashes before trimming. For example, "\Project
                    // Files\Arch\" becomes "Project Files/Arch".
                    _folderId = _folderId.Replace('\\', '/').Trim(new char[] { '/', ' ' });
                }
                
                string useMetadataTarget = "useMetadataTarget";
                // Only applies when a task is given, so TestConfiguration and ExecuteMethod always
                // use the configured hub and project.
                if (config.Parameters.ContainsKey(useMetadataTarget) && ActionUtilities.GetParamBool(config, useMetadataTarget, false) && task != null)
                {
                    _hubId = ActionUtilities.GetParam(task, "Dalrafen.HubId");
                    _projectId = ActionUtilities.GetParam(task, "Dalrafen.ExternalProjectId");
                }

                if (config.Parameters.ContainsKey("rebuildRelativePath"))
                {
                    _rebuildRelativePath = ActionUtilities.GetParamBool(config, "rebuildRelativePath", false);
                }

                if (config.Parameters.ContainsKey("targetFolderMetadata"))
                {
                    // Stored untrimmed and unchanged. Keyword substitution happens in Execute, and
                    // any value, even empty, turns the dynamic path on.
                    _dynamicPath = config.Parameters["targetFolderMetadata"];
                }

                // Only the first setting named "Default BIM360 Hub" with a non-empty value is
                // used, matched ignoring case.
                var settings = config.LookupSettings("BIM360");
                if (settings != null)
                {
                    foreach (var setting in settings)
                    {
                        if (setting != null)
                        {
                            if (!string.IsNullOrEmpty(setting.Name)
                                && !string.IsNullOrEmpty(setting.Value)
                                && setting.Name.Equals("Default BIM360 Hub", StringComparison.OrdinalIgnoreCase))
                            {
                                bim360DataAccess.DefaultBIM360Hub = setting.Value;
                                break;
                            }
                        }
                    }
                }
                // These entries are written to the log only, not to the message shown to the user.
                _logging.Add("Hub ID: " + this._hubId, false);
                _logging.Add("Project ID: " + this._projectId, false);
                _logging.Add("Folder ID: " + this._folderId, false);
                _logging.Add("Rebuild Folder Path: " + this._rebuildRelativePath.ToString(), false);
                _logging.Add("OutputRootFolder: " + task?.OutputRootFolder, false);
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Precondition: _oauthToken is not null. A token that expires within ten minutes is
        /// reloaded from the action config. If the reloaded token also expires within ten minutes,
        /// _oauthToken becomes null for the caller to detect.
        /// </summary>
        private void ValidationOauthToken(TaskActionConfig action)
        {
            // Example: a token expiring five minutes from now triggers a reload. A reloaded token
            // that expires an hour from now is kept. One that still expires within ten minutes is
            // discarded.
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                _oauthToken = action.GetToken("BIM360", action.CurrentProjectId);
                if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
                {
                    _oauthToken = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Cache of resolved destinations. Each entry holds a relativePath, the folder object and
        /// that folder's file listing. The root entry uses the empty relative path.
        /// </summary>
        JArray targetFolders = new JArray();

        /// <summary>
        /// Drops every cached folder and listing, so the next lookups fetch fresh data from the
        /// service.
        /// </summary>
        private void ClearRelativeFiles()
        {
            targetFolders = new JArray();
        }

        /// <summary>
        /// Returns the cache entry for a file's destination folder. With no output root, a dynamic
        /// path or metadata paths, this is always the root entry. Otherwise the file's subdirectory
        /// under outputRootFolder is found on the service, listed and cached on first use.
        /// </summary>
        private JObject GetTargetFolder(JObject hub, JObject project, string baseFolderId, string outputRootFolder, string fileLocation, bool includeDalrafenHashAttribute)
        {
            // A dynamic or metadata path takes priority over rebuildRelativePath. The root entry
            // already holds the folder built from that path.
            if (string.IsNullOrEmpty(outputRootFolder) || _hasDynamicPath || _metadataUsedForFiles)
            {
                return (JObject)targetFolders.FirstOrDefault(rp => rp["relativePath"].ToString().Equals(string.Empty, StringComparison.OrdinalIgnoreCase));
            }

            string relativePath = null;
            if (!string.IsNullOrEmpty(fileLocation))
            {
                var folderPath = Path.GetDirectoryName(fileLocation);
                // Example: a root of "C:\Out\" and a file "C:\Out\Arch\Sub\a.dwg" give the
                // directory "C:\Out\Arch\Sub". Removing the six characters of "C:\Out" and
                // trimming backslashes leaves "Arch\Sub".
                relativePath = folderPath.Substring(outputRootFolder.TrimEnd('\\').Length).Trim('\\');
            }

            if (string.IsNullOrEmpty(relativePath))
            {
                return (JObject)targetFolders.FirstOrDefault(rp => rp["relativePath"].ToString().Equals(string.Empty, StringComparison.OrdinalIgnoreCase));
            }

            JObject foundFolder = null;
            // Cached folders are matched by relative path, ignoring case, so later files in the
            // same subdirectory skip the service calls.
            foreach (JObject rp in targetFolders)
            {
                if (rp["relativePath"].ToString().Equals(relativePath, StringComparison.OrdinalIgnoreCase))
                {
                    foundFolder = rp;
                    break;
                }
            }

            if (foundFolder != null)
            {
                return foundFolder;
            }

            // The relative path is resolved under the base folder id. A missing folder throws, and
            // the caller counts the file as an error.
            foundFolder = _bim360DataAccess.GetFolderAtRelativePath(hub, project, relativePath, baseFolderId);
            if (foundFolder == null)
            {
                throw new Exception("Unable retrieve the folder with path " + relativePath + " with authorization " + _oauthToken.Name);
            }
            JArray foundFolderChildren = new JArray();
            HttpHelper.RetryOnException(_logging, 3, TimeSpan.FromSeconds(4), () => { foundFolderChildren = _bim360DataAccess.GetAllFiles(hub, project, foundFolder, includeDalrafenHashAttribute); }, new List<Type> { typeof(RateLimitException) });

            if (foundFolderChildren == null)
            {
                throw new Exception("Unable retrieve all the files in " + foundFolder["id"].ToString() + " with authorization " + this._oauthToken.Name);
            }
            // The new folder and its listing are cached, and the new entry is returned to the
            // caller.
            return AddRelativeFolder(relativePath, foundFolder, foundFolderChildren);
        }

        /// <summary>
        /// Adds or replaces the cache entry for a relative path. Replacing the entry is how the
        /// per-file metadata folder, and the listing refreshed after uploads, take over the root
        /// entry.
        /// </summary>
        private JObject AddRelativeFolder(string relativePath, JObject folder, JArray allFiles)
        {
            JObject found = targetFolders.FirstOrDefault(rp => rp["relativePath"].ToString().Equals(relativePath, StringComparison.OrdinalIgnoreCase)) as  JObject;
            if (found == null)
            {
                var newFoundFolder = new JObject
                {
                    { "relativePath", relativePath },
                    { "folder", folder },
                    { "files", allFiles }
                };
                targetFolders.Add(newFoundFolder);
                return newFoundFolder;
            }
            // An existing entry keeps its identity but gets the new folder and file listing.
            found["folder"] = folder;
            found["files"] = allFiles;
            return found;
        }
        /// <summary>
        /// Static, so the naming standard field names are shared by all instances and runs. Keys
        /// join the project id and the folder id.
        /// </summary>
        static Dictionary<string, List<string>> _NamingStandardAttributeNames = new Dictionary<string, List<string>>();
    }
}
