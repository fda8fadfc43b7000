/*
 * Detects new rows in eight project-assignment tables (four user roles and four group roles) and
 * sends notifications about them. The detection uses a per-table high-water mark of Id kept in the
 * static ProjectAssignmentIds. Init must run first: it sets each mark to the table's current
 * maximum Id, so rows that already exist are not reported. Each UsersAddedToProject call then
 * reads rows above the marks, turns them into Assignment objects, advances the marks, groups the
 * new assignments by project, and passes each group to Notifications. The marks are static, so
 * every instance in the process shares them.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    class ProjectAssignments
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _connectionString;
        /// <summary>
        /// Receives one call per project that has new assignments in a pass.
        /// </summary>
        private readonly Notifications _notifications;

        internal ProjectAssignments(string connStr, Notifications notifications)
        {
            this._connectionString = connStr;
            this._notifications = notifications;
        }

        /// <summary>
        /// All eight maxima are read over one connection. If any query throws, the catch
        /// invalidates every mark, including the marks that were already set in this call.
        /// </summary>
        internal void Init()
        {
            try
            {
                _log.Info("Initializing Project Assignment Tracking...");

                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();
                    // The pairing of table and mark must match the tables queried in
                    // UsersAddedToProject, for example ProjectAdministrator with ProjectCoordUser
                    // and UserGroupProject with GroupUser.
                    ProjectAssignmentIds.ProjectRevitUser = this.getMaxId(conn, "ProjectRevitUser");
                    ProjectAssignmentIds.ProjectCoordUser = this.getMaxId(conn, "ProjectAdministrator");
                    ProjectAssignmentIds.ProjectTaskCoord = this.getMaxId(conn, "ProjectTaskCoordinator");
                    ProjectAssignmentIds.ProjectViewOnly = this.getMaxId(conn, "ReadOnlyUsers");
                    ProjectAssignmentIds.GroupUser = this.getMaxId(conn, "UserGroupProject");
                    ProjectAssignmentIds.GroupCoordinator = this.getMaxId(conn, "ProjectAdministratorGroup");
                    ProjectAssignmentIds.GroupTaskCoord = this.getMaxId(conn, "ProjectTaskCoordinatorGroup");
                    ProjectAssignmentIds.GroupViewOnly = this.getMaxId(conn, "ReadOnlyUserGroup");
                    _log.Info("Project Assignment Tracking: Initialized.");
                }
            }
            catch(Exception ex)
            {
                _log.Error("Error initializing Project Assignments. No event will process.", ex);
                // Reached when opening the connection or the query on any one table throws.
                ProjectAssignmentIds.Invalidate();
            }
        }

        /// <summary>
        /// Process-wide high-water marks, one per assignment table. Before Init runs they are 0, so
        /// every row with a positive Id would count as new.
        /// </summary>
        internal static class ProjectAssignmentIds
        {
            internal static int ProjectCoordUser { get; set; }
            internal static int ProjectTaskCoord { get; set; }
            internal static int ProjectRevitUser { get; set; }
            internal static int ProjectViewOnly { get; set; }
            internal static int GroupCoordinator { get; set; }
            internal static int GroupTaskCoord { get; set; }
            internal static int GroupUser { get; set; }
            internal static int GroupViewOnly { get; set; }

            /// <summary>
            /// Sets every mark to the same value 999999, so from then on only rows with a larger Id
            /// are reported.
            /// </summary>
            internal static void Invalidate()
            {
                ProjectAssignmentIds.ProjectCoordUser = 999999;
                ProjectAssignmentIds.ProjectTaskCoord = 999999;
                ProjectAssignmentIds.ProjectRevitUser = 999999;
                ProjectAssignmentIds.ProjectViewOnly = 999999;
                ProjectAssignmentIds.GroupCoordinator = 999999;
                ProjectAssignmentIds.GroupTaskCoord = 999999;
                ProjectAssignmentIds.GroupUser = 999999;
                ProjectAssignmentIds.GroupViewOnly = 999999;
            }
        }

        /// <summary>
        /// Runs the same pattern for each table: select rows above the mark, tag them with that
        /// table's kind and role, then raise the mark to the largest row Id found. Exceptions are
        /// not caught here. If a later step throws, the marks raised by earlier queries stay
        /// raised, so those rows are not fetched again.
        /// </summary>
        internal void UsersAddedToProject()
        {
            List<ProjectAssignments.Assignment> news = new List<ProjectAssignments.Assignment>();
            using(TaskDataClassesDataContext db = new TaskDataClassesDataContext(_connectionString))
            {
                // Example: with the mark at 40 and new rows 41 and 43, both rows become Standard
                // user assignments and the mark moves to 43.
                var pru = (from u in db.ProjectRevitUsers
                          where u.Id > ProjectAssignments.ProjectAssignmentIds.ProjectRevitUser
                          select new ProjectAssignments.Assignment(u.RevitUserId,
                                                                    ProjectAssignments.Assignment.AssignmentType.User,
                                                                    u.ProjectId,
                                                                    u.Id,
                                                                    ProjectAssignments.Assignment.RoleType.Standard)).ToList();
                // The mark only moves when rows were found, because Max on an empty sequence
                // throws.
                if(pru.Count>0)
                {
                    ProjectAssignments.ProjectAssignmentIds.ProjectRevitUser = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                pru = (from u in db.ProjectAdministrators
                       where u.Id > ProjectAssignments.ProjectAssignmentIds.ProjectCoordUser
                       select new ProjectAssignments.Assignment(u.RevitUserId,
                                                                 ProjectAssignments.Assignment.AssignmentType.User,
                                                                 u.ProjectId,
                                                                 u.Id,
                                                                 ProjectAssignments.Assignment.RoleType.Coordinator)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.ProjectCoordUser = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                // Unlike the other user tables, RevitUserId is nullable in this table and is
                // unwrapped with .Value.
                pru = (from u in db.ProjectTaskCoordinators
                       where u.Id > ProjectAssignments.ProjectAssignmentIds.ProjectTaskCoord
                       select new ProjectAssignments.Assignment(u.RevitUserId.Value,
                                                                 ProjectAssignments.Assignment.AssignmentType.User,
                                                                 u.ProjectId,
                                                                 u.Id,
                                                                 ProjectAssignments.Assignment.RoleType.TaskCoordinator)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.ProjectTaskCoord = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                pru = (from u in db.ReadOnlyUsers
                       where u.Id > ProjectAssignments.ProjectAssignmentIds.ProjectViewOnly
                       select new ProjectAssignments.Assignment(u.RevitUserId,
                                                                 ProjectAssignments.Assignment.AssignmentType.User,
                                                                 u.ProjectId,
                                                                 u.Id,
                                                                 ProjectAssignments.Assignment.RoleType.ViewOnly)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.ProjectViewOnly = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                // For the group tables, the assignment Id is the UserGroupId rather than a user
                // Id.
                pru = (from g in db.ProjectAdministratorGroups
                       where g.Id > ProjectAssignments.ProjectAssignmentIds.GroupCoordinator
                       select new ProjectAssignments.Assignment(g.UserGroupId,
                                                                 ProjectAssignments.Assignment.AssignmentType.Group,
                                                                 g.ProjectId,
                                                                 g.Id,
                                                                 ProjectAssignments.Assignment.RoleType.Coordinator)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.GroupCoordinator = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                pru = (from g in db.ProjectTaskCoordinatorGroups
                       where g.Id > ProjectAssignments.ProjectAssignmentIds.GroupTaskCoord
                       select new ProjectAssignments.Assignment(g.UserGroupId.Value,
                                                                 ProjectAssignments.Assignment.AssignmentType.Group,
                                                                 g.ProjectId,
                                                                 g.Id,
                                                                 ProjectAssignments.Assignment.RoleType.TaskCoordinator)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.GroupTaskCoord = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                pru = (from g in db.UserGroupProjects
                       where g.Id > ProjectAssignments.ProjectAssignmentIds.GroupUser
                       select new ProjectAssignments.Assignment(g.UserGroupId,
                                                                 ProjectAssignments.Assignment.AssignmentType.Group,
                                                                 g.ProjectId,
                                                                 g.Id,
                                                                 ProjectAssignments.Assignment.RoleType.Standard)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.GroupUser = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                pru = (from g in db.ReadOnlyUserGroups
                       where g.Id > ProjectAssignments.ProjectAssignmentIds.GroupViewOnly
                       select new ProjectAssignments.Assignment(g.UserGroupId,
                                                                 ProjectAssignments.Assignment.AssignmentType.Group,
                                                                 g.ProjectId,
                                                                 g.Id,
                                                                 ProjectAssignments.Assignment.RoleType.ViewOnly)).ToList();
                if (pru.Count > 0)
                {
                    ProjectAssignments.ProjectAssignmentIds.GroupViewOnly = pru.Max(u => u.EntryId);
                    news.AddRange(pru);
                }

                // Watermarks have already advanced at this point, before any notification is
                // attempted.
                _log.Info("There are  " + news.Count.ToString() + " new user/group assignments.");

                if (news.Count > 0)
                {
                    // User ids and group ids share one list. Both the users lookup and the groups
                    // lookup are filtered by all of them, and each assignment's Type says which
                    // lookup its Id belongs to.
                    List<int> idsInvolved = news.Select(a => a.Id).ToList();
                    List<int> projectsInvolved = news.Select(a => a.ProjectId).ToList();
                    // Each lookup is keyed by Id and holds only the projects, users and groups
                    // that this batch refers to.
                    Dictionary<int, Project> projectsDictionary = db.Projects.Where(p => projectsInvolved.Contains(p.Id)).ToDictionary(p => p.Id);
                    Dictionary<int, RevitUser> users = db.RevitUsers.Where(u => idsInvolved.Contains(u.Id)).ToDictionary(u => u.Id);
                    Dictionary<int, UserGroup> groups = db.UserGroups.Where(g => idsInvolved.Contains(g.Id)).ToDictionary(g => g.Id);
                    _log.Debug("Group Assignment Info: Ids Involved: " + idsInvolved.Count.ToString() + " Users: " + users.Count.ToString() + " Groups: " + groups.Count.ToString() + " Projects: " + projectsDictionary.Count.ToString());
                    //Need to split news up such that we only send 1 notification per project users here...
                    Dictionary<int, List<ProjectAssignments.Assignment>> assignmentsByProject = new Dictionary<int, List<ProjectAssignments.Assignment>>();
                    foreach (ProjectAssignments.Assignment a in news)
                    {
                        if (!assignmentsByProject.ContainsKey(a.ProjectId))
                        {
                            assignmentsByProject[a.ProjectId] = new List<ProjectAssignments.Assignment>();
                        }
                        assignmentsByProject[a.ProjectId].Add(a);
                    }

                    foreach (KeyValuePair<int, List<ProjectAssignments.Assignment>> kvp in assignmentsByProject)
                    {
                        // The shared lookups and the still-open data context are passed along, so
                        // the notification code runs before the context is disposed.
                        _notifications.SendProjectAssignmentNotification(kvp.Key, kvp.Value, projectsDictionary, users, groups, db);
                    }
                    _log.Info($"Completed sending assignment notifications for {assignmentsByProject.Count} project(s).");
                }
            }
        }

        /// <summary>
        /// Returns -1 for an empty table (MAX gives DBNull), so every existing row counts as new
        /// on the next pass. A failed query is logged and passed on to Init. The table name is
        /// pasted into the SQL, so only fixed names may be passed.
        /// </summary>
        private int getMaxId(SqlConnection conn, string table)
        {
            int retVal = -1;
            try
            {
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT MAX(Id) FROM " + table;
                    object res = cmd.ExecuteScalar();
                    // An int column's MAX comes back as a boxed int. DBNull, or any other type,
                    // falls through to the -1 default.
                    if (res is int)
                    {
                        return (int)res;
                    }
                    _log.Info("No results for " + table + ", returning default.");
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Error getting max Id of " + table, ex);
                throw;
            }
        }

        /// <summary>
        /// One new row from an assignment table: who was assigned (a user or a group), to which
        /// project, with which role, and which table row it came from.
        /// </summary>
        public class Assignment
        {

            internal enum AssignmentType
            {
                User,
                Group
            }

            internal enum RoleType
            {
                ViewOnly,
                Standard,
                TaskCoordinator,
                Coordinator
            }

            internal int EntryId { get; set; } // for knowing max ID when processing
            /// <summary>
            /// A RevitUser Id or a UserGroup Id, depending on Type.
            /// </summary>
            internal int Id { get; set; }
            internal ProjectAssignments.Assignment.AssignmentType Type { get; set; }
            internal int ProjectId { get; set; }
            internal ProjectAssignments.Assignment.RoleType Role { get; set; }

            internal Assignment() { }

            /// <summary>
            /// The parameter order is id, kind, project, row Id, role. The queries pass the table
            /// row's Id as entry, and that value is later used to raise the mark.
            /// </summary>
            internal Assignment(int id, AssignmentType typ, int projectId, int entry, ProjectAssignments.Assignment.RoleType r)
            {
                this.Id = id;
                this.Type = typ;
                this.ProjectId = projectId;
                this.EntryId = entry;
                this.Role = r;
            }
        }
    }
}
