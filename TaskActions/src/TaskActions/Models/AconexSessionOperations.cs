/*
 * JSON shapes for an upload-session service, mapped by Newtonsoft.Json through explicit property
 * names. UploadUrlRequest and UploadUrlResponse describe requesting an upload URL for one file.
 * SessionFile, Session and their list wrappers describe what the service reports back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TaskActions.Models
{
    //
    // Start upload session operation
    //
    class UploadUrlRequest
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Source")]
        public string Source { get; set; }

        /// <summary>
        /// Size is an int, so a file larger than int.MaxValue bytes cannot be represented here.
        /// </summary>
        [JsonProperty("Size")]
        public int Size { get; set; }
        [JsonProperty("CRC")]
        public string CRC { get; set; }

    }
    class UploadUrlResponse
    {
        /// <summary>
        /// Maps the "$id" key. It is separate from the "Id" key below, and the two C# properties
        /// differ only in letter case.
        /// </summary>
        [JsonProperty("$id")]
        public string id { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("UploadUrl")]
        public string UploadUrl { get; set; }

        [JsonProperty("UploadContentType")]
        public string UploadContentType { get; set; }

    }
    public class SessionFile
    {
        [JsonProperty("$id")]
        public string id { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Source")]
        public string Source { get; set; }

        [JsonProperty("Size")]
        public int Size { get; set; }

        [JsonProperty("CRC")]
        public string CRC { get; set; }

        [JsonProperty("Created")]
        public DateTime Created { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }
    }
    public class SessionFilesGetResponse
    {
        [JsonProperty("$id")]
        public string id { get; set; }

        [JsonProperty("Files")]
        public List<SessionFile> Files { get; set; }

        [JsonProperty("TotalCount")]
        public int TotalCount { get; set; }
    }
    public class SessionGetResponse
    {
        [JsonProperty("$id")]
        public string id { get; set; }

        [JsonProperty("Sessions")]
        public List<Session> Sessions { get; set; }

        [JsonProperty("TotalCount")]
        public int TotalCount { get; set; }
    }
    public class Session
    {
        [JsonProperty("$id")]
        public string id { get; set; }

        /// <summary>
        /// Unlike SessionFile.Id, a session's Id is a string.
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Restricted")]
        public bool Restricted { get; set; }

        /// <summary>
        /// Json.NET converts the date values in the response into DateTime.
        /// </summary>
        [JsonProperty("ExpirationDate")]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty("Version")]
        public int Version { get; set; }

        [JsonProperty("Created")]
        public DateTime Created { get; set; }

        [JsonProperty("InviteUrl")]
        public string InviteUrl { get; set; }

        [JsonProperty("OwnerEmail")]
        public string OwnerEmail { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }
    }
}
