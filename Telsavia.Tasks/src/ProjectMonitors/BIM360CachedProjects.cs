using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using log4net;

namespace Telsavia.Tasks.ProjectMonitors
{
    /// <summary>
    /// Holds the merged project list from every OAuth token, plus a map from token id to the
    /// project ids that token returned. Both stay null until Init has run.
    /// </summary>
    public class BIM360CachedProjects
    {
        #region Private members

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object _lockObject = new object();

        private IList<SkyScraperApiProject> _cachedProjects;

        /// <summary>
        /// Key is the token identifier, value is the list of project ids that token returned. The
        /// same id can appear under several tokens.
        /// </summary>
        private Dictionary<int, List<string>> _cachedProjectsMapToOAuth;

        private readonly BIM360Api _bim360Api;
        #endregion


        public IList<SkyScraperApiProject> AllCachedProjects { get { return _cachedProjects; } }

        public Dictionary<int, List<string>> AllCachedProjectsMapToOAuth { get { return _cachedProjectsMapToOAuth; } }

        public BIM360CachedProjects(BIM360Api bim360Api)
        {
            _cachedProjects = null;
            _cachedProjectsMapToOAuth = null;

            _bim360Api = bim360Api;
        }


        /// <summary>
        /// Determine if the project corresponding to the Guid was found using the given authentication token.
        /// </summary>
        /// <param name="oAuthId"></param>
        /// <param name="bim360Id"></param>
        /// <returns></returns>
        internal bool IsFromOAuth(int oAuthId, string bim360Id)
        {
            // Throws if Init has never run, because the map is still null. A project returned by
            // several tokens matches each of those token ids.
            return AllCachedProjectsMapToOAuth.Where(x => x.Value.Contains(bim360Id)).Select(x => x.Key).ToList().Contains(oAuthId);
        }


        /// <summary>
        /// Used for debug purposes
        /// </summary>
        internal void PrintCachedProjects()
        {
            if (_cachedProjects == null)
                return;

            foreach (SkyScraperApiProject proj in _cachedProjects)
            {
            }

            if (_cachedProjectsMapToOAuth == null)
                return;

            foreach (KeyValuePair<int, List<string>> kvp in _cachedProjectsMapToOAuth)
            {
            }
        }


        /// <summary>
        /// Initialize the cache containing the projects.  The project list is an aggregate of all projects returned from all given OAuth tokens.
        /// Another cache maintains the relationship between projects and the OAuth Id that reteived the project from BIM360.
        /// </summary>
        /// <param name="tokenDA"></param>
        internal void Init(List<ITokenDataAccess> tokenDA)
        {
            int cnt = 0;

            // The lock serializes concurrent Init calls. Readers take the properties without it,
            // so they see either the old pair of lists or the new pair.
            lock (_lockObject)
            {
                IList<SkyScraperApiProject> project_cache = new List<SkyScraperApiProject>();

                // holds a list of bim360 project ids for each oauth token id
                Dictionary<int, List<string>> map_cache = new Dictionary<int, List<string>>();

                foreach (ITokenDataAccess tda in tokenDA)
                {
                    List<string> projectIds = new List<string>();
                    IList<SkyScraperApiProject> projects = new List<SkyScraperApiProject>();

                    // The counter is pre-incremented, so the log reads 1/N through N/N.
                    _log.Info(String.Format("Starting {0}/{1} token scan. Token Details: {2}", ++cnt, tokenDA.Count, tda.PrintableInfo));
                    try
                    {
                        ITokenResult authToken = tda.GetAuthToken();

                        // A failed or invalid token adds no entry to the map, so IsFromOAuth
                        // returns false for that token id.
                        if (!authToken.Success)
                            continue;

                        if (authToken.Token.Invalid)
                        {
                            _log.WarnMExt("The BIM360 oAuth authorization token is invalid.  Please reset this in the Dalrafen host server oAuth settings.", null);
                            continue;
                        }
                        
                        // Each token gets its own copy of the shared API object, so the projects
                        // returned belong to that token.
                        BIM360Api bimApi = BIM360Api.Copy(tda, _bim360Api);

                        bimApi.GetAllProjects(projects, true);

                        if (projects == null || projects.Count == 0)
                            _log.Warn("No projects found for Token: " + tda.PrintableInfo);
                        else
                        {
                            foreach (SkyScraperApiProject proj in projects)
                            {
                                // Projects are de-duplicated by Id. The first token to return a
                                // project supplies the instance kept in the list.
                                SkyScraperApiProject existingProject = project_cache.FirstOrDefault(pp => pp.Id == proj.Id);

                                // if proj not already in the master list then add it
                                if (existingProject == null)
                                    project_cache.Add(proj);


                                // The id is recorded for this token even when another token
                                // already added the project.
                                projectIds.Add(proj.Id);
                            }
                        }

                        // map this oauth id to the projects it found
                        map_cache.Add(tda.TokenIdentifier, projectIds);

                    }
                    catch (Exception ex)
                    {
                        _log.Warn("Unable to query for projects using token. Token Details: " + tda.PrintableInfo + " Error Details: " + ex.Message);
                    }
                }
                // set cache
                set(project_cache, map_cache);
            }
        }


        /// <summary>
        /// Fill the cache.
        /// </summary>
        /// <param name="primaryProjects"></param>
        /// <param name="authIdProjects"></param>
        private void set(IList<SkyScraperApiProject> primaryProjects, Dictionary<int, List<string>> authIdProjects)
        {
            _cachedProjects = primaryProjects;
            _cachedProjectsMapToOAuth = authIdProjects;
        }
    }
}
