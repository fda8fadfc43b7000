/*
 * Holds the item identity, source and related tables, and form fields for the datasheet editor
 * settings page.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class EditorSettingsViewModel : DatasheetControllerViewModel
    {
        public EditorSettingsViewModel()
        {
            FormFields = new List<FormField>();
        }
        public string UniqueId { get; set; }
        public string SourceTable { get; set; }
        public string RelatedTable { get; set; }
        public IList<FormField> FormFields { get; set; }
        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
