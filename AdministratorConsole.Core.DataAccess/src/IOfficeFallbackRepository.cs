/*
 * Declares access to OfficeFallback rows: get, list, insert, deletes by id or office id, and a
 * lookup by main office, with Save separate.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IOfficeFallbackRepository
    {
        void Delete(int officeFallbackId);
        void DeleteByOfficeId(int officeId);
        OfficeFallback Get(int officeFallbackId);
        IList<OfficeFallback> GetAll();
        OfficeFallback Insert(OfficeFallback officeFallback);
        /// <summary>
        /// mainOfficeId is a nullable int.
        /// </summary>
        IList<OfficeFallback> GetByMainOfficeId(int? mainOfficeId);
        void Save();
    }
}
