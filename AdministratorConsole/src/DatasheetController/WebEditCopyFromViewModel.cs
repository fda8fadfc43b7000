/*
 * Holds the source and target type names, the item identity and the form fields for copying values
 * in the web editor.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class WebEditCopyFromViewModel
    {
        public WebEditCopyFromViewModel()
        {
            FormFields = new List<FormField>();
        }
        public Project SelectedProject { get; set; }
        public string UniqueId { get; set; }
        public string SourceTable { get; set; }
        public IList<FormField> FormFields { get; set; }
        public string SourceTypeName { get; set; }
        public string TargetTypeName { get; set; }
    }
}
