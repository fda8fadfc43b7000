/*
 * Brings the table that maps OAuth tokens to projects in line with a dictionary from token id to
 * lists of project SkyscraperId strings. ReplaceAll first inserts any missing pairs, finding each
 * id among all projects loaded through BIM360ProjectDataAccess. DeleteInvalidTokens then removes
 * rows whose token is absent from the dictionary, or whose project's id is not in that token's
 * list. Each step opens its own data context and commits through Save, so the inserts are
 * committed before the deletion pass reads the table. Exceptions are logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class BIM360PrjOAuthTokenDataAccess
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Connection string for every data context and project lookup here; it is set only by the
        /// constructor.
        /// </summary>
        string _connStr = string.Empty;

        public BIM360PrjOAuthTokenDataAccess(string connStr)
        {
            _connStr = connStr;
        }


        /// <summary>
        /// This will overwrite any SkyscraperProjectOAuthToken mappings and then remove in valid ones
        /// </summary>
        internal bool ReplaceAll(Dictionary<int, List<string>> oAuthIdToProjects)
        {
            try
            {
                // An empty dictionary returns true before any work, so empty input leaves all
                // existing mappings in place.
                if (oAuthIdToProjects.Count == 0)
                {
                    return true;
                }
            
                var isChanged = false;
                var spDataAccess = new BIM360ProjectDataAccess(_connStr);
                // All projects are loaded once and searched in memory for each id.
                IList<SkyscraperProject> allSkyProjects = spDataAccess.GetAll();
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    foreach (var kvp in oAuthIdToProjects)
                    {
                        foreach (var skyId in kvp.Value)
                        {
                            // An id not found among the projects is skipped with a warning instead
                            // of failing the whole call.
                            var proj = allSkyProjects.FirstOrDefault(x => x.SkyscraperId == skyId);
                            if (proj == null)
                            {
                                log.Warn("ReplaceAll(): Unable to find missing project : " + skyId + ". Skipping...");
                                continue;
                            }

                            // Only missing pairs are inserted, so running again with the same
                            // input adds nothing; for example, token 5 with ids A and B, where
                            // only A is mapped, inserts one row for B.
                            var match = context.SkyscraperProjectOAuthTokens
                                             .FirstOrDefault(ot => 
                                                                              ot.SkyscraperProjectId == proj.Id 
                                                                           && ot.OauthTokenId == kvp.Key);
                            if (match == null)
                            {
                                context.SkyscraperProjectOAuthTokens.InsertOnSubmit(new SkyscraperProjectOAuthToken
                                {
                                    OauthTokenId = kvp.Key,
                                    SkyscraperProjectId = proj.Id
                                });
                                isChanged = true;
                            }
                        }
                    }
                    // SubmitChanges runs only when at least one insert was queued.
                    if (isChanged)
                    {
                        Save(context);
                    }
                }



                //Delete any projects that are still stale 
                
                if (!DeleteInvalidTokens(oAuthIdToProjects))
                {
                    // Deletion runs after the inserts were saved, so a failed deletion makes the
                    // call return false even though the inserts stay committed.
                    return false;
                }

            }
            catch (Exception ex)
            {
                log.Error("ReplaceAll(): Unable to replace all the oAuth Project token mappings ", ex);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Collects the mapping rows to drop and deletes them in one submit; returns true on empty
        /// input or success, and false if loading or saving throws.
        /// </summary>
        private bool DeleteInvalidTokens(Dictionary<int, List<string>> oAuthIdToProjects)
        {
            try
            {
                if (oAuthIdToProjects.Count == 0)
                {
                    return true;
                }

               
                var spDataAccess = new BIM360ProjectDataAccess(_connStr);
                IList<SkyscraperProject> allSkyProjects = spDataAccess.GetAll();
                List<SkyscraperProjectOAuthToken> itemsToDelete = new List<SkyscraperProjectOAuthToken>();
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    // Walks every mapping row in the table, not just the rows for tokens in the
                    // dictionary.
                    foreach (var ot in context.SkyscraperProjectOAuthTokens)
                    {
                        //Revisit the list of known bindings and delete anything that isn't here anymore
                        if (!oAuthIdToProjects.TryGetValue(ot.OauthTokenId, out List<string> knownSkyIds))
                        {
                            //If the dictionary doesn't have the oAuth then this isn't confirmed 
                            itemsToDelete.Add(ot);
                            continue; 
                        }

                        var matchedProj = allSkyProjects.FirstOrDefault(x => x.Id == ot.SkyscraperProjectId);
                        // Such rows are kept, since they can't be checked against the id list.
                        if (matchedProj == null)
                        {
                            //If the project doesn't exist then we wouldn't find it here
                            continue;
                        }
                        //Compare by skyscraper id because it's GUID and is on the list from CG
                        var match = knownSkyIds.FirstOrDefault(x => x == matchedProj.SkyscraperId);
                     
                        // For example, if token 5 lists only id A, its row pointing at the project
                        // with id B is deleted.
                        if (match == null)
                        {
                            itemsToDelete.Add(ot);
                        }
                        
                    }
                    if (itemsToDelete.Count > 0)
                    {

                        context.SkyscraperProjectOAuthTokens.DeleteAllOnSubmit(itemsToDelete);
                        Save(context);
                    
                    }
                }


            }
            catch (Exception ex)
            {
                log.Error("DeleteInvalidTokens(): Unable to replace all the oAuth Project token mappings ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Commits pending changes on the given context; errors are logged and rethrown, so the
        /// callers' catch blocks turn them into false.
        /// </summary>
        public void Save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                log.Error("Error updating BIM360 OAuth Project Token Mappings", ex);
                throw;
            }
            
        }


    }
}
