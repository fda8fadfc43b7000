/*
 * Carries a project's level entities to a view, along with the project's integer and external
 * identifiers.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class LevelsViewModel
    {
        public int ProjectId { get; set; }
        public string ProjectExternalId { get; set; }
        public IEnumerable<Level> Levels { get; set; }
    }
}
