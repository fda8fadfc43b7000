/*
 * Reads the project-to-token links in the ProjectOAuthTokens table of the task database, opening a
 * new data context per call. One overload returns the first link row for a project, or null. The
 * other resolves a token id for a project from the rows whose OauthTokenId is in a given list,
 * falling back to a caller-supplied primary token or -1. Errors are logged and turned into null or
 * -1 rather than thrown.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
    internal class ProjectOAuthTokenDataAccess
    {
        #region Constants
        
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Members Variables

        private readonly string _connStr = string.Empty;

        #endregion
        
        #region Construction

        public ProjectOAuthTokenDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        #endregion
        
        #region Methods
        
        /// <summary>
        /// Returns the first matching row, or null both when the project has no row and when the
        /// query throws.
        /// </summary>
        public ProjectOAuthToken GetByProjectId(int projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    var model = context.ProjectOAuthTokens.Where(o => o.ProjectId == projId).FirstOrDefault();
                    return model;
                }
            }
            catch (Exception e)
            {
                _log.Error("GetProjectById(" + projId + "): Unable to retrieve oAuth by project information", e);
                return null;
            }
        }

        /// <summary>
        /// Gets the id of a token for a specific project based on the given oauth identifier ids.
        /// </summary>
        /// <param name="projId"></param>
        /// <param name="oAuthIdentifierIds"></param>
        /// <param name="primaryToken">When using a specific default token such as BIM360.</param>
        /// <returns></returns>
        public int GetByProjectId(int projId, List<int> oAuthIdentifierIds, int primaryToken = -1)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // The list argument is compared against OauthTokenId, so it must hold token
                    // ids as stored on the link rows.
                    var lst = context.ProjectOAuthTokens.Where(o => o.ProjectId == projId &&
                        oAuthIdentifierIds.Contains(o.OauthTokenId))
                        .ToList();
                    
                    if (lst.Count <= 0)
                    {
                        _log.Error("GetProjectById(" + projId + "): No oAuths associated with this project." + 
                            (primaryToken > 0 ? string.Format(" NOTE: Using primary token: {0}.", primaryToken) : ""));
                        // With primaryToken 5 and no rows the result is 5; with the default -1 the
                        // result is -1, which is also what an exception returns.
                        return primaryToken > 0 ? primaryToken : -1; //-1 : Associate with default primary token
                    }

                    if (lst.Count > 1)
                    {
                        _log.Error("GetProjectById(" + projId + "): Found more than one oAuth associated with the project");
                    }

                    // With several rows only the first in query order is returned; no ordering is
                    // applied, so the database decides which row comes first.
                    return lst.First().OauthTokenId;
                }
            }
            catch (Exception e)
            {
                _log.Error("GetProjectById(" + projId + "): Unable to retrieve oAuth by project information", e);
                return -1;
            }
        }

        #endregion
    }
}
