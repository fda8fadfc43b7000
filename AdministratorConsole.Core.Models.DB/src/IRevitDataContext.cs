/*
 * Describes a LINQ to SQL data context as an interface: one ITable per mapped entity, plus members
 * for submitting, refreshing and resolving conflicts, and the SQL log writer. Callers query a
 * table, queue inserts or deletes on it, edit the returned objects, then call SubmitChanges to
 * write them. Disposing the context ends its unit of work and its change tracking.
 */
using System;
using System.Collections;
using System.Data.Linq;
using System.IO;

namespace AdministratorConsole.Core.Models.DB
{
	/// <summary>
	/// The tables and unit-of-work members of RevitDataContext that the repositories use, so they
	/// can take the context as an interface.
	/// </summary>
	public interface IRevitDataContext : IDisposable
	{
		/// <summary>
		/// Each ITable can be queried with LINQ and accepts InsertOnSubmit, DeleteOnSubmit and
		/// Attach; nothing reaches the database from a table until SubmitChanges.
		/// </summary>
		ITable<VpnSetting> VpnSettings { get; }

		ITable<AssetFieldAttribute> AssetFieldAttributes { get; }

		ITable<Company> Companies { get; }

		ITable<CompanyRevitUser> CompanyRevitUsers { get; }

		ITable<DiagnosticChart> DiagnosticCharts { get; }

		ITable<FileFilter> FileFilters { get; }

		/// <summary>
		/// InstantMessenger rows each belong to one RevitUser through RevitUserId.
		/// </summary>
		ITable<InstantMessenger> InstantMessengers { get; }

		ITable<LocalServer> LocalServers { get; }

		/// <summary>
		/// LocalServerFile rows hold a ServerId into LocalServers and a ProjectId into Projects.
		/// </summary>
		ITable<LocalServerFile> LocalServerFiles { get; }

		ITable<ModelChangeRequest> ModelChangeRequests { get; }

		ITable<ProjectAdministrator> ProjectAdministrators { get; }

		ITable<ProjectRevitFile> ProjectRevitFiles { get; }

		ITable<ProjectRevitUser> ProjectRevitUsers { get; }

		ITable<ReadOnlyUser> ReadOnlyUsers { get; }

		ITable<RevitUserRole> RevitUserRoles { get; }

		ITable<ServerDiagnostic> ServerDiagnostics { get; }

		ITable<ServerHealthPackage> ServerHealthPackages { get; }

		ITable<TaskActionParameter> TaskActionParameters { get; }

		/// <summary>
		/// FavoriteProject rows point at Projects and RevitUsers by id; setting their Project or
		/// RevitUser property also fills that id.
		/// </summary>
		ITable<FavoriteProject> FavoriteProjects { get; }

		ITable<ProjectSetting> ProjectSettings { get; }

		ITable<ProjectSettingCategory> ProjectSettingCategories { get; }

		ITable<PreferredTaskProcessor> PreferredTaskProcessors { get; }

		ITable<TaskLog> TaskLogs { get; }

		ITable<UserRole> UserRoles { get; }

		ITable<UserGroup> UserGroups { get; }

		ITable<UserGroupRevitUser> UserGroupRevitUsers { get; }

		ITable<FolderPermission> FolderPermissions { get; }

		ITable<UserGroupProject> UserGroupProjects { get; }

		ITable<ProjectAdministratorGroup> ProjectAdministratorGroups { get; }

		ITable<ReadOnlyUserGroup> ReadOnlyUserGroups { get; }

		ITable<ProjectTaskCoordinator> ProjectTaskCoordinators { get; }

		ITable<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups { get; }

		ITable<ActivityItem> ActivityItems { get; }

		ITable<TextAlternate> TextAlternates { get; }

		ITable<DataEditRule> DataEditRules { get; }

		ITable<ProjectTag> ProjectTags { get; }

		ITable<TaskSequence> TaskSequences { get; }

		ITable<TaskScheduleScript> TaskScheduleScripts { get; }

		ITable<SettingCategory> SettingCategories { get; }

		ITable<ServerProcess> ServerProcesses { get; }

		ITable<ProjectMetric> ProjectMetrics { get; }

		ITable<ServerMetricAlert> ServerMetricAlerts { get; }

		ITable<TaskServerMetricAlert> TaskServerMetricAlerts { get; }

		ITable<RevitWarning> RevitWarnings { get; }

		ITable<ProjectPluginMenuItem> ProjectPluginMenuItems { get; }

		ITable<RevitContent> RevitContents { get; }

		ITable<RevitContentUsage> RevitContentUsages { get; }

		ITable<PaperSize> PaperSizes { get; }

		ITable<SystemSetting> SystemSettings { get; }

		ITable<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices { get; }

		ITable<SAMLAuthenticated> SAMLAuthenticateds { get; }

		ITable<Tag> Tags { get; }

		ITable<TagCategory> TagCategories { get; }

		ITable<TaskTimeSummary> TaskTimeSummaries { get; }

		ITable<TaskScheduleTimeSummary> TaskScheduleTimeSummaries { get; }

		ITable<AdditionalSQLUser> AdditionalSQLUsers { get; }

		ITable<SkyscraperProjectModel> SkyscraperProjectModels { get; }

		/// <summary>
		/// RevitUsers is the parent of the FavoriteProject and InstantMessenger rows, which
		/// reference it by Id.
		/// </summary>
		ITable<RevitUser> RevitUsers { get; }

		ITable<ProjectOAuthToken> ProjectOAuthTokens { get; }

		ITable<SkyscraperProjectOAuthToken> SkyscraperProjectOAuthTokens { get; }

