namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// Row type for SpaceProgramParameterCategory: what a parameter belongs to (its Element).
    /// </summary>
    [Dapper.Contrib.Extensions.Table("SpaceProgramParameterCategory")]
    public class ParameterCategory : BaseEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The Ids of the SpaceProgramParameterCategory rows.
    /// </summary>
    public enum ParametersCategory
    {
        RoomType = 1,
        Requirement = 2,
        Program = 3
    }
}
