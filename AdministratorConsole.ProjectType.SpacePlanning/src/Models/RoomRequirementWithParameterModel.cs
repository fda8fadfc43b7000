using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// Room requirement model that includes a dictionary of room requirement parameters
    /// </summary>
    public class RoomRequirementWithParameterModel
    {
        /// <summary>
        /// Primary Key
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// External Key to ReqId 
        /// </summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// Ids here are integers, unlike the string external ids in DefaultRoomRequirementModel.
        /// ReqId may be null even when ExternalId is set.
        /// </summary>
        public int? ReqId { get; set; }
        /// <summary>
        /// RoomTypeId and NoRooms are non-nullable, so a missing database value reads as zero
        /// rather than null.
        /// </summary>
        public int RoomTypeId { get; set; }
        public int? ScenarioId { get; set; }
        public int NoRooms { get; set; }
        public int? LevelId { get; set; }
        public decimal Area { get; set; }
        public int? FunctionalAreaId { get; set; }
        public int? DepartmentId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// The name of the room requirement. For most roomtype, that will be the category
        /// but for generic, it will be the abbreviated description.
        /// </summary>
        public string Name { get; set; }
 

        /// <summary> 
        /// Hack to get around issues with raw string deserialzation thanks to Dapper
        /// </summary> 
        [JsonIgnore]
        public string RawCustomParameters { get; set; }

        /// <summary> 
        /// The parameters
        /// </summary>
        public Dictionary<string, RoomRequirementParameterModel> CustomParameters { get; set; }

    }
}
