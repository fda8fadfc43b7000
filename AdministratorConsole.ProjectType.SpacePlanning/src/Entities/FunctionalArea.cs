/*
 * Entity for SpaceProgramFunctionalArea rows, marked IImport, belonging to one project through
 * ProjectId and carrying an IsActive flag.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramFunctionalArea")]
    public class FunctionalArea : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        public int ProjectId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
