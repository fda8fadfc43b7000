/*
 * Page model for editing a project query's table, plus a simple field-and-type pair used for its
 * index columns.
 */
using System.Collections.Generic;
using AdministratorConsole.Models.Shared.MenuNavigation;

namespace AdministratorConsole.Models.ProjectQueryController
{
    public class EditViewModel
    {
        /// <summary>
        /// The internal setters on this and the two flags below mean only code in this assembly can
        /// set them.
        /// </summary>
        public string TableName { get; internal set; }
        /// <summary>
        /// No constructor, so this stays null until assigned.
        /// </summary>
        public List<IndexColumn> IndexColumns { get; set; }
        public int AssignmentCount { get; set; }
        public bool IsProjectValidationOngoing { get; internal set; }
        public bool HasValidationReport { get; internal set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class IndexColumn
    {
        public string Field { get; set; }
        public string Type { get; set; }
    }
}
