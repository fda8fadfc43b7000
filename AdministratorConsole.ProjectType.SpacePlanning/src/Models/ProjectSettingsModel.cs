/*
 * Project-level settings: a unit system from ProjectSettingsUnitsEnum, enforcement and one-to-one
 * flags, and the FFE catalog id as a string.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Enums;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class ProjectSettingsModel
    {
        public ProjectSettingsUnitsEnum Units { get; set; }
        public bool HasRoomTypeEnforcement { get; set; }
        public bool HasCoordinatorOnlyEnforcement { get; set; }
        public string FFECatalogId { get; set; }
        public bool IsRoomRequirementOneToOne { get; set; }
    }
}
