namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    /// <summary>
    /// A parameter value as shown for a room type or a room requirement.
    /// </summary>
    public interface IParameterModel
    {
        string Name { get; set; }
        string Description { get; set; }
        string DataType { get; set; }
        string Value { get; set; }
        string ExternalId { get; set; }
    }
}
