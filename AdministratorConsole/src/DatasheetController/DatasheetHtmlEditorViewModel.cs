/*
 * Passes a datasheet, its template data and a space-planning flag to the HTML editor, and only
 * code in this assembly can set the flag.
 */
using AdministratorConsole.Core.Services.Models;

namespace AdministratorConsole.Models.DatasheetController
{
	public class DatasheetHtmlEditorViewModel
	{
		#region PROPERTIES
        public IDataSheet SelectedDatasheet { get; set; }
        public string TemplateData { get; set; }
        public bool IsSpacePlanningEnabled { get; internal set; }
        #endregion
    }
}
