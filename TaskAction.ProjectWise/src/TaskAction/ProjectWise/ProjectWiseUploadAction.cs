/*
 * Checks a task's output files into ProjectWise folders, and separately tests the settings that
 * upload needs. Both entry points first call getConfiguration, which fills the server, credential,
 * folder and option fields that every later step reads, then log in through ProjectWiseBridge.
 * Execute pairs XML output files with matching output files as metadata sources and picks a target
 * folder for each file from the additional-folder patterns or the default folder. It then versions
 * or replaces an existing document, or creates a new one, writing mapped attributes when a
 * metadata file is paired. Folder paths are cleaned of any server prefix and resolved first as a
 * GUID-based path, then as a plain path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TaskActionAPI;
using TaskActions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProjectWiseBridge;

namespace TaskAction.ProjectWise
{
    /// <summary>
    /// Per-run state lives in instance fields, so getConfiguration must run before any login or
    /// path step in the same call.
    /// </summary>
    public class ProjectWiseUploadAction : ITaskActionProcessor
    {
        /// <summary>
        /// Fixed name, also returned as the display name.
        /// </summary>
        public string GetName()
        {
            return "ProjectWise Check in";
        }
        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Reports the action as asynchronous for every configuration.
        /// </summary>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// Returns a dash for every configuration.
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            return "-";
        }

        public bool TestBeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Checks the settings without uploading anything: reads the configuration, logs in, then
        /// verifies that the target folder and each additional folder resolve and have a non-zero
        /// buffer. Every outcome is returned through message as the accumulated StringBuilder text,
        /// and the result is true only when all checks pass.
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            _logging = new TaskActions.Logging();
            StringBuilder sb = new StringBuilder();
            try
            {
                // On failure sb already holds the reason that getConfiguration appended.
                if (!getConfiguration(action, sb))
                {
                    message = sb.ToString();
                    return false;
                }

                ProjectWiseBridge.ProjectWise pw = new ProjectWiseBridge.ProjectWise();
                string server = _server + ":" + _database;
                logInfo("Attempting to connect to ProjectWise database");

                // When IMS login is off, the server and user name are recorded in _logging before
                // the credential login.
                pw.SupportsIMSLogin = _imsLoginConfigured;
                if (!pw.SupportsIMSLogin)
                {
                    if (_logging != null)
                        _logging.Add("Logging in to " + server + " as user " + _username + ".", true);
                }

                sb.AppendLine("ProjectWise log In : " + string.Format("{0}:{1}", _server, _database));
                // The callback forwards the bridge's messages into _logging; LastErrorId and
                // LastErrorMessage describe a failed attempt.
                if (!pw.Login(_username, _password, string.Format("{0}:{1}", _server, _database), _logging.Add))
                {
                    sb.AppendLine(string.Format("Log In Failed: {0} - {1}", pw.LastErrorId, pw.LastErrorMessage));
                    message = sb.ToString();
                    return false;
                }
                else
                    sb.AppendLine("ProjectWise log In Successful");
                // getConfiguration appends a backslash to any non-null targetFolder, so this only
                // fires when the parameter came back null; the ApplicationException is caught
                // below and its message is reported.
                if (string.IsNullOrEmpty(_folder))
                    throw new ApplicationException("You must specify a ProjectWise project for uploading");

                sb.AppendLine("Testing if Projectwise folder " + _folder + " can be found.");
                // Resolution strips any pw:\\server:database prefix and tries a GUID-based lookup
                // before a plain path lookup.
                ProjectWiseProject folder = getFolderByPath(pw, _folder, string.Format(@"pw:\{0}:{1}", _server, _database));
                if (folder==null)
                {
                    sb.AppendLine("Projectwise folder was not found. Last Error: " + pw.LastErrorMessage);
                    message = sb.ToString();
                    return false;
                }
                // A folder object with a zero Buffer is treated as inaccessible to this user; the
                // message prefers the resolved FullPath and falls back to the configured path.
                if (folder.Buffer == IntPtr.Zero)
                {
                    sb.AppendLine("The ProjectWise user '" + _username + "' doesn't seem to have access to input folder : " + 
                        (string.IsNullOrEmpty(folder.FullPath) ? _folder ?? "" : folder.FullPath ?? ""));
                    message = sb.ToString();
                    return false;
                }
                sb.AppendLine("Projectwise folder can be accessed.");

                // Each entry's "path" is checked the same way as the main folder, and the first
                // failure ends the test. A missing "path" key makes the indexer return null, and
                // the resulting exception is reported by the general catch.
                foreach (JObject additionalFolderObj in _additionalFolders)
                {
                    string additionalPath = additionalFolderObj["path"].ToString();
                    sb.AppendLine("Testing if Projectwise folder " + additionalPath + " can be found.");
                    ProjectWiseProject additionalFolder = getFolderByPath(pw, additionalPath, string.Format(@"pw:\{0}:{1}", _server, _database));
                    if (additionalFolder == null)
                    {
                        sb.AppendLine("Projectwise folder was not found. Last Error: " + pw.LastErrorMessage);
                        message = sb.ToString();
                        return false;
                    }
                    if (additionalFolder.Buffer == IntPtr.Zero)
                    {
                        sb.AppendLine("The ProjectWise user '" + _username + "' doesn't seem to have access to input folder : " +
                            (string.IsNullOrEmpty(additionalFolder.FullPath) ? additionalPath ?? "" : additionalFolder.FullPath ?? ""));
                        message = sb.ToString();
                        return false;
                    }
                    sb.AppendLine("Projectwise folder can be accessed.");
                }
                sb.AppendLine("Configuration is good");
                message = sb.ToString();
                return true;
            }
            catch (ApplicationException axepEx)
            {
                // ApplicationException messages are reported as they are; other exceptions also
                // get their type name.
                sb.Append("Exception in task action test configuration: " + axepEx.Message);
            }
            catch (Exception e)
            {
                sb.Append("Exception int task action test configuration: " + e.GetType().Name + ": " + e.Message);
            }
            message = sb.ToString();
            return false;
        }

        /// <summary>
        /// Array of objects with "pattern" and "path" keys, taken from the additionalFolders
        /// parameter; it starts empty and keeps its last parsed value if a later parse fails.
        /// </summary>
        private JArray _additionalFolders = new JArray();
        /// <summary>
        /// Set from the SYSTEM settings in getConfiguration; true when that setting is absent.
        /// </summary>
        private bool _overrideProjectWiseLocalPath = true;
        /// <summary>
        /// Uploads the task's output files and returns true only when every file was uploaded.
        /// message carries a count summary on partial success, or the configuration log when the
        /// run stops early.
        /// </summary>
        public bool Execute(TaskActionConfig action, TaskActionAPI.Task task, out string message)
        {
            _logging = new TaskActions.Logging(); 
            StringBuilder sb = new StringBuilder();
            logInfo("Executing ProjectWise post task action.");

            try
            {
                logInfo("Getting task configuration");
                // On failure sb holds the reason from getConfiguration, and that text becomes the
                // returned message.
                if (!getConfiguration(action, sb))
                {
                    logInfo("Missing ProjectWiseBridge dynamic link library");
                    message = sb.ToString();
                    return false;
                }
                logInfo("Attempting to connect to ProjectWise database");

                ProjectWiseBridge.ProjectWise pw = new ProjectWiseBridge.ProjectWise();
                if (pw == null)
                {
                    logInfo("Missing ProjectWiseBridge dynamic link library");
                    message = "Missing ProjectWiseBridge dynamic link library";
                    return false;
                }
                string server = _server + ":" + _database;
                logInfo("Attempting to connect to ProjectWise database");

                pw.SupportsIMSLogin = _imsLoginConfigured;
                if (!pw.SupportsIMSLogin)
                {
                    if (_logging != null)
                        _logging.Add("Logging in to " + server + " as user " + _username + ".", true);
                }
                logInfo("Logging in to " + server + " as user " + _username + ".");

                // Here server is already the server:database string, so this login uses the same
                // target as the one in TestConfiguration.
                if (pw.Login(_username, _password, server, _logging.Add))
                {
                    task.AddToLog("ProjectWise log In Successful");
                }
                else
                {
                    logInfo(string.Format("Log In Failed: {0} - {1}", pw.LastErrorId, pw.LastErrorMessage));
                    // At this point sb holds only the configuration log; the login error itself
                    // goes to the logs.
                    message = sb.ToString();
                    return false;
                }
                _plugInFolder = ActionUtilities.GetParam(action, "TaskPluginFolder", "");
                _logging.Add("Reading in attribute mapping config for project " + task.ProjectName, true);
                // The mapping text comes from the action's ProjectWise metadata mapping. When it
                // is empty, config stays null, and any file paired with an XML metadata file will
                // then fail to upload.
                string parsedMapping = action.GetMetadataMapping("ProjectWise");
                AttributeMappingConfig config = null;
                if (!string.IsNullOrEmpty(parsedMapping))
                    config = AttributeMappingConfig.Parse(parsedMapping, task.ProjectName);

                // The upload loop below enumerates uploadFiles only after the pairing pass has
                // run.
                IList<string> uploadFiles = task.OutputFiles;
                List<AttributeMappingDetail> sourceXMLFiles = new List<AttributeMappingDetail>();
                // Walks backwards so that RemoveAt on the current index leaves the indices still
                // to be visited unchanged. Each output with a .xml extension (compared
                // case-insensitively) is paired with the first other output file that
                // AttributeMappingDetail.Matches accepts, and the XML entry is then removed from
                // the output list. An XML file with no partner stays in the list and is uploaded
                // as an ordinary file.
                for (int fileIndex = task.OutputFiles.Count - 1; fileIndex >= 0; fileIndex--)
                {
                    if (Path.GetExtension(task.OutputFiles[fileIndex]).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        string xmlFile = task.OutputFiles[fileIndex];
                        AttributeMappingDetail amd = null;
                        foreach (string attFile in task.OutputFiles)
                        {
                            if (AttributeMappingDetail.Matches(attFile, xmlFile))
                            {
                                // Skips the XML file matching against itself.
                                if (xmlFile != attFile)
                                {
                                        amd = new AttributeMappingDetail
                                        {
                                            AttributeXMLFile = task.OutputFiles[fileIndex],
                                            Actualfile = attFile,
                                        };
                                        break;
                                }
                            }
                        }
                        if (amd != null)
                        {
                            sourceXMLFiles.Add(amd);
                            task.OutputFiles.RemoveAt(fileIndex);
                        }
                    }
                }
                if (sourceXMLFiles.Count > 0)
                    logInfo("Uploading " + uploadFiles.Count + " file(s) with " + sourceXMLFiles.Count + " metadata file(s) to folder: " + _folder);
                else
                    logInfo("Uploading " + uploadFiles.Count + " file(s) to folder: " + _folder);
                // uploadCount counts successes; cnt is the 1-based position shown in progress
                // lines, for example file 2/5.
                int uploadCount = 0;
                int cnt = 1;
                // From here on logInfo also writes to this task's log.
                curTask = task;
                foreach (string file in uploadFiles)
                {
                    string fileName = Path.GetFileName(file);
                    string xmlFilename = "";


                    // A paired metadata XML passes its path on; otherwise the empty string means
                    // no attributes are written for this file.
                    AttributeMappingDetail amd = sourceXMLFiles.FirstOrDefault(x => x.Actualfile == file);
                    if (amd != null)
                        xmlFilename = amd.AttributeXMLFile;


                    logInfo(String.Format("Processing ProjectWise checkin for file {0}/{1} - {2}",cnt++, uploadFiles.Count,fileName));
                    // The folder is resolved for each file, so different files can go to different
                    // additional folders. A missing or inaccessible folder aborts the whole run,
                    // while a failed upload below only leaves uploadCount lower.
                    ProjectWiseProject pwFolder = getFolderByPath(pw, ProjectWisePath(task, fileName), string.Format(@"pw:\{0}:{1}", _server, _database));
                    if (pwFolder == null)
                    {
                        logInfo("Unable to find ProjectWise Folder " + _folder);
                        message = sb.ToString();
                        return false;
                    }
                    if (pwFolder.Buffer == IntPtr.Zero)
                    {
                        logInfo("The ProjectWise user '" + _username + "' doesn't seem to have access to input folder : " + 
                            (string.IsNullOrEmpty(pwFolder.FullPath) ? _folder ?? "" : pwFolder.FullPath ?? ""));
                        message = sb.ToString();
                        return false;
                    }

                    // DocumentExists decides between updating an existing document and creating a
                    // new one; _updateVersion then picks a new version over an in-place
                    // replacement.
                    if (pw.DocumentExists(pwFolder, fileName))
                    {
                        if (_updateVersion)
                            logInfo("File exists, creating new version of file: " + fileName);
                        else
                            logInfo("File exists, replacing file: " + fileName);
                        if (!UploadExisting(pw, file, pwFolder, _updateVersion, xmlFilename, config, task))
                        {
                            if (string.IsNullOrEmpty(pw.LastErrorMessage))
                                logInfo("Failed to upload existing file " + fileName + " to ProjectWise.");
                            else
                                logInfo("Failed to upload existing file " + fileName + " to ProjectWise: " + pw.LastErrorMessage);
                        }
                        else
                            uploadCount++;
                    }
                    else
                    {
                        logInfo("File doesn't exist, adding new file: " + fileName);
                        if (!UploadNew(pw, file, pwFolder, xmlFilename, config, sb))
                        {
                            if (string.IsNullOrEmpty(pw.LastErrorMessage))
                                logInfo("Failed to upload new file " + fileName + " to ProjectWise.");
                            else
                                logInfo("Failed to upload new file " + fileName + " to ProjectWise.  Last Error:" + pw.LastErrorMessage);
                        }
                        else
                            uploadCount++;
                    }

                }
                // Any failed file makes the run fail; for example, 3 of 5 uploaded gives "3/5
                // files uploaded successfully".
                if (uploadCount < uploadFiles.Count)
                {
                    message = string.Format("{0}/{1} files uploaded successfully.  Check web services log files for more information.", uploadCount, uploadFiles.Count);
                    return false;
                }
                message = "All files uploaded successfully";
                return true;
            }
            catch (Exception axepEx)
            {
                // The task log gets only the exception message; the full exception text goes to
                // _logging.
                task.AddToLog("Exception in task action execute: " + axepEx.Message);
                _logging.Add("Exception in task action execute: " + axepEx.ToString(),true);
                message = sb.ToString();
                return false;
            }
        }

        /// <summary>
        /// Every method name is rejected by throwing, so the action offers no callable methods.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            throw new Exception("Unable to retrieve action method: " + methodName);
        }
        /// <summary>
        /// Expands bracketed keywords in a folder path with values from the task; a path without
        /// '[' is returned unchanged. [Date] becomes the current local date as eight digits, year
        /// then month then day. ReplaceProjectSubstring runs last and receives task.AddToLog as its
        /// logging callback.
        /// </summary>
        private string FormatProjectWisePath(TaskActionAPI.Task task, string filePath)
        {
            if (filePath.Contains( '['))
            {
                filePath = ActionUtilities.ReplaceKeyword(filePath, @"[Project]", task.ProjectName);
                filePath = ActionUtilities.ReplaceKeyword(filePath, @"[ProjectId]", task.ProjectId);
                filePath = ActionUtilities.ReplaceKeyword(filePath, @"[ProjectFolder]", task.ProjectWorkingFolder);
                filePath = ActionUtilities.ReplaceKeyword(filePath, @"[Server]", task.Server);
                filePath = ActionUtilities.ReplaceKeyword(filePath, @"[Date]", DateTime.Now.ToString("yyyyMMdd"));
                filePath = ActionUtilities.ReplaceProjectSubstring(filePath, task.ProjectName, task.AddToLog);
            }
            return filePath;
        }
        /// <summary>
        /// Chooses the target folder for a file. The first additional-folder entry whose pattern
        /// matches wins, otherwise the default _folder is used, and the chosen path is then
        /// keyword-expanded.
        /// </summary>
        private string ProjectWisePath(TaskActionAPI.Task task, string fileName)
        {
            foreach (JObject additionalFolderObj in _additionalFolders)
            {
                string pattern = additionalFolderObj["pattern"].ToString();
                string folderPath = additionalFolderObj["path"].ToString();
                // A pattern with '*' becomes a case-insensitive regex: *.dwg is escaped and turns
                // into .+\.dwg, which needs at least one character before .dwg. IsMatch is
                // unanchored, so a match anywhere in the file name counts.
                if (pattern.Contains("*"))
                {
                    // Escape special characters except for '*', then replace '*' with '.+'
                    Regex regex = new Regex(Regex.Escape(pattern).Replace("\\*", ".+"),
                                            RegexOptions.IgnoreCase);
                    if(regex.IsMatch(fileName))
                       return FormatProjectWisePath(task, folderPath);
                }
                else
                {
                    // Without '*', only a whole-name, case-insensitive match counts.
                    if (pattern.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                    return FormatProjectWisePath(task, folderPath);
                }
            }

            return FormatProjectWisePath(task, _folder);
        }

        /// <summary>
        /// Recreated at the start of each TestConfiguration and Execute call.
        /// </summary>
        private TaskActions.Logging _logging;
        /// <summary>
        /// Writes to the current task's log when curTask is set, and to _logging when it exists;
        /// while curTask is still null, messages reach only _logging.
        /// </summary>
        private void logInfo(string msg)
        {
            if (curTask != null)
                curTask.AddToLog(msg);
            if (_logging != null)
                _logging.Add(msg, true);
        }


        /// <summary>
        /// Assigned by Execute just before the upload loop and read by logInfo.
        /// </summary>
        private Task curTask = null;
        /// <summary>
        /// Reads PWAttributeMapping.xml from the plug-in folder for the given project. Returns null
        /// when the folder is empty or the file does not exist.
        /// </summary>
        private AttributeMappingConfig SetPlugInFolderAndProject(string plugInFolder, string project, StringBuilder sb)
        {
            if (string.IsNullOrEmpty(plugInFolder))
                return null;
            string mappingFile = Path.Combine(plugInFolder, "PWAttributeMapping.xml");
            if (File.Exists(mappingFile))
                return AttributeMappingConfig.Read(mappingFile, project);
            return null;
        }

        /// <summary>
        /// Creates a document for a file that is not yet in the folder. It fails when a metadata
        /// XML is given without a mapping config, when FindDocument2 already finds the name, or
        /// when CreateDocument returns null. With metadata, the new document is looked up again to
        /// get its DocumentID, and the XML is mapped into environment data and written for that
        /// document. Exceptions are logged with the bridge's last error and return false.
        /// </summary>
        private bool UploadNew(ProjectWiseBridge.ProjectWise pw, string file, ProjectWiseProject pwFolder, string xmlFilename, AttributeMappingConfig config, StringBuilder sb)
        {
            try
            {
                if(!string.IsNullOrEmpty(xmlFilename) && config == null)
                {
                    logInfo("Unable to write config attributes for metadata file " + xmlFilename + ". Missing config!");
                    return false;
                }

                // If file exists, quit since we are specifically creating a new document below...
                var docPass1 = pw.FindDocument2(pwFolder, Path.GetFileName(file), logInfo);
                if (docPass1 != null)
                {
                    logInfo("Projectwise file " + Path.GetFileName(file) + " already exists and cannot be created as a new document!");
                    return false;
                }


                // The third argument is true exactly when attributes will be written afterwards.
                if (pw.CreateDocument(pwFolder, file, config != null && !string.IsNullOrEmpty(xmlFilename)) == null)
                {
                    logInfo(string.Format("{0} - (Error Code: {1}, Description: {2})", "Unable to create new ProjectWise file: " + Path.GetFileName(file) + ".", 
                        pw.LastErrorId, pw.LastErrorMessage));
                    return false;
                }
                else
                {
                    // Save the attributes into ProjectWise also:
                    if (config != null && !string.IsNullOrEmpty(xmlFilename))
                    {
                        if (config == null)
                            logInfo("No config for metadata was found! Metadata: " + xmlFilename);
                        else
                        {
                            // Get the doc id of the file we just checked in...
                            var docPass2 = pw.FindDocument2(pwFolder, Path.GetFileName(file), logInfo);
                            // This second lookup supplies the DocumentID that the attribute update
                            // needs.
                            if (docPass2 == null)
                            {
                                logInfo("Projectwise file " + Path.GetFileName(file) + " does not exist and enviroment data can not be saved!");
                                return false;
                            }

                            // Save the attribute data...
                            var envData = AttributeXMLMapper.GetEnvironmentDataFromXMLFile(xmlFilename, config);
                            pw.UpdateProjectWiseEnvironmentData(xmlFilename, envData, pwFolder.ProjectID, docPass2.DocumentID);
                        }
                    }
                }
            }
            catch (Exception axepEx)
            {
                logInfo(string.Format("{0} - (Error Code: {1}, Description: {2})", "Failed to upload new ProjectWise document:  " + Path.GetFileName(file) + " to folder " + _folder + ". " + axepEx.Message,
                       pw.LastErrorId, pw.LastErrorMessage));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates a document that is already in the folder. The document must be found and
        /// unlocked. updateVersion then chooses between creating a new version before swapping in
        /// the file and swapping the file in place. Paired metadata is afterwards written as
        /// environment data for the found document's ID. Exceptions are logged with the bridge's
        /// last error and return false.
        /// </summary>
        private bool UploadExisting(ProjectWiseBridge.ProjectWise pw, string file, ProjectWiseProject pwFolder, bool updateVersion, string xmlFilename, AttributeMappingConfig config, Task task)
        {
            try
            {
                if (!string.IsNullOrEmpty(xmlFilename) && config == null)
                {
                    logInfo("Unable to write config attributes for metadata file " + xmlFilename + " . Missing config!");
                    return false;
                }

                // If the files doesn't exist, all bets are off...
                var docPass1 = pw.FindDocument2(pwFolder, Path.GetFileName(file), logInfo);
                if (docPass1 == null)
                {
                    logInfo("Projectwise file " + Path.GetFileName(file) + " does not exist and cannot be checked out!");
                    return false;
                }
                if (pw.DocumentLocked( docPass1))
                {
                    logInfo("Locked file " + Path.GetFileName(file) + ".  Unable to check out.");
                    return false;
                }
                if (!pw.HasAccess(docPass1, 0x00000002))  // WRITE, 2,	Indicates the document can be modified.
                {
                    logInfo("Unable to checkout file " + Path.GetFileName(file) + ".  User does not have write access!");
                }


                if (updateVersion)
                {
                    pw.CreateNewVersion(docPass1, "");
                    pw.ChangeDocumentFile(docPass1, file);
                }
                else
                {
                    pw.ChangeDocumentFile(docPass1, file);
                }

                // Save the attributes into ProjectWise also:
                if (config != null && !string.IsNullOrEmpty(xmlFilename))
                {
                    // Save the attribute data...
                    var envData = AttributeXMLMapper.GetEnvironmentDataFromXMLFile(xmlFilename, config);
                    pw.UpdateProjectWiseEnvironmentData(xmlFilename, envData, pwFolder.ProjectID, docPass1.DocumentID);
                }
            }
            catch (Exception axepEx)
            {
                logInfo(string.Format("{0} - (Error Code: {1}, Description: {2})", "Failed to upload new ProjectWise document:  " + Path.GetFileName(file) + ". " + axepEx.Message,
                   pw.LastErrorId, pw.LastErrorMessage));
                return false;
            }
            return true;
        }


        /// <summary>
        /// Removes the first occurrence of serverDb from path; for example, srv:db\A with serverDb
        /// srv:db gives \A. A path without it is returned unchanged.
        /// </summary>
        private string removeServer(string path, string serverDb)
        {
            int n = path.IndexOf(serverDb);
            if (n >= 0)
                return path.Remove(n, serverDb.Length);
            return path;
        }

        /// <summary>
        /// Parses a folder of the form pw:\\server:database\rest. When its server or database
        /// differs from the given values (ignoring case), it overwrites both ref values and returns
        /// true. For example, pw:\\srvB:dbB\Proj\ against srvA and dbA yields srvB and dbB. A
        /// change in letter case only, or a path that doesn't match, leaves both values unchanged
        /// and returns false.
        /// </summary>
        private bool extractDifferentServer(string folder, ref string server, ref string database)
        {
            // In this verbatim pattern \\\\ matches two literal backslashes; group 1 is the
            // server, group 2 the database up to the next backslash, and group 3 the rest.
            Regex pwServerRegex = new Regex(@"pw:\\\\(.+):([^\\]+)\\(.+)", RegexOptions.IgnoreCase);
            Match m = pwServerRegex.Match(folder);
            if (m.Success)
            {
                string newServer = m.Groups[1].Value;
                string newDatabase = m.Groups[2].Value;
                if (newServer.ToUpper() != server.ToUpper() ||
                    newDatabase.ToUpper() != database.ToUpper())
                {
                    server = newServer;
                    database = newDatabase;
                    return true;
                }
            }


            return false;
        }
        /// <summary>
        /// Returns the part after the pw:\\server:database\ prefix (group 3), or the input
        /// unchanged when that prefix is absent; for example, pw:\\srv:db\Proj\Sub gives Proj\Sub.
        /// </summary>
        internal static string removeServer(string path)
        {
            string ret = path;
            Regex pwServerRegex = new Regex(@"pw:\\\\(.+):([^\\]+)\\(.+)", RegexOptions.IgnoreCase);
            Match m = pwServerRegex.Match(path);
            if (m.Success)
            {
                ret = m.Groups[3].Value;
            }
            return ret;
        }
        internal static string cleanupPath(string path)
        {
            return removeServer(path.Replace('/', '\\').TrimEnd('/', '\\'));
        }

        /// <summary>
        /// Resolves a path to a ProjectWise folder, trying a GUID-based path first and a plain path
        /// second; returns null when neither lookup finds it.
        /// </summary>
        private ProjectWiseBridge.ProjectWiseProject  getFolderByPath(ProjectWiseBridge.ProjectWise pw, string path, string serverDb)
        {
            path = cleanupPath(path);
            ProjectWiseBridge.ProjectWiseProject pwFolder = null;
            pwFolder = getFolderByGuid(pw, path);
            if (pwFolder != null)
            {
                return pwFolder;
            }

            pwFolder = pw.GetFolderByPath(path);
            if (pwFolder != null)
                return pwFolder;

            return null;
        }

        /// <summary>
        /// Handles paths of the form prefix\P{guid}\sub. The GUID folder is fetched by its GUID,
        /// and any remaining subpath is resolved under that folder's FullPath. Returns null when
        /// the path has no such segment or the GUID folder isn't found.
        /// </summary>
        private ProjectWiseProject getFolderByGuid(ProjectWiseBridge.ProjectWise pw, string path)
        {
            path = path.TrimEnd('/', '\\');
            string guid = "";
            string subpath = "";

            // The GUID must have the standard 8-4-4-4-12 hex shape, version digit 1 to 5 and
            // variant digit 8, 9, a or b, optionally in braces or parentheses, right after a
            // backslash and P. Group 0 covers everything up to the end of the GUID, so removing
            // its length leaves the subpath.
            Regex pguidpath = new Regex(@"(.+)\\P[{(]?[0-9a-f]{8}-[0-9a-f]{4}-[1-5][0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}[)}]?", RegexOptions.IgnoreCase);
            Match mpath = pguidpath.Match(path);
            if (mpath.Success && mpath.Groups.Count > 1)
            {
                subpath = path.Remove(0, mpath.Groups[0].Value.Length);

                // A second pattern without the prefix extracts the GUID text itself, including
                // braces when present.
                Regex pguid = new Regex(@"[{(]?[0-9a-f]{8}-[0-9a-f]{4}-[1-5][0-9a-f]{3}-[89ab][0-9a-f]{3}-[0-9a-f]{12}[)}]?", RegexOptions.IgnoreCase);
                Match m = pguid.Match(path);
                if (m.Success)
                {
                    guid = m.Groups[0].Value;
                    ProjectWiseBridge.ProjectWiseProject parent = pw.GetFolderByGuid(guid);
                    if (parent != null)
                    {
                        if (!string.IsNullOrEmpty(subpath))
                        {
                            // For example, Root\P{guid}\Docs resolves the GUID folder, then looks
                            // up its FullPath followed by \Docs.
                            return pw.GetFolderByPath(parent.FullPath + @"\" + subpath.TrimStart('/', '\\'));
                        }
                        return parent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Loads every field that the other methods rely on from the action config. It returns
        /// false, with the reason in log, when server, database, username or password is empty.
        /// Fields are assigned only when their setting is present, so values from an earlier call
        /// remain when a setting is absent.
        /// </summary>
        private bool getConfiguration(TaskActionConfig config, StringBuilder log)
        {
            // A non-null target folder gets its forward slashes turned into backslashes and a
            // trailing backslash added, so Proj/Docs becomes Proj\Docs\.
            _folder = ActionUtilities.GetParam(config, "targetFolder");
            if (_folder != null)
            {
                _folder = _folder.Replace('/', '\\');
                if (!_folder.EndsWith(@"\"))
                        _folder += @"\";
            }

            
            string additionalFolders = ActionUtilities.GetParam(config, "additionalFolders", string.Empty);
            if (!string.IsNullOrEmpty(additionalFolders))
            {
                // A parse failure is only logged; it does not fail the configuration, and
                // _additionalFolders keeps its previous content.
                try
                {
                    _additionalFolders = JArray.Parse(additionalFolders);
                }
                catch (Exception ex)
                {
                    log.AppendLine("Unable to parse additional folder data: " + ex.Message);
                }
            }

            _overrideProjectWiseLocalPath = true;
            // versionedFile defaults to true, so existing documents get a new version unless the
            // option is turned off.
            _updateVersion = ActionUtilities.GetParamBool(config, "versionedFile", true);


            IList<Setting> systemSettings = config.LookupSettings("SYSTEM");
            // Setting names are compared lower-cased; the value counts as true only when it reads
            // "true" in any letter case.
            if (systemSettings.Any(x => x.Name.ToLower() == "override projectwise local path"))
            {
                _overrideProjectWiseLocalPath = systemSettings.FirstOrDefault(x => x.Name.ToLower() == "override projectwise local path").Value.ToLower() == "true" ? true : false;
            }
            IList<Setting> settings = config.LookupSettings("PROJECTWISE");
            // Names match case-insensitively, and when a name repeats the last value wins.
            foreach (Setting s in settings)
            {
               

                if (String.Compare(s.Name, "Server", true) == 0)
                    _server = s.Value;
                else if (String.Compare(s.Name, "Database", true) == 0)
                    _database = s.Value;
                else if (String.Compare(s.Name, "Username", true) == 0)
                    _username = s.Value;
                else if (String.Compare(s.Name, "Password", true) == 0)
                    _password = s.Value;
            }
            if (string.IsNullOrEmpty(_server) || string.IsNullOrEmpty(_database) || string.IsNullOrEmpty(_username) || string.IsNullOrEmpty(_password))
            {
                log.AppendLine("Unable to initialize external ProjectWise datasource");
                return false;
            }
            // A folder given as a full pw: path can point at another server. The new server and
            // database replace the fields and are written back into the settings list. The prefix
            // stays in _folder and is stripped later by cleanupPath.
            if (_folder != null && _folder.ToUpper().StartsWith("PW:"))
            {
                if (extractDifferentServer(_folder, ref _server, ref _database))
                {
                    log.AppendLine("Changing default server info to: " + _server + ":" + _database);
                    settings.FirstOrDefault(s => s.Name.ToUpper() == "SERVER").Value = _server;
                    settings.FirstOrDefault(s => s.Name.ToUpper() == "DATABASE").Value = _database;
                }
            }
            log.AppendLine("Changing server to: " + _server);
            log.AppendLine("Changing database to: " + _database);
            log.AppendLine("Changing username to: " + _username);

            return true;
        }

        /// <summary>
        /// Default target folder as normalized by getConfiguration; it may still carry a
        /// pw:\\server:database prefix.
        /// </summary>
        private string _folder;
        /// <summary>
        /// Chooses a new version over in-place replacement for existing documents.
        /// </summary>
        private bool _updateVersion;
        private string _server;
        private string _database;
        private string _username;
        private string _password;

        private bool _imsLoginConfigured;

        private string _plugInFolder;

    }
}
