using Dalrafen.IProjectMonitor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel.Composition;
using RestSharp;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using log4net;
using System.Threading;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// Exported through MEF as an IProjMonitor whose ProjectName metadata is REMOTEREVITSERVER.
    /// </summary>
    [Export(typeof(IProjMonitor))]
    [ExportMetadata("ProjectName", "REMOTEREVITSERVER")]
    class RemoteRevitServerProjectMonitor : IProjMonitor, IRequestResponseAPI
    {
        #region Private members
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string _name = "RemoteRevitServer";

        /// <summary>
        /// _version, _url and _host are set by Crawl on every run and are shared state for all
        /// later requests in that run.
        /// </summary>
        private string _version;

        private string _url;

        private string _host;

        private readonly bool _addNoCache = false;
        /// <summary>
        /// With -1, sendRequest adds no page parameters; with _addNoCache false, it adds no nocache
        /// query parameter.
        /// </summary>
        private readonly int _page = -1;
        private double _crawlInterval = 4;

        private bool _collectUserChangeHistory = false;
        private bool _enableVerboseLoggingOfRequestApis = false;

        private string _userName = null;

        /// <summary>
        /// Used in two different units: sendRequest multiplies it by 60000 for the request timeout,
        /// while isStatusTimeout compares elapsed milliseconds directly against it.
        /// </summary>
        private int _defaultTimeout = 1000000;
        #endregion

        public RemoteRevitServerProjectMonitor()
        { }

        #region Public interface

        /// <summary>
        /// Always false, so this monitor reports changes only when Crawl is called.
        /// </summary>
        public bool HasWatchEvents
        {
            get
            {
                return false;
            }
        }

        public bool AllProjectIsOneRevitVersion
        {
            get
            {
                return true;
            }
        }

        public double CrawlInterval
        {
            get
            {
                return _crawlInterval;
            }
            set
            {
                _crawlInterval = value;
            }
        }

        public string DatabaseProjectLookup
        {
            get
            {
                return "REMOTE";
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public bool EnableVerboseLoggingOfRequestApis
        {
            get
            {
                return _enableVerboseLoggingOfRequestApis;
            }
            set
            {
                _enableVerboseLoggingOfRequestApis = value;
            }
        }

        public int RequestTimeout
        {
            get
            {
                return _defaultTimeout;
            }
            set
            {
                _defaultTimeout = value;
            }
        }

        public bool CollectUserChangeHistory
        {
            get
            {
                return _collectUserChangeHistory;
            }
            set
            {
                _collectUserChangeHistory = value;
            }
        }

        /// <summary>
        /// Always false; any value assigned is discarded.
        /// </summary>
        public bool UseParallelProjectScan
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        #endregion

        public bool Initialize(IList<SettingValues> settings)
        {
            // When there is no USERNAME setting, FirstOrDefault returns null and the user name
            // stays null.
            _userName = settings.FirstOrDefault(s => s.Setting.ToUpper() == "USERNAME")?.Value;
            // Reports success whatever the settings hold; every setting except USERNAME is
            // ignored.
            return true;
        }

        /// <summary>
        /// Returns false when any part of the folder walk failed, and in that case it skips
        /// removed-file detection. This keeps a partial walk from reporting every unseen file as
        /// removed.
        /// </summary>
        public bool Crawl(ProjectData pdata, ref ProjectChanges changes)
        {
            //rsn://<HOST>/<PATH>

            Regex re = new Regex(@"RSN://([^/]+)/(.*)", RegexOptions.IgnoreCase);

            if (!re.IsMatch(pdata.WorkingDirectory))
                throw new ApplicationException("Bad format for Revit Server Path!");

            string host = re.Match(pdata.WorkingDirectory).Groups[1].Value;
            string version = pdata.RevitVersion;
            string path = re.Match(pdata.WorkingDirectory).Groups[2].Value;

            // Each missing or invalid piece is logged separately first, so the single exception
            // below can be traced to its cause.
            if (string.IsNullOrEmpty(host))
                _log.Info("Remote project host is not in the database!");
            if (string.IsNullOrEmpty(version))
                _log.Info("Remote project version is not in the database!");

            // The version must parse as a double: 2020 passes, while a value with letters fails
            // and leads to the exception below.
            double _;

            if (!double.TryParse(version, out _))
                _log.Info(string.Format("Remote project version ({0}) is not numeric!", version));

            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(version) || !double.TryParse(version, out _))
                throw new ApplicationException("Unable to initialize external Remote project datasource.  Missing REST API information.");

            _host = host;
            _version = version;

            _url = string.Format(@"http://{0}/RevitServerAdminRESTService{1}/AdminRESTService.svc", _host, _version);

            List<int> fileIdsFound = new List<int>();

            if (!getAllDocumentsInProject(_url, fileIdsFound, path, path, pdata, changes))
                return false;

            // Detect any removed files
            foreach (FileDetails f in pdata.Files)
            {
                // Files without a positive Id are never reported as removed.
                if (f.Id <= 0) // something weird didn't process this above
                    continue;

                // fileIdsFound holds only the ids of models that passed the filter and matched by
                // GUID. A stored file whose model is now excluded by the filter is therefore
                // reported as removed.
                if (!fileIdsFound.Contains(f.Id))
                {
                    _log.Info("The model: " + Path.GetFileName(f.RelativePath) + " has been removed from project: " + pdata.ProjectName);

                    if (changes.removedFiles == null)
                        changes.removedFiles = new List<FileDetails>();
                    changes.removedFiles.Add(f);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only for HTTP 200, with the response handed back through the ref parameter.
        /// On other statuses and on exceptions it logs and returns false, so callers never see an
        /// exception from here.
        /// </summary>
        private bool sendRequest(string req, ref IRestResponse response)
        {
            try
            {
                RestClient client = new RestClient(_url);

                DateTime dtNow = DateTime.Now;
                _log.Debug("Sending Revit Server REST API request (" + req + ")");

                // The USERNAME setting from Initialize takes precedence, and the process's Windows
                // user name is the fallback.
                string user = String.IsNullOrEmpty(_userName) ? System.Environment.UserName : _userName;

                RestRequest request = new RestRequest(req);
                request.AddHeader("User-Name", user);
                request.AddHeader("User-Machine-Name", System.Environment.MachineName);
                // A new GUID is made per call; the retry below reuses this request object and so
                // sends the same GUID.
                request.AddHeader("Operation-GUID", System.Guid.NewGuid().ToString());
                // A value of 1000000 becomes 60,000,000,000 ms here. That exceeds int range, so
                // the result is capped at int.MaxValue.
                request.Timeout = (int)Math.Min((long)_defaultTimeout * 60000, int.MaxValue);

                if (_addNoCache) request.AddQueryParameter("nocache", System.DateTime.Now.Ticks.ToString());
                if (_page >= 0)
                {
                    request.AddParameter("page[number]", _page);
                    request.AddParameter("page[limit]", 200);
                }

                if (EnableVerboseLoggingOfRequestApis)
                    _log.Info("Sending RevitServer API request (" + request + ")");
                response = client.Execute(request);

                if (EnableVerboseLoggingOfRequestApis)
                    _log.Info(FormatRespShort("Received RevitServerApi Response", response));

                // A retry happens only when the failed call took longer than _defaultTimeout
                // milliseconds. With the default of 1000000, a quick failure such as 404 goes
                // straight to the final else branch.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                else if (isStatusTimeout(dtNow, _defaultTimeout))
                {
                    TimeSpan duration = DateTime.Now - dtNow;
                    int newTimeout = _defaultTimeout * 6000 * 2;

                    _log.Warn("Request took " + duration.TotalMilliseconds.ToString() + " ms. and timed out. Retrying...", response.ErrorException);
                    _log.Debug("Request (" + req + ") took and timed out. Retrying..", response.ErrorException);
                    // Waits half a second before the single retry. There is no third attempt, and
                    // a second failure falls through to return false.
                    Thread.Sleep(500);
                    _log.Debug("Sleeping before retry.");

                    // try again; try longer?
                    client.Timeout = newTimeout;
                    dtNow = DateTime.Now;
                    if (EnableVerboseLoggingOfRequestApis)
                        _log.Info("Sending second RevitServer API request (" + request + ")");
                    response = client.Execute(request);

                    if (EnableVerboseLoggingOfRequestApis)
                        _log.Info(FormatRespShort("Received RevitServerApi Response", response));

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _log.Debug("Request retry success!");
                        return true;
                    }
                    else if (isStatusTimeout(dtNow, newTimeout))
                    {
                        TimeSpan secondDuration = DateTime.Now - dtNow;

                        _log.Warn("Second request took " + secondDuration.TotalMilliseconds.ToString() + " ms. and timed out.", response.ErrorException);
                        // The full request and response dump is logged only when the second
                        // attempt also ran past the limit.
                        logRequest(client, request, response, secondDuration.TotalMilliseconds);
                    }
                }
                else
                {
                    _log.Warn(FormatRespShort(req + " failed: ", response));
                }

            }
            catch (Exception e)
            {
                _log.Warn("Uncaught error in request to RevitServer REST Api: " + req, e);
            }

            return false;
        }

        /// <summary>
        /// Serializes the resource, the parameters, the method and the built URI, together with the
        /// status, content, headers and error, to JSON at Debug level. Anonymous objects keep the
        /// output to these fields.
        /// </summary>
        private void logRequest(RestClient restClient, IRestRequest request, IRestResponse response, double durationMs)
        {
            var requestToLog = new
            {
                resource = request.Resource,
                // Parameters are custom anonymous objects in order to have the parameter type as a nice string
                // otherwise it will just show the enum value
                parameters = request.Parameters.Select(parameter => new
                {
                    name = parameter.Name,
                    value = parameter.Value,
                    type = parameter.Type.ToString()
                }),
                method = request.Method.ToString(),
                // This will generate the actual Uri used in the request
                uri = restClient.BuildUri(request),
            };

            var responseToLog = new
            {
                statusCode = response.StatusCode,
                content = response.Content,
                headers = response.Headers,
                // The Uri that actually responded (could be different from the requestUri if a redirection occurred)
                responseUri = response.ResponseUri,
                errorMessage = response.ErrorMessage,
            };

            _log.Debug(string.Format("Request time {0} ms, Request: {1}, Response: {2}", durationMs, JsonConvert.SerializeObject(requestToLog), JsonConvert.SerializeObject(responseToLog)));
        }

        /// <summary>
        /// Returns true when more than _defaultTimeout milliseconds have passed since start; the
        /// comparison is strict, so exactly the limit counts as not timed out.
        /// </summary>
        private bool isStatusTimeout(DateTime start, int timeoutSetting)
        {
            if ((DateTime.Now - start).TotalMilliseconds > _defaultTimeout)
                return true;

            return false;
        }

        /// <summary>
        /// Recurse through directory structure to find all visible models.
        /// </summary>
        private bool getAllDocumentsInProject(string _url, List<int> modelsMatched, string mainFolder, string folder, ProjectData projData, ProjectChanges changes)
        {
            // error collects failures from this folder, from each model, and from every recursive
            // sub-folder call. The result is true only if all of them succeeded.
            IRestResponse response = null;
            bool error = false;

            int filesFound = 0;
            int filesAdded = 0;
            int filesModified = 0;

            // Revit Server addresses folders with '|' separators, so Projects/Tower becomes
            // Projects|Tower/contents.
            string path = string.Format(@"{0}/contents", folder.Replace('/', '|'));

            if (sendRequest(path, ref response))
            {
                JObject jresponse = JsonConvert.DeserializeObject<JObject>(response.Content);

                if (jresponse != null)
                {
                    // Sub-folders are visited before this folder's models. A sub-folder's failure
                    // sets error here.
                    foreach (JObject jsubfolder in (JArray)jresponse["Folders"])
                    {
                        // A sub-folder without the HasContent key counts as having content,
                        // because lookupJSONValueBool returns true when the key is missing.
                        if (!lookupJSONValueBool(jsubfolder, "HasContent", false))
                            continue;

                        // Sub-folder paths are built with '|', for example Projects/Tower plus Sub
                        // gives Projects/Tower|Sub; the '/' is replaced on the next call.
                        if (!getAllDocumentsInProject(_url, modelsMatched, mainFolder, folder + '|' + lookupJSONValue(jsubfolder, "Name"), projData, changes))
                            error = true;
                    }

                    JArray models = (JArray)jresponse["Models"];
                    string globalFolderPath = jresponse["Path"].ToString();

                    foreach (JObject jmodel in models)
                    {
                        string file_name = jmodel["Name"].ToString();

                        // filesFound is logged before it is incremented, so the first model of
                        // three logs as 0/3.
                        _log.Debug(string.Format("Examining file {0}/{1} - {2}", filesFound++, models.Count, file_name));

                        string modelPath = file_name;

                        // Built from the file name relative to the main folder. It is used both
                        // for the project filter and for the rename comparison below.
                        string filteredPath = formatModelPathNoMain(mainFolder, folder, modelPath);

                        if (!projData.PassesFilter(filteredPath))
                        {
                            _log.Debug("Model name did not pass filter: " + file_name);
                            continue;
                        }

                        // defaults
                        DateTime? lastModifiedDate = null;
                        string modelGuid = string.Empty;
                        string lastModifiedBy = string.Empty;
                        // These defaults stay in place for any field that getModelDetails cannot
                        // fill; an empty GUID leads to the skip below.
                        int version = 0, modelSize = 0;

                        string relativePath = Path.Combine(globalFolderPath, file_name);
                        // modelPath is overwritten with the server's Path value, or with an empty
                        // string if that key is missing; filteredPath was already computed from
                        // the file name.
                        getModelDetails(relativePath, ref modelGuid, ref lastModifiedDate, ref lastModifiedBy, ref modelPath, ref modelSize);

                        if (string.IsNullOrEmpty(modelGuid))
                        {
                            _log.Warn("Unable to get model GUID for: " + file_name);
                            error = true;
                            continue;
                        }

                        IList<ModelHistory> modelChangeHistory = new List<ModelHistory>();
                        // Fills version with the latest history entry and fills the list with
                        // changes made since the last scan. It runs for every model, whether or
                        // not history collection is on.
                        getModelLastVersion(relativePath, ref version, projData.LastScan, modelChangeHistory);

                        // Files are matched by model GUID. A model without a GUID was skipped
                        // above.
                        FileDetails file = projData.Files.FirstOrDefault(m => m.ExternalId == modelGuid);

                        if (file == null)
                        {
                            _log.Info("Detected new Revit Server model " + file_name + " in Dalrafen project: " + projData.ProjectName);
                            if (changes.addedFiles == null)
                                changes.addedFiles = new List<FileDetails>();

                            FileDetails fd = new FileDetails
                            {
                                LastModifiedBy = lastModifiedBy,
                                RevitVersion = projData.RevitVersion,
                                RelativePath = formatModelPath(mainFolder, modelPath.Replace('\\', '/')),
                                VersionNumber = version,
                                LastModifiedDateTime = lastModifiedDate,
                                ExternalId = modelGuid,
                                Size = modelSize
                            };

                            changes.addedFiles.Add(fd);
                            filesAdded++;
                        }
                        else
                        {
                            // Records the stored Id so that Crawl does not report this file as
                            // removed.
                            modelsMatched.Add(file.Id);

                            // Detect Changes
                            int mtypes = 0;

                            // Each difference ORs in one flag. A model that was renamed and also
                            // changed size gives Renamed | FileSize; zero means nothing changed.
                            if (file.RevitVersion != projData.RevitVersion)
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.OtherEditTypes;

                            // A lifted comparison on nullable dates: if either date is null this
                            // is false and no FileSaveType flag is set.
                            if (file.LastModifiedDateTime < lastModifiedDate)
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.FileSaveType;

                            if (file.LastModifiedBy != lastModifiedBy)
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.ModifiedByType;

                            if (file.VersionNumber != version)
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.VersionType;

                            if (file.Size != modelSize)
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.FileSize;

                            // Compared without regard to case, so a change in letter case alone is
                            // not treated as a rename.
                            if (file.RelativePath.ToUpper() != filteredPath.ToUpper())
                            {
                                _log.Info("Detected Revit Server model Renamed in project: " + projData.ProjectName + " Old: " + file.RelativePath + " New: " + relativePath);
                                mtypes = mtypes | (int)ProjectChanges.ModifiedType.Renamed;
                            }

                            if (mtypes > 0)
                            {
                                _log.Info("Detected modified model: " + file_name);

                                if (changes.modifiedFiles == null)
                                    changes.modifiedFiles = new Dictionary<FileDetails, ProjectChanges.ModifiedType>();

                                FileDetails fd = new FileDetails
                                {
                                    LastModifiedBy = lastModifiedBy,
                                    RevitVersion = projData.RevitVersion,
                                    RelativePath = formatModelPath(mainFolder, modelPath.Replace('\\', '/')),
                                    VersionNumber = version,
                                    LastModifiedDateTime = lastModifiedDate,
                                    ExternalId = modelGuid,
                                    Size = modelSize
                                };

                                changes.modifiedFiles.Add(fd, (ProjectChanges.ModifiedType)mtypes);
                                filesModified++;

                                // collect change sets for the model
                                if (CollectUserChangeHistory && modelChangeHistory != null)
                                {
                                    if (changes.userModificationHistory == null)
                                        changes.userModificationHistory = new Dictionary<FileDetails, IList<ModelHistory>>();

                                    changes.userModificationHistory.Add(fd, modelChangeHistory);
                                }
                            }
                        }

                        // This summary sits inside the per-model loop, so a folder with several
                        // changes logs it repeatedly with running totals.
                        if (filesAdded > 0 || filesModified > 0)
                            _log.Info(string.Format("Folder {0} change summary: {1} added files and {2} modified files.", folder, filesAdded, filesModified));
                    }
                }
                else
                {
                    error = true;
                }
            }
            else
            {
                error = true;
            }

            return !error;
        }

        // this is a version that doesn't add the main folder, if a model's full path contains the main folder path
        private string formatModelPathNoMain(string mainFolder, string folder, string modPath)
        {
            int index = folder.IndexOf(mainFolder);
            string better = Path.Combine(index < 0 ? folder : folder.Remove(index, mainFolder.Length).Replace('|', '/').Replace('\\', '/').TrimStart('/'), modPath);

            return better.Replace('\\', '/');
        }

        /// <summary>
        /// Cuts relativePath out of modPath at its first occurrence and drops leading slashes: Proj
        /// and Proj/Sub/A.rvt give Sub/A.rvt. If relativePath does not occur in modPath, modPath is
        /// returned unchanged.
        /// </summary>
        private string formatModelPath(string relativePath, string modPath)
        {
            string rstart = relativePath.TrimStart('/');

            int index = modPath.IndexOf(rstart);

            if (index >= 0)
                return modPath.Remove(index, relativePath.Length).TrimStart('/');

            return modPath;
        }

        private void getModelDetails(string relativePath, ref string modelId, ref DateTime? lastModifiedDate, ref string lastModifiedUser, ref string modelPath, ref int modelSize)
        {
            try
            {
                // get all the model details
                string path = string.Format(@"{0}/modelInfo", relativePath.Replace('\\', '|'));

                IRestResponse response = null;

                if (sendRequest(path, ref response))
                {
                    JObject jresponseModel = JsonConvert.DeserializeObject<JObject>(response.Content);
                    if (jresponseModel != null)
                    {
                        lastModifiedUser = lookupJSONValue(jresponseModel, "LastModifiedBy", false);
                        // A missing or unparsable date leaves lastModifiedDate null.
                        DateTime parsedDate;
                        if (DateTime.TryParse(lookupJSONValue(jresponseModel, "DateModified", false), out parsedDate))
                            lastModifiedDate = parsedDate;
                        // An empty GUID, from a missing key or a failed request, makes the caller
                        // skip the model and mark the walk as failed.
                        modelId = lookupJSONValue(jresponseModel, "ModelGUID", false);
                        modelPath = lookupJSONValue(jresponseModel, "Path");
                        string modSizeStr = lookupJSONValue(jresponseModel, "ModelSize", false);
                        // An unparsable size leaves modelSize at zero, because TryParse writes
                        // zero on failure.
                        if (!String.IsNullOrEmpty(modSizeStr))
                            int.TryParse(modSizeStr, out modelSize);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn("Unable to get model details for: " + relativePath, e);
            }

        }

        /// <summary>
        /// Walks the history Items from the newest entry back and stops at the first dated entry
        /// older than lastScan. Entries with an unparsable date or no user are skipped, not treated
        /// as stopping points.
        /// </summary>
        private void getModelLastVersion(string relativePath, ref int lastVersion, DateTime lastScan, IList<ModelHistory> modelChangeHistory)
        {
            try
            {
                _log.Info("Getting model changes in model : " + relativePath + " since last scan on " + lastScan.ToShortDateString());

                string path = string.Format(@"{0}/history", relativePath.Replace('\\', '|'));

                IRestResponse response = null;
                if (sendRequest(path, ref response))
                {
                    JObject jresponseItem = JsonConvert.DeserializeObject<JObject>(response.Content);
                    if (jresponseItem != null)
                    {
                        // An empty Items array gives a null Last, so the loop is skipped and
                        // lastVersion keeps the caller's value.
                        JObject lastVersionNode = (JObject)((JArray)jresponseItem["Items"]).Last;
                        JObject currVersionNode = lastVersionNode;

                        while (currVersionNode != null)
                        {
                            string versionNum = lookupJSONValue(currVersionNode, "VersionNumber", false);
                            string user = lookupJSONValue(currVersionNode, "User", false);
                            string dt = lookupJSONValue(currVersionNode, "Date", false);
                            string comment = lookupJSONValue(currVersionNode, "Comment", false);
                            DateTime chgDate = DateTime.MinValue;

                            if (!DateTime.TryParse(dt, out chgDate))
                            {
                                _log.WarnFormat("Unable to get datetime for model {0} at version {1} modified by user {2}!", Path.GetFileName(relativePath), versionNum, user);
                                currVersionNode = (JObject)currVersionNode.Previous;
                                continue;
                            }

                            // For example, with a last scan at noon, entries from 13:00 and 12:30
                            // are collected and the walk stops at the 11:00 entry.
                            if (chgDate < lastScan)
                                break;

                            if (string.IsNullOrEmpty(user))
                            {
                                _log.WarnFormat("Unable to get user for model {0} at version {1}!", Path.GetFileName(relativePath), versionNum);
                                currVersionNode = (JObject)currVersionNode.Previous;
                                continue;
                            }

                            modelChangeHistory.Add(new ModelHistory(user, chgDate, comment, versionNum));

                            // back up through the history
                            currVersionNode = (JObject)currVersionNode.Previous;
                        }

                        // get the latest version number in the model
                        if (lastVersionNode != null)
                                lastVersion = lookupJSONValueNum(lastVersionNode, "VersionNumber", false);
                    }
                }

            }
            catch (Exception)
            {
                // unable to get user change history
                modelChangeHistory = null;
            }

            // Assigning null in the catch only changes this parameter. The caller's list keeps any
            // entries already added, while this log reports 0.
            _log.Info("Found " + (modelChangeHistory == null ? 0 : modelChangeHistory.Count).ToString() + " model changes in model : " + relativePath + " since last scan on " + lastScan.ToShortDateString());
        }

        /// <summary>
        /// Returns -1 when the path is absent, and logs at Error or Debug level depending on
        /// errorIfNotFound. A present but non-numeric token throws from the cast.
        /// </summary>
        private int lookupJSONValueNum(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            JToken token = obj.SelectToken(tokenPath, false);

            if (token == null)
            {
                if (errorIfNotFound)
                    _log.Error("Did not find expected JSON Token when looking for: " + tokenPath + " JSON: " + obj.ToString());
                else
                    _log.Debug("Did not find expected JSON Token when looking for: " + tokenPath);

                return -1;
            }

            return (int)token;
        }

        /// <summary>
        /// A missing key yields true, not false; callers depend on this for HasContent.
        /// </summary>
        private bool lookupJSONValueBool(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            JToken token = obj.SelectToken(tokenPath, false);

            if (token == null)
            {
                if (errorIfNotFound)
                    _log.Error("Did not find expected JSON Token when looking for: " + tokenPath + " JSON: " + obj.ToString());
                else
                    _log.Debug("Did not find expected JSON Token when looking for: " + tokenPath);

                return true;
            }

            return (bool)token;

        }

        /// <summary>
        /// A missing key yields an empty string, so callers test with IsNullOrEmpty instead of
        /// null.
        /// </summary>
        private string lookupJSONValue(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            JToken token = obj.SelectToken(tokenPath, false);

            if (token == null)
            {
                if (errorIfNotFound)
                    _log.Error("Did not find expected JSON Token when looking for: " + tokenPath + " JSON: " + obj.ToString());
                else
                    _log.Debug("Did not find expected JSON Token when looking for: " + tokenPath);

                return string.Empty;
            }

            return token.ToString();

        }

        /// <summary>
        /// True only when the serverProperties request returns HTTP 200.
        /// </summary>
        private bool testConnection()
        {
            IRestResponse response = null;

            if (sendRequest("serverProperties", ref response) && response != null)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds a multi-line summary of URI, status and content. Error message and exception
        /// lines are appended only when they are present.
        /// </summary>
        internal string FormatRespShort(string msg, IRestResponse response)
        {
            string fRespShort = string.Format("{0} {1}     Response: {2} {1}     Status: {3} {1}     Content: {4}", msg, Environment.NewLine, response.ResponseUri, response.StatusCode, response.Content);
            if (!String.IsNullOrEmpty(response.ErrorMessage))
            {
                fRespShort += string.Format("{0}     Error Message: {1}", Environment.NewLine, response.ErrorMessage);
            }
            if (response.ErrorException != null)
            {
                fRespShort += string.Format("{0}     Error Exception: {1}", Environment.NewLine, response.ErrorException.ToString());
            }
            return fRespShort;
        }

    }
}