		ITable<RevitWorkstation> RevitWorkstations { get; }

		ITable<UntrackedServerModel> UntrackedServerModels { get; }

		ITable<RevitWorkstationAddin> RevitWorkstationAddins { get; }

		ITable<ProjectSyncLog> ProjectSyncLogs { get; }

		ITable<ProjectSync> ProjectSyncs { get; }

		ITable<ModelEvent> ModelEvents { get; }

		ITable<ExternalRevitModel> ExternalRevitModels { get; }

		ITable<ModelTime> ModelTimes { get; }

		ITable<ModelModelTag> ModelModelTags { get; }

		ITable<ModelTagCategory> ModelTagCategories { get; }

		ITable<ModelTag> ModelTags { get; }

		ITable<TaskScheduleParameter> TaskScheduleParameters { get; }

		ITable<TaskParameter> TaskParameters { get; }

		ITable<TaskSchedule> TaskSchedules { get; }

		ITable<AdditionalWorkingFolder> AdditionalWorkingFolders { get; }

		ITable<RevitServerModel> RevitServerModels { get; }

		ITable<RemoteProject> RemoteProjects { get; }

		ITable<ModelMetricAlert> ModelMetricAlerts { get; }

		ITable<TaskServerGlobalSetting> TaskServerGlobalSettings { get; }

		ITable<Office> Offices { get; }

		ITable<OfficeFallback> OfficeFallbacks { get; }

		ITable<TaskProcessor> TaskProcessors { get; }

		/// <summary>
		/// Projects is the parent of the FavoriteProject, IndexProjectValidationResult and
		/// LocalServerFile rows, which reference it by Id.
		/// </summary>
		ITable<Project> Projects { get; }

		ITable<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries { get; }

		ITable<ExternalAccessKey> ExternalAccessKeys { get; }

		ITable<SkyscraperProject> SkyscraperProjects { get; }

		ITable<IndexProjectValidationResult> IndexProjectValidationResults { get; }

		ITable<BrowseLocationSetting> BrowseLocationSettings { get; }

		ITable<BrowseLocation> BrowseLocations { get; }

		ITable<DisabledPostTaskAction> DisabledPostTaskActions { get; }

		ITable<SecurityRuleCriteria> SecurityRuleCriterias { get; }

		ITable<SecurityRuleTrustedPath> SecurityRuleTrustedPaths { get; }

		ITable<SecurityRule> SecurityRules { get; }

		ITable<ProjectPluginSetting> ProjectPluginSettings { get; }

		ITable<ProjectPluginSettingValue> ProjectPluginSettingValues { get; }

		ITable<ProjectPluginSettingTemplate> ProjectPluginSettingTemplates { get; }

		ITable<AssignedProjectPluginSetting> AssignedProjectPluginSettings { get; }

		ITable<TaskPlugin> TaskPlugins { get; }

		ITable<UserSetting> UserSettings { get; }

		/// <summary>
		/// Rows of dbo.Log; this is not the Log writer property at the end of this interface.
		/// </summary>
		ITable<Log> Logs { get; }

		ITable<RevitUserSession> RevitUserSessions { get; }

		ITable<TaskError> TaskErrors { get; }

		ITable<Task> Tasks { get; }

		ITable<ProjectPlugin> ProjectPlugins { get; }

		ITable<TaskDashboardLayout> TaskDashboardLayouts { get; }

		ITable<RevitPerformance> RevitPerformances { get; }

		ITable<UntrackedRevitPerformance> UntrackedRevitPerformances { get; }

		ITable<FirmMetricGuidance> FirmMetricGuidances { get; }

		ITable<OauthIdentifier> OauthIdentifiers { get; }

		ITable<OauthToken> OauthTokens { get; }

		ITable<OfficeRevitUser> OfficeRevitUsers { get; }

		ITable<SystemAlert> SystemAlerts { get; }

		ITable<SystemAlertCategory> SystemAlertCategories { get; }

		ITable<SystemAlertType> SystemAlertTypes { get; }

		/// <summary>
		/// KeyValueStore rows carry no foreign keys.
		/// </summary>
		ITable<KeyValueStore> KeyValueStores { get; }

		ITable<RevitSession> RevitSessions { get; }

		ITable<RevitCommand> RevitCommands { get; }

		ITable<RevitEvent> RevitEvents { get; }

		ITable<CommonTaskTargets> CommonTaskTargets { get; }

		ITable<ModelExport> ModelExports { get; }

		ITable<Bim360ProjectType> Bim360ProjectTypes { get; }

		ITable<Notification> Notifications { get; }

		ITable<RevitServerModelPublished> RevitServerModelPublisheds { get; }

		/// <summary>
		/// Filled when SubmitChanges throws a ChangeConflictException under optimistic concurrency;
		/// each conflict can be resolved before SubmitChanges is called again.
		/// </summary>
		ChangeConflictCollection ChangeConflicts { get; }

		/// <summary>
		/// The Refresh overloads reload entities from the database; the RefreshMode decides whether
		/// pending edits are kept, merged with or overwritten by the stored values.
		/// </summary>
		void Refresh(RefreshMode mode, IEnumerable entities);

		void Refresh(RefreshMode mode, object entity);

		void Refresh(RefreshMode mode, object[] entities);

		/// <summary>
		/// Sends every queued insert, update and delete to the database together; on a concurrency
		/// conflict it throws, and ChangeConflicts lists the rows involved.
		/// </summary>
		void SubmitChanges();

		/// <summary>
		/// TextWriter that receives the SQL the context sends; null turns that logging off. It has
		/// nothing to do with the Logs table.
		/// </summary>
		TextWriter Log { get; set; }
	}
}
