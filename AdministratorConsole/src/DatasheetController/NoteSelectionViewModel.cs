/*
 * Carries a form field id and its candidate notes, and the notes list starts empty so a view can
 * loop over it when nothing is set.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Models.DatasheetController
{
    public class NoteSelectionViewModel
    {
        #region PROPERTIES
        public string FormFieldId { get; set; }
        public IList<string> Notes { get; set; }
        #endregion

        #region METHODS
        public NoteSelectionViewModel()
        {
            Notes = new List<string>();
        }
        #endregion
    }
}
