/*
 * Looks up which OAuth token rows belong to a project, opening a fresh data context from the
 * stored connection string on each call. The single-argument overload returns the whole token row.
 * The second overload limits the search to a caller-supplied set of token ids, returns only an id
 * and can fall back to a primary token. Both catch every exception, log it and return null or -1
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    class ProjectOAuthTokenDataAccess
    {

        #region logging
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        private readonly string _connStr = string.Empty;        

        public ProjectOAuthTokenDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        //air-1631
        public ProjectOAuthToken GetByProjectId(int projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Returns null when the project has no token row; if several exist, whichever
                    // row the query yields first is returned.
                    return context.ProjectOAuthTokens.Where(proj => proj.ProjectId == projId).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProjectById(" + projId + "): Unable to retrieve oAuth by project information", ex);
                return null;
            }
        }


        //air-1680
        public int GetByProjectId(int projId,List<int> oAuthIdentifierIds,int primaryToken = -1)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    var foundTokens = context.ProjectOAuthTokens
                        .Where(o => o.ProjectId == projId && oAuthIdentifierIds.Contains(o.OauthTokenId)).ToList();

                    // Example: with no matching rows and primaryToken 7 the result is 7; with the
                    // default -1 or with 0 it is -1, so callers must treat -1 as "no token".
                    if (foundTokens.Count <= 0)
                    {
                        _log.Info("GetProjectById(" + projId + "): No oAuths associated with this project." + ((primaryToken > 0) ? String.Format(" NOTE: Using primary token: {0}.",primaryToken): "No Primary TOKEN!"));
                        return primaryToken > 0 ? primaryToken : -1;
                    }
                    // Duplicates are only logged, and the first id found is still returned.
                    if (foundTokens.Count > 1)
                    {
                        _log.Error("GetProjectById(" + projId + "): Found more than one oAuth associated with the project");
                    }
                    //return the first one found
                    return foundTokens.First().OauthTokenId;
                      
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProjectById(" + projId + "): Unable to retrieve oAuth by project information", ex);
                return -1;
            }
        }
    }
}
