/*
 * Reads and updates project rows and keeps the tags derived from them. Each method opens its own
 * TaskDataClassesDataContext on the stored connection string and disposes it before returning, so
 * returned Project objects are no longer attached to a context. The bulk tag methods walk every
 * project and hand each tag write to TagsDataAccess, counting only the writes it reports as
 * successful. Read methods log errors and return null or an empty list. The two update methods
 * share save, which logs and then rethrows so that the caller can log its own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace Telsavia.Tasks.DataAccess
{
    class ProjectsDataAccess
    {

        #region logging
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Connection string passed to every new data context; it is set once in the constructor.
        /// </summary>
        private readonly string _connStr = string.Empty;

        internal ProjectsDataAccess(string connStr)
        {
            _connStr = connStr;
        }


        /// <summary>
        /// Reports whether the projects table can be read by loading every row; the list itself is
        /// thrown away. Returns false only when the query throws.
        /// </summary>
        internal bool TestAccess()
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    List<Project> projList = context.Projects.ToList();
                }
                catch (Exception ex)
                {
                    _log.Error("Error accessing projects database table", ex);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Sets RemoteMachine and RemoteMonitored on one project. An unknown id is silently
        /// ignored, and lookup or save failures are logged and swallowed, so the caller gets no
        /// signal either way.
        /// </summary>
        internal void UpdateProjectRemote(int Id, bool Remote, string RemoteMachine)
        {
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                Project projectToUpdate = null;
                try
                {
                    // FirstOrDefault leaves projectToUpdate null for an unknown id, and the check
                    // below then skips the update.
                    projectToUpdate = context.Projects.FirstOrDefault(sp => sp.Id == Id);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(" + Id + "): Unable to retrieve project", ex);
                    return;
                }

                // only update if exists
                if (projectToUpdate != null)
                {
                    // The context tracks these changes and writes them only when save calls
                    // SubmitChanges.
                    projectToUpdate.RemoteMachine = RemoteMachine;
                    projectToUpdate.RemoteMonitored = Remote;

                    try
                    {
                        // save has already logged a failure before rethrowing, so a failed submit
                        // is logged twice, once there and once below with the project id.
                        save(context);
                        return;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + Id + "): Unable to update Dalrafen project with new Id.", ex);
                        return;
                    }
                }
            }
        }


        // [AIR-260] Update task scheduler working folders when change is detected
        internal void UpdateProjectWorkingFolder(int Id, string WorkingFolder)
        {
            // Writes a new working folder only when it differs from the stored one, ignoring case;
            // for example, a stored "D:\Work" and a new "d:\work" lead to no write.
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
            {
                Project projectToUpdate = null;
                try
                {
                    projectToUpdate = context.Projects.FirstOrDefault(sp => sp.Id == Id);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(" + Id + "): Unable to retrieve project", ex);
                    return;
                }

                // get out if there's no project to update
                if (projectToUpdate == null) return;

                // get out if the workingfolder is null
                if (String.IsNullOrEmpty(projectToUpdate.WorkingFolder)) return;

                // get out if the workingfolder is the same as it is in the db
                if (projectToUpdate.WorkingFolder.Equals(WorkingFolder, StringComparison.OrdinalIgnoreCase)) return;


                // Reaching here means the project exists, already has a working folder and the new
                // value differs. A project whose stored folder is empty never gets one through
                // this method, because the check above looks at the stored value, not the
                // argument.
                if (projectToUpdate != null)
                {
                    projectToUpdate.WorkingFolder = WorkingFolder;

                    try
                    {
                        save(context);
                        return;
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + Id + "): Unable to update Dalrafen project with new Id.", ex);
                        return;
                    }
                }
            }
        }





        /// <summary>
        /// Submits the pending changes of the caller's context; on failure it logs and rethrows so
        /// each caller can add its own message with the project id.
        /// </summary>
        private void save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();

            }
            catch (Exception ex)
            {
                _log.Error("Error updating Dalrafen Projects", ex);
                throw;
            }
        }


        /// <summary>
        /// Returns the project with the given id and logs its name at debug level; errors are
        /// logged and return null.
        /// </summary>
        public Project GetProject(int projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    var match = context.Projects.FirstOrDefault( p => p.Id == projId);
                    _log.Debug(String.Format("GetProject(): Retrieve project with id {0} = {1}",projId, match.Name));

                    return match;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with id " + projId, ex);
                return null;
            }
        }

        /// <summary>
        /// Loads every project regardless of Active; a failure returns an empty list, which looks
        /// the same as an empty table.
        /// </summary>
        internal IList<Project> GetAll()
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve projects", ex);
                return new List<Project>();
            }
        }


        /// <summary>
        /// Returns only ids; an empty list stands both for no active projects and for a failed
        /// query.
        /// </summary>
        internal List<int> GetAllActive()
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(p => p.Active == true).Select(p => p.Id).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllActive(): Unable to retrieve active projects", ex);
                return new List<int>();
            }
        }

        /// <summary>
        /// Mirror of GetAllActive for projects with Active false, with the same empty-list result
        /// on failure.
        /// </summary>
        internal IList<int> GetAllInActive()
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(p => p.Active == false).Select(p => p.Id).ToList<int>();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllInActive(): Unable to retrieve inactive projects", ex);
                return new List<int>();
            }
        }


        /// <summary>
        /// Math.Abs makes the distance from now count in either direction. Example: with diffHours
        /// 24, a project last scanned 30 hours ago is returned and one scanned 6 hours ago is not.
        /// </summary>
        internal IList<Project> GetAllNotScannedInDiffHours(double diffHours)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {                    
                     // LastScanDate is Utc
                    return context.Projects.Where(x => Math.Abs((x.LastScanDate - DateTime.UtcNow).TotalHours) > diffHours).ToList<Project>();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve projects", ex);
                return new List<Project>();
            }
        }

        /// <summary>
        /// Exact match on ExternalProjectId; when several projects share the id, the first one the
        /// query yields is returned.
        /// </summary>
        public Project GetProjectByExternalId(string projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.FirstOrDefault(p => p.ExternalProjectId == projId);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with external id " + projId, ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetAll, a failure here returns null rather than an empty list.
        /// </summary>
        public List<Project> GetProjectsByExternalId(string projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(p => p.ExternalProjectId == projId).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with external id " + projId, ex);
                return null;
            }
        }

        /// <summary>
        /// Same as GetProjectsByExternalId but limited to active projects.
        /// </summary>
        public List<Project> GetActiveProjectsByExternalId(string projId)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(p => p.ExternalProjectId == projId && p.Active == true).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with external id " + projId, ex);
                return null;
            }
        }

        /// <summary>
        /// Matches names regardless of case by upper-casing both sides; if several names differ
        /// only in case, the first match wins.
        /// </summary>
        public Project GetProjectByName(string name)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.FirstOrDefault(p => p.Name.ToUpper() == name.ToUpper());
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProjectByName(): Unable to retrieve project with name " + name, ex);
                return null;
            }
        }

        /// <summary>
        /// Gives each project a ProjectType tag named after its server type through
        /// getTagNameFromRSV. Returns how many AddTagToProject calls reported success, or 0 on any
        /// error, even if some tags were already written.
        /// </summary>
        public int AddAllProjectTypeTags()
        {
            try
            {
                int count = 0;

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (Project proj in context.Projects)
                    {
                        if (tda.AddTagToProject(proj.Id,getTagNameFromRSV(proj.RevitServerVersion), TagsDataAccess.TagType.ProjectType))
                            count++;
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllProjectTypeTags(): Unable to add Project Type tags to projects!", ex);
                return 0;
            }
        }


        /// <summary>
        /// Keeps the "New Project" tag in step with each project's age. Only the add count is
        /// returned; the removal count goes only to the log.
        /// </summary>
        internal int UpdateAllNewProjectTags()
        {
            try
            {
                int addCount = 0;
                int remvCount = 0;

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    
                    // Example: a project created 10 days ago is newer than the UTC cutoff and gets
                    // the tag, while one created 20 days ago goes to the removal branch.
                    foreach (Project proj in context.Projects)
                    {
                        // What is a 'new' project?  Currently, we are determining this to be a project created in the 14 days prior to this update request.
                        // New project tags will given to those projects in the 14 day mark and REMOVED from those past the 14 day mark!
                        if (proj.DateCreated > System.DateTime.UtcNow.AddDays(-14))
                        {
                            if (tda.AddTagToProject(proj.Id, "New Project", TagsDataAccess.TagType.NewProject))
                                addCount++;
                        }
                        else
                        {
                            if (tda.RemoveTagFromProject(proj.Id, "New Project", TagsDataAccess.TagType.NewProject))
                                remvCount++;

                        }
                            
                    }
                }

                _log.Info(String.Format("Added {0} new project tags. Removed {1} new project tags", addCount, remvCount));
                return addCount;
            }
            catch (Exception ex)
            {
                _log.Error("UpdateAllNewProjectTags(): Unable to update new project tags!", ex);
                return 0;
            }
        }

        /// <summary>
        /// Tags each project with every version from GetRevitVersions, so a file-based project can
        /// get several tags; the count adds up successful additions across all versions.
        /// </summary>
        public int AddAllRevitVersionTags()
        {
            try
            {
                int count = 0;

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (Project proj in context.Projects)
                    {
                        List<string> projVersions = GetRevitVersions(proj);
                        foreach(string projVersion in projVersions)
                            if (tda.AddTagToProject(proj.Id, projVersion, TagsDataAccess.TagType.RevitVersion))
                            count++;
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllProjectTypeTags(): Unable to add Project Type tags to projects!", ex);
                return 0;
            }
        }


        /// <summary>
        /// Tags each project with its office name. Projects without an OfficeId, with no matching
        /// office row or with an empty office name are skipped, and only the last case logs a
        /// warning.
        /// </summary>
        public int AddAllOfficeTags()
        {
            try
            {
                int count = 0;

                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (Project proj in context.Projects)
                    {
                        Office office;
                        if (proj.OfficeId.HasValue)
                        {
                            // The office lookup runs inside the same context, which means one
                            // extra query for each project that has an office.
                            office = context.Offices.FirstOrDefault(x => x.Id == proj.OfficeId);
                            if (office != null)
                            {
                                if (string.IsNullOrEmpty(office.Name))
                                {
                                    _log.Warn(String.Format("Office has an empty name in the offices table and can't be tagged for Project {0}({1}) - Office ID: {2}", proj.Name, proj.Id, proj.OfficeId));
                                }
                                else
                                {
                                    if (tda.AddTagToProject(proj.Id, office.Name, TagsDataAccess.TagType.Office)) count++;
                                }
                            }
                        }
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllOfficeTags(): Unable to add office tags to projects!", ex);
                return 0;
            }
        }

        /// <summary>
        /// For "FILE" projects the versions come from that project's models, made distinct and
        /// without "UNKNOWN". Every other type yields exactly one entry from getVersionFromRSV.
        /// Returns null on error.
        /// </summary>
        public List<string> GetRevitVersions(Project p)
        {
            try
            {
                using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(_connStr))
                {
                    List<string> versions = new List<string>();

                    // ToUpper lets "file" or "File" also take the model-based path.
                    if (p.RevitServerVersion.ToUpper() == "FILE")
                    {
                        versions  = context.RevitServerModels
                            .Where(r => r.ProjectId == p.Id && r.RevitVersion != "UNKNOWN")
                            .Select(v => v.RevitVersion)
                            .Distinct()
                            .ToList();                        
                    }
                    else 
                    {
                        versions = new List<string> { getVersionFromRSV(p) };
                    }



                    return versions;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRevitVersions(): Unable to retrieve revit versions for project " + p.Name, ex);
                return null;
            }
        }


        /// <summary>
        /// Maps the server type, ignoring case, to a tag name; for example, "skyscraper" gives
        /// "C4R", and any value not listed gives "Revit Server".
        /// </summary>
        private string getTagNameFromRSV(string revitServerVersion)
        {
            switch (revitServerVersion.ToUpper())
            {
                case "FILE":
                    return "File-Based";
                case "SKYSCRAPER":                
                    return "C4R";
                case "BIM360DOCS":
                    return "BIM360";
                case "PROJECTWISE":
                    return "ProjectWise";
                default:
                    return "Revit Server";                    
            }
        }

        /// <summary>
        /// For BIM360DOCS, SKYSCRAPER and PROJECTWISE the version is kept separately in
        /// ExternalProjectRevitVersion. For other non-file types the RevitServerVersion value
        /// itself is returned as the version.
        /// </summary>
        private string getVersionFromRSV(Project p)
        {
            //if "FILE", then versions should come from the model...
            switch (p.RevitServerVersion.ToUpper())
            {
                case "FILE":
                    return "File-Based";
                case "BIM360DOCS":
                case "SKYSCRAPER":
                case "PROJECTWISE":
                    return p.ExternalProjectRevitVersion;
                default:
                    return p.RevitServerVersion;
            }            
        }

    }
}
