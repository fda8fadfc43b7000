namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramDepartmentCode, the server-wide department code list.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramDepartmentCode")]
    public class DepartmentCode : TypeCode
    {
    }
}
