/*
 * Declares access to OauthIdentifier rows: list, lookups by id or name, an insert and a separate
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IOauthIdentifierDataRepository
    {
        IList<OauthIdentifier> GetOauthIdentifiers();
        /// <summary>
        /// The id can be passed as an int or as a string.
        /// </summary>
        OauthIdentifier Get(int oauthIdentifierId);
        OauthIdentifier Get(string oauthIdentifierId);
        OauthIdentifier GetByName(string name);
        OauthIdentifier Insert(OauthIdentifier oauthIdentifier);
        void Save();
    }
}
