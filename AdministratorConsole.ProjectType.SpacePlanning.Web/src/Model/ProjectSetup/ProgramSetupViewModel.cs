/*
 * Program setup settings in two shapes that share DefaultSetupViewModel's fields: units, selected
 * FFE catalog, room type area enforcement, coordinator-only access and one-to-one room
 * requirements. ProgramSetupViewModel adds the list of catalogs to choose from.
 * PostProgramSetupViewModel adds an ExternalId string.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Repository;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class ProgramSetupViewModel:DefaultSetupViewModel
    {
        public IEnumerable<FFECatalogViewModel> Catalog { get; set; }
    }

    public class PostProgramSetupViewModel : DefaultSetupViewModel
    {
        public string ExternalId { get; set; }
    }

    public class DefaultSetupViewModel
    {
        public string Units { get; set; }
        public string FFECatalog { get; set; }
        public bool RoomTypeAreaEnforcement { get; set; }
        public bool OnlyCoordinatorsAllowed { get; set; }
        public bool IsRoomRequirementOneToOne { get; set; }
    }
}
