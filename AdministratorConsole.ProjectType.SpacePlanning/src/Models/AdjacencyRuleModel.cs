/*
 * Adjacency rule between two room types within a department, with the adjacency and requirement
 * kinds as strings and a decimal Distance.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class AdjacencyRuleModel
    {
        public string ExternalId { get; set; }
        public string DepartmentId { get; set; }
        public string RoomType1 { get; set; }
        public string RoomType2 { get; set; }
        public string AdjacencyType { get; set; }
        public string RequirementType { get; set; }
        public decimal Distance { get; set; }
    }
}
