/*
 * Declares access to PaperSize rows: list, get by id, insert, delete and a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IPaperSizeDataRepository
    {
        IList<PaperSize> GetAll();
        PaperSize Get(int paperSizeId);
        PaperSize Insert(PaperSize paperSize);
        /// <summary>
        /// Delete returns a Boolean. Insert returns the entity.
        /// </summary>
        Boolean Delete(int paperSizeId);
        void Save();
    }
}
