/*
 * Backs the datasheet content editor. It holds the selected item's identity, its form fields and
 * related rows, any type notes and validation failures, and it builds the editor-form view model
 * that the form partial renders.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class EditContentViewModel : DatasheetControllerViewModel
    {
        /// <summary>
        /// The form starts hidden with no pending changes. InvalidFormFields is not set here and
        /// stays null until assigned.
        /// </summary>
        public EditContentViewModel()
        {
            DisplayEditForm = false;
            DatasheetSelections = new List<DatasheetSelection>();
            FormFields = new List<FormField>();
            RelatedRows = new List<FormRow>();
            PendingChanges = false;
        }

        public bool DisplayEditForm { get; set; }
        public IList<DatasheetSelection> DatasheetSelections { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// Every ':' in UniqueId becomes '#', so "12:A" yields "12#A". It throws if UniqueId is
        /// null.
        /// </summary>
        public string UniqueIdFormatted { get { return UniqueId.Replace(':', '#'); } }
        public string SourceTable { get; set; }
        public string RelatedTable { get; set; }
        public string Category { get; set; }
        public IList<FormField> FormFields { get; set; }
        public IList<FormRow> RelatedRows { get; set; }
        public string RoomGraphic { get; set; }
        public bool TypeNotesRequired { get; set; }
        public string TypeNotes { get; set; }
        public bool PendingChanges { get; set; }
        public IList<FormField> InvalidFormFields { get; set; }
        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }

        /// <summary>
        /// CurrentProject must be set. The "Datasheet Edit Comments" setting is looked up anew on
        /// each call, with "Optional" passed along with the key. RelatedTable, RelatedRows and
        /// PendingChanges are not carried over.
        /// </summary>
        public ContentEditorFormViewModel GetContentEditorFormViewModel()
        {
            return new ContentEditorFormViewModel()
            {
                DatasheetSelections = DatasheetSelections,
                FormFields = FormFields,
                ProjectId = CurrentProject.ExternalId,
                SourceTable = SourceTable,
                Category = Category,
                UniqueId = UniqueId,
                RoomGraphic = RoomGraphic,
                TypeNotesRequired = TypeNotesRequired,
                TypeNotes = TypeNotes,
                InvalidFormFields = InvalidFormFields,
                DatasheetEditCommentsSetting = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Datasheet Edit Comments", "Optional")
            };
        }
    }
}
