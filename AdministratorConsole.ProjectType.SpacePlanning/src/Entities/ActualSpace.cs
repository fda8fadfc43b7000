/*
 * Entity for rows of the SpaceProgramActualSpace table, named through Dapper.Contrib's Table
 * attribute. LevelId is its only nullable id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramActualSpace")]
    public class ActualSpace : BaseEntity
    {
        public string ExternalId { get; set; }
        public string CADIdentifier { get; set; }
        public string CADType { get; set; }
        public decimal ActualArea { get; set; }
        public int RequirementId { get; set; }
        public int? LevelId { get; set; }
        public int ModelRefId { get; set; }
        public string UniqueId { get; set; }

        /// <summary>
        /// The four audit members carry JsonIgnore, so Json.NET neither writes them out nor reads
        /// them from incoming JSON.
        /// </summary>
        [JsonIgnore]
        public string CreatedBy { get; set; }

        [JsonIgnore]
        public DateTime? CreatedDate { get; set; }

        [JsonIgnore]
        public string ModifiedBy { get; set; }

        [JsonIgnore]
        public DateTime? ModifiedDate { get; set; }
    }
}
