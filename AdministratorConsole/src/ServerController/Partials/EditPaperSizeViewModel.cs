/*
 * Wraps one PaperSize for an edit form, created blank so it is not null after construction.
 */
using AdministratorConsole.Core.Models.DB;
using System.Web;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class EditPaperSizeViewModel
    {
        public EditPaperSizeViewModel()
        {
            PaperSize = new PaperSize();
        }
        #region Properties
        public PaperSize PaperSize { get; set; }
        #endregion
    }
}
