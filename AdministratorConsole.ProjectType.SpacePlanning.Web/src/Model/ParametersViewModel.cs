/*
 * Carries one project's parameter entities to a view and identifies the project by both its
 * integer ProjectId and its ProjectExternalId string.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model
{
    public class ParametersViewModel
    {
        public int ProjectId { get; set; }
        public string ProjectExternalId { get; set; }
        public IEnumerable<Parameter> Parameters { get; set; }
    }
}
