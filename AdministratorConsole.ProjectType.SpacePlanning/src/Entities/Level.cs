/*
 * Entity for SpaceProgramLevel rows, marked IImport and tied to a project by ProjectId. It carries
 * an integer Ordinal, two decimal area figures and a RevitLevel string.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramLevel")]
    public class Level : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        public int ProjectId { get; set; }
        public string Name { get; set; }
        public int Ordinal { get; set; }
        public decimal TotalArea { get; set; }
        public decimal NetSquareFeet { get; set; }
        public string RevitLevel { get; set; }
    }
}
