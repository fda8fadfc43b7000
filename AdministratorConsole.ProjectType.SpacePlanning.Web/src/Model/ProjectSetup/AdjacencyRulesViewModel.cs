/*
 * Gathers the lists an adjacency rules screen needs: departments, room types and existing rules,
 * plus the allowed adjacency types and requirement types as plain strings.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class AdjacencyRulesViewModel
    {
        public IEnumerable<Department> Departments { get; set; }
        public IEnumerable<AdjacencyRule> AdjacencyRules { get; set; }
        public IEnumerable<string> AdjacencyTypes { get; set; }
        public IEnumerable<string> AdjacencyRequirementTypes { get; set; }
        public IEnumerable<RoomType> RoomTypes { get; set; }
    }
}
