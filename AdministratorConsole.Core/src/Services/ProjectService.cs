/*
 * Serves the console's project operations against the central database. Each look-up opens a fresh
 * ProjectDataRepository through Repository() and disposes it before returning, so no connection or
 * context is shared between calls. InsertNewProject builds a Project and saves it with its
 * creating user. It then adds the administrator row and the extra settings that use the stored Id,
 * and can create the project database last. CopyProjectSettings copies rows inside one data
 * context, hands task schedules to CopyTaskSchedules and copies report and datasheet folders on
 * disk. Both copy paths use CopyColumns to clone mapped entities without their keys.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Projects of the central database: look-ups, access, creating a project and copying another
    /// project's contents into a new one.
    /// </summary>
    public class ProjectService
    {
        /// <summary>
        /// One logger for the class, named after its declaring type; InsertNewProject and
        /// CopyProjectSettings write info messages to it.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The folder commands run in (set by the host at start-up).</summary>
        public static string CommandWorkingDirectory { get; set; }

        /// <summary>The folder of the project images (set by the host at start-up).</summary>
        public static string ProjectImagesRootDirectory { get; set; }

        /// <summary>
        /// Both connection strings are only kept to build repositories per call. The central
        /// database string also feeds the task summary, office, user, administrator and settings
        /// repositories and the data contexts.
        /// </summary>
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public ProjectService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// Returns a new repository on every call. Callers wrap it in using, so each public look-up
        /// gets its own short-lived repository and the entities it returns outlive it.
        /// </summary>
        private ProjectDataRepository Repository()
        {
            return new ProjectDataRepository(_databaseConnectionString, _projectConnectionString);
        }

        public Project GetProjectById(int projectId)
        {
            using (var repository = Repository()) return repository.GetProject(projectId);
        }

        public Project GetProjectByExternalId(string externalId)
        {
            using (var repository = Repository()) return repository.GetProject(externalId);
        }

        public Project GetProjectByName(string name)
        {
            using (var repository = Repository()) return repository.GetProjectByName(name);
        }

        public Project GetProjectByNumber(string number)
        {
            using (var repository = Repository()) return repository.GetProjectByNumber(number);
        }

        public bool CheckProjectAccess(RevitUser user, Project project)
        {
            using (var repository = Repository()) return repository.CheckProjectAccess(user, project);
        }

        public List<Project> GetAllProjects(bool showInactive)
        {
            using (var repository = Repository()) return repository.GetAllProjects(showInactive);
        }

        public List<Project> GetAllProjects(List<int> projectIds)
        {
            // ToList enumerates the result while the repository is still open, before the using
            // block disposes it.
            using (var repository = Repository()) return repository.GetAllProjects(projectIds).ToList();
        }

        /// <summary>The time all completed tasks took (the task time summaries hold seconds).</summary>
        public TimeSpan GetCompletedTasksTime()
        {
            // The summary is a count of seconds, e.g. 5400 becomes a TimeSpan of 1 hour 30
            // minutes.
            return TimeSpan.FromSeconds(new TaskTimeSummaryDataRepository(_databaseConnectionString).GetTaskTimeSummary());
        }

        public TimeSpan GetCompletedTasksTime(int projectId)
        {
            // Same conversion as above, limited to one project's tasks.
            return TimeSpan.FromSeconds(new TaskTimeSummaryDataRepository(_databaseConnectionString).GetTaskTimeSummary(projectId));
        }

        /// <summary>When a model of the project database was last exported, or null.</summary>
        public DateTime? GetLastDatabaseExportDate(string projectDatabase)
        {
            // Takes the latest LastExported over the models the repository returns for that
            // database name.
            using (var repository = Repository()) return repository.GetProjectModelLastExported(projectDatabase).Max(m => m.LastExported);
        }

        /// <summary>
        /// Adds a project with the user as its administrator and returns its new ExternalId. The
        /// settings whose names are Project columns (WorkingFolder, ExternalProjectId, ...) set
        /// them; the others are stored as project settings of the category "Project Settings".
        /// The database name comes from the template ("[ProjectNumber]", "[ProjectName]" and
        /// "[ExternalId]" are filled in); with createDatabase the database is created too.
        /// </summary>
        public string InsertNewProject(int userId, string name, string number, string office, string address, bool isSecure, string projectType,
            IDictionary<string, string> projectSettings, string passwordAppend, bool createDatabase, string databaseNameTemplate, bool remoteMonitored, string remoteMachine)
        {
            // The new GUID is the project's ExternalId and also, with its dashes removed, the text
            // put in for [ExternalId] in the database name, so its 36 characters become 32.
            var externalId = Guid.NewGuid().ToString();
            var user = new RevitUserDataRepository(_databaseConnectionString).GetUser(userId);
            // With no template, a built-in one keyed on the ExternalId is used. With the template
            // "Prj_[ProjectNumber]" and number "1042" the name becomes "Prj_1042". A null number
            // or name makes Replace drop that placeholder, while Number itself is stored as empty.
            var project = new Project
            {
                ExternalId = externalId,
                Name = name,
                Number = number ?? string.Empty,
                Location = address,
                IsSecure = isSecure,
                RevitServerVersion = projectType,
                RemoteMonitored = remoteMonitored,
                RemoteMachine = remoteMachine,
                Active = true,
                DateCreated = DateTime.Now,
                CreatedBy = user?.Email,
                ProjectDatabase = (string.IsNullOrEmpty(databaseNameTemplate) ? "Dalrafen_[ExternalId]" : databaseNameTemplate)
                    .Replace("[ProjectNumber]", number).Replace("[ProjectName]", name).Replace("[ExternalId]", externalId.Replace("-", ""))
            };
            if (!string.IsNullOrEmpty(office))
            {
                var officeRepository = new OfficeRepository(_databaseConnectionString);
                // A numeric office string is taken as the office Id; anything else is looked up by
                // name, and an unknown name leaves OfficeId null.
                project.OfficeId = int.TryParse(office, out int officeId) ? officeId : officeRepository.GetByName(office)?.Id;
            }

            var otherSettings = new Dictionary<string, string>();
            // A null settings dictionary is treated as empty.
            foreach (var setting in projectSettings ?? new Dictionary<string, string>())
            {
                // GetProperty matches the exact, case-sensitive property name, and only writable
                // string properties are set. This runs after the initializer, so such a setting
                // overrides it; a ProjectDatabase entry, for example, replaces the name built from
                // the template. Keys naming non-string properties, such as IsSecure, fall through
                // to otherSettings.
                var property = typeof(Project).GetProperty(setting.Key);
                if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(project, setting.Value);
                }
                else
                {
                    otherSettings[setting.Key] = setting.Value;
                }
            }

            // The ProjectRevitUser row points at the project object rather than its Id, so both
            // are inserted by the one Save.
            using (var repository = Repository())
            {
                repository.Insert(project);
                if (user != null)
                {
                    repository.Insert(new ProjectRevitUser { Project = project, RevitUserId = user.Id });
                }
                repository.Save();
            }
            // The administrator row and the extra settings are written after the Save and use
            // project.Id, the key of the stored project.
            if (user != null)
            {
                var administrators = new ProjectAdministratorDataRepository(_databaseConnectionString);
                administrators.Insert(new ProjectAdministrator { ProjectId = project.Id, RevitUserId = user.Id });
            }
            if (otherSettings.Count > 0)
            {
                var settingsService = new ProjectSettingsService(_databaseConnectionString);
                foreach (var setting in otherSettings)
                {
                    // Every leftover setting goes to the category "Project Settings" under its own
                    // key.
                    settingsService.InsertSetting(project.Id, "Project Settings", setting.Key, setting.Value);
                }
            }
            if (createDatabase)
            {
                // Runs last, against the master connection, so a failure here leaves the project
                // rows already saved. A ] in the name is doubled so the bracketed identifier stays
                // closed.
                DatabaseHelper.ExecuteWriteQuery(Globals.DatabaseConnectionStrings.MasterConnectionString, "CREATE DATABASE [" + project.ProjectDatabase.Replace("]", "]]") + "]");
            }
            _Log.Info("InsertNewProject(): added project " + name + " (" + externalId + ")");
            // The caller gets the ExternalId, not the numeric Id.
            return externalId;
        }

        /// <summary>
        /// Copies the chosen contents of a project into the project of that ExternalId: its message,
        /// assigned users, report queries and datasheet templates (the project's folders in those
        /// locations), task schedules and file filters. The other parts are kept in the model,
        /// folders and settings of the monitoring service and are not copied here.
        /// </summary>
        public void CopyProjectSettings(string reportsFolderLocation, string datasheetFolderLocation, Project sourceProject, string targetExternalId,
            bool copyProjectMessage, bool copyAssignedUsers, bool copyReports, bool copyDatasheets, bool copyTasks, bool copyTaskProcessors,
            bool copyFolderStructure, bool copyFileFilters, bool copyGlueSettings, bool copyViewerSettings, bool copyDatabaseScripts, bool copyWebEditingAttributes)
        {
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                // Single throws unless exactly one project matches, for the source Id and the
                // target ExternalId alike. Loading both through this context lets their
                // association collections be read below.
                var source = context.Projects.Single(p => p.Id == sourceProject.Id);
                var target = context.Projects.Single(p => p.ExternalId == targetExternalId);
                if (copyProjectMessage)
                {
                    target.GlobalMessage = source.GlobalMessage;
                }
                if (copyAssignedUsers)
                {
                    // Only users not yet on the target are added, so running the copy twice
                    // inserts no duplicate user rows. Administrators are copied the same way under
                    // the same flag.
                    var assigned = target.ProjectRevitUsers.Select(u => u.RevitUserId).ToList();
                    foreach (var user in source.ProjectRevitUsers.Where(u => !assigned.Contains(u.RevitUserId)))
                    {
                        context.ProjectRevitUsers.InsertOnSubmit(new ProjectRevitUser { ProjectId = target.Id, RevitUserId = user.RevitUserId });
                    }
                    var administrators = target.ProjectAdministrators.Select(u => u.RevitUserId).ToList();
                    foreach (var administrator in source.ProjectAdministrators.Where(u => !administrators.Contains(u.RevitUserId)))
                    {
                        context.ProjectAdministrators.InsertOnSubmit(new ProjectAdministrator { ProjectId = target.Id, RevitUserId = administrator.RevitUserId });
                    }
                }
                if (copyFileFilters)
                {
                    // Each filter is cloned without its key, moved to the target project and given
                    // a new ExternalId, so the source and the copy never share one.
                    foreach (var filter in source.FileFilters.ToList())
                    {
                        var copy = CopyColumns(filter);
                        copy.ProjectId = target.Id;
                        copy.ExternalId = Guid.NewGuid().ToString();
                        context.FileFilters.InsertOnSubmit(copy);
                    }
                }
                // Saves the message, users and filters before the task schedules, which
                // CopyTaskSchedules copies and saves in its own data context.
                context.SubmitChanges();

                if (copyTasks)
                {
                    var schedules = context.TaskSchedules.Where(t => t.ProjectId == source.Id).ToList();
                    // The target's current schedules are passed in, so schedules it already has by
                    // name and task type are skipped.
                    CopyTaskSchedules(target, schedules, context.TaskSchedules.Where(t => t.ProjectId == target.Id).ToList());
                }
            }
            if (copyTaskProcessors || copyFolderStructure || copyGlueSettings || copyViewerSettings || copyDatabaseScripts || copyWebEditingAttributes)
            {
                // These flags only produce a log line; nothing is copied for them.
                _Log.Info("CopyProjectSettings(): task processors, folder structure, Glue and viewer settings, database scripts and web editing attributes are not copied here");
            }
            if (copyReports)
            {
                // Report and datasheet folders are named by ExternalId under each location. The
                // file copy runs after the database work and does nothing when the source project
                // has no folder.
                CopyFolder(Path.Combine(reportsFolderLocation, sourceProject.ExternalId), Path.Combine(reportsFolderLocation, targetExternalId));
            }
            if (copyDatasheets)
            {
                CopyFolder(Path.Combine(datasheetFolderLocation, sourceProject.ExternalId), Path.Combine(datasheetFolderLocation, targetExternalId));
            }
        }

        /// <summary>
        /// Adds copies of the task schedules (with their parameters) to the target project, except
        /// those the project already has one of the same name and task type.
        /// </summary>
        public void CopyTaskSchedules(Project targetProject, List<TaskSchedule> taskSchedules, List<TaskSchedule> existingTaskSchedules)
        {
            using (var context = new RevitDataContext(_databaseConnectionString))
            {
                foreach (var schedule in taskSchedules)
                {
                    // A null existing list skips nothing. Schedules in taskSchedules are only
                    // checked against the existing list, not against each other.
                    if (existingTaskSchedules != null && existingTaskSchedules.Any(t => t.Name == schedule.Name && t.TaskType == schedule.TaskType))
                    {
                        continue;
                    }
                    var copy = CopyColumns(schedule);
                    copy.ProjectId = targetProject.Id;
                    // Clearing LastRunTime makes the copy look as if it never ran, and
                    // LastModified is stamped with the copy time.
                    copy.LastRunTime = null;
                    copy.LastModified = DateTime.Now;
                    // Parameters are read by the source schedule's Id and added to the copy's
                    // collection, so they are inserted together with it at SubmitChanges.
                    foreach (var parameter in context.TaskScheduleParameters.Where(p => p.TaskScheduleId == schedule.Id).ToList())
                    {
                        var parameterCopy = CopyColumns(parameter);
                        copy.TaskScheduleParameters.Add(parameterCopy);
                    }
                    context.TaskSchedules.InsertOnSubmit(copy);
                }
                // One SubmitChanges saves all copies made by this call together.
                context.SubmitChanges();
            }
        }

        /// <summary>A new entity with the mapped column values of another, except its key.</summary>
        private static T CopyColumns<T>(T source) where T : new()
        {
            var copy = new T();
            // Only public properties carrying the LINQ to SQL Column attribute are copied. Primary
            // key, database-generated and read-only properties are skipped, so the store assigns a
            // new key. Association properties have no Column attribute and stay empty on the copy.
            foreach (var property in typeof(T).GetProperties())
            {
                var column = property.GetCustomAttribute<ColumnAttribute>();
                if (column != null && !column.IsPrimaryKey && !column.IsDbGenerated && property.CanWrite)
                {
                    // Values are assigned as they are, so reference-type columns point at the same
                    // objects as the source.
                    property.SetValue(copy, property.GetValue(source));
                }
            }
            return copy;
        }

        private static void CopyFolder(string source, string target)
        {
            // A missing source returns before the target is created, so no empty folder appears.
            if (!Directory.Exists(source))
            {
                return;
            }
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                // Overwrite is on, so files already in the target under the same name are
                // replaced.
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                // Recurses into each subfolder, rebuilding the same tree under the target.
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
