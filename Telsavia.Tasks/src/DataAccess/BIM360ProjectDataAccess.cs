/*
 * Reads, updates and deletes BIM360/ACC project records (SkyscraperProjects) with their models and
 * OAuth tokens, and prunes records that no Dalrafen Project references. A record counts as in use
 * when a Project with a RevitServerVersion of "skyscraper" or "bim360docs", in any case, holds its
 * SkyscraperId in ExternalProjectId. Each method that queries the database opens its own data
 * context from the stored connection string and disposes it before returning, so the connection
 * string is the only state shared between calls. Lookups by lists of ids go through getAllWithIds,
 * which queries in batches of 2000, and writes go through save, which logs and rethrows. Most
 * methods catch their own exceptions, log them and return false, null or an empty list.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class BIM360ProjectDataAccess
    {
        /// <summary>
        /// One logger shared by all instances, named after this class through reflection.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Connection string passed to every TaskDataClassesDataContext this class creates; it is
        /// set once in the constructor and is readonly afterwards.
        /// </summary>
        private readonly string _connStr = string.Empty;
        internal BIM360ProjectDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Check that the connection is valid by querying the skyscraper projects table.
        /// </summary>
        public bool TestAccess()
        {
            // Reading the whole table forces a real round trip to the database; any exception from
            // that read is logged and turned into false rather than thrown.
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    context.SkyscraperProjects.ToList();
                }
                catch (Exception ex)
                {
                    _log.Error("Error accessing skyscraper projects database table", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns every row in the table. On any error it logs and returns an empty list, so an
        /// empty result does not by itself mean the table is empty.
        /// </summary>
        public IList<SkyscraperProject> GetAll()
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    // ToList materialises the rows before the using block disposes the context.
                    return context.SkyscraperProjects.ToList();
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve skyscraper projects", ex);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Returns the records referenced by in-use Dalrafen Projects. Both branches return
        /// getAllWithIds of the same id list, so testForDuplicates only decides whether full
        /// Project rows are loaded and whether sharing of one BIM360 project by several Dalrafen
        /// Projects is logged. Any failure yields an empty list.
        /// </summary>
        public IList<SkyscraperProject> GetAllUsed(bool testForDuplicates)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    if (!testForDuplicates)
                    {   // if we don't care about multiple BIM 360 Projects using the same Dalrafen Project,
                        //  we can skip a lot of this
                        var skyscraperProjectIds = context.Projects.Where(p => p.ExternalProjectId != null &&
                                                 (p.RevitServerVersion.ToLower() == "skyscraper" ||
                                                    p.RevitServerVersion.ToLower() == "bim360docs"))
                                     .Select(p => p.ExternalProjectId)
                                     .ToList();
                        // Ids that have no matching record are simply absent from the result.
                        List<SkyscraperProject> usedProjects = getAllWithIds(skyscraperProjectIds);
                        _log.Debug(string.Format("Finding the in-use projects for {0} BIM360 ids.", skyscraperProjectIds.Count));
                        return usedProjects;
                    }

                    // find all external project ids (BIM 360 Project Id) that have been used with a Dalrafen Project
                    //  make a list of all of those
                    List<Project> pList = context.Projects.Where(p => p.ExternalProjectId != null &&
                                                 (p.RevitServerVersion.ToLower() == "skyscraper" ||
                                                    p.RevitServerVersion.ToLower() == "bim360docs"))
                                     .ToList();
                    if (pList.Count == 0)
                        _log.Warn(String.Format("Found {0} BIM360/ACC projects with associated External ProjectIds.", pList.Count));
                    else
                        _log.Info(String.Format("Found {0} BIM360/ACC projects with associated External ProjectIds.", pList.Count));

                    // One entry per Project, so an id used by two Projects appears twice in this
                    // list.
                    List<string> skyscraperProjectIds = pList.Select(p => p.ExternalProjectId).ToList();
                    if (pList.Count == 0)
                        _log.Warn(String.Format("Found {0}  BIM360/ACC project external ids associated with Dalrafen Project.", skyscraperProjectIds.Count));
                    else
                        _log.Debug(String.Format("Found {0} BIM360/ACC project external ids associated with Dalrafen Project.", pList.Count));

                    // incomingIds counts Project references while retVal counts the records found,
                    // so they differ when Projects share an id or an id has no record. Example:
                    // Projects with ids A, A and B give incomingIds 3; if records exist for A and
                    // B, retVal has 2 and the grouping below runs.
                    int incomingIds = skyscraperProjectIds.Count;
                    List<SkyscraperProject> retVal            = getAllWithIds(skyscraperProjectIds);
                    if (incomingIds != retVal.Count)
                    {
                        _log.Info(String.Format("Found {0} Dalrafen projects ids associated with {1} actual BIM360/ACC projects.", incomingIds, retVal.Count));

                        // collect the Dalrafen Projects that point to the same BIM 360 project
                        Dictionary<string, List<Project>> projects = new Dictionary<string, List<Project>>();
                        // Groups the Projects by ExternalProjectId; for ids A, A, B this builds A
                        // with two Projects and B with one.
                        foreach (Project p in pList)
                        {
                            List<Project> l;
                            if (projects.TryGetValue(p.ExternalProjectId, out l) && l != null)
                            {
                                l.Add(p);
                                projects[p.ExternalProjectId] = l;
                            }
                            else
                            {
                                l = new List<Project>();
                                l.Add(p);
                                projects.Add(p.ExternalProjectId, l);
                            }
                        }

                        // check for the multiple Projects pointing to the same BIM 360 project
                        //  This happens when Projects are put through the Data Migration Wizard
                        _log.Info("Found more than one Dalrafen project using the same BIM360 project:");
                        // Each group is matched to its record by SkyscraperId; groups with more
                        // than one Project are reported as shared, and single-Project groups are
                        // logged only when their record was found.
                        foreach (KeyValuePair<string, List<Project>> pair in projects)
                        {
                            // FirstOrDefault gives null when no record carries this id, which the
                            // log line below prints as UNKNOWN.
                            SkyscraperProject bim360Project = retVal.FirstOrDefault(x => x.SkyscraperId == pair.Key);
                            if (pair.Value.Count > 1)
                                _log.Info("  => These Dalrafen Projects (" + string.Join(",", pair.Value.Select(x => x.Name)) + ") point to the same BIM360 Project: " + (bim360Project != null ? bim360Project.Name : "UNKNOWN"));
                            else if (pair.Value.Count == 1)
                            {
                                Project project = pair.Value[0];
                                if (skyscraperProjectIds.Count > 0 && bim360Project != null)
                                    _log.Info(String.Format("  => Although this looked like a multiple used project because we found {0} BIM360 Ids, only one Dalrafen Project ({1}) was referencing the BIM 360/ACC project {2} ({3})",
                                                            skyscraperProjectIds.Count, project.Name, bim360Project.Name, bim360Project.Id));
                            }
                            else if (pair.Value.Count <= 0)
                                _log.Info(String.Format("  => Although this looked like a multiple used project, we didn't find any Dalrafen Projects reference BIM 360/ACC project {0} ({1})",
                                                        bim360Project.Name, bim360Project.Id));
                        }
                    }
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllUsed(): Unable to retrieve skyscraper projects", ex);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Deletes records that no in-use Project references and whose LastQueried lies more than
        /// numDays before the current UTC time, and reports referenced records that are equally
        /// stale without deleting them. Example: with numDays 30, an unreferenced record last
        /// queried 31 days ago is deleted. Returns false only when an exception reaches the catch;
        /// the result of each individual Delete is not checked.
        /// </summary>
        internal bool CleanupProjectsUnusedInDays(int numDays)
        {
            try
            {
                IList<SkyscraperProject> cleanupProjects = null;
                IList<SkyscraperProject> queriedOldProjects = null;
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    // just find Skyscraper Projects that are not in the collection that we know 
                    // should be active Projects.
                    List<string> skyscraperProjectIdIds = context.Projects.Where(p => p.ExternalProjectId != null &&
                                                                (p.RevitServerVersion.ToLower() == "skyscraper" ||
                                                                 p.RevitServerVersion.ToLower() == "bim360docs"))
                                                .Select(p => p.ExternalProjectId)
                                                .ToList();
                    _log.Info(string.Format("Finding the cleanup projects for {0} Projects in-use.", skyscraperProjectIdIds.Count));
                    // Above 2000 ids the Contains in the else branch would pass too many SQL
                    // parameters, so unreferenced records are filtered in memory by getAllNotInIds
                    // and referenced ones are loaded in batches by getAllWithIds; the age test
                    // then runs in memory on both lists.
                    if (skyscraperProjectIdIds.Count > 2000)
                    {
                        cleanupProjects = getAllNotInIds(skyscraperProjectIdIds)
                                            .Where(sp => sp.LastQueried < DateTime.UtcNow - TimeSpan.FromDays(numDays))
                                            .ToList();
                        queriedOldProjects = getAllWithIds(skyscraperProjectIdIds)
                                            .Where(sp => sp.LastQueried < DateTime.UtcNow - TimeSpan.FromDays(numDays))
                                            .ToList();
                    }
                    else
                    {
                        // At 2000 ids or fewer, the membership test and the age test are
                        // translated together into one query for each list.
                        cleanupProjects = context.SkyscraperProjects
                                            .Where(sp => !skyscraperProjectIdIds.Contains(sp.SkyscraperId) &&
                                                sp.LastQueried < DateTime.UtcNow - TimeSpan.FromDays(numDays))
                                            .ToList();
                        queriedOldProjects = context.SkyscraperProjects
                                            .Where(sp => skyscraperProjectIdIds.Contains(sp.SkyscraperId) &&
                                                sp.LastQueried < DateTime.UtcNow - TimeSpan.FromDays(numDays))
                                            .ToList();
                    }

                    // Referenced but stale records are only reported; they stay in the table.
                    if (queriedOldProjects != null && queriedOldProjects.Count > 0)
                    {
                        _log.Info(string.Format("{0} Dalrafen BIM360 projects were not scanned in {1} days: {2}.",
                            queriedOldProjects.Count, numDays, string.Join(", ", queriedOldProjects.Select(x => x.Name))));
                    }
                }

                if (cleanupProjects == null || cleanupProjects.Count == 0)
                    return true;

                _log.Info(string.Format("Cleaning up {0} BIM360 projects: {1}.",
                    cleanupProjects.Count, string.Join(", ", cleanupProjects.Select(x => x.Name))));

                int removeCounter = 0;
                // The outer context is already disposed here; each Delete opens its own context
                // and commits separately, so deletions done before a failure stay in place, and
                // because Delete returns false instead of throwing, the loop carries on.
                foreach (SkyscraperProject skyscraperProject in cleanupProjects)
                {
                    Delete(skyscraperProject.Id);

                    // removeCounter is post-incremented, so the entries are logged as 0/N up to
                    // N-1/N.
                    _log.Info(string.Format("Cleaned up unused BIM360 project {0}/{1} - {2} (Last Queried: {3})",
                        removeCounter++, cleanupProjects.Count, skyscraperProject.Name, skyscraperProject.LastQueried));
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("CleanupProjectsUnusedInDays(): Unable to cleanup skyscraper projects", ex);
                return false;
            }
        }


        /// <summary>
        /// Deletes every SkyscraperProjectModel whose parent record is not in use, taking the
        /// in-use record ids from GetAllUsed(false). Returns false when the fallback lookup, the
        /// loading of models or the save throws.
        /// </summary>
        internal bool CleanupModelsUnused()
        {
            try
            {
                IList<SkyscraperProject> retVal = GetAllUsed(false);
                List<int> usedIds = new List<int>();
                // usedIds holds integer primary keys of records, matched below against each
                // model's SkyscraperProjectId.
                if (retVal != null && retVal.Count > 0)
                    usedIds = retVal.Select(p => p.Id).ToList();

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    // If GetAllUsed returned nothing, the in-use ids are read again here, so that a
                    // failed lookup throws instead of leaving usedIds empty.
                    if (usedIds.Count == 0)
                        usedIds = context.SkyscraperProjects
                            .Where(sp => context.Projects.Any(p => p.ExternalProjectId == sp.SkyscraperId &&
                                (p.RevitServerVersion.ToLower() == "skyscraper" ||
                                 p.RevitServerVersion.ToLower() == "bim360docs")))
                            .Select(sp => sp.Id).ToList();
                    // When no record is in use, usedIds is empty and every model row
                    // matches. All the deletions then go out in the single save below. The
                    // models are filtered in memory, so the 2100-parameter limit on Contains
                    // does not apply to usedIds.
                    IList<SkyscraperProjectModel> skyscraperProjectModels = context.SkyscraperProjectModels.ToList()
                        .Where(sp => usedIds.Contains(sp.SkyscraperProjectId) == false).ToList();

                    int removeCounter = 0;
                    foreach (SkyscraperProjectModel skyscraperProject in skyscraperProjectModels)
                    {
                        _log.Info(string.Format("Cleaning up unused BIM360 model {0}/{1} - {2}", 
                            removeCounter++, skyscraperProjectModels.Count, skyscraperProject.Name));

                        // The model was loaded by this same context, so DeleteOnSubmit only marks
                        // it for removal on the next submit.
                        context.SkyscraperProjectModels.DeleteOnSubmit(skyscraperProject);
                    }
                    // save logs and rethrows, so a failed submit reaches the catch below and the
                    // method returns false.
                    save(context);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("CleanupModelsUnused: Unable to retrieve skyscraper models", ex);
                return false;
            }
        }

        /// <summary>
        /// Looks up one record by its external id. Returns null both when none matches and when the
        /// query fails; if several rows share the id, the first one returned is used.
        /// </summary>
        public SkyscraperProject GetBySkyscraperId(string skyscraperId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    return context.SkyscraperProjects.FirstOrDefault(sp => sp.SkyscraperId == skyscraperId);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetBySkyscraperId(" + skyscraperId + "): Unable to retrieve skyscraper project", ex);
                return null;
            }
        }

        /// <summary>
        /// Queues and commits the given entity in a fresh context and returns that same instance.
        /// On failure the error is logged by save and again here, and null is returned.
        /// </summary>
        public SkyscraperProject Insert(SkyscraperProject skyscraperProject)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    context.SkyscraperProjects.InsertOnSubmit(skyscraperProject);
                    save(context);
                    return skyscraperProject;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Insert(): Error inserting SkyscraperProject", ex);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the descriptive fields and InitialScanDate of the record with the given Id.
        /// Unlike Update, it leaves LastQueried alone and does not repoint Projects that reference
        /// the old SkyscraperId. Returns null when no row has that Id, when the lookup throws or
        /// when the save fails.
        /// </summary>
        internal SkyscraperProject UpdateInitialDate(int id, string skyscraperId,
                                                            string hostname, 
                                                            string name, string hubId, string hubType, string hubRegion, string projectType, DateTime initialDate)
        {
            SkyscraperProject skyscraperProject = null;
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {   // load up the datacontext
                try
                {
                    // SingleOrDefault throws when more than one row has this Id; that lands in the
                    // catch and returns null.
                    skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(" + id + ", " + name + "): Unable to retrieve skyscraper project", ex);
                    return null;
                }

                // The entity is tracked by this context, so the save below writes these field
                // changes.
                if (skyscraperProject != null)
                {   // change the name
                    skyscraperProject.SkyscraperId = skyscraperId;
                    skyscraperProject.HostName = hostname;
                    skyscraperProject.Name = name;
                    skyscraperProject.HubType = hubType;
                    skyscraperProject.HubId = hubId;
                    skyscraperProject.HubRegion = hubRegion;
                    skyscraperProject.InitialScanDate = initialDate;
                    skyscraperProject.ProjectType = projectType;

                    try
                    {
                        save(context);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + id + ", " + name + "): Unable to update BIM360 project with new Intial scan date.", ex);
                        return null;
                    }
                    return skyscraperProject;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Overwrites the record's fields, stamps LastQueried with the current UTC time and, when
        /// SkyscraperId changes, repoints every Project that referenced the old value. Project and
        /// record changes go out together in one save. Returns the updated entity, or null when the
        /// record is absent or an error occurs.
        /// </summary>
        public SkyscraperProject Update(int id, string skyscraperId,
                                               string hostname,
                                               string name, string hubId, string hubType, string region, string projectType)
        {
            SkyscraperProject skyscraperProject = null;
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {   // load up the datacontext
                try
                {
                    skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(" + id + ", " + name + "): Unable to retrieve skyscraper project", ex);
                    return null;
                }

                if (skyscraperProject != null)
                {   // change the name
                    if(skyscraperProject.SkyscraperId != skyscraperId)
                    {   // also update any Projects associated with this BIM 360 project
                        // This has to run before SkyscraperId is reassigned below: the query reads
                        // skyscraperProject.SkyscraperId when the foreach enumerates it, so after
                        // the assignment it would match Projects already holding the new id.
                        foreach (Project p in context.Projects.Where(p => p.ExternalProjectId == skyscraperProject.SkyscraperId))
                        {
                            _log.Warn("Updating BIM360 Project Id for Project: " + skyscraperProject.Name + " from " +
                                      skyscraperProject.SkyscraperId + " to " + skyscraperId);
                            p.ExternalProjectId = skyscraperId;
                        }
                    }
                    _log.Debug("Updating BIM360 Project: " + skyscraperProject.Name + " from " + 
                               skyscraperId + " old date " + skyscraperProject.LastQueried.ToString() + 
                               " to new date " + DateTime.Now.ToString());
                    skyscraperProject.SkyscraperId = skyscraperId;
                    skyscraperProject.HostName = hostname;
                    skyscraperProject.Name = name;
                    // CleanupProjectsUnusedInDays measures age against LastQueried, so each
                    // successful Update keeps the record out of cleanup for the next numDays.
                    skyscraperProject.LastQueried = DateTime.UtcNow; 
                    skyscraperProject.HubType = hubType;
                    skyscraperProject.HubId = hubId;
                    skyscraperProject.HubRegion = region;
                    skyscraperProject.ProjectType = projectType;

                    try
                    {
                        save(context);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + id + ", " + name + "): Unable to update BIM360 project with new Id.", ex);
                        return null;
                    }
                    return skyscraperProject;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Removes a record together with its models and OAuth tokens. The models are committed in
        /// a first save and the tokens and the record in a second, so if the second save fails the
        /// models are already gone. Returns true after both saves and false when anything throws.
        /// </summary>
        public bool Delete(int skyscraperProjectId)
        {
            try
            {
                SkyscraperProject skyscraperProject = null;
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    try
                    {
                        skyscraperProject = context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == skyscraperProjectId);
                    }
                    catch (Exception ex)
                    {
                        // A lookup failure is logged only at debug level before returning false.
                        _log.Debug("Delete(" + skyscraperProjectId + "): Unable to retrieve skyscraper project", ex);
                        return false;
                    }

                    _log.Debug("Delete(" + skyscraperProjectId + "): Delete " + skyscraperProject.SkyscraperProjectModels.Count + " project models");
                    foreach(SkyscraperProjectModel toRemove in skyscraperProject.SkyscraperProjectModels)
                    {
                        context.SkyscraperProjectModels.DeleteOnSubmit(toRemove);
                    }
                    save(context);

                    _log.Debug("Delete(" + skyscraperProjectId + "): Delete " + skyscraperProject.SkyscraperProjectOAuthTokens.Count + " project oauth token models");
                    foreach (SkyscraperProjectOAuthToken toRemove in skyscraperProject.SkyscraperProjectOAuthTokens)
                    {
                        context.SkyscraperProjectOAuthTokens.DeleteOnSubmit(toRemove);
                    }

                    // Queued after the tokens, so the record and its tokens are committed together
                    // by the next save.
                    context.SkyscraperProjects.DeleteOnSubmit(skyscraperProject);
                    save(context);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Delete(): Error deleting SkyscraperProject", ex);
                return false;
            }
        }
        /// <summary>
        /// Loads the records whose SkyscraperId is in the list, running one query per batch of at
        /// most 2000 ids. Example: 4500 ids run three queries with 2000, 2000 and 500 ids. An empty
        /// list runs no query; on error the rows gathered so far are dropped and an empty list is
        /// returned.
        /// </summary>
        private List<SkyscraperProject> getAllWithIds(List<string> skyscraperProjectIds)
        {
            List<SkyscraperProject> retVal = new List<SkyscraperProject>();
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    // Copies the list so RemoveRange below drains the copy; GetAllUsed and
                    // CleanupProjectsUnusedInDays keep using their own list after this call.
                    skyscraperProjectIds = new List<string>(skyscraperProjectIds);
                    List<string> tempSkyscraperIds = skyscraperProjectIds;
                    int numberToLoad;
                    while (skyscraperProjectIds.Count > 0)
                    {   // load the projects in chunks of 2000 (if the IN clause goes more than 2100 entries, the query will fail)
                        numberToLoad = 0;
                        if (skyscraperProjectIds.Count < 2000)
                            numberToLoad = skyscraperProjectIds.Count;
                        else
                            numberToLoad = 2000;

                        // The query captures tempSkyscraperIds and ToList runs it at once, so each
                        // query sees only the current batch.
                        tempSkyscraperIds = skyscraperProjectIds.GetRange(0, numberToLoad);
                        // Within one batch repeated ids match a record once, but an id present in
                        // two batches adds its record twice.
                        retVal.AddRange(context.SkyscraperProjects.Where(sp => tempSkyscraperIds.Contains(sp.SkyscraperId)).ToList());

                        skyscraperProjectIds.RemoveRange(0, numberToLoad);
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("getAllWithIds(): Unable to retrieve skyscraper projects from a list of ids", ex);
                return new List<SkyscraperProject>();
            }
        }
        private List<SkyscraperProject> getAllNotInIds(List<string> skyscraperProjectIds)
        {
            List<SkyscraperProject> retVal = new List<SkyscraperProject>();
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {   // load up the datacontext
                    // the ids are matched in memory, so the IN clause limit does not apply
                    HashSet<string> usedIds = new HashSet<string>(skyscraperProjectIds);
                    // AsEnumerable switches to in-memory LINQ, so the whole table is read before
                    // filtering; an empty id list therefore returns every record.
                    retVal.AddRange(context.SkyscraperProjects.AsEnumerable().Where(sp => !usedIds.Contains(sp.SkyscraperId)));
                }
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("getAllWithIds(): Unable to retrieve skyscraper projects from a list of ids", ex);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Commits all pending changes on the context. Failures are logged and rethrown unchanged,
        /// so each caller's own catch decides the result and logs the error a second time.
        /// </summary>
        private void save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                _log.Error("Error updating Skyscraper Projects", ex);
                throw;
            }
        }
    }
}
