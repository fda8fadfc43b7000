using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.Models.DB;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for OAuth tokens and their links to projects and skyscraper projects; read
    /// failures give empty lists or null.
    /// </summary>
    public class OauthTokenDataRepository : IOauthTokenDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;

        public OauthTokenDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public OauthTokenDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        public IList<OauthToken> GetAll()
        {
            try
            {
                return _dbContext.OauthTokens.ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public IList<OauthToken> GetAllInvalid()
        {
            try
            {
                return _dbContext.OauthTokens.Where(ot => ot.InvalidToken == true).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAll(): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public IList<OauthToken> GetAllByOAuthIdentifier(int id)
        {
            try
            {
                return _dbContext.OauthTokens.Where(ot => ot.OauthIdentifierId == id).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByOAuthIdentifier(" + id + "): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public void Refresh()
        {
            try
            {
                // OverwriteCurrentValues replaces cached token values with database values,
                // discarding unsaved local edits, so later reads see changes made by other
                // contexts.
                _dbContext.Refresh(RefreshMode.OverwriteCurrentValues, _dbContext.OauthTokens);
            }
            catch (Exception ex)
            {
                _Log.Error("Error refreshing context of OAuthTokens", ex);
            }
        }

        /// <summary>
        /// An unknown id is logged as an error but nothing is thrown or returned to signal it.
        /// </summary>
        public void MarkAsInvalid(int tokenId)
        {
            try
            {
                OauthToken oAuthToken = _dbContext.OauthTokens.FirstOrDefault(t => t.Id == tokenId);
                if (oAuthToken != null)
                {
                    oAuthToken.InvalidToken = true;
                    Save();
                }
                else
                {
                    _Log.Error("Token marked to be invalid does not exist: " + tokenId);
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Error marking token: " + tokenId + " as invalid!", ex);
            }
        }

        public IList<OauthToken> GetAllByOAuthIdentifierName(string name)
        {
            try
            {
                // Spaces are removed everywhere, not just trimmed, so "My Provider" matches
                // "myprovider"; name must not be null or the call is logged and returns empty.
                string cleanedName = name.Replace(" ", string.Empty).Trim().ToLower();
                return _dbContext.OauthTokens.Where(ot => ot.OauthIdentifier.Name.Replace(" ", string.Empty).Trim().ToLower() == cleanedName).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByOAuthIdentifierName(" + name + "): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public IList<OauthToken> GetAllByProject(string projectId)
        {
            try
            {
                // Distinct collapses a token linked to the project by several rows into one entry.
                return _dbContext.ProjectOAuthTokens.Where(ot => ot.Project.ExternalId == projectId).Select(ot => ot.OauthToken).Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByProject(" + projectId + "): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public IList<OauthToken> GetAllByProject(int projectId)
        {
            try
            {
                return _dbContext.ProjectOAuthTokens.Where(ot => ot.ProjectId == projectId).Select(ot => ot.OauthToken).Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllByProject(" + projectId + "): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public IList<OauthToken> GetAllBySkyscraperProject(int skyscraperProjectId)
        {
            try
            {
                return _dbContext.SkyscraperProjectOAuthTokens.Where(sp => sp.SkyscraperProjectId == skyscraperProjectId).Select(sp => sp.OauthToken).Distinct().ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllBySkyscraperProject(" + skyscraperProjectId + "): Error retrieving OauthTokens", ex);
                return new List<OauthToken>();
            }
        }

        public OauthToken Get(int oAuthTokenId)
        {
            try
            {
                return _dbContext.OauthTokens.FirstOrDefault(ot => ot.Id == oAuthTokenId);
            }
            catch (Exception ex)
            {
                _Log.Error("Get(" + oAuthTokenId + "): Error retrieving OauthToken", ex);
                return null;
            }
        }

        public OauthToken GetByAuthenticatedUser(int oauthIdentifierId, string authenticatedBy, string additional = null)
        {
            OauthToken oauthToken = null;
            try
            {
                var query = _dbContext.OauthTokens.Where(ot => ot.OauthIdentifierId == oauthIdentifierId
                    && ot.AuthenticatedBy.Trim().ToLower() == authenticatedBy.Trim().ToLower());
                // With no additional value only tokens whose AdditionalInformation is null match;
                // an empty string is treated the same as null.
                if (!String.IsNullOrEmpty(additional))
                    query = query.Where(ot => String.Compare(ot.AdditionalInformation, additional) == 0);
                else
                    query = query.Where(ot => ot.AdditionalInformation == null);


                oauthToken = query.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _Log.Error("GetByAuthenticatedUser(" + oauthIdentifierId + ", " + authenticatedBy + "): Error retrieving OauthToken", ex);
            }
            return oauthToken;
        }

        public OauthToken Insert(OauthToken oauthToken)
        {
            try
            {
                _dbContext.OauthTokens.InsertOnSubmit(oauthToken);
                Save();
                return oauthToken;
            }
            catch (Exception ex)
            {
                _Log.Error("Insert: Error inserting OauthIdentifier", ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes every token of the provider with this ExternalId; true is returned even when
        /// none existed.
        /// </summary>
        public bool DeleteByOauthIdentifier(String oauthIdentifierId)
        {
            try
            {
                foreach (OauthToken oauthToken in _dbContext.OauthTokens.Where(ot => ot.OauthIdentifier.ExternalId == oauthIdentifierId))
                    _dbContext.OauthTokens.DeleteOnSubmit(oauthToken);

                Save();
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("DeleteByOauthIdentifier(" + oauthIdentifierId + "): Error inserting OauthTokens", ex);
                return false;
            }
        }

        public bool Delete(int tokenId)
        {
            try
            {
                _Log.Debug("Delete("+tokenId+"): Starting delete of project OAuth tokens");
                List<ProjectOAuthToken> projectOauthTokens = _dbContext.ProjectOAuthTokens.Where(pot => pot.OauthTokenId == tokenId).ToList();
                // Any project link blocks deletion and returns false, so the loop and Save that
                // follow always run on an empty list.
                if (projectOauthTokens.Count > 0)
                {
                    _Log.Error("Delete("+tokenId+"): The oauth token is assigned to several projects and therefore cannot be deleted");
                    return false;
                }
                foreach (ProjectOAuthToken projectOauthToken in projectOauthTokens)
                    _dbContext.ProjectOAuthTokens.DeleteOnSubmit(projectOauthToken);
                Save();

                // Skyscraper project links do not block deletion; they are removed before the
                // token so the token row is no longer referenced when it is deleted.
                _Log.Debug("Delete(" + tokenId + "): Starting delete of SkyscraperProject OAuth tokens");
                foreach (SkyscraperProjectOAuthToken skyscraperProjectOauthToken in _dbContext.SkyscraperProjectOAuthTokens.Where(ot => ot.OauthTokenId == tokenId))
                    _dbContext.SkyscraperProjectOAuthTokens.DeleteOnSubmit(skyscraperProjectOauthToken);
                // Each stage is submitted separately, so a failure at the token stage leaves the
                // skyscraper links already gone.
                Save();

                _Log.Debug("Delete("+tokenId+"): Starting delete of OAuth tokens");
                foreach (OauthToken oauthToken in _dbContext.OauthTokens.Where(ot => ot.Id == tokenId))
                    _dbContext.OauthTokens.DeleteOnSubmit(oauthToken);
                Save();

                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("Delete("+tokenId+"): Error deleting OauthToken", ex);
                return false;
            }
        }

        public void Save()
        {
            _dbContext.SubmitChanges();
        }
    }
}
