using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// The stored OAuth tokens of the external services (BIM360, Aconex, ...), by service name.
    /// The monitoring service refreshes them and stores the new tokens.
    /// </summary>
    public class OAuthService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public OAuthService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        private OauthTokenDataRepository Repository()
        {
            return new OauthTokenDataRepository(_databaseConnectionString);
        }

        public IList<OauthToken> GetAllOauthTokens()
        {
            return Repository().GetAll();
        }

        public IList<OauthToken> GetAllOauthTokens(string oauthType)
        {
            return Repository().GetAllByOAuthIdentifierName(oauthType);
        }

        public OauthToken GetPrimaryOAuthToken(string oauthType)
        {
            return OAuthHelper.GetAuthToken(GetAllOauthTokens(), oauthType);
        }

        /// <summary>The token the project was given for that service, or null.</summary>
        public OauthToken GetProjectOAuthToken(string projectId, string oauthType)
        {
            var repository = Repository();
            var projectTokens = repository.GetAllByProject(projectId);
            if (projectTokens.Count == 0)
            {
                return null;
            }
            var token = OAuthHelper.GetAuthToken(repository.GetAll(), projectTokens, oauthType);
            return token != null && projectTokens.Any(t => t.Id == token.Id) ? token : null;
        }

        /// <summary>The service's primary token as stored now, when it is current; null when there is none that is.</summary>
        public OauthToken RefreshToken(string oauthType)
        {
            return Current(GetPrimaryOAuthToken(oauthType));
        }

        /// <summary>The project's token (else the primary one) as stored now, when it is current.</summary>
        public OauthToken RefreshTokenForProject(string projectId, string oauthType)
        {
            return Current(GetProjectOAuthToken(projectId, oauthType) ?? GetPrimaryOAuthToken(oauthType));
        }

        private OauthToken Current(OauthToken token)
        {
            if (token == null || token.InvalidToken)
            {
                return null;
            }
            var stored = Repository().Get(token.Id);
            return stored != null && stored.Expires.HasValue && stored.Expires.Value > DateTime.UtcNow ? stored : null;
        }
    }
}
