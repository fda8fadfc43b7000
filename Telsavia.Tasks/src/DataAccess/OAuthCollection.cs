/*
 * Resolves which OAuth token id a project should use: it finds the OAuth identifier by name, loads
 * that identifier's tokens, and returns the token linked to the project through
 * ProjectOAuthTokens, or else the token marked primary. Missing data and caught exceptions yield
 * -1.
 */
using System;
using System.Collections.Generic;
using Telsavia.Tasks.DataAccess;
using RestSharp;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using log4net;
using System.Reflection;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
    internal static class OAuthCollection
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static int GetProjectOAuth(string connectionString, int projectId, string OAuthTypeIn)
        {
            string oAuthLookup = OAuthTypeIn;
            // The lookup name is always BIM360; the value passed in OAuthTypeIn is overwritten.
            oAuthLookup = "BIM360";
            if (string.IsNullOrEmpty(connectionString))
            {
                log.Error("No connection string in GetAllOAuths!");
                return -1;
            }

            using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(connectionString))
            {
                try
                {
                    //only return BIM360 Tokens
                    OauthIdentifier oAuthIdentifierForType = dc.OauthIdentifiers.Where(o => string.Compare(o.Name, oAuthLookup, true) == 0).FirstOrDefault();
                    // The name match above ignores case, so a stored name such as bim360 also
                    // matches.
                    if(oAuthIdentifierForType == null)
                    {
                        return -1;
                    }
                    
                    List<OauthToken> allOAuths = dc.OauthTokens.Where(x => x.OauthIdentifierId == oAuthIdentifierForType.Id).ToList();
                    if (allOAuths == null || allOAuths.Count == 0)
                    {
                        log.Debug($"GetProjectOAuth():4");
                        return -1;
                    }
                    // Ids are collected so that only project links to tokens of this identifier
                    // count; links to tokens of other identifiers are passed over.
                    List<int> allOAuthIds = allOAuths.Select(x => x.Id).ToList();
                    // The first qualifying link wins; when several exist, which one comes first
                    // depends on the order the database query returns.
                    foreach (ProjectOAuthToken projectAssociations in dc.ProjectOAuthTokens.Where(o => o.ProjectId == projectId))
                    {
                        if (projectAssociations != null && allOAuthIds.Contains(projectAssociations.OauthTokenId))
                        {
                            log.Debug($"GetProjectOAuth():Return specified oAuthToken {projectAssociations.Id} OAuthTokens of type {oAuthLookup} ");
                            return projectAssociations.OauthTokenId;
                        }
                    }
                    // If no token has IsPrimary set, FirstOrDefault yields null and reading Id
                    // throws, which the catch below turns into -1.
                    log.Debug($"GetProjectOAuth():Return Default oAuthToken {allOAuths.FirstOrDefault(x => x.IsPrimary).Id} OAuthTokens of type {oAuthLookup} ");
                    return allOAuths.FirstOrDefault(x => x.IsPrimary).Id
                        ;
                }
                catch (Exception e)
                {
                    log.Warn("GetProjectOAuth(): Unable to get all BIM360 tokens from database!", e);
                }
                return -1;
            }
        }
    }
}
