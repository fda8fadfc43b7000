/*
 * Moves or copies each output file of a task into a target folder on disk. The folder setting may
 * contain bracketed placeholders that Execute resolves from the task, and a metadata placeholder
 * makes the folder resolve per file through MetadataHelper. Files that fail because another
 * process is using them are collected and, after a pause, retried by ProcessMoveCopies, which
 * calls moveOrCopy for each file in turn. ExecuteMethod lists the subfolders below the configured
 * folder for a selection UI. The operation name, folder and metadata flag are kept in fields set
 * by getConfiguration, so every public entry point reads the configuration again before using
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using TaskActionAPI;
using log4net;
using TaskActions.Helpers;

namespace TaskActions
{
    public class MoveCopyAction : ITaskActionProcessor
    {
        #region private members

        /// <summary>
        /// Either "Move" or "Copy"; any other value makes each file fail with an "Unexpected
        /// action" exception.
        /// </summary>
        private string _operation;
        /// <summary>
        /// The configured target folder; Execute and ExecuteMethod overwrite it with the
        /// placeholder-resolved form.
        /// </summary>
        private string _folder;
        /// <summary>
        /// Set in Execute when the resolved folder still contains a metadata placeholder; nothing
        /// in this class sets it back to false.
        /// </summary>
        private bool _metadataUsedForFiles;
        /// <summary>
        /// Created anew by each public entry point, so messages from one run do not carry into the
        /// next.
        /// </summary>
        private Logging _logging;
        


        #endregion

        public string GetName()
        {
            return "Move/Copy Files";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Returns if the action execution is Synchronous or not.
        /// If the action does not need to wait for a result to proceed,
        /// such as emails and other non-essential actions, it should override this
        /// method and return false.
        /// </summary>
        /// <returns></returns>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return true;
        }

        /// <summary>
        /// This method should return the OAuth user that the action configuration specifies.
        /// </summary>
        /// <param name="actionConfig">The action configuration to use in determining the oauth user.</param>
        /// <returns>The oauth user that this action configuration should be using.</returns>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            return string.Empty;
        }

        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            _logging = new Logging();
            getConfiguration(action);

            // A folder with '[' cannot be checked until a task supplies values for its
            // placeholders, so it passes without any disk check.
            if (_folder.Contains('['))
            {
                //is dynamic, can't check now
                message = "Because the folder contains dynamic entries, we cannot check it now: " + _folder;
                return true; //assume OK for now
            }
            else if (string.IsNullOrEmpty(_folder))
            {
                message = "You must specify a folder.";
                return false;
            }

            bool directoryExists = Directory.Exists(_folder);

            if (!directoryExists)
            {
                if (!_folder.StartsWith(@"\\"))
                {
                    message = "Folder: " + _folder + " does not exist on machine " + System.Environment.MachineName + "!";
                }
                else
                {
                    message = "Folder: " + _folder + " does not exist!";
                }
            }

            // Writing a test file and deleting it proves the process can create and remove files
            // there, which Directory.Exists alone would not show.
            try
            {
                //try create a text file there
                string testFile = System.IO.Path.Combine(_folder, "Test" + System.DateTime.Now.Ticks.ToString() + ".txt");
                using (StreamWriter writer = File.CreateText(testFile))
                {
                    writer.WriteLine("This is a test!" + System.DateTime.Now.ToString());
                }

                File.Delete(testFile);

                message = "Folder: " + _folder + " is acceptable.";
                return true;
            }
            catch (Exception ex)
            {
                message = "Error validating folder: " + _folder + System.Environment.NewLine + " Exception: " + ex.GetType().Name + ": " +
                ex.Message;
            }

            return false;

        }

        public bool Execute(TaskActionConfig action, Task t, out string errorMessage)
        {
            _logging = new Logging();
            bool success = true;
            getConfiguration(action);

            // Only the task-independent and task-derived placeholders are replaced here; a
            // metadata placeholder can differ per file and is resolved later in the loop.
            if (_folder.Contains('['))
            {
                _folder = ActionUtilities.ReplaceKeyword(_folder, "[Project]", t.ProjectName);
                _folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectId]", t.ProjectId);
                _folder = ActionUtilities.ReplaceKeyword(_folder, "[ProjectFolder]", t.ProjectWorkingFolder);
                _folder = ActionUtilities.ReplaceKeyword(_folder, "[Server]", t.Server);
                // The date is written as an eight-digit year, month and day with no separators.
                _folder = ActionUtilities.ReplaceKeyword(_folder, "[Date]", System.DateTime.Now.ToString("yyyyMMdd"));
                _folder = ActionUtilities.ReplaceCustomDate(_folder, new Action<string>(t.AddToLog));
                _folder = ActionUtilities.ReplaceProjectSubstring(_folder, t.ProjectName, new Action<string>(t.AddToLog));


                if (_folder.ToUpper().Contains("[TASKPARAM"))
                {
                    _folder = ActionUtilities.ReplaceTaskParam(_folder, t);
                }

                if (_folder.ToUpper().Contains("[METADATA"))
                {
                    //We have to parse their FOLDER path and PARSE their metadata
                    _metadataUsedForFiles = true;
                }
                
            }

            List<string> filesToWorkOn = t.OutputFiles.ToList();

            StringBuilder sb = new StringBuilder();
            int processedCount = 0, errorCount = 0, successCount = 0;
            

            Dictionary<string, string> filesAndMetadata = new Dictionary<string, string>();
            if (_metadataUsedForFiles)
            {
                // Fills filesAndMetadata for the task's files; the per-file folder lookup further
                // down reads that map.
                MetadataHelper.updateFilesAndMetadata(filesToWorkOn, filesAndMetadata);

                if (filesAndMetadata.Count == 0)
                {
                    t.AddToLog("WARNING: No metadata files were found for ANY files to assist with folder path naming.");
                }
            }

            t.AddToLog(String.Format("Executing {0} on {1} files.",_operation, filesToWorkOn.Count));

            // Files that failed because another process had them open; only these are retried, and
            // other failures are final.
            IList<string> retryThese = new List<string>();
            foreach (string file in filesToWorkOn)
            {
                // Starts from the shared folder, so the error messages show it even when metadata
                // resolution throws.
                string folder = _folder;
                try
                {
                    // Checked inside the try so that an empty folder setting counts as one error
                    // per file instead of stopping the whole run.
                    if (String.IsNullOrEmpty(_folder))
                    {
                        throw new ApplicationException("No folder was specified for the Move/Copy operation.");
                    }

                    processedCount++;
                    string fileName = Path.GetFileName(file);

                    if (_metadataUsedForFiles)
                    {
                        // Resolves the metadata placeholders for this one file, so files can end
                        // up in different folders.
                        folder = MetadataHelper.parseFolderWithMetadata(file, filesAndMetadata, _folder, t);

                    }

                    string fileTarget = Path.Combine(folder, fileName);



                    if (_metadataUsedForFiles)
                    {
                        // A placeholder left in the path means the metadata could not fill it; the
                        // operation still goes ahead with the literal text as the folder name.
                        if (fileTarget.ToUpper().Contains("[METADATA"))
                        {
                            t.AddToLog("WARNING: metadata property not successfully parsed... " + folder);
                        }

                        t.AddToLog(_operation + " " + fileName + " to " + folder);

                    }

                    // Missing folders, including ones created from metadata values, are made on
                    // demand before the file is written.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    // cleanFile deletes any existing target first, so Move does not meet an
                    // existing file and Copy's overwrite flag is a second guard.
                    if (cleanFile(fileTarget))
                    {
                        //Start moving some shit
                        switch (_operation)
                        {
                            case "Move":
                                //Do move
                                //Delete the file if it exists
                                if (File.Exists(fileTarget))
                                {
                                    File.Delete(fileTarget);
                                }
                                //Move the processed file
                                File.Move(file, fileTarget);
                                break;
                            case "Copy":
                                File.Copy(file, fileTarget, true);
                                break;
                            default:
                                throw new SystemException("Unexpected action requested: " + _operation);
                        }
                        successCount++;
                    }
                    else
                    {
                        errorCount++;
                        _logging?.Add("Unable to process file: " + file + " (issue)", true);
                        success = false;
                    }
                }
                catch (Exception e)
                {
                    errorCount++;
                    success = false;
                    // Lock failures are recognized by the English message text of the exception;
                    // any other error is logged and not retried.
                    if (e.Message.ToLower().Contains("used by another process"))
                    {
                        _logging?.Add("Unable to " + _operation + " file: " + file + " to " + folder + 
                            " Error: The process cannot access the file because it is being used by process: " + FileLockingHelper.FindLockerAppName(file), true);
                        retryThese.Add(file);
                    }
                    else
                    {
                        _logging?.Add("Unable to " + _operation + " file: " + file + " to " + folder + " Exception: " + e.GetType().Name + ": " + e.Message, true);
                    }
                }
            }

            // Locked files were already counted in errorCount, so recovered files are moved from
            // the error count to the success count.
            if (retryThese.Count > 0)
            {
                _logging?.Add(retryThese.Count.ToString() + " failed " + _operation + ": waiting and then trying again.", true);

                // Waits 20 seconds once so the other process can release the files;
                // ProcessMoveCopies then retries them back to back with no further pause.
                Thread.Sleep(20000);
                int retries = 3;


                // success returns to true only when every locked file succeeds on retry and no
                // other file failed. successCount and errorCount are updated by retries.
                int lockedCount = retryThese.Count;
                // ProcessMoveCopies removes each file that succeeds and returns how many are still
                // failing. Example: 5 files, 2 locked and 1 other failure give errorCount 3; if
                // both locked files succeed, recovered is 2 and errorCount drops to 1, so success
                // stays false.
                int recovered = lockedCount - ProcessMoveCopies(retryThese, filesAndMetadata, t, moveOrCopy, retries);
                successCount += recovered;
                errorCount -= recovered;
                if (errorCount == 0)
                {
                    success = true;
                }
            }

            // The success message reports processedCount and the resolved shared folder, even when
            // metadata sent files to other folders.
            if (success)
            {
                var pastTense = _operation == "Move" ? "moved" : "copied";
                sb.Append(processedCount.ToString() + " File(s) successfully " + pastTense + " to " + _folder);
                _logging?.Add(processedCount.ToString() + " File(s) successfully " + pastTense + " to " + _folder, true);
            }
            else
            {
                sb.Append(processedCount.ToString() + " File(s) attempted to " + _operation + ": " + successCount.ToString() + " successful, " + errorCount.ToString() + " errors.");
                _logging?.Add(processedCount.ToString() + " File(s) attempted to " + _operation + ": " + successCount.ToString() + " successful, " + errorCount.ToString() + " errors.", true);

            }

            errorMessage = sb.ToString();
            return success;
        }

        /// <summary>
        /// try multiple times, parse the list when successfull
        /// </summary>
        /// <param name="fileList">
        /// List of files to work on
        /// </param>
        /// <param name="testFunction">
        /// The function to execute on each file in the list.
        /// This should be the "bool moveOrCopy(string file, Dictionary<string,string> filesAndMetadata, Task task)" function.
        /// </param>
        /// <param name="maxAttempts"></param>
        /// <returns></returns>
        public int ProcessMoveCopies( IList<string> fileList, 
            Dictionary<string,string> filesAndMetadata,
            Task t, 
            Func<string, Dictionary<string,string>, Task, bool> testFunction, 
            int maxAttempts = 3)
        {
            // With no attempts left the list is returned unchanged, and its count is the number of
            // files still failing.
            if (maxAttempts <= 0)
            {
                return fileList.Count;
            }

            // Gives attempt numbers 1, 2 and 3 for maxAttempts 3, 2 and 1 under the default of
            // three attempts.
            var attempt = 4 - maxAttempts;
            _logging?.Add($"Retry of {fileList.Count} Files Attempt #: {attempt}", false);
            // Walks backwards so that RemoveAt does not shift the entries not yet visited.
            for (int i = fileList.Count - 1; i >= 0; i--)
            {
                if (testFunction(fileList[i], filesAndMetadata, t) )
                {
                    // The caller's list is changed in place, so after the call it holds only the
                    // files that never succeeded.
                    fileList.RemoveAt(i); // not use again
                    _logging?.Add($"Retry of : {i} Succeeded!", false);
                }
            }
            
            // Each recursion is one more pass over the remaining files, so at most maxAttempts
            // passes run in total.
            if ( fileList.Count > 0 ) {
                // no need to thread.
                ProcessMoveCopies(fileList, 
                    filesAndMetadata, 
                    t, 
                    testFunction, 
                    maxAttempts - 1);
            }

            // The recursive call shrinks the same list, so this count already reflects every later
            // pass.
            return fileList.Count;
        }

        //This is called from the ProcessMoveCopies repeatedly until successful the member is used for logging.
        private bool moveOrCopy(string file, Dictionary<string,string> filesAndMetadata, Task t)
        {
            // Same steps as one pass of the Execute loop, but messages go only to _logging and no
            // counters change; any exception makes it return false so the file stays in the retry
            // list.
            string folder = _folder;
            try
            {
                if (String.IsNullOrEmpty(_folder))
                {
                    throw new ApplicationException("No folder was specified for the Move/Copy operation.");
                }

                string fileName = Path.GetFileName(file);

                if (_metadataUsedForFiles)
                {
                    folder = MetadataHelper.parseFolderWithMetadata(file, filesAndMetadata, _folder, t);
                }

                string fileTarget = Path.Combine(folder, fileName);

                if (_metadataUsedForFiles)
                {
                    if (fileTarget.ToUpper().Contains("[METADATA"))
                    {
                        _logging?.Add("WARNING: metadata property not successfully parsed... " + folder, false);
                    }
                    _logging?.Add(_operation + " " + fileName + " to " + folder, false);
                }


                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                if (cleanFile(fileTarget))
                {
                    //Start moving some shit
                    switch (_operation)
                    {
                        case "Move":
                            //Do move
                            //Delete the file if it exists
                            if (File.Exists(fileTarget))
                            {
                                File.Delete(fileTarget);
                            }
                            //Move the processed file
                            File.Move(file, fileTarget);
                            break;
                        case "Copy":
                            File.Copy(file, fileTarget, true);
                            break;
                        default:
                            throw new SystemException("Unexpected action requested: " + _operation);
                    }
                    return true;

                }

            }
            catch (Exception e)
            {
                // The lock message is still logged so each failed attempt shows which process
                // holds the file.
                if (e.Message.ToLower().Contains("used by another process"))
                {
                    _logging?.Add("Retry of : " + file + " failed.  Error: The process cannot access the file because it is being used by process: " +
                        FileLockingHelper.FindLockerAppName(file), false);
                }
                else
                {
                    _logging?.Add("Retry of : " + file + " failed Error: " + e.Message + ".", false);
                }
            }
            return false;
        }

        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            _logging = new Logging();
            getConfiguration(actionConfig);

            StringBuilder sb = new StringBuilder();

            // Only the date placeholders are replaced here, because there is no task to supply
            // project, server or parameter values.
            if (_folder.Contains('['))
            {

                _folder = ActionUtilities.ReplaceKeyword(_folder, "[Date]", System.DateTime.Now.ToString("yyyyMMdd"));

                _folder = ActionUtilities.ReplaceCustomDate(_folder, new Action<string>((msg) => sb.AppendLine(msg)));

            }
            //Setup/Get all Child Folders for UI Display for input/selection
            if (methodName.ToLower() == "getallchildfolders")
            {
                List<string> visitedFolders = new List<string>();

                // Collects every descendant folder at any depth, not just the direct children.
                getAllChildrenOf(_folder, _folder, visitedFolders, new Action<string>((msg) => sb.AppendLine(msg)));

                log = sb.ToString();
                // Sorted after the walk so the folder list does not depend on the order the file
                // system returns.
                visitedFolders.Sort();

                return Newtonsoft.Json.JsonConvert.SerializeObject(visitedFolders);
            }

            throw new Exception("Unable to retrieve action method: " + methodName);
        }



        #region private methods

        private void getConfiguration(TaskActionConfig config)
        {
            // The operation defaults to "Copy" when the configuration does not name one.
            _operation = ActionUtilities.GetParam(config, "moveOrCopy", "Copy");

            // Only leading whitespace is removed, so the '[' and prefix checks elsewhere see the
            // first real character.
            _folder = ActionUtilities.GetParam(config, "targetFolder").TrimStart();
        }

        private void getAllChildrenOf(string originalParent, string folderPath, List<string> visitedFolders, Action<string> log)
        {
            try
            {
                foreach (string subfolder in Directory.EnumerateDirectories(folderPath))
                {
                    // Stores paths relative to the root by removing the root text, so "D:\Out\A\B"
                    // under root "D:\Out" is stored as "\A\B".
                    visitedFolders.Add(subfolder.Replace(originalParent, ""));
                    // Depth-first: a folder's whole subtree is added before its next sibling.
                    getAllChildrenOf(originalParent, subfolder, visitedFolders, log);
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log("Encountered an error trying to get the child folders of: " + folderPath + ": " + ex.GetType().Name + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Makes sure no file is left at the target: an existing one is made writable and deleted.
        /// It returns true in both paths and lets any delete error reach the caller.
        /// </summary>
        private bool cleanFile(string target)
        {
            if (File.Exists(target))
            {
                try
                {
                    //PM-304
                    //Read-Only file Should be overwritten
                    FileInfo fileInfo = new FileInfo(target);
                    // File.Delete throws on a read-only file, so the flag is cleared first.
                    if (fileInfo.IsReadOnly)
                    {
                        //make it writable
                        fileInfo.IsReadOnly = false;
                    }
                    // Reloads the file's attributes after the change, before the delete.
                    fileInfo.Refresh();

                    //if its available to modify, just delete it.
                    File.Delete(target);
                    return true;
                }
                catch
                {
                    throw;
                }
            }

            return true;
        }


        #endregion



        public bool TestBeforeExecute()
        {
            return true;
        }
    }
}
