/*
 * Uploads a task's output files to a SharePoint document library through its REST API, and can set
 * list-item fields from companion XML metadata files. TestConfiguration and Execute both load
 * settings into instance fields through getConfiguration and hook an assembly resolver for the
 * plug-in folder. They then request a form digest, read the list's entity type name and confirm
 * that the root folder exists before doing any work. For each file, Execute checks whether it
 * exists and is checked out, checks it out if needed, uploads it with overwrite, looks up its item
 * id, merges the mapped attributes and checks it in when it is checked out. The async REST helpers
 * are run synchronously through Task.Run(...).Result and share the configuration fields, the
 * per-file flags and the log targets curTask and sb across calls on one instance.
 */
using Microsoft.SharePoint.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.IO;
using TaskActions;
using System.Threading.Tasks;
using TaskActionAPI;
using System.Reflection;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.CodeDom;
using RestSharp.Extensions;


namespace TaskAction.SharePoint
{
    /// <summary>
    /// Post-task action plug-in. Its public members are the ITaskActionProcessor entry points;
    /// everything under Helpers is private plumbing driven by TestConfiguration and Execute.
    /// </summary>
    public class SharePointTaskAction : ITaskActionProcessor
    {
        /// <summary>
        /// Makes getHTTPClient log its "Getting HttpClient" line only once. It becomes true after
        /// the first client is built and is reset at the start of each Execute.
        /// </summary>
        bool _credOutput = false;
        /// <summary>
        /// Folder probed by CurrentDomain_AssemblyResolve for referenced DLLs. Only
        /// TestConfiguration assigns it, from the TaskPluginFolder parameter; while it is empty the
        /// resolver declines every request.
        /// </summary>
        private string _plugInFolder;

        //private variables
        //
        private TaskActionAPI.Task curTask = null;
        /// <summary>
        /// Compared case-insensitively with "serveronprem" to choose between on-premise clients and
        /// online cookie credentials.
        /// </summary>
        private string _serverType;
        /// <summary>
        /// Compared case-insensitively with "windows" to choose the process's default credentials
        /// instead of an explicit user and password.
        /// </summary>
        private string _credentialsType;
        private string _user;
        private string _password;
        /// <summary>
        /// Left empty by Execute and set only by getConfiguration's explicit-credential branch.
        /// </summary>
        private string _domain;
        /// <summary>
        /// Site URL with backslashes turned into forward slashes. It fills the {0} slot of every
        /// REST URL template.
        /// </summary>
        private string _url;
        /// <summary>
        /// Check-in label read from configuration and turned into a number by getCheckInType.
        /// </summary>
        private string _checkIn;
        /// <summary>
        /// Library path normalized to forward slashes with no leading or trailing slash. The whole
        /// path is the server-relative folder URL, and its first segment is the list title, so
        /// "Shared Documents/Reports" queries the list "Shared Documents".
        /// </summary>
        string _documentsRootFolder;
        /// <summary>
        /// Per-file flag: true when the current file already existed before upload. getCheckInType
        /// returns 0 for files that did not exist.
        /// </summary>
        bool _fileExists = false;
        /// <summary>
        /// Per-file flag that fileExists sets as a side effect. Execute resets it before every file
        /// because fileExists can only set it to true.
        /// </summary>
        bool _fileAlreadyCheckedOut = false;
        /// <summary>
        /// Created by TestConfiguration so that every logInfo line is also collected into the
        /// message it returns.
        /// </summary>
        StringBuilder sb;

        /// <summary>
        /// Fixed action name, also returned as the display name.
        /// </summary>
        public string GetName()
        {
            return "SharePoint Upload";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Reports the action as asynchronous regardless of configuration.
        /// </summary>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        /// <summary>
        /// The action uses no OAuth user, so an empty string is returned.
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            return string.Empty;
        }

        /// <summary>
        /// Runs the same three SharePoint probes as Execute without uploading anything. message
        /// carries the collected log text and the reason for failure, or "Configuration is Good".
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            // A fresh builder per call; logInfo writes into it, so helper diagnostics end up in
            // message.
            sb = new StringBuilder();

