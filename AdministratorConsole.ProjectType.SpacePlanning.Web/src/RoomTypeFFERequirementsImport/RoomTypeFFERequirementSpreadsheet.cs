namespace AdministratorConsole.ProjectType.SpacePlanning.Web.RoomTypeFFERequirementsImport
{
    /// <summary>
    /// Details of an uploaded room type FFE requirements spreadsheet: the name the user gave it, and the
    /// name, path, size and type of the stored copy.
    /// </summary>
    public class RoomTypeFFERequirementSpreadsheet
    {
        public string OriginalFileName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileSize { get; set; }
        public string FileType { get; set; }
    }
}
