/*
 * Grid data for one room type's FFE requirements: the room type id as a string, its requirement
 * models, and the catalog items those requirements can reference.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.RoomTypeFFEItems
{
    public class FFERequirementsGridViewModel
    {
        public string RoomTypeId { get; set; }
        public IEnumerable<RoomTypeFFERequirementModel> FFERequirements { get; set; }
        public IEnumerable<FFECatalogItem> FFEItems { get; set; }
    }
}
