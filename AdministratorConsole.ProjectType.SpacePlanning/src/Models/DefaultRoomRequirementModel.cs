using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// Default Room Requirement Model should contain all properties shared across 
    /// RoomRequirementModel, CreateRoomRequirementModel, and UpdateRoomRequirementModel.
    /// </summary>
    public class DefaultRoomRequirementModel
    {
        /// <summary>
        /// Id and the audit fields are hidden from JSON, so clients cannot set them through
        /// requests.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        [JsonIgnore]
        public string CreatedBy { get; set; }
        [JsonIgnore]
        public string UpdatedBy { get; set; }
        public int NoRooms { get; set; }
        public decimal Area { get; set; }
        /// <summary>
        /// Only RoomTypeId is validated. ScenarioId, LevelId, FunctionalAreaId and DepartmentId may
        /// all be null.
        /// </summary>
        [Required(ErrorMessage = "Room Type is required")]
        public string RoomTypeId { get; set; }
        /// <summary>
        /// The actual Scenario external id this requirement is associated with
        /// </summary> 
        public string ScenarioId { get; set; }
        public string LevelId { get; set; }
        public string FunctionalAreaId { get; set; }
        public string DepartmentId { get; set; }        
        /// <summary>
        /// RoomRequirementModel hides this list with a different element type.
        /// </summary>
        public List<RequirementParameterModel> CustomParameters { get; set; }

    }
}
