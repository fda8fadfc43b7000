namespace AdministratorConsole.ProjectType.SpacePlanning.Web.ParametersImport
{
    /// <summary>
    /// Stores the file upload data.
    /// </summary>
    public class ParametersSpreadsheet
    {
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string FileSize { get; set; }

        public string FileType { get; set; }
    }
}
