/*
 * Polls eight assignment tables, four giving projects to single users and four to user groups, and
 * reports the rows added since the last poll. Init must run first: it records each table's current
 * maximum Id in the static ProjectAssignmentIds, so rows already present are not reported. Each
 * UsersAddedToProject call then reads rows above those marks, turns them into Assignment objects,
 * advances the marks, groups the results by project and hands each group, with project, user and
 * group lookups, to Notifications. The marks are static, so all instances share them.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks
{
    internal class ProjectAssignments
    {
        private readonly string _connectionString;
        private readonly Notifications _notifications;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds one high-water mark per assignment table: the largest row Id already handled. Rows
        /// with an Id above a mark are treated as new.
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
            /// Sets every mark to 999999, which Init does when reading the starting marks fails.
            /// After that, UsersAddedToProject picks up only rows with an Id above 999999.
            /// </summary>
            internal static void Invalidate()
            {
                ProjectCoordUser = 999999;
                ProjectTaskCoord = 999999;
                ProjectRevitUser = 999999;
                ProjectViewOnly = 999999;
                GroupCoordinator = 999999;
                GroupTaskCoord = 999999;
                GroupUser = 999999;
                GroupViewOnly = 999999;
            }
        }

        /// <summary>
        /// Stores the connection string, used both for raw SQL in Init and for the data context in
        /// UsersAddedToProject, and the notifier that receives each project's batch.
        /// </summary>
        internal ProjectAssignments(string connStr, Notifications notifications)
        {
            this._connectionString = connStr;
            this._notifications = notifications;
        }

        /// <summary>
        /// Seeds the marks from the database. On any error it logs the failure and invalidates all
        /// marks instead of leaving them partly set, and no exception escapes.
        /// </summary>
        internal void Init()
        {
            try
            {
                _log.Info("Initializing Project Assignment Tracking...");
                using (SqlConnection conn = new SqlConnection(this._connectionString))
                {
                    conn.Open();

                    // Each table is read independently. A failed query on any table is passed on
                    // by getMaxId and invalidates every watermark below.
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
            catch(Exception e)
            {
                _log.Error("Error initializing Project Assignments. No event will process.", e);
                ProjectAssignmentIds.Invalidate();
            }
        }

        /// <summary>
        /// Each of the eight blocks queries one table for rows above its mark and, when any are
        /// found, moves the mark to their largest Id; an empty result leaves the mark unchanged.
        /// For example, a mark of 40 with new rows 41 and 43 yields two Assignments and a new mark
        /// of 43. Marks move as each table is read, before any notification is sent, so an
        /// exception later in the method still leaves them advanced.
        /// </summary>
        internal void UsersAddedToProject()
        {
            List<Assignment> allAssignments = new List<Assignment>();

            using(TaskDataClassesDataContext dataContext = new TaskDataClassesDataContext(this._connectionString))
            {
                // The user tables put the RevitUserId in Assignment.Id, while the group tables
                // below put the UserGroupId there, and Type tells the two apart.
                IList<Assignment> newAssignments = (from u in dataContext.ProjectRevitUsers
                                                    where u.Id > ProjectAssignmentIds.ProjectRevitUser
                                                    select new Assignment(u.RevitUserId, Assignment.AssignmentType.User, u.ProjectId, u.Id, Assignment.RoleType.Standard)).ToList();
                if(newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.ProjectRevitUser = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from u in dataContext.ProjectAdministrators
                                                    where u.Id > ProjectAssignmentIds.ProjectCoordUser
                                                    select new Assignment(u.RevitUserId, Assignment.AssignmentType.User, u.ProjectId, u.Id, Assignment.RoleType.Coordinator)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.ProjectCoordUser = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                // In this table RevitUserId is nullable and is read through .Value, so each new
                // row is expected to carry a user id.
                newAssignments = (from u in dataContext.ProjectTaskCoordinators
                                  where u.Id > ProjectAssignmentIds.ProjectTaskCoord
                                  select new Assignment(u.RevitUserId.Value, Assignment.AssignmentType.User, u.ProjectId, u.Id, Assignment.RoleType.TaskCoordinator)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.ProjectTaskCoord = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from u in dataContext.ReadOnlyUsers
                                  where u.Id > ProjectAssignmentIds.ProjectViewOnly
                                  select new Assignment(u.RevitUserId, Assignment.AssignmentType.User, u.ProjectId, u.Id, Assignment.RoleType.ViewOnly)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.ProjectViewOnly = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from g in dataContext.ProjectAdministratorGroups
                                                    where g.Id > ProjectAssignmentIds.GroupCoordinator
                                                    select new Assignment(g.UserGroupId, Assignment.AssignmentType.Group, g.ProjectId, g.Id, Assignment.RoleType.Coordinator)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.GroupCoordinator = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from g in dataContext.ProjectTaskCoordinatorGroups
                                  where g.Id > ProjectAssignmentIds.GroupTaskCoord
                                  select new Assignment(g.UserGroupId.Value, Assignment.AssignmentType.Group, g.ProjectId, g.Id, Assignment.RoleType.TaskCoordinator)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.GroupTaskCoord = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from g in dataContext.UserGroupProjects
                                  where g.Id > ProjectAssignmentIds.GroupUser
                                  select new Assignment(g.UserGroupId, Assignment.AssignmentType.Group, g.ProjectId, g.Id, Assignment.RoleType.Standard)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.GroupUser = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                newAssignments = (from g in dataContext.ReadOnlyUserGroups
                                  where g.Id > ProjectAssignmentIds.GroupViewOnly
                                  select new Assignment(g.UserGroupId, Assignment.AssignmentType.Group, g.ProjectId, g.Id, Assignment.RoleType.ViewOnly)).ToList();
                if (newAssignments.Count > 0)
                {
                    ProjectAssignmentIds.GroupViewOnly = newAssignments.Max(u => u.EntryId);
                    allAssignments.AddRange(newAssignments);
                }

                _log.Info("There are  " + allAssignments.Count + " new user/group assignments.");
                // When nothing is new, no lookups run and no notification is sent.
                if (allAssignments.Count > 0)
                {
                    // User and group ids are pooled into one list, and both lookups below filter
                    // with it. Each dictionary may therefore also hold entries whose id came from
                    // the other kind of assignment, and Assignment.Type tells which dictionary an
                    // Id belongs to.
                    var idsInvolved = allAssignments.Select(a => a.Id).ToList();
                    // The lists may contain repeated values, which the Contains filters tolerate
                    // because LINQ to SQL turns each Contains into an IN list.
                    var projectsInvolved = allAssignments.Select(a => a.ProjectId).ToList();

                    var projectDict = dataContext.Projects.Where(p => projectsInvolved.Contains(p.Id)).ToDictionary(p => p.Id);
                    var userDict = dataContext.RevitUsers.Where(u => idsInvolved.Contains(u.Id)).ToDictionary(u => u.Id);
                    var groupDict = dataContext.UserGroups.Where(g => idsInvolved.Contains(g.Id)).ToDictionary(g => g.Id);
                    _log.Debug("Group Assignment Info: Ids Involved: " + idsInvolved.Count + " Users: " + userDict.Count + " Groups: " + groupDict.Count + " Projects: "  + projectDict.Count);

                    // Groups the assignments by project, keeping the order in which the tables
                    // were read.
                    Dictionary<int, List<Assignment>> byProject = new Dictionary<int, List<Assignment>>();
                    foreach(Assignment a in allAssignments)
                    {
                        if(!byProject.ContainsKey(a.ProjectId))
                        {
                            byProject[a.ProjectId] = new List<Assignment>();
                        }

                        byProject[a.ProjectId].Add(a);
                    }

                    foreach(KeyValuePair<int, List<Assignment>> kvp in byProject)
                    {
                        // Makes one call per project, passing the data context while it is still
                        // open inside the using block.
                        this._notifications.SendProjectAssignmentNotification(kvp.Key, kvp.Value, projectDict, userDict, groupDict, dataContext);
                    }

                    _log.Info("Completed sending assignment notifications for " + byProject.Count + " project(s).");
                }
            }
        }

        /// <summary>
        /// Returns -1 when the table is empty, so every row with an Id of 0 or more counts as new
        /// on the next poll. A failed query is logged and passed on to the caller.
        /// </summary>
        private int getMaxId(SqlConnection conn, string table)
        {
            // Returned when the query yields no int, as happens for an empty table.
            int defaultId = -1;
            try
            {
                using(var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT MAX(Id) FROM " + table;
                    var result = cmd.ExecuteScalar();
                    // MAX over an empty table returns NULL, which ExecuteScalar gives as
                    // DBNull.Value. That fails the int pattern, so the method falls through to the
                    // default.
                    if(result is int id)
                    {
                        return id;
                    }
                }

                _log.Info("No results for " + table + ", returning default.");
                return defaultId;
            }
            catch(Exception e)
            {
                _log.Warn("Error getting max Id of " + table, e);
                throw;
            }
        }

        /// <summary>
        /// One new row from an assignment table, in the shape handed to Notifications.
        /// </summary>
        public class Assignment
        {
            internal enum AssignmentType
            {
                User,
                Group
            }

            /// <summary>
            /// The role comes from the table the row was read from: the plain project tables give
            /// Standard, the administrator tables Coordinator, the task coordinator tables
            /// TaskCoordinator and the read-only tables ViewOnly.
            /// </summary>
            internal enum RoleType
            {
                ViewOnly,
                Standard,
                TaskCoordinator,
                Coordinator
            }

            /// <summary>
            /// The row Id in its source table, used only to advance the matching mark.
            /// </summary>
            internal int EntryId { get; set; }
            /// <summary>
            /// A RevitUser id when Type is User and a UserGroup id when Type is Group.
            /// </summary>
            internal int Id { get; set; }
            internal AssignmentType Type { get; set; }
            internal int ProjectId { get; set; }
            internal RoleType Role { get; set; }

            internal Assignment() { }
            internal Assignment(int id, AssignmentType typ, int projectId, int entry, RoleType r)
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
