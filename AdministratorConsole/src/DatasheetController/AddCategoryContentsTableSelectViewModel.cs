/*
 * Carries a project id, a type and the category names for a table-selection step, and has no
 * behavior.
 */
namespace AdministratorConsole.Models.DatasheetController
{
    public class AddCategoryContentsTableSelectViewModel
    {
        #region PROPERTIES
        public string ProjectId { get; set; }
        public string Type { get; set; }
        public string[] AllCategories { get; set; }
        #endregion
    }
}
