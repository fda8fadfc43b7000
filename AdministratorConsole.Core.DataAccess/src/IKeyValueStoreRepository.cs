/*
 * Declares a key-value store with a lookup by key, an upsert and a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IKeyValueStoreRepository
    {
        /// <summary>
        /// since is a nullable DateTime that defaults to null when omitted.
        /// </summary>
        KeyValueStore Get(string key, DateTime? since = null);
        KeyValueStore Upsert(string key, string value);
        void Save();
    }
}
