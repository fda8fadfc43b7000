using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;
using Dalrafen.SkyScraperApiProxy;

namespace Telsavia.Tasks.DataServices
{
    internal class OAuthService
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ProjectOAuthTokenDataAccess _projectOAuthDataAccess;
        private BIM360PrjOAuthTokenDataAccess _bim360OAuthTokenDataAccess;
        public OAuthService(string connectionString)
        {
            _projectOAuthDataAccess = new ProjectOAuthTokenDataAccess(connectionString);
            _bim360OAuthTokenDataAccess = new BIM360PrjOAuthTokenDataAccess(connectionString);
        }

        /// <summary>
        /// Picks the token accessor assigned to the project and checks it before handing it out;
        /// returns null when the project has no assignment so the caller falls back to the default.
        /// Throws AccessTokenException for any accessor that cannot be used.
        /// </summary>
        internal OAuthTokenDataAccess GetProjectOAuthDA(int projectId, string projName, List<OAuthTokenDataAccess> allValidOauthDataAccess )
        {
            _log.Debug(string.Format("Get Project OAuth Access for {0}({1})", projName, projectId));

            // Checked before the lookup because the lookup reads the list; First(x => x.IsPrimary)
            // still throws InvalidOperationException when no entry is primary.
            if(allValidOauthDataAccess == null)
            {
                throw new AccessTokenException("Unable to get oAuth for "+ projName+" No list of OAuth token accessors ");
            }

            //Get List of tokenSettings that are assigned to project.  This is typically just 1 unless they are load balancing then there can be N.
            int oAuthToUse = _projectOAuthDataAccess.GetByProjectId(projectId, allValidOauthDataAccess.Select(x => x.TokenIdentifier).ToList(), allValidOauthDataAccess.First(x => x.IsPrimary).TokenIdentifier);
            
            // Zero or less means the project has no assigned token.
            if (oAuthToUse > 0)
            {
                //Verify OauthData Access has not failed, 

                OAuthTokenDataAccess whichDA = allValidOauthDataAccess.FirstOrDefault(t => t.TokenIdentifier == oAuthToUse);
                
                // The assigned identifier can point at a token that is no longer in the valid
                // list.
                if(whichDA == null )
                throw new AccessTokenException("Unable to get oAuth for " + oAuthToUse + " Is the token deleted?");

                //This will cause emails to go out saying max OAuth failures, you need to take care of this
                if(whichDA.MaxRefreshFailures)
                    throw new AccessTokenException("Max OAuth failures for " + whichDA.PrintableInfo);

                var token = whichDA.GetAuthToken();
                
                // Checks run in order so the message names the first reason the token cannot be
                // used.
                if (!token.Success || !token.Token.IsValid)
                    throw new AccessTokenException("Unable to find valid token for " + whichDA.PrintableInfo);
                
                if(token.Token.Invalid)
                    throw new AccessTokenException("Token is marked as invalid " + whichDA.PrintableInfo);

                return whichDA;
            }

            // Reached only when no token is assigned; the log lists every candidate to help trace
            // why.
            _log.Warn("Unable to find valid oAuth data access for project : " + projName + " in " + string.Join(",", allValidOauthDataAccess.Select(x => x.PrintableInfo)));
            
            //This project doesn't have any unique way they access (autodesk vs BIM360 vs BIM360Doc.  They will all use the default.  Or use the no-oauth.
            return null;
        }

        /// <summary>
        /// SIMILAR to :  ProjectMonitorApiDataAccess.ReplaceAll -- but we had to seperate it because of how the azure web app vs one that is the monitor - they have different db.
        /// </summary>
        /// <param name="allCachedProjectsMapToOAuth"></param>
        /// <returns></returns>
        internal bool ReplaceAll(Dictionary<int, List<string>> allCachedProjectsMapToOAuth)
        {
            return _bim360OAuthTokenDataAccess.ReplaceAll(allCachedProjectsMapToOAuth);
        }
    }
}
