using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Dalrafen.IProjectMonitor;

using RestSharp;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Threading;
using System.Xml.Linq;


namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// The metadata attaches ProjectName REMOTEREVITSERVER to the MEF export so consumers can pick
    /// this monitor by that key.
    /// </summary>
    [Export(typeof(IProjMonitor))]
    [ExportMetadata("ProjectName", "REMOTEREVITSERVER")]
    class RemoteRevitServerProjectMonitor : IProjMonitor, IRequestResponseAPI
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string _name = "RemoteRevitServer";
        private string _version;
        private string _url;
        private string _host;

        private readonly bool _addNoCache;
        private double _crawlInterval = 4;   // four hours
        private readonly int _page = -1;
        private bool _collectUserChangeHistory;
        /// <summary>
        /// sendRequest multiplies this by 60000 for the RestSharp timeout, and isStatusTimeout
        /// compares elapsed milliseconds against it directly.
        /// </summary>
        private int _defaultTimeout = 1000000;
        private bool _enableVerboseLoggingOfRequestApis;

        /// <summary>
        /// Sent in the User-Name header. When empty, sendRequest uses Environment.UserName instead.
        /// </summary>
        private string _userName;

        public RemoteRevitServerProjectMonitor()
        {
        }

        /// <summary>
        /// There is no file watching, so changes are found only by Crawl.
        /// </summary>
        public bool HasWatchEvents
        {
            get { return false; }
        }

        /// <summary>
        /// Matches Crawl, which stamps every added or modified model with the project's single
        /// RevitVersion.
        /// </summary>
        public bool AllProjectIsOneRevitVersion
        {
            get { return true; }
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
            get { return "REMOTE"; }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool EnableVerboseLoggingOfRequestApis
        {
            get { return _enableVerboseLoggingOfRequestApis; }
            set { _enableVerboseLoggingOfRequestApis = value; }
        }

        public int RequestTimeout
        {
            get { return _defaultTimeout; }
            set { _defaultTimeout = value; }
        }

        public bool CollectUserChangeHistory
        {
            get { return _collectUserChangeHistory; }
            set { _collectUserChangeHistory = value; }
        }

        /// <summary>
        /// Always false, and assignments are ignored, so parallel scanning cannot be switched on
        /// for this monitor.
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

        /// <summary>
        /// Only the USERNAME setting is read, matched case-insensitively on the setting name. When
        /// it is absent, _userName stays null. Always returns true.
        /// </summary>
        public bool Initialize(System.Collections.Generic.IList<Dalrafen.IProjectMonitor.SettingValues> settings)
        {
            _userName = settings.FirstOrDefault(s => s.Setting.ToUpper() == "USERNAME")?.Value;

            return true;
        }

        public bool Crawl(Dalrafen.IProjectMonitor.ProjectData pdata, ref ProjectChanges changes)
        {
            Regex remLoc = new Regex(@"RSN://([^/]+)/(.*)", RegexOptions.IgnoreCase);
            if (!remLoc.IsMatch(pdata.WorkingDirectory))
                throw new ApplicationException("Bad format for Revit Server Path!");

            string host = remLoc.Match(pdata.WorkingDirectory).Groups[1].Value;
            string ver = pdata.RevitVersion;
            string path = remLoc.Match(pdata.WorkingDirectory).Groups[2].Value;


            // Each missing or bad piece is logged on its own before the single combined throw
            // below, so the log shows which value caused it.
            if (string.IsNullOrEmpty(host))
                _log.Info("Remote project host is not in the database!");    // set at creation

            if (string.IsNullOrEmpty(ver))
                _log.Info("Remote project version is not in the database!");    // set at creation

            double num;
            if (!double.TryParse(ver, out num))
                _log.Info(string.Format("Remote project version ({0}) is not numeric!", ver));  // set at creation


            // The version must parse as a number, so only numeric versions reach the service URL
            // built below.
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(ver) || !double.TryParse(ver, out num))
                throw new ApplicationException("Unable to initialize external Remote project datasource.  Missing REST API information.");

            _host = host;
            _version = ver;

            _url = string.Format("http://{0}/RevitServerAdminRESTService{1}/AdminRESTService.svc", _host, _version);


            // Collects the Id of each stored model seen on the server during the walk. The removal
            // pass below compares against it.
            List<int> modelsMatched = new List<int>();

            // The path is passed as both root and starting folder so relative paths are measured
            // from the project root. A failed listing anywhere returns false before the removal
            // pass, so a partial walk reports nothing as removed.
            if (!getAllDocumentsInProject(_url, modelsMatched, path, path, pdata, changes))
                return false;


            // look For removed documents in the database.
            foreach (FileDetails d in pdata.Files)
            {
                // Only stored files with a positive Id are checked. A known model whose details
                // could not be read was still added to modelsMatched, so it is not reported as
                // removed.
                if (d.Id > 0)
                {
                    // make sure we saw it out there.
                    if (!modelsMatched.Contains(d.Id))
                    {
                        _log.Info("The model: " + Path.GetFileName(d.RelativePath) + " has been removed from project: " + pdata.ProjectName);

                        if (changes.removedFiles == null)
                            changes.removedFiles = new List<FileDetails>();

                        changes.removedFiles.Add(d);
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Returns true only for HTTP 200. Any other status, or an exception, gives false, and on
        /// an exception response is left as the caller passed it. A non-200 reply that came back
        /// after more than _defaultTimeout milliseconds is retried once after a half-second pause.
        /// </summary>
        private bool sendRequest(string req, ref IRestResponse response)
        {
            try
            {
                // A new client is made on every call, based on the URL set by Crawl.
                var client = new RestClient(_url);

                DateTime start = DateTime.Now;

                _log.Debug("Sending Revit Server REST API request (" + req + ")");

                string userName = string.IsNullOrEmpty(_userName) ? Environment.UserName : _userName;

                var request = new RestRequest(req);

                request.AddHeader("User-Name", userName);

                request.AddHeader("User-Machine-Name", Environment.MachineName);

                // A fresh GUID tags each request. The retry below resends the same request object
                // and so the same GUID.
                request.AddHeader("Operation-GUID", Guid.NewGuid().ToString());

                // The setting is treated as minutes. The default 1000000 times 60000 is
                // 60,000,000,000 ms, so the product is computed as long and capped at
                // int.MaxValue, about 24.8 days, before the cast to int.
                request.Timeout = (int)Math.Min((long)_defaultTimeout * 60000, int.MaxValue);     // wait longer

                if (_addNoCache)
                    request.AddQueryParameter("nocache", DateTime.Now.Ticks.ToString());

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

                if (response.StatusCode == HttpStatusCode.OK)
                    return true;

                // Sometimes REST API takes longer then necessary and simply needs more time.  For example
                // If an incorrect version is passed to the sever for the application version then a wrong message is returns really quickly.  It looks like a REST error and not a revit version mismatch.
                if (isStatusTimeout(start, _defaultTimeout))
                {
                    TimeSpan dif = DateTime.Now - start;
                    int sleepMul = _defaultTimeout * 6000 * 2;
                    _log.Warn("Request took " + dif.TotalMilliseconds.ToString() + " ms. and timed out. Retrying...", response.ErrorException);

                    _log.Debug("Request (" + req + ") took and timed out. Retrying..", response.ErrorException);

                    // A half-second pause before the single retry.
                    Thread.Sleep(500);

                    _log.Debug("Sleeping before retry.");

                    // retry
                    start = DateTime.Now;

                    if (EnableVerboseLoggingOfRequestApis)
                        _log.Info("Sending second RevitServer API request (" + request.ToString() + ")");

                    // The same request object is sent again, so its headers, parameters and
                    // timeout are unchanged.
                    response = client.Execute(request);

                    if (EnableVerboseLoggingOfRequestApis)
                        _log.Info(FormatRespShort("Received RevitServerApi Response", response));

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _log.Debug("Request retry success!");
                        return true;
                    }
                    else if (isStatusTimeout(start, sleepMul))
                    {
                        // Only a second failure that was also slow gets the full request and
                        // response dump from logRequest. A quick second failure returns false
                        // without further logging unless verbose logging is on.
                        TimeSpan dif2 = DateTime.Now - start;
                        _log.Warn("Second request took " + dif2.TotalMilliseconds.ToString() + " ms. and timed out.", response.ErrorException);

                        logRequest(client, request, response, dif2.TotalMilliseconds);
                    }
                }
                else
                    _log.Warn(FormatRespShort(req + " failed: ", response));
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into a false return, so callers see a failed
                // request rather than an exception.
                _log.Warn("Uncaught error in request to RevitServer REST Api: " + req, e);
            }

            return false;
        }

        /// <summary>
        /// Logs the request (resource, parameters, method, built URI) and the response (status,
        /// content, headers, final URI, error) as JSON at Debug level, together with the elapsed
        /// time. It is called only after a retried request also failed slowly.
        /// </summary>
        private void logRequest(RestClient restClient, RestRequest request, IRestResponse response, double durationMs)
        {
            var requestToLog = new
            {
                resource = request.Resource,
                // Parameters are custom anonymous objects in order to have the serialized format look "nice" -
                // otherwise, it will look like the inner workings of RestSharp.
                parameters = request.Parameters.Select(parameter => new
                {
                    name = parameter.Name,
                    value = parameter.Value,
                    type = parameter.Type.ToString()
                }),
                // ToString() here to have the method as a nice string instead of an enum value
                method = request.Method.ToString(),
                // The Uri that's created by using all the specified parameters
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
        /// True when more than _defaultTimeout milliseconds have passed since start. With the
        /// default 1000000, that is about 16.7 minutes.
        /// </summary>
        private bool isStatusTimeout(DateTime start, int timeoutSetting)
        {
            DateTime now = DateTime.Now;

            TimeSpan dif = now - start;

            if (dif.TotalMilliseconds > _defaultTimeout)
                return true;

            return false;
        }


        /// <summary>
        /// Walks a folder recursively. Subfolders are visited before the models of the current
        /// folder. Known models that are seen go into modelsMatched, and new or changed ones go
        /// into changes. A failure to list this folder or any of its subfolders makes it return
        /// false.
        /// </summary>
        private bool getAllDocumentsInProject(string _url, List<int> modelsMatched, string mainFolder, 
                                            string folder, ProjectData projData, ProjectChanges changes)
        {
            IRestResponse response = null;
            bool hasError = false;
            int fileCnt = 0, newFiles = 0, modFiles = 0;


            // The service separates folders with '|' instead of '/', e.g. folder "Projects/Tower"
            // requests "Projects|Tower/contents".
            string req = string.Format("{0}/contents", folder.Replace('/', '|'));

            if (sendRequest(req, ref response))
            {
                // The contents reply is read for Folders, Models and Path. A null deserialization
                // counts as an error for this folder.
                JObject o = JsonConvert.DeserializeObject<JObject>(response.Content);

                if (o != null)
                {
                    JArray fa = (JArray)o["Folders"];
                    foreach (JObject folderObj in fa)
                    {
                        // A folder with no HasContent token is still visited, because
                        // lookupJSONValueBool returns true for a missing token. Only an explicit
                        // false skips the folder.
                        bool HasContent = lookupJSONValueBool(folderObj, "HasContent", false);
                        if (!HasContent)
                            continue;

                        string folderName = lookupJSONValue(folderObj, "Name");

                        // Appending '|' keeps the child path in the service's form. A failed
                        // subfolder marks this call as failed, but the loop goes on, so other
                        // subfolders and this folder's models are still processed.
                        if (!getAllDocumentsInProject(_url, modelsMatched, mainFolder, folder + "|" + folderName, projData, changes))
                            hasError = true;
                    }


                    JArray ma = (JArray)o["Models"];
                    string curPath = o["Path"].ToString();

                    foreach (JObject modelObj in ma)
                    {
                        string modelName = modelObj["Name"].ToString();
                        // fileCnt is logged before it is incremented, so the count starts at 0 and
                        // the last model shows as n-1 of n.
                        _log.Debug(string.Format("Examining file {0}/{1} - {2}", fileCnt++, ma.Count, modelName));

                        string modelPath = modelName;
                        // The path relative to the project root, used for the filter and for the
                        // fallback match when details fail. modelPath itself is later overwritten
                        // with the Path from modelInfo.
                        string relativePath = formatModelPathNoMain(mainFolder, folder, modelPath);

                        if (!projData.PassesFilter(relativePath))
                        {
                            _log.Debug("Model name did not pass filter: " + modelName);
                            continue;
                        }


                        DateTime? lastModifiedDate = null;
                        string modelGuid = string.Empty;
                        string lastModifiedUser = string.Empty;
                        int modelVerison = 0;
                        int modelSize = 0;

                        // Any backslashes in this path are turned into '|' by getModelDetails and
                        // getModelLastVersion before sending.
                        string modFilePath = Path.Combine(curPath, modelName);
                        getModelDetails(modFilePath, ref modelGuid, ref lastModifiedDate, ref lastModifiedUser, ref modelPath, ref modelSize);

                        // An empty GUID means the details request failed or lacked ModelGUID. The
                        // model is skipped, but a stored file with the same relative path,
                        // compared case-insensitively, is still marked as seen so Crawl does not
                        // report it removed.
                        if (string.IsNullOrEmpty(modelGuid))
                        {
                            _log.Warn("Unable to get model details for " + modelName + ", skipping it in this scan.");
                            FileDetails known = projData.Files.FirstOrDefault(m => m.RelativePath != null && m.RelativePath.ToUpper() == relativePath.ToUpper());
                            if (known != null)
                                modelsMatched.Add(known.Id);
                            continue;
                        }

                        IList<ModelHistory> hist = new List<ModelHistory>();
                        // hist receives the history entries dated on or after LastScan.
                        // modelVerison becomes the VersionNumber of the last history item, or
                        // stays 0 when no history is read.
                        getModelLastVersion(modFilePath, ref modelVerison, projData.LastScan, hist);


                        // Stored files are matched by the server's model GUID, not by path. A
                        // moved or renamed model is therefore reported as modified with the File
                        // flag instead of as added plus removed.
                        FileDetails fd = projData.Files.FirstOrDefault(m => m.ExternalId == modelGuid);

                        if (fd == null)
                        {
                            _log.Info("Detected new Revit Server model " + modelName + " in Dalrafen project: " + projData.ProjectName);

                            if (changes.addedFiles == null)
                                changes.addedFiles = new List<FileDetails>();

                            // Both added and modified entries take RelativePath from the server's
                            // Path with the root stripped by formatModelPath, not from
                            // relativePath above.
                            FileDetails nd = new FileDetails() { LastModifiedBy = lastModifiedUser,
                                RevitVersion = projData.RevitVersion,
                                RelativePath = formatModelPath(mainFolder, modelPath.Replace('\\', '/')),
                                VersionNumber = modelVerison,
                                LastModifiedDateTime = lastModifiedDate,
                                ExternalId = modelGuid,
                                Size = modelSize };

                            changes.addedFiles.Add(nd);

                            newFiles++;
                        }
                        else
                        {
                            modelsMatched.Add(fd.Id);

                            // Each difference sets one ModifiedType bit, e.g. a newer date plus a
                            // different size gives ModifiedDate | Size. Any bit makes this a
                            // modified entry.
                            int modflags = 0;

                            if (fd.RevitVersion != projData.RevitVersion)
                                modflags |= (int) ProjectChanges.ModifiedType.RevitVersion;

                            // This is a lifted comparison of nullable dates: if either side is
                            // null the test is false, so a missing date never sets ModifiedDate.
                            if( fd.LastModifiedDateTime < lastModifiedDate )
                                modflags |= (int) ProjectChanges.ModifiedType.ModifiedDate;

                            if (fd.LastModifiedBy != lastModifiedUser)
                                modflags |= (int) ProjectChanges.ModifiedType.ModifiedUser;

                            if (fd.VersionNumber != modelVerison)
                                modflags |= (int) ProjectChanges.ModifiedType.Version;

                            if (fd.Size != modelSize)
                                modflags |= (int) ProjectChanges.ModifiedType.Size;

                            // Rename detection compares the stored path with the filter path,
                            // ignoring case.
                            if (fd.RelativePath.ToUpper() != relativePath.ToUpper())
                            {
                                _log.Info("Detected Revit Server model Renamed in project: " + projData.ProjectName + " Old: " + fd.RelativePath + " New: " + modFilePath);
                                modflags |= (int)ProjectChanges.ModifiedType.File;
                            }


                            if ( modflags > 0)
                            {
                                _log.Info("Detected modified model: " + modelName);

                                if (changes.modifiedFiles == null)
                                    changes.modifiedFiles = new Dictionary<FileDetails, ProjectChanges.ModifiedType>();


                                // The dictionary key is a new FileDetails built from the server
                                // values, and fd itself is left unchanged.
                                FileDetails nd = new FileDetails() { LastModifiedBy = lastModifiedUser,
                                    RevitVersion = projData.RevitVersion,
                                    RelativePath = formatModelPath(mainFolder, modelPath.Replace('\\', '/')),
                                    VersionNumber = modelVerison,
                                    LastModifiedDateTime = lastModifiedDate,
                                    ExternalId = modelGuid,
                                    Size = modelSize
                                };


                                changes.modifiedFiles.Add(nd, (ProjectChanges.ModifiedType)modflags);

                                modFiles++;

                                // History is attached only to modified models and only when
                                // CollectUserChangeHistory is on, so new models get none.
                                if (_collectUserChangeHistory && hist != null)
                                {
                                    if (changes.userModificationHistory == null)
                                        changes.userModificationHistory = new Dictionary<FileDetails, IList<ModelHistory>>();

                                    changes.userModificationHistory.Add(nd, hist);
                                }
                            }
                        }

                        if( newFiles > 0 || modFiles > 0)
                        {
                            _log.Info(string.Format("Folder {0} change summary: {1} added files and {2} modified files.", folder, newFiles, modFiles));
                        }
                    }
                }
                else
                    hasError = true;
            }
            else
                hasError = true;

            return !hasError;
        }



        /// <summary>
        /// Removes the first occurrence of mainFolder from folder, turns '|' and '\' into '/',
        /// drops leading slashes and appends the model name. E.g. mainFolder "Projects/Tower",
        /// folder "Projects/Tower|Level1" and model "A.rvt" give "Level1/A.rvt". If mainFolder is
        /// not found, folder is used as is, keeping its '|' separators.
        /// </summary>
        private string formatModelPathNoMain(string mainFolder, string folder, string modPath)
        {
            // find the main folder in path
            int locMain = folder.IndexOf(mainFolder);

            string folderNoMain = locMain < 0 ? folder : folder.Remove(locMain, mainFolder.Length).Replace('|', '/').Replace('\\', '/').TrimStart('/');

            return Path.Combine(folderNoMain, modPath).Replace('\\', '/');
        }

        /// <summary>
        /// Strips the first occurrence of the root folder from the server path, searching with the
        /// root's leading slashes trimmed, then trims leading slashes. E.g. root "Projects/Tower"
        /// and path "Projects/Tower/Level1/A.rvt" give "Level1/A.rvt". A path without the root
        /// comes back unchanged.
        /// </summary>
        private string formatModelPath(string relativePath, string modPath)
        {
            // find the main folder in path
            string main = relativePath.TrimStart('/');

            int loc = modPath.IndexOf(main);
            if (loc >= 0)
                return modPath.Remove(loc, relativePath.Length).TrimStart('/');

            return modPath;
        }

        /// <summary>
        /// Errors are logged, not thrown. The values are assigned in order, so a failure partway
        /// through keeps the values already set and leaves the rest as the caller passed them. A
        /// missing or unparsable date leaves lastModifiedDate null. A ModelSize that does not parse
        /// sets modelSize to 0.
        /// </summary>
        private void getModelDetails(string relativePath, ref string modelId, ref DateTime? lastModifiedDate, ref string lastModifiedUser, ref string modelPath, ref int modelSize)
        {
            try
            {
                // e.g. .../AdminRESTService.svc/Folder|SubFolder|project.rvt/modelInfo

                string req = string.Format("{0}/modelInfo", relativePath.Replace('\\', '|'));

                IRestResponse response = null;

                // A failed request leaves every ref argument as passed in, so the caller's empty
                // modelId tells it the lookup failed.
                if (sendRequest(req, ref response))
                {
                    JObject o = JsonConvert.DeserializeObject<JObject>(response.Content);

                    if (o != null)
                    {
                        lastModifiedUser = lookupJSONValue(o, "LastModifiedBy", false);
                        DateTime parsedDate;
                        if (DateTime.TryParse(lookupJSONValue(o, "DateModified", false), out parsedDate))
                            lastModifiedDate = parsedDate;
                        modelId = lookupJSONValue(o, "ModelGUID", false);
                        // Path is looked up as required: if it is missing, this logs at Error
                        // level and yields an empty string, while the optional fields log at
                        // Debug.
                        modelPath = lookupJSONValue(o, "Path");

                        string size = lookupJSONValue(o, "ModelSize", false);

                        if (!string.IsNullOrEmpty(size))
                            int.TryParse(size, out modelSize);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Warn("Unable to get model details for: " + relativePath, e);
            }
        }

        /// <summary>
        /// Walks the Items array from its last element backwards, adding entries dated on or after
        /// lastScan. It sets lastVersion from that last element's VersionNumber. The walk stops at
        /// the first entry older than lastScan, so it takes Items to be ordered oldest first.
        /// </summary>
        private void getModelLastVersion(string relativePath, ref int lastVersion, DateTime lastScan, IList<ModelHistory> modelChangeHistory)
        {
            // e.g. .../AdminRESTService.svc/Folder|SubFolder|project.rvt/history
            try
            {
                _log.Info("Getting model changes in model : " + relativePath + " since last scan on " + lastScan.ToShortDateString());
                string req = string.Format("{0}/history", relativePath.Replace('\\', '|'));

                IRestResponse response = null;

                if (sendRequest(req, ref response))
                {
                    JObject o = JsonConvert.DeserializeObject<JObject>(response.Content);

                    if (o != null)
                    {
                        JArray ma = (JArray)o["Items"];
                        // ma.Last is null for an empty array, which ends the loop at once and
                        // leaves lastVersion unchanged. A missing Items token throws here and
                        // lands in the catch below.
                        JObject obj = (JObject)ma.Last;
                        JObject firstObj = obj;

                        while (obj != null)
                        {
                            string verStr = lookupJSONValue(obj, "VersionNumber", false);
                            string user = lookupJSONValue(obj, "User", false);
                            string dateStr = lookupJSONValue(obj, "Date", false);
                            string comment = lookupJSONValue(obj, "Comment",false);

                            DateTime date = DateTime.MinValue;
                            // An entry with an unreadable date is skipped before the lastScan
                            // test, so the walk carries on to earlier entries.
                            if (!DateTime.TryParse(dateStr, out date))
                            {
                                _log.WarnFormat("Unable to get datetime for model {0} at version {1} modified by user {2}!", Path.GetFileName(relativePath), verStr, user);
                                obj = (JObject)obj.Previous;
                                continue;
                            }

                            if (date < lastScan)
                                break;

                            // Entries with no user are skipped but do not stop the walk.
                            if (string.IsNullOrEmpty(user))
                            {
                                _log.WarnFormat("Unable to get user for model {0} at version {1}!", Path.GetFileName(relativePath), verStr);
                                obj = (JObject)obj.Previous;
                                continue;
                            }


                            modelChangeHistory.Add(new ModelHistory(user, date, comment, verStr));


                            obj = (JObject)obj.Previous;
                        }

                        if (firstObj != null)
                        {
                            // Read from the last array element even when that entry was skipped
                            // above. A missing VersionNumber gives -1.
                            lastVersion = this.lookupJSONValueNum(firstObj, "VersionNumber", false);
                        }
                    }
                }
            }
            catch
            {
                modelChangeHistory = null;
            }

            _log.Info("Found " + (modelChangeHistory == null ? 0 : modelChangeHistory.Count).ToString() + " model changes in model : " + relativePath + " since last scan on " + lastScan.ToShortDateString());
        }

        // lookup token and check for null
        private int lookupJSONValueNum(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            // Select a nested property using a single property name
            JToken token = obj.SelectToken(tokenPath, false);

            if (token == null)
            {
                if( errorIfNotFound )
                    _log.Error("Did not find expected JSON Token when looking for: " + tokenPath + " JSON: " + obj.ToString());
                else
                    _log.Debug("Did not find expected JSON Token when looking for: " + tokenPath);

                return -1;
            }


            return (int)token;
        }

        // lookup token and check for null
        private bool lookupJSONValueBool(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            // Select a nested property using a single property name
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

        // lookup token and check for null
        private string lookupJSONValue(JObject obj, string tokenPath, bool errorIfNotFound = true)
        {
            // Select a nested property using a single property name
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
        /// Asks for serverProperties and succeeds only on HTTP 200. The type test passes for any
        /// non-null response. It needs _url to have been set by Crawl.
        /// </summary>
        private bool testConnection()
        {
            IRestResponse response = null;

            if (sendRequest("serverProperties", ref response))
                if (response is IRestResponse)
                    return true;

            return false;
        }

        /// <summary>
        /// Builds a multi-line log message with the response URI, status and content. Error message
        /// and exception lines are added only when present.
        /// </summary>
        internal string FormatRespShort(string msg, IRestResponse response)
        {
            string ret = string.Format("{0} {1}     Response: {2} {1}     Status: {3} {1}     Content: {4}",
                                            msg,
                                            Environment.NewLine,
                                            response.ResponseUri,
                                            response.StatusCode,
                                            response.Content);

            if (!string.IsNullOrEmpty(response.ErrorMessage))
                ret += string.Format("{0}     Error Message: {1}", Environment.NewLine, response.ErrorMessage);

            if (response.ErrorException != null)
                ret += string.Format("{0}     Error Exception: {1}", Environment.NewLine, response.ErrorException.ToString());

            return ret;
        }
    }   // end of class
}   // end of namespace
