/*
 * Wraps one PaperSize for an add form, created blank so a view can bind its fields.
 */
using AdministratorConsole.Core.Models.DB;
using System.Web;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class AddPaperSizeViewModel
    {
        public AddPaperSizeViewModel()
        {
            PaperSize = new PaperSize();
        }
        #region Properties
        public PaperSize PaperSize { get; set; }
        #endregion
    }
}
