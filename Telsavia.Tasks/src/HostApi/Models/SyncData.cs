using System.Web;
using Newtonsoft.Json;

namespace Telsavia.Tasks.HostApi.Models
{
    /// <summary>
    /// Wire shape of a sync payload. The projects array is read from the "projects" key.
    /// </summary>
    [JsonObject("syncData")]
    public class SyncData
    {
        [JsonProperty("projects")]
        public ChangedProjects[] Project { get; set; }
    }

    [JsonObject("nameValuePairs")]
    public class ChangedProjects
    {
        /// <summary>
        /// get/set the project the relates to the changed/new custom field value
        /// </summary>
        [JsonProperty("projectId")]
        public string ProjectId { get; set; }
        /// <summary>
        /// The time the submittion to the WS was made
        /// </summary>
        [JsonProperty("sync_LastUpdated")]
        public string LastUpdated { get; set; }

    }

}