            // The resolver stays registered only for this call; the finally block removes it so
            // repeated calls do not stack handlers.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            try
            {
                // Throws ApplicationException when a required setting is missing; the first catch
                // below turns that into the returned message.
                getConfiguration(action);

                _plugInFolder = ActionUtilities.GetParam(action, "TaskPluginFolder", "");

                // This is only a warning: the test still goes on and runs the online code path.
                if (!String.IsNullOrEmpty(ActionUtilities.GetParam(action, "serverType", "")) &&
                    _serverType.ToLower() != "serveronprem")
                {
                    sb.AppendLine("Sharepoint Online is obsolete. Please use the Microsoft SharePoint Online Upload Post Action instead.");
                }

                // Verify authentication is working, by getting a token
                var digestValue = System.Threading.Tasks.Task.Run(() => getFormDigestValue()).Result;

                // getFormDigestValue catches its own errors and returns empty, so an
                // authentication or URL problem shows up here rather than in the catch blocks.
                if (string.IsNullOrEmpty(digestValue))
                {
                    sb.AppendLine("Unable to get digest value from SharePoint");
                    message = sb.ToString();
                    return false;
                }

                // The entity type name is required later as the __metadata type in MERGE payloads.
                // Empty means the list titled by the root folder's first segment could not be
                // read.
                string entityTypeName = System.Threading.Tasks.Task.Run(() => getListItemEntityTypeFullName()).Result;
                if (String.IsNullOrEmpty(entityTypeName))
                {
                    sb.AppendLine("Unable to query Document Root Folder information in SharePoint");
                    message = sb.ToString();
                    return false;
                }


                // Checks the full root folder path, not just the list, so a wrong subfolder fails
                // here.
                bool folderExists = System.Threading.Tasks.Task.Run(() => this.folderExists(digestValue)).Result;
                if (!folderExists)
                {
                    sb.AppendLine("Unable to query the input document list folder in SharePoint.  Check format!");
                    message = sb.ToString();
                    return false;
                }
            }
            catch (ApplicationException ex)
            {
                // Configuration errors carry readable messages, so only the message text is
                // reported.
                sb.Append("Exception in task action test configuration: " + ex.Message);
                message = sb.ToString();
                return false;
            }
            catch (Exception ex)
            {
                // For unexpected exceptions the type name is added, because the message alone is
                // often ambiguous.
                sb.Append("Exception in task action test configuration: " + ex.GetType().Name + ": " + ex.Message);
                message = sb.ToString();
                return false;
            }
            finally
            {
                // Always unhooks the resolver, including on the early returns above.
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }

            message = "Configuration is Good";
            return true;
        }

