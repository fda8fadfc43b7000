using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Stores links between projects and OAuth tokens. Delete methods return false on any failure,
    /// and true even when nothing matched.
    /// </summary>
    public class ProjectOAuthTokenDataRepository : IProjectOAuthTokenDataRepository
    {
        #region Fields

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        #endregion

        #region Constructors
        public ProjectOAuthTokenDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }
        public ProjectOAuthTokenDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }
        #endregion

        #region IProjectOAuthTokenDataRepository
        public IList<ProjectOAuthToken> GetAll(int oauthTokenId)
        {
            try
            {
                return _dbContext.ProjectOAuthTokens.Where(ot => ot.OauthTokenId == oauthTokenId).ToList();
            }
            catch (Exception exc)
            {
                // The message names Insert although this is a read; look for this text when
                // tracing failed reads.
                _Log.Error("Insert(): Error inserting ProjectOAuthToken", exc);
                return new List<ProjectOAuthToken>();
            }
        }

        public IList<ProjectOAuthToken> GetAll()
        {
            try
            {
                return _dbContext.ProjectOAuthTokens.ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("Insert(): Error inserting ProjectOAuthToken", exc);
                return new List<ProjectOAuthToken>();
            }
        }

        public ProjectOAuthToken Insert(ProjectOAuthToken projectOAuthToken)
        {
            try
            {
                _dbContext.ProjectOAuthTokens.InsertOnSubmit(projectOAuthToken);
                Save();

                return projectOAuthToken;
            }
            catch (Exception exc)
            {
                _Log.Error("Insert(): Error inserting ProjectOAuthToken", exc);
                return null;
            }
        }

        /// <summary>
        /// Delete all the Project OAuth Tokens associated with the provided project Id.
        /// </summary>
        /// <param name="projectId"> The projectId to use in the lookup deletion.</param>
        /// <returns> Return true when the operation completes successfully, otherwise false. </returns>
        public bool DeleteByProject(int projectId)
        {
            try
            {
                // The query runs when enumerated; each matching row is queued for deletion and all
                // are removed in one submit.
                var projectOauthTokens = _dbContext.ProjectOAuthTokens.Where(ot => ot.ProjectId == projectId);
                foreach (ProjectOAuthToken projectOAuthToken in projectOauthTokens)
                {
                    _dbContext.ProjectOAuthTokens.DeleteOnSubmit(projectOAuthToken);
                }

                Save();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("DeleteByProject(" + projectId + "): Error deleting ProjectOAuthToken", exc);
                return false;
            }
        }

        /// <summary>
        /// Delete all the Project OAuth Tokens associated with the provided project Id.
        /// </summary>
        /// <param name="projectId"> The projectId to use in the lookup deletion.</param>
        /// <returns> Return true when the operation completes successfully, otherwise false. </returns>
        public bool DeleteByProject(string projectId)
        {
            try
            {
                // Here projectId is the project's ExternalId string, not its numeric key.
                var projectOauthTokens = _dbContext.ProjectOAuthTokens.Where(ot => ot.Project.ExternalId == projectId);
                foreach (ProjectOAuthToken projectOAuthToken in projectOauthTokens)
                {
                    _dbContext.ProjectOAuthTokens.DeleteOnSubmit(projectOAuthToken);
                }

                Save();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("DeleteByProject(" + projectId + "): Error deleting ProjectOAuthToken", exc);
                return false;
            }
        }

        public bool DeleteByProjectOauthToken(int projectId, int oauthTokenId)
        {
            try
            {
                // Removes only the links that match both the project and this specific token.
                var projectOauthTokens = _dbContext.ProjectOAuthTokens.Where(ot => ot.OauthTokenId == oauthTokenId && ot.ProjectId == projectId);
                foreach (ProjectOAuthToken projectOAuthToken in projectOauthTokens)
                {
                    _dbContext.ProjectOAuthTokens.DeleteOnSubmit(projectOAuthToken);
                }

                Save();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("DeleteByProject(" + projectId + "): Error deleting ProjectOAuthToken", exc);
                return false;
            }
        }

        public bool DeleteByProject(string projectId, int oauthIdentifierId)
        {
            try
            {
                // Matches through the token's OauthIdentifierId, so every token of that identifier
                // linked to the project is removed.
                var projectOauthTokens = _dbContext.ProjectOAuthTokens.Where(ot => ot.OauthToken.OauthIdentifierId == oauthIdentifierId && ot.Project.ExternalId == projectId);
                foreach (ProjectOAuthToken projectOAuthToken in projectOauthTokens)
                {
                    _dbContext.ProjectOAuthTokens.DeleteOnSubmit(projectOAuthToken);
                }

                Save();
                return true;
            }
            catch (Exception exc)
            {
                _Log.Error("DeleteByProject(" + projectId + "): Error deleting ProjectOAuthToken", exc);
                return false;
            }
        }
        #endregion

        #region Helpers
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception exc)
            {
                // Rethrowing with "throw exc" resets the stack trace; the callers catch and log
                // it.
                throw exc;
            }
        }
        #endregion
    }
}
