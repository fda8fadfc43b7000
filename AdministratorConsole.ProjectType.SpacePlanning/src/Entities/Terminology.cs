/*
 * Entity of four strings named FunctionalArea, Department, SubDepartment and Level, plus the
 * inherited Id. It has no Table attribute.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class Terminology : BaseEntity
    {
        public string FunctionalArea { get; set; }
        public string Department { get; set; }
        public string SubDepartment { get; set; }
        public string Level { get; set; }
    }
}