        /// <summary>
        /// Uploads t.OutputFiles and returns true only when every file was uploaded and, where
        /// needed, checked in. Failures of single files are logged and counted; they do not stop
        /// the loop.
        /// </summary>
        public bool Execute(TaskActionConfig action, TaskActionAPI.Task t, out string message)
        {
            var messageBuilder = new StringBuilder();

            // Must be hooked before any SharePoint client type is first used, so that its assembly
            // can be loaded from the plug-in folder.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            t.AddToLog($"Executing SharePoint post task action.");

            // Directs logInfo output from the helpers into this task's log.
            curTask = t;
            try
            {
                t.AddToLog("Getting task configuration");
                // Clears the settings left over from a previous call before getConfiguration
                // reloads them.
                _serverType = String.Empty;
                _credentialsType = string.Empty;
                _documentsRootFolder = string.Empty;
                _user = String.Empty;
                _password = String.Empty;
                _domain = String.Empty;
                _url = String.Empty;

                if (!string.IsNullOrEmpty(_serverType) &&
                    _serverType.ToLower() != "serveronprem")
                {
                    t.AddToLog("Sharepoint Online is obsolete. Please use the Microsoft SharePoint Online Upload Post Action instead.");
                }

                _credOutput = false;  // reset per Execute
                getConfiguration(action);

                AttributeMappingConfig attributeMaps = null;
                // The metadata mapping is looked up under the "Sharepoint" key and parsed for the
                // task's project. While attributeMaps stays null, no list fields are set for any
                // file.
                var attributeConfigFile = action.GetMetadataMapping("Sharepoint");

                if (!string.IsNullOrEmpty(attributeConfigFile))
                {
                    attributeMaps = AttributeMappingConfig.Parse(attributeConfigFile, t.ProjectName);
                }
                if (attributeMaps != null)
                {
                    logInfo($"Attribute config file attribute count: " + attributeMaps.AttributeMap.Count().ToString());
                }

                // Verify authentication is working, by getting a token
                //
                var digestValue = System.Threading.Tasks.Task.Run(() => getFormDigestValue()).Result;
                // The digest is sent as X-RequestDigest on every POST below, so nothing can
                // proceed without it.
                if (string.IsNullOrEmpty(digestValue))
                {
                    logInfo("Unable to get digest value from SharePoint");
                    message = "Error initializing Sharepoint.";
                    return false;
                }

                // Fetched once and reused for every file's MERGE payload.
                string entityTypeName = System.Threading.Tasks.Task.Run(() => getListItemEntityTypeFullName()).Result;
                if (String.IsNullOrEmpty(entityTypeName))
                {
                    // The caller gets a generic message; the specific reason goes only to the task
                    // log.
                    message = "Error initializing Sharepoint.";
                    logInfo("Unable to get list item entity type full value from SharePoint");
                    return false;
                }

                bool folderExists = System.Threading.Tasks.Task.Run(() => this.folderExists(digestValue)).Result;
                if (!folderExists)
                {
                    message = "Error initializing Sharepoint.";
                    logInfo("Unable to query the input document list folder in SharePoint.  Check format!");
                    return false;
                }

                var localFileList = t.OutputFiles;

                // Build list of xml metadata
                // Also deal with expurgation of underlying default metadata (clutters SharePoint)
                //
                var metadataOnlyFileList = new List<AttributeMappingDetail>();

                // Walks backwards so that RemoveAt(i) only shifts entries that have already been
                // visited.
                for (int i = t.OutputFiles.Count - 1; i >= 0; --i)
                {
                    // Only .xml files are candidates for metadata. One that pairs with another
                    // output is removed so it is not uploaded itself; an unpaired .xml stays in
                    // the list and is uploaded like any other file.
                    if (Path.GetExtension(t.OutputFiles[i]).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        // The file was `*.someImagin_format_suffix.xml`, we're matching that up to 
                        // a file like `*.someImagin_format_suffix` (such as `*.jpg` or whatever).
                        // This `*` search is both to deal with prefix environmental differences 
                        // (e.g., dev works primarily with absolute, other processes such as 
                        // CSV configured Post Actions, don't), and the Content Type differences.

                        var xmlFile = t.OutputFiles[i];
                        AttributeMappingDetail xmlPair = null;
                        foreach (var actualCandidate in t.OutputFiles)
                        {
                            // The self-comparison keeps an XML file from pairing with itself. The
                            // first matching candidate wins.
                            if (AttributeMappingDetail.Matches(actualCandidate, xmlFile) && xmlFile != actualCandidate)
                            {
                                xmlPair = new AttributeMappingDetail { AttributeXMLFile = t.OutputFiles[i], Actualfile = actualCandidate };
                                break;
                            }
                        }
                        if (xmlPair != null)
                        {
                            metadataOnlyFileList.Add(xmlPair);
                            t.OutputFiles.RemoveAt(i);
                        }
                    }
                }

                // The log wording differs only by whether any metadata pairs were found.
                if (metadataOnlyFileList.Count > 0)
                {
                    t.AddToLog($@"Uploading {localFileList.Count} file(s) with {metadataOnlyFileList.Count} metadata file(s) to server: " + _url);
                }
                else
                {
                    t.AddToLog($@"Uploading {localFileList.Count} file(s) to server: " + _url);
                }

                // uploadCount counts only files that uploaded and, when checked out, were checked
                // in. count is the 1-based progress number used in the log.
                var uploadCount = 0;
                var count = 1;
                foreach (var file in localFileList)
                {
                    // Only the file name is used remotely (upload URL, item lookup), so outputs
                    // with the same name in different local folders target the same SharePoint
                    // file.
                    var relativePath = Path.GetFileName(file);
                    string xmlPath = "";
                    // The pair is found by exact string equality with the path that was stored
                    // during pairing.
                    var xmlPair = metadataOnlyFileList.FirstOrDefault(x => x.Actualfile == file);
                    if (xmlPair != null)
                    {
                        xmlPath = xmlPair.AttributeXMLFile;
                    }
                    t.AddToLog($"Processing SharePoint upload for file {count++}/{localFileList.Count} - {relativePath}");
                    // Any exception here, including a failed checkout, is confined to this file:
                    // it is logged and the file is not counted.
                    try
                    {
                        string itemId;
                        // Stays empty when there is no metadata, and updateListItem then returns
                        // true without sending a request.
                        Dictionary<string, string> attributes = new Dictionary<string, string>();
                        // Attributes are only read when a mapping was loaded and this file has an
                        // XML partner.
                        if (attributeMaps != null && !string.IsNullOrEmpty(xmlPath))
                        {
                            if (attributeMaps == null)
                            {
                                t.AddToLog("No config for metadata was found! Metadata: " + xmlPath);
                            }
                            else
                            {
                                // The keys of the returned dictionary are used directly as
                                // SharePoint field names in the MERGE payload.
                                attributes = AttributeXMLMapper.GetEnvironmentDataFromXMLFile(xmlPath, attributeMaps);
                            }
                        }

                        // Reset before the existence check because fileExists only ever raises
                        // _fileAlreadyCheckedOut and getCheckInType reads _fileExists.
                        _fileExists = false;
                        _fileAlreadyCheckedOut = false;
                        // fileExists returns false both for a missing file and for any failed
                        // query, so either case goes straight to upload without a checkout.
                        var fileExists = System.Threading.Tasks.Task.Run(() => this.fileExists(file, digestValue)).Result;
                        _fileExists = fileExists;

                        if (fileExists)
                        {
                            // A file that is already checked out is not checked out again; the
                            // upload is tried as is.
                            if (_fileAlreadyCheckedOut)
                            {
                                logInfo("    => File is already checked out.  Trying to continue...");
                            }
                            else
                            {
                                logInfo("    => Checking out...");
                                // A failed checkout throws to the per-file catch, so this file
                                // counts as failed and is not uploaded.
                                bool fileExistsAndWasCheckedOut = System.Threading.Tasks.Task.Run(() => this.checkOut(file, digestValue)).Result;
                                if (!fileExistsAndWasCheckedOut)
                                {
                                    throw new ApplicationException("Unable to checkout existing file: " + Path.GetFileName(file));
                                }
                            }
                        }

                        logInfo("    => Uploading...");
                        // The upload uses overwrite=true, so an existing file's content is
                        // replaced.
                        bool uploadSuccessful = System.Threading.Tasks.Task.Run(() => this.uploadFile(file, digestValue)).Result;
                        if (uploadSuccessful)
                        {
                            // The id comes from scanning the library's items, because the upload
                            // response is not parsed.
                            itemId = System.Threading.Tasks.Task.Run(() => this.getItemIdForFile(file, digestValue)).Result;

                            if (string.IsNullOrEmpty(itemId))
                            {
                                // This is weird.  Something failed.
                                logInfo("Unable to find Sharepoint list item for newly created file: " + Path.GetFileName(file) + ". Properties will not be set");
                                // But if the file was created, successfully.  No point in rolling back yet.
                            }
                            else if (!System.Threading.Tasks.Task.Run(() => this.updateListItem(file, attributes, itemId, digestValue, entityTypeName)).Result)
                            {
                                // This is weird.  Something failed.
                                logInfo("Unable to find Sharepoint list item for newly created file: " + Path.GetFileName(file) + ", id: " + itemId + ". Properties will not be set");
                                // But if the file was created, successfully.  No point in rolling back yet.
                            }

                            // The check-in is only attempted when the uploaded file reports as
                            // checked out. When the state query fails, it reports false and the
                            // file counts as uploaded without a check-in.
                            bool wasCheckedOut = System.Threading.Tasks.Task.Run(() => this.fileIsCheckedOut(file, itemId, digestValue)).Result;
                            if (wasCheckedOut)
                            {
                                logInfo("    => Checking in...");
                                // The file counts as a success only if the check-in went through.
                                // For example, with 3 files and one failed check-in the result is
                                // "2/3 files uploaded successfully".
                                var checkInSuccess = System.Threading.Tasks.Task.Run(() => this.checkIn(file, itemId, digestValue)).Result;
                                if (checkInSuccess)
                                {
                                    uploadCount++;
                                }
                            }
                            else
                            {
                                uploadCount++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logInfo("Unable to upload file " + file + " . Exception: " + ex.Message);
                    }
                }
                // Any file that was not counted makes the whole action fail, even when the other
                // files succeeded.
                if (uploadCount < localFileList.Count)
                {
                    message = string.Format("{0}/{1} files uploaded successfully.  Check web services log files for more information.", uploadCount, localFileList.Count);
                    return false;
                }
                else
                {
                    message = "All files uploaded successfully";
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Reached for failures before or around the loop, such as configuration errors.
                // The full exception text, including the stack, goes only to the task log.
                t.AddToLog("Exception in task action execute: " + ex.ToString());
                message = messageBuilder.ToString();
                return false;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
        }

        /// <summary>
        /// The action exposes no named methods, so every request throws with the method name.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            throw new Exception("Unable to retrieve action method: " + methodName);
        }

        #region Helpers

        /// <summary>
        /// Takes the simple name before the first comma of the requested assembly name and looks
        /// for "&lt;name&gt;.dll" in the plug-in folder. Returning null hands resolution back to
        /// the runtime's normal failure path.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string[] eventAssemblyName = args.Name.Split(',');

            try
            {
                string fileName;
                if (!string.IsNullOrEmpty(_plugInFolder))
                {
                    // For example "Microsoft.SharePoint.Client, Version=..., Culture=..." becomes
                    // "<plug-in folder>\Microsoft.SharePoint.Client.dll".
                    fileName = _plugInFolder + "\\" + eventAssemblyName[0].Trim() + ".dll";
                }
                else  // Using resources from the same folder 
                {
                    return null;
                }

                if (File.Exists(fileName))
                {
                    logInfo("Resolving referenced file: " + fileName);
                    return Assembly.LoadFrom(fileName);
                }
            }

            catch (Exception ex)
            {
                // Load errors are logged and swallowed, so the resolver returns null and the
                // runtime raises its own load failure.
                logInfo("ignore load error: " + ex.Message);
                // ignore load errors 
            }

            return null;
        }

        /// <summary>
        /// Both targets are optional. sb exists only after TestConfiguration has run on this
        /// instance and is never cleared, so later calls keep appending to it.
        /// </summary>
        private void logInfo(string msg)
        {
            curTask?.AddToLog(msg);
            sb?.AppendLine(msg);
        }


        // Poorly named, in legacy style, but close enough for jazz
        // Attributes are dictionary, key is SharePoint native name (can't be arbitrary LDAP), 
        // and value is the mapped value from XML expression, already evaluated.
        //
        private async Task<bool> updateListItem(string filename, Dictionary<string, string> attributes, string ID, string digestValue, string entityName)
        {
            // An empty or null map means there is nothing to merge, which counts as success.
            if (attributes == null || attributes.Count == 0)
            {
                return true;
            }

            // The list title is the first segment of the root folder, the same one used by
            // getListItemEntityTypeFullName and getItemIdForFile.
            var rootFolderParts = _documentsRootFolder.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            // {0} is the site URL and {1} the item id; the list title is inserted directly into
            // the template text.
            string restUrl = "{0}/_api/web/lists/GetByTitle('" + rootFolderParts[0] + "')/getItemByStringId('{1}')";

            string body = CreateMappedAttributePayload(attributes, entityName);

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url, ID));

                // A malformed address is rejected here and logged instead of being posted.
                if (!newFileUri.IsWellFormedOriginalString())
                {
                    logInfo("Unable to post uri: " + newFileUri.AbsoluteUri + " because it is not well formed!");
                    return false;
                }

                var httpClient = getHTTPClient(newFileUri);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Clear();

                // A POST with X-HTTP-Method MERGE updates only the fields sent, and IF-MATCH "*"
                // matches any ETag, so no version check is made.
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json;odata=verbose");
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                httpClient.DefaultRequestHeaders.Add("IF-MATCH", "*");
                httpClient.DefaultRequestHeaders.Add("X-HTTP-Method", "MERGE");

                StringContent stringContent = new StringContent(body);
                // The odata=verbose content type matches the __metadata wrapper produced by
                // CreateMappedAttributePayload.
                stringContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json;odata=verbose");


                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, stringContent))
                {
                    // Success is decided by the status code alone; the body read below is not
                    // inspected.
                    if (!response.IsSuccessStatusCode)
                    {
                        logInfo("updateListItem().  Response Status: " + response.StatusCode.ToString());

                        return false;
                    }

                    var returnDigestValue = string.Empty;

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to update list item in SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }



        /// <summary>
        /// Builds the MERGE body with single-quoted keys and values inserted as given. For a map
        /// {Title: "A", Dept: "B"} and entity "ItemT" the result is "{ '__metadata': {
        /// 'type':'ItemT'} , 'Title':'A', 'Dept':'B'}". An empty map yields "{ '__metadata': {
        /// 'type':'ItemT'} }".
        /// </summary>
        public static string CreateMappedAttributePayload(Dictionary<string, string> attributes, string entityName)
        {
            string body = "";

            foreach (var kvp in attributes)
            {
                var item = string.Format("\'{0}\':\'{1}\'", kvp.Key, kvp.Value);
                // Each pair is prefixed with ", ", so the leading separator falls after the
                // __metadata object.
                body = body + ", " + item;
            }
            // Still have to hack the type, too
            var type = "{ 'type':'" + entityName + "'} ";
            return "{ '__metadata': " + type + body + "}";

        }

        // SharePoint REST requires multiple passes,
        //
        private async Task<bool> uploadFile(string file, string digestValue)
        {
            // The URL targets the root folder's Files/add with overwrite=true; {1} is the bare
            // local file name, which becomes the remote name.
            var newFileUri = new Uri(string.Format("{0}/_api/web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')/Files/add(url='{1}',overwrite=true)", _url, Path.GetFileName(file)));
            try
            {
                var httpClient = getHTTPClient(newFileUri);
                // The stream stays open until the response has arrived, because StreamContent
                // reads from it while sending.
                using (var fileMemory = File.OpenRead(file))
                {
                    // All default headers are cleared first; only the Accept header and the digest
                    // are then sent with the raw file body.
                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.BaseAddress = newFileUri;
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));
                    httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                    HttpContent content = new StreamContent(fileMemory);
                    using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, content))
                    {
                        // A non-success status is logged and reported as false; the response body
                        // is not examined.
                        if (!response.IsSuccessStatusCode)
                        {
                            logInfo("uploadFile().  Response Status: " + response.StatusCode.ToString());
                            return false;
                        }

                        using (HttpContent content2 = response.Content)
                        {
                            string xml = await content2.ReadAsStringAsync().ConfigureAwait(false);

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to upload file to SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// POSTs CheckOut on the file in the root folder, addressed by file name. Success is judged
        /// by the status code only.
        /// </summary>
        private async Task<bool> checkOut(string filename, string digestValue)
        {
            string restUrl = "{0}/_api/Web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')/Files/getbyurl(url='" + Path.GetFileName(filename) + "')/CheckOut";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));
                var httpClient = getHTTPClient(newFileUri);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        logInfo("checkOut().  Response Status: " + response.StatusCode.ToString());
                        return false;
                    }

                    var returnDigestValue = string.Empty;

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to check in new item from SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// POSTs to the folder endpoint and reads the top-level "Exists" JSON property. A
        /// non-success status, a missing property or unparsable JSON all end as false.
        /// </summary>
        private async Task<bool> folderExists(string digestValue)
        {
            string restUrl = "{0}/_api/Web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));
                var httpClient = getHTTPClient(newFileUri);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }

                    using (HttpContent content = response.Content)
                    {
                        string json = await content.ReadAsStringAsync().ConfigureAwait(false);

                        var result = (JToken.Parse(json))["Exists"].ToString();

                        return (result.ToLower() == "true");
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to check in new item from SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the file's JSON properties by name and returns its "Exists" value. As a side
        /// effect it sets _fileAlreadyCheckedOut whenever CheckOutType is anything other than "2".
        /// Errors and non-success statuses return false and leave the flag untouched.
        /// </summary>
        private async Task<bool> fileExists(string filename, string digestValue)
        {
            string restUrl = "{0}/_api/Web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')/Files/getbyurl(url='" + Path.GetFileName(filename) + "')";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));
                var httpClient = getHTTPClient(newFileUri);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        var json = JToken.Parse(xml);
                        var checkoutType = json["CheckOutType"].ToString();
                        // Per the convention noted in fileIsCheckedOut, "2" is the not-checked-out
                        // value, so every other value marks the file as checked out.
                        if (checkoutType != "2")
                        {
                            _fileAlreadyCheckedOut = true;
                        }
                        var result = (json["Exists"]).ToString();

                        return (result.ToLower() == "true");
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to check in new item from SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the file's checkOutType property and reports checked out for any value other than
        /// "2". ID is not used in the request, and getCheckInType's result fills no placeholder in
        /// this template.
        /// </summary>
        private async Task<bool> fileIsCheckedOut(string filename, string ID, string digestValue)
        {
            string restUrl = "{0}/_api/Web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')/Files/getbyurl(url='" + Path.GetFileName(filename) + "')/checkOutType";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url, getCheckInType()));
                var httpClient = getHTTPClient(newFileUri);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    // Failures report "not checked out", which Execute treats as success without a
                    // check-in.
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);
                        var json = JToken.Parse(xml);
                        var result = (json["value"]).ToString();

                        // 2 Means not checked out
                        return (result != "2");
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to check in new item from SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// POSTs CheckIn with a fixed comment; {1} is the number from getCheckInType, which depends
        /// on _fileExists for the current file.
        /// </summary>
        private async Task<bool> checkIn(string filename, string ID, string digestValue)
        {
            string restUrl = "{0}/_api/Web/GetFolderByServerRelativeUrl('" + _documentsRootFolder + "')/Files/getbyurl(url='" + Path.GetFileName(filename) + "')/CheckIn(comment='DalrafenCheckIn',checkintype={1})";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url, getCheckInType()));
                var httpClient = getHTTPClient(newFileUri);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);
                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to check in new item from SharePoint.  Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps the configured label to the checkintype number. For example, an existing file with
        /// "Major Version" gives 1, "overwrite the current minor version" gives 2, and anything
        /// else gives 0. A file that did not exist before upload always gives 0.
        /// </summary>
        private int getCheckInType()
        {
            if (!_fileExists)
            {
                return 0;
            }

            // The comparison is case-insensitive because the label is lowercased first.
            switch (_checkIn.ToLower())
            {
                case "overwrite the current minor version":
                    return 2;
                case "major version":
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Sends a GET with an XML Accept header. The response's root element text is taken as the
        /// list's entity type name, and any failure returns an empty string.
        /// </summary>
        private async Task<string> getListItemEntityTypeFullName()
        {
            logInfo("Querying Document Root Folder Information.");

            // Only the first path segment names the list; deeper segments are ignored here.
            var rootFolderParts = _documentsRootFolder.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            string restUrl = "{0}/_api/web/lists/GetByTitle('" + rootFolderParts[0] + "')/ListItemEntityTypeFullName";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));
                var httpClient = getHTTPClient(newFileUri);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));

                using (HttpResponseMessage response = await httpClient.GetAsync(newFileUri))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        logInfo("Document Root Folder Information Response Status: " + response.StatusCode.ToString());

                        return string.Empty;
                    }

                    using (HttpContent content = response.Content)
                    {
                        string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        return XDocument.Parse(xml).Root.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to get Document Root Folder Information from SharePoint.  Exception: " + ex.Message);
                return string.Empty;
            }
        }

        private async Task<string> getItemIdForFile(string filename, string digestValue)
        {
            var rootFolderParts = _documentsRootFolder.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            // $select limits each item to its name, server path and id to keep the response small.
            string restUrl = "{0}/_api/web/lists/GetByTitle('" + rootFolderParts[0] + "')/Items?$select=FileLeafRef,FileRef,Id&$top=5000";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));
                var httpClient = getHTTPClient(newFileUri);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                // No Accept header is added after clearing, and the body is parsed as XML below.
                httpClient.DefaultRequestHeaders.Add("X-RequestDigest", digestValue);

                using (HttpResponseMessage httpResponse = await httpClient.GetAsync(newFileUri))
                {
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        logInfo("getItemIdForFile().  Response Status: " + httpResponse.StatusCode.ToString());

                        return string.Empty;
                    }
                    else
                    {
                        string hackResponse = string.Empty;

                        Dictionary<string, string> nameToId = new Dictionary<string, string>();

                        using (HttpContent content = httpResponse.Content)
                        {
                            string xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                            XDocument doc = XDocument.Parse(xml);

                            var allElements = doc.Root.Descendants();
                            // Elements are matched by local name, so the feed's namespace prefixes
                            // do not matter.
                            var entries = allElements.Where(z => z.Name.LocalName.ToLower() == "entry".ToLower());

                            var idValue = "";
                            var nameValue = "";
                            foreach (var entry in entries)
                            {
                                var linkElements = entry.Descendants().Where(z => z.Name.LocalName.ToLower() == "link".ToLower()).FirstOrDefault();
                                if (linkElements != null)
                                {
                                    var href = linkElements.Attribute("href");
                                    if ( href != null)
                                    {
                                        href.Value.ToString();
                                    }
                                }
                                if (entry.Elements()
                                    .Where(z => z.Name.LocalName.ToLower() == "content".ToLower()) is var contentElements)
                                {
                                    // The item's fields are read from the "properties" element
                                    // inside each entry's content.
                                    foreach (var contentEl in contentElements.Descendants())
                                    {
                                        if (contentEl.Name.LocalName == "properties")
                                        {
                                            if (contentEl.Descendants() != null)
                                            {
                                                foreach (var properties in contentEl.Descendants())
                                                {
                                                    try
                                                    {
                                                        // FileRef holds the server-relative path of the
                                                        // item.
                                                        if (properties.Name.LocalName.ToLower() == "fileref")
                                                        {
                                                            nameValue = properties.Value.ToString();

                                                            // Normalize the library name, since xmls will still have their absolute URI
                                                            //
                                                            var sitePath = Uri.UnescapeDataString(new Uri(_url).AbsolutePath).TrimEnd('/');
                                                            // The site's own path is stripped from FileRef so
                                                            // that it can be compared with the
                                                            // root-folder-relative key. With a site path
                                                            // "/sites/team", "/sites/team/Shared
                                                            // Documents/a.pdf" becomes "/Shared
                                                            // Documents/a.pdf".
                                                            if (sitePath.Length > 0 && nameValue.StartsWith(sitePath + "/", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                nameValue = nameValue.Substring(sitePath.Length);
                                                            }
                                                        }
                                                        if (properties.Name.LocalName.ToLower() == "id")
                                                        {
                                                            idValue = properties.Value.ToString();
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        logInfo("Unable to get id from item element.  Exception: " + ex.Message);

                                                        return string.Empty;
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(nameValue))
                                                {
                                                    // Keys are lowercased to match adjustedFilename. Add
                                                    // throws on a repeated key, which the outer catch
                                                    // turns into an empty result.
                                                    nameToId.Add(nameValue.ToLower(), idValue);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Built from the normalized root folder, so "Shared Documents/Reports"
                            // and "a.pdf" give "/shared documents/reports/a.pdf".
                            var adjustedFilename = string.Format(@"/{0}/{1}", _documentsRootFolder, Path.GetFileName(filename)).ToLower();
                            if (nameToId.ContainsKey(adjustedFilename))
                            {
                                return nameToId[adjustedFilename];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to get list item from SharePoint.  Exception: " + ex.Message);
                return string.Empty;
            }

            return string.Empty;    // Hack, getting warning CS0161
        }

        /// <summary>
        /// Returns the text of the first descendant whose local name matches case-insensitively, or
        /// "" if there is none.
        /// </summary>
        private string GetXMLValue(string localName, XElement entry)
        {
            var elements = entry.Descendants().Where(z => z.Name.LocalName.ToLower() == localName.ToLower());
            var element = elements.FirstOrDefault();
            if (element == null)
            {
                return "";
            }

            return element.Value;
        }

        /// <summary>
        /// POSTs to /_api/contextinfo and returns the FormDigestValue text from the XML response.
        /// Every failure is logged, with the raw XML when it was read, and yields an empty string.
        /// </summary>
        private async Task<string> getFormDigestValue()
        {
            string restUrl = "{0}/_api/contextinfo";
            string xml = "";

            try
            {
                var newFileUri = new Uri(string.Format(restUrl, _url));

                // A URL that is not well formed is rejected before any request is made.
                if (!newFileUri.IsWellFormedOriginalString())
                {
                    logInfo("Unable to post uri: " + newFileUri.AbsoluteUri + " because it is not well formed!");
                    return string.Empty;
                }

                var httpClient = getHTTPClient(newFileUri);
                logInfo("Getting Digest from Sharepoint: Adding headers for digest request.");
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                // The request carries an explicit zero content length and no origin header, since
                // the POST has no body.
                httpClient.DefaultRequestHeaders.Remove("origin");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("content-length", "0");

                using (HttpResponseMessage response = await httpClient.PostAsync(newFileUri, null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        logInfo("Get digest value.  Response Status: " + response.StatusCode.ToString());

                        // The non-success status is thrown so that the catch below logs it
                        // together with any XML read so far.
                        throw new HttpRequestException("Invalid request " + response.RequestMessage?.ToString() + ".  Response Status: " + response.StatusCode.ToString());
                    }

                    logInfo("Getting Digest from Sharepoint: request success, parsing response.");

                    var returnDigestValue = string.Empty;

                    using (HttpContent content = response.Content)
                    {
                        xml = await content.ReadAsStringAsync().ConfigureAwait(false);

                        var allElements = XDocument.Parse(xml).Root.Descendants();

                        // An XML document with no child elements cannot contain a digest and is
                        // treated as an error.
                        if (allElements.Count() <= 0)
                        {
                            throw new HttpRequestException("No content returned in xml!");
                        }

                        // Collects "(n) name :value" for each element visited, so the log shows
                        // what was found when the digest is missing.
                        var values = new List<string>();

                        int i = 0;
                        foreach (var element in allElements)
                        {
                            try
                            {
                                values.Add(string.Format("({0}) {1} :{2}", ++i, element.Name.LocalName.ToString(), element.Value.ToString()));

                                if (element.Name.LocalName.ToLower() == "formdigestvalue")
                                {
                                    returnDigestValue = element.Value;
                                    // The scan stops at the first FormDigestValue element.
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                logInfo("Error reading " + i.ToString() + " xml value for digest! Details: " + ex.Message);
                            }
                        }

                        if (string.IsNullOrEmpty(returnDigestValue))
                        {
                            logInfo("Error finding digest value! Values Found: " + string.Join(";", values));
                        }

                        return returnDigestValue;
                    }
                }
            }
            catch (Exception ex)
            {
                logInfo("Unable to get digest value from SharePoint.  Exception: " + ex.Message + (string.IsNullOrEmpty(xml) ? "" : " XML: " + xml));
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a new HttpClient for each call, using one of three authentication modes. The
        /// online mode returns null when no authentication cookie is obtained; callers then fail
        /// inside their own try block and report false or empty.
        /// </summary>
        private HttpClient getHTTPClient(Uri uri)
        {
            HttpClient httpClient = null;

            if (_serverType.ToLower() == "serveronprem")
            {
                if (_credentialsType.ToLower() == "windows")
                {
                    if (!_credOutput)
                    {
                        logInfo("Getting HttpClient for Windows credentials.");
                    }

                    HttpClientHandler httpClientHandler = new HttpClientHandler();
                    // Windows mode authenticates as the process identity and also sends default
                    // network credentials to the system proxy.
                    httpClientHandler.Proxy = WebRequest.DefaultWebProxy;
                    httpClientHandler.UseDefaultCredentials = true;
                    httpClientHandler.Proxy.Credentials = (ICredentials)CredentialCache.DefaultNetworkCredentials;
                    httpClient = new HttpClient(httpClientHandler);
                }
                else
                {
                    if (!_credOutput)
                    {
                        logInfo("Getting HttpClient for specified On-Premise credentials.");
                    }

                    // Explicit on-premise credentials use the user and domain split by
                    // getConfiguration.
                    HttpClientHandler httpClientHandler = new HttpClientHandler { Credentials = new NetworkCredential(_user, _password, _domain) };
                    httpClient = new HttpClient(httpClientHandler);
                }
            }
            else //OnlineServer
            {
                if (!_credOutput)
                {
                    logInfo("Getting HttpClient for specified Sharepoint online credentials.");
                }

                // The password is copied into a SecureString because SharePointOnlineCredentials
                // takes one.
                SecureString passWord = new SecureString();
                foreach (char c in _password.ToCharArray())
                {
                    passWord.AppendChar(c);
                }

                var credentials = new SharePointOnlineCredentials(_user, passWord);
                logInfo("Get Authentication Cookie");
                // The cookie is obtained for the specific request URI and attached to that URI in
                // the handler's cookie container.
                string authCookie = credentials.GetAuthenticationCookie(uri);
                if (string.IsNullOrEmpty(authCookie))
                {
                    logInfo("ERROR: Sharepoint:GetAuthenticationCookie() failed to return a valid string value.");
                    return null;
                }

                var handler = new HttpClientHandler { Credentials = credentials };
                handler.CookieContainer.SetCookies(uri, authCookie);
                httpClient = new HttpClient(handler);
            }

            // From here on, calls on this instance skip the mode log line until Execute resets the
            // flag.
            _credOutput = true;

            return httpClient;
        }

        //load task settings
        private void getConfiguration(TaskActionConfig config)
        {
            // Reads the required settings and throws ApplicationException for the first one that
            // is missing. The checks run in this order: URL, root folder, check-in type, server
            // type, then the on-premise credential type and, for non-Windows credentials, user and
            // password.
            _documentsRootFolder = ActionUtilities.GetParam(config, "documentRootFolder");
            _serverType = ActionUtilities.GetParam(config, "serverType");
            _url = ActionUtilities.GetParam(config, "serverUrl");
            _checkIn = ActionUtilities.GetParam(config, "checkIn");
            _user = ActionUtilities.GetParam(config, "user");
            _password = ActionUtilities.GetParam(config, "password");
            _credentialsType = ActionUtilities.GetParam(config, "credentials");


            if (String.IsNullOrEmpty(_url))
            {
                throw new ApplicationException("You must specify a server url!");
            }

            if (String.IsNullOrEmpty(_documentsRootFolder))
            {
                throw new ApplicationException("You must specify a documents root folder!");
            }

            if (String.IsNullOrEmpty(_checkIn))
            {
                throw new ApplicationException("You must specify a check in type!");
            }

            if (String.IsNullOrEmpty(_serverType))
            {
                throw new ApplicationException("You must specify a server type!");
            }

            // Credential checks apply only on-premise; online mode reads user and password but
            // does not validate them here.
            if (_serverType.ToLower() == "serveronprem")
            {
                if (String.IsNullOrEmpty(_credentialsType))
                {
                    throw new ApplicationException("You must specify a credential type for On-Premise!");
                }

                if (_credentialsType.ToLower() != "windows")
                {
                    if (String.IsNullOrEmpty(_user))
                    {
                        throw new ApplicationException("You must specify a user!");
                    }

                    if (String.IsNullOrEmpty(_password))
                    {
                        throw new ApplicationException("You must specify a password!");
                    }

                    string[] usernameParts = _user.Replace("/", "\\").Split('\\');
                    if (usernameParts.Length > 1)
                    {
                        _domain = usernameParts[0];
                        _user = usernameParts[1];
                    }
                    else
                    {
                        _user = usernameParts[0];
                        _domain = Environment.UserDomainName;
                    }
                }
            }

            // Normalization runs after validation. For example "\Shared Documents\Reports\"
            // becomes "Shared Documents/Reports", the form used in every REST URL and in the item
            // lookup key.
            _url = _url.Replace($"\\", $"/");
            _documentsRootFolder = _documentsRootFolder.Replace($"\\", $"/");
            _documentsRootFolder = _documentsRootFolder.TrimStart(new char[] { '/' }).TrimEnd(new char[] { '/' });
        }

        #endregion Helpers

        /// <summary>
        /// No pre-execution check is needed, so this always permits execution.
        /// </summary>
        public bool TestBeforeExecute()
        {
            return true;
        }
    }
}
