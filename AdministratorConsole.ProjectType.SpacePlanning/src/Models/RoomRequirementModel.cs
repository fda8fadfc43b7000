/*
 * Read model of a room requirement that adds ExternalId, ReqId and creation data to the shared
 * base.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomRequirementModel : DefaultRoomRequirementModel
    {
        public string ExternalId { get; set; }
        public int ReqId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        [JsonIgnore]
        public string RawCustomParameters { get; set; } // Hack, but needed.
        /// <summary>
        /// Hides the base CustomParameters list with a differently typed list. A reference typed as
        /// the base class sees the base list, which holds a separate value.
        /// </summary>
        public List<RoomRequirementParameterModel> CustomParameters { get; set; }
    }
}
