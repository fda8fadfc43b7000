/*
 * Update input for a room requirement that adds an ExternalId and a [JsonIgnore] UpdatedDate,
 * which JSON input cannot set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// NoRooms, Area, CustomParameters are the editable properties. 
    /// </summary>
    public class UpdateRoomRequirementModel : DefaultRoomRequirementModel
    {
        public string ExternalId { get; set; }
        [JsonIgnore]
        public DateTime UpdatedDate { get; set; }
    }
}
