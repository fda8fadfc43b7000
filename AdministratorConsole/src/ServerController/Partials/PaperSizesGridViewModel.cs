/*
 * Wraps a list of paper sizes for a grid. PaperSizeGridItems turns each PaperSize into a
 * PaperSizeGridItem, and ParseMeasurement reads a number out of free text.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace AdministratorConsole.Models.ServerController.Partials
{
    public class PaperSizesGridViewModel
    {
        #region Public Constructors

        public PaperSizesGridViewModel(IList<PaperSize> paperSizes)
        {
            PaperSizes = paperSizes;
        }

        #endregion Public Constructors

        #region Properties

        public IList<PaperSize> PaperSizes { get; set; }
        /// <summary>
        /// Rebuilt on every read, in the same order as PaperSizes, so changes to that list show up
        /// on the next access.
        /// </summary>
        public IList<PaperSizeGridItem> PaperSizeGridItems
        {
            get
            {
                var rval = new List<PaperSizeGridItem>();

                foreach(var paperSize in PaperSizes)
                {
                    rval.Add(new PaperSizeGridItem(paperSize));
                }

                return rval;
            }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Keeps only digits and dots, then parses the result with the invariant culture. For
        /// example, 297 mm gives 297, and -12.5in gives 12.5 because the minus sign is dropped.
        /// Text that leaves nothing parseable, such as 1.2.5, makes the parse throw and returns -1.
        /// </summary>
        public double ParseMeasurement(string measurement)
        {
            var acceptedCharacters = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '.' };
            var rval = string.Empty;
            foreach (var c in measurement.ToCharArray())
            {
                if (acceptedCharacters.Contains(c))
                {
                    rval += c;
                }
            }
            try
            {
                return double.Parse(rval, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion Public Methods
    }
}
