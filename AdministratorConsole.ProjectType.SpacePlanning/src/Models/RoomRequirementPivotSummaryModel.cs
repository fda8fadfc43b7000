using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomRequirementPivotSummaryModel : DefaultRoomRequirementPivotSummaryModel
    {
        /// <summary>
        /// This property has no JsonIgnore, unlike the other models, so the raw string is
        /// serialized alongside CustomParameters.
        /// </summary>
        public string RawCustomParameters { get; set; } //Hack because Dapper will not do this correctly
        public Dictionary<string, RoomRequirementPivotSummaryParameterModel> CustomParameters { get; set; }
    }
}
