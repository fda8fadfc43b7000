/*
 * Defines read access to alternate texts for a language and a text set.
 */
using System.Collections.Generic;
using System.Data.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ITextAlternateDataAccess
    {
        /// <summary>
        /// The language comes first and the text set second; both are strings.
        /// </summary>
        IList<TextAlternate> GetAll(string language, string textSet);
    }
}
