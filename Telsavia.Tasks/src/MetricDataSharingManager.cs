/*
 * Sends performance records that have a model and were created after the last publish time to an
 * external metrics endpoint, in batches. Project identifiers and model paths are replaced by
 * HashToReadableSHA256 output, with this server's SystemGuid setting as the second argument.
 * Initialize must run first: it stores the connection string and API URL and loads the last
 * publish time from the registry. ShareMetricData pages through the records 100 at a time and
 * hands each page to SendBatch, which groups it by model and POSTs it as JSON. At the end,
 * ShareMetricData writes the new publish time back to the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.Win32;
using RestSharp;
using Dalrafen.Tasks.Helpers;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using System.Reflection;

namespace Telsavia.Tasks
{
    public class MetricDataSharingManager
    {
        /// <summary>
        /// All state is static, so one configuration and one publish clock serve the whole process.
        /// </summary>
        private static string _connectionString;
        private static string _apiUrl;
        /// <summary>
        /// Holds the SQL minimum date until Initialize replaces it with the registry value.
        /// </summary>
        private static DateTime _lastPublishTime = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Initialize(string connectionString, string apiUrl)
        {
            _connectionString = connectionString;
            // Loaded from the registry only here; after this, ShareMetricData keeps the value in
            // memory and only writes it back.
            _lastPublishTime = GetLastPublishDate();
            _apiUrl = apiUrl;
        }

        public static bool ShareMetricData()
        {
            // The old time filters this run's rows, and the new time, captured before any query,
            // becomes the cut-off for the next run. SendBatch only logs failures, so the time
            // advances and is saved even when a batch was rejected.
            DateTime previousDate = _lastPublishTime;
            _lastPublishTime = DateTime.Now;

            // Maps ProjectId to ExternalId for this call only, so each project is queried at most
            // once across all batches.
            Dictionary<int, string> projectIdDictionary = new Dictionary<int, string>();

            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connectionString))
            {
                // Get health server GUID to identify server in dashboard
                var serverId = "";
                // With no SystemGuid setting, serverId stays empty and is still sent as host and
                // used as the hash argument.
                var systemGuidSetting = context.SystemSettings.FirstOrDefault(s => s.Name == "SystemGuid");
                if (systemGuidSetting != null)
                {
                    serverId = systemGuidSetting.Value;
                }

                _log.Info("Sharing data for server: " + serverId);
                // Pages come from Skip/Take over the same filter. Example: with 250 matching rows
                // the loop sends 100, 100 and 50, then stops when the fourth query returns none.
                int batchSize = 100;
                int batchNumber = 0;
                var currentBatch = context.RevitPerformances
                    .Where(rp => rp.ModelId != null && rp.Created > previousDate)
                    .Skip(batchNumber * batchSize)
                    .Take(batchSize)
                    .ToList();

                while (currentBatch.Count > 0)
                {
                    SendBatch(context, serverId, currentBatch, projectIdDictionary);
                    batchNumber++;
                    currentBatch = context.RevitPerformances
                        .Where(rp => rp.ModelId != null && rp.Created > previousDate)
                        .Skip(batchNumber * batchSize)
                        .Take(batchSize)
                        .ToList();
                }

                // Reached only when every batch completed without an exception; if one throws,
                // this save is skipped, but the in-memory _lastPublishTime has already moved.
                SaveLastPublishDate(_lastPublishTime);

                // True whenever no exception escapes; failed sends do not change the result.
                return true;
            }
             
        }

        private static void SaveLastPublishDate(DateTime lastPublishTime)
        {
            // Opens or creates the key under HKLM. The time is stored in the current culture's
            // default string format and read back by GetLastPublishDate with TryParse.
            RegistryKey thisKey = Registry.LocalMachine.CreateSubKey("Software\\VelbeDor\\Dalrafen");
            thisKey.SetValue("lastDateOfMetricDataShare", lastPublishTime.ToString());
        }

        /// <summary>
        /// With no key, the result is 24 hours ago. If the value is missing, the default string is
        /// parsed back, losing sub-second precision. An unparsable value also gives 24 hours
        /// ago.
        /// </summary>
        private static DateTime GetLastPublishDate()
        {
            // OpenSubKey returns null when the key is absent.
            RegistryKey thisKey = Registry.LocalMachine.OpenSubKey("Software\\VelbeDor\\Dalrafen");
            DateTime defaultDate = DateTime.Now.AddDays(-1);
            if (thisKey != null)
            {

                DateTime storedDate;
                // A stored value that is not a string becomes null through "as string", so
                // TryParse fails and the default is returned.
                if (DateTime.TryParse(thisKey.GetValue("lastDateOfMetricDataShare", defaultDate.ToString()) as string, out storedDate))
                {
                    return storedDate;
                }
            }
            
            return defaultDate;
        }

        private static void SendBatch(TaskDataClassesDataContext context, string serverId, List<RevitPerformance> recentRevitPerformances, Dictionary<int, string> projectIdDictionary)
        {
            _log.Info(string.Format("Sending batch of {0} RevitPerformance(s)", recentRevitPerformances.Count));

            // Each model group becomes one item; the project and the model path are taken from the
            // group's first record.
            string data = JsonConvert.SerializeObject(new SharedMetricDataModel()
            {
                host = serverId,
                items = recentRevitPerformances
                        .GroupBy(rp => rp.ModelId)
                        .Select(group =>
                        {
                            // Only the first record's ProjectId is used for the whole model group;
                            // a null ProjectId leaves externalId empty, and the empty string is
                            // still hashed.
                            int? projectId = group.Select(g => g.ProjectId).FirstOrDefault();
                            string externalId = "";
                            if (projectId.HasValue)
                            {
                                // On a cache miss, GetProjectExternalId queries the project and
                                // also fills the cache.
                                externalId = projectIdDictionary.ContainsKey(projectId.Value) ?
                                    projectIdDictionary[projectId.Value] : GetProjectExternalId(context, projectIdDictionary, projectId.Value);
                            }

                            return new SharedMetricItem()
                            {
                                projectId = EncryptionHelper.HashToReadableSHA256(externalId, serverId),
                                modelPath = EncryptionHelper.HashToReadableSHA256(group.FirstOrDefault().ModelPath, serverId),
                                tags = context.ModelModelTags.Where(m => m.ModelId == group.Key.Value).Select(m => m.ModelTag.InternalName).ToList(),
                                modelPerformances = group.Select(rp => new RevitModelPerformance
                                {
                                    createdDate = rp.Created,
                                    duration = rp.Duration,
                                    operation = rp.Operation,
                                    revitVersion = rp.RevitVersion,
                                    metric = rp.Metric,
                                }).ToList()
                            };
                        }).ToList()
            });

            // The client has no base URL, so _apiUrl must be an absolute URL.
            var client = new RestClient();
            var request = new RestRequest(_apiUrl, method: Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(data);
            var response = client.Execute(request);

            // Only 200 counts as success. Any failure is logged together with the full JSON
            // payload, and the batch is not retried.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                _log.Info("Batch sent successfully");
            }
            else
            {
                _log.Info("Error when sending batch message: " + response.ErrorMessage + ". Request: " + _apiUrl + ", " + data);
                if (response.ErrorException != null)
                {
                    _log.Error(string.Format("Unable to send batch. Error Exception: {0} Status: {1}", response.ErrorException, response.StatusCode));
                }
                else
                {
                    _log.Error(string.Format("Unable to send batch. Status: {0}", response.StatusCode));
                }
            }

        }

        private static string GetProjectExternalId(TaskDataClassesDataContext context, Dictionary<int, string> projectIdDictionary, int value)
        {
            // A missing project and an empty ExternalId both map to an empty string, and that
            // empty value is cached too.
            string externalId = context.Projects.FirstOrDefault(p => p.Id == value)?.ExternalId;
            if (String.IsNullOrEmpty(externalId))
            {
                externalId = "";
            }
            // Add throws on a duplicate key; the only caller checks ContainsKey before calling.
            projectIdDictionary.Add(value, externalId);
            return externalId;
        }
    }

    /// <summary>
    /// Shapes the JSON payload; JSON.NET writes the lowercase property names exactly as declared.
    /// </summary>
    [Serializable]
    public class SharedMetricDataModel
    { 
        public string version { get; set; }
        public string host { get; set; }
        public List<SharedMetricItem> items { get; set; }

        public SharedMetricDataModel()
        {
            // Every payload carries this fixed version string.
            version = "0.0.1";
            items = new List<SharedMetricItem>();
        }
    }

    [Serializable]
    public class SharedMetricItem
    {
        public string projectId { get; set; }
        public string modelPath { get; set; }
        public List<string> tags { get; set; }
        public List<RevitModelPerformance> modelPerformances { get; set; }

        public SharedMetricItem()
        {
            tags = new List<string>();
            modelPerformances = new List<RevitModelPerformance>();
        }
    }

    [Serializable]
    public class RevitModelPerformance
    {
        /// <summary>
        /// Private, so JSON.NET leaves it out of the payload by default.
        /// </summary>
        long modelSize { get; set; }
        public double duration { get; set; }
        public string revitVersion { get; set; }
        public string operation { get; set; }
        public DateTime createdDate { get; set; }
        public double? metric { get; set; }
    }
}
