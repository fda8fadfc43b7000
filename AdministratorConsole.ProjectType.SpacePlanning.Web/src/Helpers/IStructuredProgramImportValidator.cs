namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    /// <summary>
    /// An interface to define a program import validator
    /// </summary>
    public interface IStructuredProgramImportValidator
    {
        /// <summary>
        /// Validate the spreadsheet
        /// </summary>
        string Validate();
    }
}
