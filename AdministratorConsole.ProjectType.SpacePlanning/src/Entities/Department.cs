/*
 * Entity for SpaceProgramDepartment rows, marked IImport and tied to a project by ProjectId.
 * Departments nest through ParentId, which is null for a department with no parent, and
 * ParentExternalId holds the parent's ExternalId beside it.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramDepartment")]
    public class Department : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        public int ProjectId { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string DepartmentCode { get; set; }
        public decimal TargetArea { get; set; }
        public bool IsTargetArea { get; set; }
        public bool IsActive { get; set; }
        public int? ParentId { get; set; }
        public string DepartmentNumber { get; set; }
        public string FullDepartmentNumber { get; set; }
        public string ParentExternalId { get; set; }
    }
}
