/*
 * Returns the paper sizes stored in the main database through a PaperSizeDataRepository that is
 * made on each call from the constructor's connection string.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    public class PaperSizeService
    {
        private readonly string _databaseConnectionString;

        public PaperSizeService(string databaseConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
        }

        public IList<PaperSize> GetAllPaperSizes()
        {
            return new PaperSizeDataRepository(_databaseConnectionString).GetAll();
        }
    }
}
