/*
 * Declares access to BrowseLocation rows: list all, get, insert, update and delete by int id, plus
 * a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using log4net;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IBrowseLocationDataRepository
    {
        IList<BrowseLocation> GetAll();
        BrowseLocation Get(int browseLocationId);
        BrowseLocation Insert(BrowseLocation browseLocation);
        /// <summary>
        /// Update takes the id with the new name and path. Like Delete, it returns a bool.
        /// </summary>
        bool Update(int browseLocationId, string name, string path);
        bool Delete(int browseLocationId);
        void Save();
    }
}
