using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using Telsavia.Tasks.DataAccess;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.DataServices
{
    internal class OAuthService
    {
        private ProjectOAuthTokenDataAccess _projectOAuthDataAccess;
        private BIM360PrjOAuthTokenDataAccess _bim360OAuthTokenDataAccess;

        public OAuthService(string connectionString)
        {
            _projectOAuthDataAccess = new ProjectOAuthTokenDataAccess(connectionString);
            _bim360OAuthTokenDataAccess = new BIM360PrjOAuthTokenDataAccess(connectionString);
        }

        /// <summary>
        /// Returns a usable accessor, or null when no token could be chosen for the project. Every
        /// other failure to get a usable token throws AccessTokenException instead.
        /// </summary>
        internal OAuthTokenDataAccess GetProjectOAuthDA(int projectId, string projName, List<OAuthTokenDataAccess> allValidOauthDataAccess)
        {
            _log.Debug(string.Format("Get Project OAuth Access for {0}({1})",projName, projectId));
            //This is a funky safeguard here...  We don't want to throw a non recoverable exception here and kill
            //other projects during this call if there has been a previous authentication scenario or another error
            if (allValidOauthDataAccess == null)
            {
                throw new AccessTokenException("Unable to get oAuth for " + projName + " No list of OAuth token accessors ");
            }
            //1st pull back the oauth token to use
            //1.a if there isn't one return the default (we need some method of linking this)

            
            int oAuthToUse = _projectOAuthDataAccess.GetByProjectId(projectId, allValidOauthDataAccess.Select(x => x.TokenIdentifier).ToList(), allValidOauthDataAccess.First(x => x.IsPrimary).TokenIdentifier);
            // The list must contain an entry with IsPrimary set, because First throws otherwise;
            // that entry's identifier is passed as the fallback. A result of zero or less means no
            // token was chosen.
            if (oAuthToUse > 0)
            {
                var oAuthDA =  allValidOauthDataAccess.FirstOrDefault(t => t.TokenIdentifier == oAuthToUse);
                // The chosen identifier may be missing from the list of valid accessors.
                if (oAuthDA == null)
                {
                    throw new AccessTokenException("Unable to get oAuth for " + oAuthToUse.ToString() + " Is the token deleted?");
                }
                //so here we grab OAuth token that is going to be used the project setting has precedence
                //unfortunately we are locked into naming convention here because it is tied to the project setting
                //it is possible at one point to generalize the assumption here to where the oauth system is separated from the 
                //ADSK auth system
                if (oAuthDA.MaxRefreshFailures)
                {
                    //ok we can't use this... so we need to alert and or email about the issue...
                    //this call denotes a single authorization instance has failed
                    throw new AccessTokenException("Max OAuth failures for " + oAuthDA.PrintableInfo);
                }
                _log.Debug(string.Format("Locating valid token for {0}({1}) with {2}", projName, projectId, oAuthDA.PrintableInfo)); ;
                // A failed fetch or invalid token marks the identifier invalid before throwing.
                // Reaching max refresh failures above throws without marking it.
                var tokenResult = oAuthDA.GetAuthToken();
                if (!tokenResult.Success || !tokenResult.Token.IsValid)
                {
                    //call has failed set validity as needed
                    //if we can't refresh we should drop it down so the primary one is used
                    oAuthDA.SetOAuthIdentifierValid(false, true);
                    throw new AccessTokenException("Unable to find valid token for " + oAuthDA.PrintableInfo);
                }
                //Unfortunately we also need this check here... and could probably persist it easier but checks for possible invalid 
                //markers outside of context
                if (tokenResult.Token.Invalid)
                {
                    // Invalid is a separate flag from IsValid, and a token flagged here is also
                    // marked invalid before the throw.
                    oAuthDA.SetOAuthIdentifierValid(false, true);
                    throw new AccessTokenException("Token is invalid for " + oAuthDA.PrintableInfo);
                }

                //woot we found a valid token
                return oAuthDA;
            }
            else
            {
                _log.Warn("Unable to find valid oAuth data access for project : " + projName + " in " + string.Join(",", allValidOauthDataAccess.Select(x => x.PrintableInfo)));
            }
            return null;
        }

        internal bool ReplaceAll(Dictionary<int, List<string>> allCachedProjectsMapToOAuth)
        {
            return _bim360OAuthTokenDataAccess.ReplaceAll(allCachedProjectsMapToOAuth);
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
