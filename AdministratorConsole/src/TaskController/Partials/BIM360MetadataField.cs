namespace AdministratorConsole.Models.TaskController.Partials
{
    /// <summary>
    /// One metadata field of a BIM 360 project that a web trigger filter can test.
    /// </summary>
    public class BIM360MetadataField
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
