/*
 * A JSON-shaped webhook record with lowercase, nullable string fields and a nested Scope, so any
 * member may be null after deserialization.
 */
using System.Text.Json.Serialization;

namespace IntegrationEventContracts
{
    public class Hook
    {
        public string? system { get; set; }
        /// <summary>
        /// The JSON name event is a C# keyword, so the property is called _event and mapped back by
        /// this attribute.
        /// </summary>
        [JsonPropertyName("event")]
        public string? _event { get; set; }
        public string? hookId { get; set; }
        public string? tenant { get; set; }
        public string? callbackUrl { get; set; }
        public string? createdBy { get; set; }
        public string? createdDate { get; set; }
        public string? creatorType { get; set; }
        public string? filter { get; set; }
        public Scope? scope { get; set; }
        public string? urn { get; set; }
        public string? status { get; set; }
        public string? __self__ { get; set; }
    }
}
