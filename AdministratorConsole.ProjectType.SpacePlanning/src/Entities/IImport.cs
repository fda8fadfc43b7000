namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// A row the program spreadsheet import matches by ExternalId or Name; Id 0 means not yet stored.
    /// </summary>
    public interface IImport
    {
        int Id { get; set; }
        string ExternalId { get; set; }
        string Name { get; set; }
    }
}
