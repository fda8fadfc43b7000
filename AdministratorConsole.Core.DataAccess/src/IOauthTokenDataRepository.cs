/*
 * Declares access to OauthToken rows. Lists can be all tokens, invalid ones, or those for an
 * identifier, project or skyscraper project. It also declares a single lookup, an
 * authenticated-user lookup, refresh, invalidation, insert, deletes and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IOauthTokenDataRepository
    {
        IList<OauthToken> GetAll();
        IList<OauthToken> GetAllInvalid();
        IList<OauthToken> GetAllByOAuthIdentifier(int id);
        /// <summary>
        /// Refresh takes no arguments. MarkAsInvalid takes a single token id.
        /// </summary>
        void Refresh();
        void MarkAsInvalid(int tokenId);
        IList<OauthToken> GetAllByOAuthIdentifierName(string name);
        /// <summary>
        /// The project id can be passed as a string or an int.
        /// </summary>
        IList<OauthToken> GetAllByProject(string projectId);
        IList<OauthToken> GetAllByProject(int projectId);
        IList<OauthToken> GetAllBySkyscraperProject(int skyscraperProjectId);
        OauthToken Get(int oAuthTokenId);
        /// <summary>
        /// The authenticated user is matched together with an identifier id and an optional
        /// additional string that defaults to null.
        /// </summary>
        OauthToken GetByAuthenticatedUser(int oauthIdentifierId, string authenticatedBy, string additional = null);
        OauthToken Insert(OauthToken oauthToken);
        /// <summary>
        /// Takes the identifier id as a String, whereas the other lookups take an int.
        /// </summary>
        bool DeleteByOauthIdentifier(String oauthIdentifierId);
        bool Delete(int tokenId);
        void Save();
    }
}
