/*
 * Extends the datasheet base with a datasheet's title, in-place editing flag, file, category,
 * type, template and menu, and can pass the editor-related subset on to a smaller view model.
 */
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.ComponentModel;

namespace AdministratorConsole.Models.DatasheetController
{
    public class EditViewModel : DatasheetControllerViewModel
    {
        #region PROPERTIES
        /// <summary>
        /// DisplayName supplies the label that form helpers render for this field.
        /// </summary>
        [DisplayName("Title")]
        public string Title { get; set; }
        [DisplayName("In-Place Data Editing?")]
        public bool IsInPlaceEditing { get; set; }
        public string Filename { get; set; }
        public string DatasheetCategory { get; set; }
        public string DatasheetType { get; set; }
        public IDataSheet SelectedDatasheet { get; set; }
        public string TemplateData { get; set; }
        public bool IsSpacePlanningEnabled { get; internal set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Copies the datasheet reference, the template and the space-planning flag; setting that
        /// flag works here because its setter is internal to this assembly.
        /// </summary>
        public DatasheetHtmlEditorViewModel GetDatasheetHtmlEditorViewModel()
        {
            return new DatasheetHtmlEditorViewModel() { SelectedDatasheet = SelectedDatasheet, TemplateData = TemplateData, IsSpacePlanningEnabled = IsSpacePlanningEnabled };
        }
        #endregion
    }
}
