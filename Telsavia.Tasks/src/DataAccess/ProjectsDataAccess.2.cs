/*
 * Reads and updates project rows through short-lived TaskDataClassesDataContext instances, each
 * opened from the stored connection string and disposed before the method returns. Query methods
 * turn results into lists or single entities inside the using block, and on any exception they log
 * it and return an empty list, null or 0 rather than throwing. The bulk tagging methods walk every
 * project and pass a tag name, taken from the project's own fields, its office or its models, to
 * TagsDataAccess, counting the calls that report success. Writes go through save, which logs a
 * failed SubmitChanges and rethrows it to the caller.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class ProjectsDataAccess
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once by the constructor; every method builds its own data context from it, so no
        /// context or tracked entity is shared between calls.
        /// </summary>
        private readonly string _connStr = string.Empty;

        internal ProjectsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// Probes the database by loading the whole Projects table; any failure during the query is
        /// logged and reported as false, while success discards the rows and returns true.
        /// </summary>
        internal bool TestAccess()
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                try
                {
                    var projs = context.Projects.ToList();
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
        /// Sets the remote machine name and the remote-monitored flag on one project and saves
        /// them. If the lookup fails, including when more than one row has the Id and
        /// SingleOrDefault throws, it logs and returns without changes. An unknown Id changes
        /// nothing and logs nothing. A failed save is logged by save and again here, then
        /// swallowed, so callers never learn the outcome.
        /// </summary>
        internal void UpdateProjectRemote(int Id, bool Remote, string RemoteMachine)
        {
            using (var context = new TaskDataClassesDataContext(_connStr))
            {
                Project p = null;
                try
                {
                    p = context.Projects.SingleOrDefault(sp => sp.Id == Id);
                }
                catch (Exception ex)
                {
                    _log.Error("Update(" + Id.ToString() + "): Unable to retrieve project", ex);
                    return;
                }
                if (p != null)
                {
                    // Changes are made to the entity tracked by this context, so the following
                    // SubmitChanges writes them back to the same row.
                    p.RemoteMachine = RemoteMachine;
                    p.RemoteMonitored = Remote;
                    try
                    {
                        save(context);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Update(" + Id.ToString() + "): Unable to update Dalrafen project with new Id.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Logs and then rethrows with the original stack trace, so each caller can decide whether
        /// to swallow the error or abort its own work.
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
        /// Returns the first project with the given Id; any exception during the lookup or the log
        /// line is logged and turned into null.
        /// </summary>
        public Project GetProject(int projId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    Project project = context.Projects.FirstOrDefault(p => p.Id == projId);
                    _log.Info($"GetProject(): Retrieve project with id {projId} = {project.Name}");
                    return project;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with id " + projId.ToString(), ex);
                return null;
            }
        }

        internal IList<Project> GetAll()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // ToList runs the query while the context is still open; returning the query
                    // itself would leave it to run against a disposed context.
                    return context.Projects.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve projects", ex);
                return new List<Project>();
            }
        }

        internal List<int> GetAllActive()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Only the Ids of projects flagged Active are returned, not the entities.
                    return context.Projects.Where(p => p.Active == true).Select(p => p.Id).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllActive(): Unable to retrieve projects", ex);
                return new List<int>();
            }
        }

        internal IList<int> GetAllInActive()
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(p => p.Active == false).Select(p => p.Id).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAllInActive(): Unable to retrieve projects", ex);
                return new List<int>();
            }
        }

        /// <summary>
        /// Selects projects whose last scan is more than diffHours away from the current UTC time
        /// in either direction, because of Math.Abs. For example, with diffHours 24, a project last
        /// scanned 30 hours ago gives a difference of -30 hours, absolute value 30, and is
        /// returned; one scanned 10 hours ago is not.
        /// </summary>
        internal IList<Project> GetAllNotScannedInDiffHours(double diffHours)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    return context.Projects.Where(x => Math.Abs(x.LastScanDate.Subtract(DateTime.UtcNow).TotalHours) > diffHours).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetAll(): Unable to retrieve projects", ex);
                return new List<Project>();
            }
        }

        public Project GetProjectByExternalId(string projId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Several projects may share an external id; this returns only the first one
                    // the database yields.
                    return context.Projects.FirstOrDefault(p => p.ExternalProjectId == projId);
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with external id " + projId, ex);
                return null;
            }
        }

        public List<Project> GetProjectsByExternalId(string projId)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // Unlike GetAll, a failure here returns null rather than an empty list, so
                    // callers have to check for null.
                    return context.Projects.Where(p => p.ExternalProjectId == projId).ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetProject(): Unable to retrieve project with external id " + projId, ex);
                return null;
            }
        }

        public Project GetProjectByName(string name)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    // The match ignores case because both sides are upper-cased; for example, a
                    // stored name "Tower A" is found by "tower a".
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
        /// Adds a project-type tag to every project, using the name getTagNameFromRSV derives from
        /// its RevitServerVersion, and returns how many AddTagToProject calls returned true. An
        /// exception at any project stops the loop and returns 0, although tags added before that
        /// point stay in place.
        /// </summary>
        public int AddAllProjectTypeTags()
        {
            try
            {
                int retVal = 0;
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (var p in context.Projects)
                    {
                        if (tda.AddTagToProject(p.Id, getTagNameFromRSV(p.RevitServerVersion), TagsDataAccess.TagType.ProjectType))
                            retVal++;
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllProjectTypeTags(): Unable to add Project Type tags to projects!", ex);
                return 0;
            }
        }

        /// <summary>
        /// For each project created less than 14 days ago, in UTC, it adds the "New Project" tag;
        /// for every other project it removes that tag. For example, a project created 10 days ago
        /// is tagged and one created 20 days ago is untagged. Only the number of additions is
        /// returned; the removal count is only logged.
        /// </summary>
        internal int UpdateAllNewProjectTags() // add new project tags for projects with first scan in last 14 days
        {
            try
            {
                int retVal = 0;
                int retVal2 = 0;
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (var p in context.Projects)
                    {
                        // using created( first scan date) filter date, to avoid Projects with big gaps in scanning
                        if (p.DateCreated > DateTime.UtcNow.AddDays(-14))
                        {
                            if (tda.AddTagToProject(p.Id, "New Project", TagsDataAccess.TagType.NewProject))
                                retVal++;
                        }
                        else
                        {
                            if (tda.RemoveTagFromProject(p.Id, "New Project", TagsDataAccess.TagType.NewProject))
                                retVal2++;
                        }
                    }
                }
                _log.Info($"Added {retVal} new project tags. Removed {retVal2} new project tags");
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("UpdateAllNewProjectTags(): Unable to update new project tags!", ex);
                return 0;
            }
        }

        /// <summary>
        /// For each project, adds one RevitVersion tag per version from GetRevitVersions, so a
        /// file-based project with models in two distinct versions gets two tags. The return value
        /// counts successful additions across all projects.
        /// </summary>
        public int AddAllRevitVersionTags()
        {
            try
            {
                int retVal = 0;
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (var p in context.Projects)
                    {
                        foreach (var ver in GetRevitVersions(p))
                            if (tda.AddTagToProject(p.Id, ver, TagsDataAccess.TagType.RevitVersion))
                                retVal++;
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllProjectTypeTags(): Unable to add Project Type tags to projects!", ex);
                return 0;
            }
        }

        /// <summary>
        /// Tags each project with the name of its office. Projects without an OfficeId or whose
        /// office row is missing are skipped without logging; an office with an empty name is
        /// skipped with a warning.
        /// </summary>
        public int AddAllOfficeTags()
        {
            try
            {
                int retVal = 0;
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    TagsDataAccess tda = new TagsDataAccess(_connStr);
                    foreach (var proj in context.Projects)
                    {
                        if (proj.OfficeId.HasValue)
                        {
                            // The office is looked up through the same context that is enumerating
                            // projects, one query per project that has an office.
                            var office = context.Offices.FirstOrDefault(x => x.Id == proj.OfficeId);
                            if (office != null)
                            {
                                if (string.IsNullOrEmpty(office.Name))
                                {
                                    _log.Warn($"Office has an empty name in the offices table and can't be tagged for Project {proj.Name}({proj.Id}) - Office ID: {proj.OfficeId}");
                                }
                                else
                                {
                                    if (tda.AddTagToProject(proj.Id, office.Name, TagsDataAccess.TagType.Office))
                                        retVal++;
                                }
                            }
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                _log.Error("AddAllOfficeTags(): Unable to add office tags to projects!", ex);
                return 0;
            }
        }

        /// <summary>
        /// For a project whose RevitServerVersion is "FILE" in any case, returns the distinct
        /// RevitVersion values of its models, leaving out "UNKNOWN"; this list can be empty. Any
        /// other project gets a single-item list from getVersionFromRSV. On failure it returns
        /// null.
        /// </summary>
        public List<string> GetRevitVersions(Project p)
        {
            try
            {
                using (var context = new TaskDataClassesDataContext(_connStr))
                {
                    List<string> retVal = new List<string>();
                    if (p.RevitServerVersion.ToUpper() == "FILE")
                        retVal = context.RevitServerModels.Where(r => r.ProjectId == p.Id && r.RevitVersion != "UNKNOWN").Select(v => v.RevitVersion).Distinct().ToList();
                    else
                        retVal = new List<string> { getVersionFromRSV(p) };
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetRevitVersions(): Unable to retrieve revit versions for project " + p.Name, ex);
                return null;
            }
        }

        /// <summary>
        /// Maps a server type to a display tag, ignoring case; any value not listed, including
        /// ordinary Revit Server versions, becomes "Revit Server". For example "bim360docs"
        /// upper-cases to "BIM360DOCS" and yields "BIM360".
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
        /// Cloud-hosted types take their version from ExternalProjectRevitVersion; for any other
        /// type the RevitServerVersion string itself is used as the version.
        /// </summary>
        private string getVersionFromRSV(Project p)
        {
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
