namespace AdministratorConsole.Models.ProjectController
{
    /// <summary>
    /// The folder being browsed: the browse location it is under and its path.
    /// </summary>
    public class BrowseFolderLocation
    {
        public int BrowseLocationId { get; set; }
        public string Path { get; set; }
    }
}
