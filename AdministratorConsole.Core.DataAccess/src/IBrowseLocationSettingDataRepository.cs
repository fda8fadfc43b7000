/*
 * Declares access to BrowseLocationSetting rows: list all, look up by name, bulk insert, delete
 * and a separate Save.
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
    public interface IBrowseLocationSettingDataRepository
    {
        IList<BrowseLocationSetting> GetAll();
        BrowseLocationSetting Get(string name);
        /// <summary>
        /// Insert takes a whole list at once and returns a bool. Delete takes no arguments.
        /// </summary>
        bool Insert(IList<BrowseLocationSetting> browseLocationSettings);
        bool Delete();
        void Save();
    }
}
