/*
 * Create input for a room requirement that adds creation and update timestamps to the shared base.
 * Both are [JsonIgnore], so JSON clients cannot set them.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Newtonsoft.Json;
using System;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// NoRooms, Area, CustomParameters are the editable properties. 
    /// </summary>
    public class CreateRoomRequirementModel : DefaultRoomRequirementModel
    {
        [JsonIgnore]
        public DateTime CreatedDate { get; set; }
        [JsonIgnore]
        public DateTime UpdatedDate { get; set; }
    }
}
