using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.ServerController.Partials
{
    /// <summary>
    /// One row of the paper sizes grid.
    /// </summary>
    public class PaperSizeGridItem
    {
        public PaperSizeGridItem(PaperSize paperSize)
        {
            PaperSize = paperSize;
        }

        public PaperSize PaperSize { get; }
    }
}
