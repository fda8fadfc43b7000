/*
 * Gives typed LINQ to SQL access to the application's database, with one table property for each
 * mapped entity type. Each property calls GetTable<T>(), which returns the table for T; queries
 * against it run only when enumerated, and inserts, updates and deletes are sent by SubmitChanges.
 * Every constructor passes either the shared attribute mapping or a caller's mapping to
 * DataContext. The explicit IRevitDataContext members forward change-conflict access, Refresh,
 * SubmitChanges and the SQL Log writer to the base class, so code that holds only the interface
 * can use them.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace AdministratorConsole.Core.Models.DB
{
	/// <summary>
	/// Names the database that LINQ to SQL uses when the connection does not name one itself, for
	/// example when creating the database from this model.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="SelvaTia")]
	public class RevitDataContext : System.Data.Linq.DataContext, IRevitDataContext
	{
		
		/// <summary>
		/// Kept static so that the model built from the entity attributes is shared by every
		/// instance made through the first two constructors instead of being rebuilt for each
		/// context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		/// <summary>
		/// Accepts a connection string or a database file name and uses the attribute mapping.
		/// </summary>
		public RevitDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// Uses a connection the caller already created, together with the attribute mapping.
		/// </summary>
		public RevitDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// The parameter hides the static field, so the caller's mapping, for example an XML
		/// mapping, replaces the attribute mapping for this instance.
		/// </summary>
		public RevitDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		public RevitDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// Rows map to dbo.VpnSettings and carry a name and a value, both required.
		/// </summary>
		public System.Data.Linq.ITable<VpnSetting> VpnSettings
		{
			get
			{
				return this.GetTable<VpnSetting>();
			}
		}

		/// <summary>
		/// Like every table property here, this builds no query by itself; filters written against
		/// it run in the database when the result is enumerated.
		/// </summary>
		public System.Data.Linq.ITable<AssetFieldAttribute> AssetFieldAttributes
		{
			get
			{
				return this.GetTable<AssetFieldAttribute>();
			}
		}


		public System.Data.Linq.ITable<Company> Companies
		{
			get
			{
				return this.GetTable<Company>();
			}
		}
		public System.Data.Linq.ITable<CompanyRevitUser> CompanyRevitUsers
		{
			get
			{
				return this.GetTable<CompanyRevitUser>();
			}
		}

		public System.Data.Linq.ITable<DiagnosticChart> DiagnosticCharts
		{
			get
			{
				return this.GetTable<DiagnosticChart>();
			}
		}


		/// <summary>
		/// GetTable&lt;T&gt; throws InvalidOperationException when T has no table mapping in the
		/// active mapping source, so an entity type added here needs a TableAttribute or an entry
		/// in the mapping passed to the constructor.
		/// </summary>
		public System.Data.Linq.ITable<FileFilter> FileFilters
		{
			get
			{
				return this.GetTable<FileFilter>();
			}
		}

		public System.Data.Linq.ITable<InstantMessenger> InstantMessengers
		{
			get
			{
				return this.GetTable<InstantMessenger>();
			}
		}

		public System.Data.Linq.ITable<LocalServer> LocalServers
		{
			get
			{
				return this.GetTable<LocalServer>();
			}
		}

		public System.Data.Linq.ITable<LocalServerFile> LocalServerFiles
		{
			get
			{
				return this.GetTable<LocalServerFile>();
			}
		}

		public System.Data.Linq.ITable<ModelChangeRequest> ModelChangeRequests
		{
			get
			{
				return this.GetTable<ModelChangeRequest>();
			}
		}

		/// <summary>
		/// Rows added with InsertOnSubmit or marked with DeleteOnSubmit on these tables are only
		/// queued; nothing reaches the database until SubmitChanges runs.
		/// </summary>
		public System.Data.Linq.ITable<ProjectAdministrator> ProjectAdministrators
		{
			get
			{
				return this.GetTable<ProjectAdministrator>();
			}
		}

		public System.Data.Linq.ITable<ProjectRevitFile> ProjectRevitFiles
		{
			get
			{
				return this.GetTable<ProjectRevitFile>();
			}
		}

		public System.Data.Linq.ITable<ProjectRevitUser> ProjectRevitUsers
		{
			get
			{
				return this.GetTable<ProjectRevitUser>();
			}
		}

		public System.Data.Linq.ITable<ReadOnlyUser> ReadOnlyUsers
		{
			get
			{
				return this.GetTable<ReadOnlyUser>();
			}
		}

		public System.Data.Linq.ITable<RevitUserRole> RevitUserRoles
		{
			get
			{
				return this.GetTable<RevitUserRole>();
			}
		}

		public System.Data.Linq.ITable<ServerDiagnostic> ServerDiagnostics
		{
			get
			{
				return this.GetTable<ServerDiagnostic>();
			}
		}

		public System.Data.Linq.ITable<ServerHealthPackage> ServerHealthPackages
		{
			get
			{
				return this.GetTable<ServerHealthPackage>();
			}
		}

		public System.Data.Linq.ITable<TaskActionParameter> TaskActionParameters
		{
			get
			{
				return this.GetTable<TaskActionParameter>();
			}
		}

		public System.Data.Linq.ITable<FavoriteProject> FavoriteProjects
		{
			get
			{
				return this.GetTable<FavoriteProject>();
			}
		}

		/// <summary>
		/// Entities read through these properties are tracked by this context, so changing their
		/// properties and calling SubmitChanges writes the changes back.
		/// </summary>
		public System.Data.Linq.ITable<ProjectSetting> ProjectSettings
		{
			get
			{
				return this.GetTable<ProjectSetting>();
			}
		}

		public System.Data.Linq.ITable<ProjectSettingCategory> ProjectSettingCategories
		{
			get
			{
				return this.GetTable<ProjectSettingCategory>();
			}
		}

		public System.Data.Linq.ITable<PreferredTaskProcessor> PreferredTaskProcessors
		{
			get
			{
				return this.GetTable<PreferredTaskProcessor>();
			}
		}

		public System.Data.Linq.ITable<TaskLog> TaskLogs
		{
			get
			{
				return this.GetTable<TaskLog>();
			}
		}

		public System.Data.Linq.ITable<UserRole> UserRoles
		{
			get
			{
				return this.GetTable<UserRole>();
			}
		}

		public System.Data.Linq.ITable<UserGroup> UserGroups
		{
			get
			{
				return this.GetTable<UserGroup>();
			}
		}
		
		public System.Data.Linq.ITable<UserGroupRevitUser> UserGroupRevitUsers
		{
			get
			{
				return this.GetTable<UserGroupRevitUser>();
			}
		}
		public System.Data.Linq.ITable<FolderPermission> FolderPermissions
		{
			get
			{
				return this.GetTable<FolderPermission>();
			}
		}

		public System.Data.Linq.ITable<UserGroupProject> UserGroupProjects
		{
			get
			{
				return this.GetTable<UserGroupProject>();
			}
		}
		
		public System.Data.Linq.ITable<ProjectAdministratorGroup> ProjectAdministratorGroups
		{
			get
			{
				return this.GetTable<ProjectAdministratorGroup>();
			}
		}

		public System.Data.Linq.ITable<ReadOnlyUserGroup> ReadOnlyUserGroups
		{
			get
			{
				return this.GetTable<ReadOnlyUserGroup>();
			}
		}
		public System.Data.Linq.ITable<ProjectTaskCoordinator> ProjectTaskCoordinators
		{
			get
			{
				return this.GetTable<ProjectTaskCoordinator>();
			}
		}

		public System.Data.Linq.ITable<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups
		{
			get
			{
				return this.GetTable<ProjectTaskCoordinatorGroup>();
			}
		}
		public System.Data.Linq.ITable<ActivityItem> ActivityItems
		{
			get
			{
				return this.GetTable<ActivityItem>();
			}
		}

		public System.Data.Linq.ITable<TextAlternate> TextAlternates
		{
			get
			{
				return this.GetTable<TextAlternate>();
			}
		}

		public System.Data.Linq.ITable<DataEditRule> DataEditRules
		{
			get
			{
				return this.GetTable<DataEditRule>();
			}
		}
		
		public System.Data.Linq.ITable<ProjectTag> ProjectTags
		{
			get
			{
				return this.GetTable<ProjectTag>();
			}
		}


		public System.Data.Linq.ITable<TaskSequence> TaskSequences
		{
			get
			{
				return this.GetTable<TaskSequence>();
			}
		}

		public System.Data.Linq.ITable<TaskScheduleScript> TaskScheduleScripts
		{
			get
			{
				return this.GetTable<TaskScheduleScript>();
			}
		}

		public System.Data.Linq.ITable<SettingCategory> SettingCategories
		{
			get
			{
				return this.GetTable<SettingCategory>();
			}
		}


		public System.Data.Linq.ITable<ServerProcess> ServerProcesses
		{
			get
			{
				return this.GetTable<ServerProcess>();
			}
		}
		/// <summary>
		/// Assigning ProjectMetric.Project also adds the metric to that project's ProjectMetrics,
		/// and setting it to null deletes the metric row on submit.
		/// </summary>
		public System.Data.Linq.ITable<ProjectMetric> ProjectMetrics
		{
			get
			{
				return this.GetTable<ProjectMetric>();
			}
		}
		public System.Data.Linq.ITable<ServerMetricAlert> ServerMetricAlerts
		{
			get
			{
				return this.GetTable<ServerMetricAlert>();
			}
		}

		public System.Data.Linq.ITable<TaskServerMetricAlert> TaskServerMetricAlerts
		{
			get
			{
				return this.GetTable<TaskServerMetricAlert>();
			}
		}
		public System.Data.Linq.ITable<RevitWarning> RevitWarnings
		{
			get
			{
				return this.GetTable<RevitWarning>();
			}
		}
		public System.Data.Linq.ITable<ProjectPluginMenuItem> ProjectPluginMenuItems
		{
			get
			{
				return this.GetTable<ProjectPluginMenuItem>();
			}
		}

		public System.Data.Linq.ITable<RevitContent> RevitContents
		{
			get
			{
				return this.GetTable<RevitContent>();
			}
		}

		public System.Data.Linq.ITable<RevitContentUsage> RevitContentUsages
		{
			get
			{
				return this.GetTable<RevitContentUsage>();
			}
		}

		public System.Data.Linq.ITable<PaperSize> PaperSizes
		{
			get
			{
				return this.GetTable<PaperSize>();
			}
		}

		public System.Data.Linq.ITable<SystemSetting> SystemSettings
		{
			get
			{
				return this.GetTable<SystemSetting>();
			}
		}
		public System.Data.Linq.ITable<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices
		{
			get
			{
				return this.GetTable<PreferredTaskProcessorOffice>();
			}
		}
		public System.Data.Linq.ITable<SAMLAuthenticated> SAMLAuthenticateds
		{
			get
			{
				return this.GetTable<SAMLAuthenticated>();
			}
		}

		public System.Data.Linq.ITable<Tag> Tags
		{
			get
			{
				return this.GetTable<Tag>();
			}
		}
		public System.Data.Linq.ITable<TagCategory> TagCategories
		{
			get
			{
				return this.GetTable<TagCategory>();
			}
		}
		public System.Data.Linq.ITable<TaskTimeSummary> TaskTimeSummaries
		{
			get
			{
				return this.GetTable<TaskTimeSummary>();
			}
		}

		public System.Data.Linq.ITable<TaskScheduleTimeSummary> TaskScheduleTimeSummaries
		{
			get
			{
				return this.GetTable<TaskScheduleTimeSummary>();
			}
		}

		public System.Data.Linq.ITable<AdditionalSQLUser> AdditionalSQLUsers
		{
			get
			{
				return this.GetTable<AdditionalSQLUser>();
			}
		}
		public System.Data.Linq.ITable<SkyscraperProjectModel> SkyscraperProjectModels
		{
			get
			{
				return this.GetTable<SkyscraperProjectModel>();
			}
		}

		public System.Data.Linq.ITable<RevitUser> RevitUsers
		{
			get
			{
				return this.GetTable<RevitUser>();
			}
		}
        /// <summary>
        /// The shorter ITable&lt;T&gt; from here on is the same System.Data.Linq.ITable&lt;T&gt;
        /// written out in full above; the using directive resolves it.
        /// </summary>
        public ITable<ProjectOAuthToken> ProjectOAuthTokens
        {
	        get
	        {
		        return this.GetTable<ProjectOAuthToken>();
	        }
        }

        public ITable<SkyscraperProjectOAuthToken> SkyscraperProjectOAuthTokens
        {
	        get
	        {
		        return this.GetTable<SkyscraperProjectOAuthToken>();
	        }
        }

        public ITable<RevitWorkstation> RevitWorkstations
        {
	        get
	        {
		        return this.GetTable<RevitWorkstation>();
	        }
        }

        public ITable<UntrackedServerModel> UntrackedServerModels
        {
	        get
	        {
		        return this.GetTable<UntrackedServerModel>();
	        }
        }
        public ITable<RevitWorkstationAddin> RevitWorkstationAddins
        {
	        get
	        {
		        return this.GetTable<RevitWorkstationAddin>();
	        }
        }
        public ITable<ProjectSyncLog> ProjectSyncLogs
        {
	        get
	        {
		        return this.GetTable<ProjectSyncLog>();
	        }
        }

        public ITable<ProjectSync> ProjectSyncs
        {
	        get
	        {
		        return this.GetTable<ProjectSync>();
	        }
        }

        public ITable<ModelEvent> ModelEvents
        {
	        get
	        {
		        return this.GetTable<ModelEvent>();
	        }
        }

        public ITable<ExternalRevitModel> ExternalRevitModels
		{
	        get
	        {
		        return this.GetTable<ExternalRevitModel>();
	        }
		}

        public ITable<ModelTime> ModelTimes
        {
	        get
	        {
		        return this.GetTable<ModelTime>();
	        }
        }
        public ITable<ModelModelTag> ModelModelTags
        {
	        get
	        {
		        return this.GetTable<ModelModelTag>();
	        }
        }
        public ITable<ModelTagCategory> ModelTagCategories
        {
	        get
	        {
		        return this.GetTable<ModelTagCategory>();
	        }
        }
        public ITable<ModelTag> ModelTags
        {
	        get
	        {
		        return this.GetTable<ModelTag>();
	        }
        }
        public ITable<TaskScheduleParameter> TaskScheduleParameters
        {
	        get
	        {
		        return this.GetTable<TaskScheduleParameter>();
	        }
        }
        public ITable<TaskParameter> TaskParameters
        {
	        get
	        {
		        return this.GetTable<TaskParameter>();
	        }
        }
        public ITable<TaskSchedule> TaskSchedules
        {
	        get
	        {
		        return this.GetTable<TaskSchedule>();
	        }
        }

        public ITable<AdditionalWorkingFolder> AdditionalWorkingFolders
        {
	        get
	        {
		        return this.GetTable<AdditionalWorkingFolder>();
	        }
        }
        public ITable<RevitServerModel> RevitServerModels
        {
	        get
	        {
		        return this.GetTable<RevitServerModel>();
	        }
        }
        public ITable<RemoteProject> RemoteProjects
        {
	        get
	        {
		        return this.GetTable<RemoteProject>();
	        }
        }
        public ITable<ModelMetricAlert> ModelMetricAlerts
        {
	        get
	        {
		        return this.GetTable<ModelMetricAlert>();
	        }
        }
        public ITable<TaskServerGlobalSetting> TaskServerGlobalSettings
        {
	        get
	        {
		        return this.GetTable<TaskServerGlobalSetting>();
	        }
        }
        public ITable<Office> Offices
        {
	        get
	        {
		        return this.GetTable<Office>();
	        }
        }
        public ITable<OfficeFallback> OfficeFallbacks
        {
	        get
	        {
		        return this.GetTable<OfficeFallback>();
	        }
        }

        public ITable<TaskProcessor> TaskProcessors
        {
	        get
	        {
		        return this.GetTable<TaskProcessor>();
	        }
        }
        /// <summary>
        /// ProjectMetric's association joins its ProjectId to Id in this table, and the database
        /// cascades deletes from a project to its metrics.
        /// </summary>
        public ITable<Project> Projects
        {
	        get
	        {
		        return this.GetTable<Project>();
	        }
        }

        public ITable<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries
        {
	        get
	        {
		        return this.GetTable<FirmMetricGuidanceSummary>();
	        }
        }

        public ITable<ExternalAccessKey> ExternalAccessKeys
        {
	        get
	        {
		        return this.GetTable<ExternalAccessKey>();
	        }
        }
        public ITable<SkyscraperProject> SkyscraperProjects
        {
	        get
	        {
		        return this.GetTable<SkyscraperProject>();
	        }
        }
        public ITable<IndexProjectValidationResult> IndexProjectValidationResults
        {
	        get
	        {
		        return this.GetTable<IndexProjectValidationResult>();
	        }
        }
        public ITable<BrowseLocationSetting> BrowseLocationSettings
        {
			get
			{
		        return this.GetTable<BrowseLocationSetting>();
	        }
        }
        public ITable<BrowseLocation> BrowseLocations
        {
	        get
	        {
		        return this.GetTable<BrowseLocation>();
	        }
        }
        public ITable<DisabledPostTaskAction> DisabledPostTaskActions
        {
			get
			{
		        return this.GetTable<DisabledPostTaskAction>();
	        }
        }

        public ITable<SecurityRuleCriteria> SecurityRuleCriterias
        {
	        get
	        {
		        return this.GetTable<SecurityRuleCriteria>();
	        }
        }

        public ITable<SecurityRuleTrustedPath> SecurityRuleTrustedPaths
        {
	        get
	        {
		        return this.GetTable<SecurityRuleTrustedPath>();
	        }
        }

        public ITable<SecurityRule> SecurityRules
        {
	        get
	        {
		        return this.GetTable<SecurityRule>();
	        }
        }
        public ITable<ProjectPluginSetting> ProjectPluginSettings
        {
	        get
	        {
		        return this.GetTable<ProjectPluginSetting>();
	        }
        }

        public ITable<ProjectPluginSettingValue> ProjectPluginSettingValues
		{
	        get
	        {
		        return this.GetTable<ProjectPluginSettingValue>();
	        }
        }

        public ITable<ProjectPluginSettingTemplate> ProjectPluginSettingTemplates
        {
	        get
	        {
		        return this.GetTable<ProjectPluginSettingTemplate>();
	        }
        }

        public ITable<AssignedProjectPluginSetting> AssignedProjectPluginSettings
        {
	        get
	        {
		        return this.GetTable<AssignedProjectPluginSetting>();
	        }
        }

        public ITable<TaskPlugin> TaskPlugins
        {
	        get
	        {
		        return this.GetTable<TaskPlugin>();
	        }
        }

        public ITable<UserSetting> UserSettings
        {
	        get
	        {
		        return this.GetTable<UserSetting>();
	        }
        }
        /// <summary>
        /// Logs returns the Log entity table, which is unrelated to the TextWriter Log property
        /// inherited from DataContext.
        /// </summary>
        public ITable<Log> Logs
        {
	        get
	        {
		        return this.GetTable<Log>();
	        }
        }

        public ITable<RevitUserSession> RevitUserSessions
        {
	        get
	        {
		        return this.GetTable<RevitUserSession>();
	        }
        }


        public ITable<TaskError> TaskErrors
        {
	        get
	        {
		        return this.GetTable<TaskError>();
	        }
        }
        public ITable<Task> Tasks
        {
	        get
	        {
		        return this.GetTable<Task>();
	        }
        }
        public ITable<ProjectPlugin> ProjectPlugins
        {
	        get
	        {
		        return this.GetTable<ProjectPlugin>();
	        }
        }

        public ITable<TaskDashboardLayout> TaskDashboardLayouts
        {
	        get
	        {
		        return this.GetTable<TaskDashboardLayout>();
	        }
        }

        public ITable<RevitPerformance> RevitPerformances
        {
	        get
	        {
		        return this.GetTable<RevitPerformance>();
	        }
        }
        public ITable<UntrackedRevitPerformance> UntrackedRevitPerformances
        {
	        get
	        {
		        return this.GetTable<UntrackedRevitPerformance>();
	        }
        }
        public ITable<FirmMetricGuidance> FirmMetricGuidances
        {
	        get
	        {
		        return this.GetTable<FirmMetricGuidance>();
	        }
        }

        public ITable<OauthIdentifier> OauthIdentifiers
        {
	        get
	        {
		        return this.GetTable<OauthIdentifier>();
	        }
        }

        public ITable<OauthToken> OauthTokens
        {
	        get
	        {
		        return this.GetTable<OauthToken>();
	        }
        }


        public ITable<OfficeRevitUser> OfficeRevitUsers
        {
	        get
	        {
		        return this.GetTable<OfficeRevitUser>();
	        }
        }
        public ITable<SystemAlert> SystemAlerts
        {
	        get
	        {
		        return this.GetTable<SystemAlert>();
	        }
        }

        public ITable<SystemAlertCategory> SystemAlertCategories
        {
	        get
	        {
		        return this.GetTable<SystemAlertCategory>();
	        }
        }
        public ITable<SystemAlertType> SystemAlertTypes
        {
	        get
	        {
		        return this.GetTable<SystemAlertType>();
	        }
        }
        public ITable<KeyValueStore> KeyValueStores
        {
	        get
	        {
		        return this.GetTable<KeyValueStore>();
	        }
        }

        public ITable<RevitSession> RevitSessions
        {
	        get
	        {
		        return this.GetTable<RevitSession>();
	        }
        }

        public ITable<RevitCommand> RevitCommands
        {
	        get
	        {
		        return this.GetTable<RevitCommand>();
	        }
        }
        public ITable<RevitEvent> RevitEvents
        {
	        get
	        {
		        return this.GetTable<RevitEvent>();
	        }
        }


        /// <summary>
        /// The property has the same name as its entity type; inside the type arguments the name
        /// still resolves to the type.
        /// </summary>
        public ITable<CommonTaskTargets> CommonTaskTargets
        {
	        get
	        {
		        return this.GetTable<CommonTaskTargets>();
	        }
        }


        public ITable<ModelExport> ModelExports
        {
	        get
	        {
		        return this.GetTable<ModelExport>();
	        }
        }

        public ITable<Bim360ProjectType> Bim360ProjectTypes
        {
	        get
	        {
		        return this.GetTable<Bim360ProjectType>();
	        }
        }

        public ITable<Notification> Notifications
        {
	        get
	        {
		        return this.GetTable<Notification>();
	        }
        }

        public ITable<RevitServerModelPublished> RevitServerModelPublisheds
        {
	        get
	        {
		        return this.GetTable<RevitServerModelPublished>();
	        }
        }

        /// <summary>
        /// Conflicts are collected when SubmitChanges fails an optimistic concurrency check;
        /// callers resolve them and submit again.
        /// </summary>
        ChangeConflictCollection IRevitDataContext.ChangeConflicts => ChangeConflicts;
        /// <summary>
        /// Each Refresh overload forwards to the matching DataContext.Refresh, which reloads
        /// entities from the database, and the RefreshMode decides whether pending local edits are
        /// kept or overwritten.
        /// </summary>
        void IRevitDataContext.Refresh(RefreshMode mode, IEnumerable entities)
        {
	        Refresh(mode,entities);
        }

        void IRevitDataContext.Refresh(RefreshMode mode, object entity)
        {
	        Refresh(mode, entity);
        }

        void IRevitDataContext.Refresh(RefreshMode mode, object[] entities)
        {
	        Refresh(mode, entities);
        }

        /// <summary>
        /// Sends every queued insert, update and delete to the database.
        /// </summary>
        void IRevitDataContext.SubmitChanges()
        {
	        SubmitChanges();
        }
        /// <summary>
        /// Log here is the inherited DataContext.Log writer, which receives the generated SQL;
        /// setting it to null turns that output off.
        /// </summary>
        TextWriter IRevitDataContext.Log
        {
	        get => Log;
	        set => Log = value;
        }
    }
}
