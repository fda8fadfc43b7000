/*
 * Maps rows of dbo.Project to a LINQ to SQL entity that reports edits through PropertyChanging and
 * PropertyChanged. It holds scalar columns, one-to-many child sets keyed by ProjectId, and a
 * reference to Office through OfficeId. Setters raise Changing before and Changed after each real
 * change. Child sets call private attach and detach callbacks that point each child at this
 * project, and the Office setter keeps both sides of that link and the key in step. Access checks
 * combine the user's roles, the IsSecure flag and administrator, coordinator or read-only link
 * rows, directly or through group membership. Missing working folders are looked up on disk once
 * and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;

namespace AdministratorConsole.Core.Models.DB {
	/// <summary>
	/// The Table attribute binds instances to dbo.Project. Only members carrying Column or
	/// Association attributes take part in loading and saving, so the plain auto-properties further
	/// down stay in memory only.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Project")]
	public class Project : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared event-args object with an empty property name is passed for every
		/// PropertyChanging event. Listeners therefore learn that the entity is about to change but
		/// not which member, and no allocation is made per setter call.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Cache behind MissingWorkingFolders: it is null until the first read, then holds the list
		/// built on that read. Nothing in this class resets it, so later edits to WorkingFolder or
		/// AdditionalWorkingFolders are not reflected.
		/// </summary>
		private List<string> _cannotAccessWorkingPaths;
		
		private int _Id;
		
		private string _ExternalId;
		
		private string _Name;
		
		private string _ProjectDatabase;
		
		private string _GlobalMessage;
		
		private System.Nullable<System.DateTime> _DateCreated;
		
		private string _RevitServerVersion;
		
		private string _WorkingFolder;
		
		private bool _DatabaseReady;
		
		private System.Data.Linq.Binary _Photo;
		
		private string _PhotoMime;
		
		private string _Location;
		
		private System.Nullable<decimal> _LocationLat;
		
		private System.Nullable<decimal> _LocationLong;
		
		private string _ExternalProjectId;
		
		private string _ExternalProjectRevitVersion;
		
		private string _ViewerVersion;
		
		private string _ProjectExternalDatasource;
		
		private string _Number;
		
		private string _ExternalWorkingFolder;
		
		private bool _RemoteMonitored;
		
		private bool _Active;
		
		private string _CreatedBy;
		
		private System.Nullable<int> _OfficeId;
		
		private bool _IsSecure;
		
		private string _RemoteMachine;

		/// <summary>
		/// Filled only by the mapping through the Storage setting of LastScanDate, which has no
		/// setter. An instance created in code holds DateTime.MinValue here.
		/// </summary>
		private System.DateTime _LastScanDate;
		
		private EntitySet<AssetFieldAttribute> _AssetFieldAttributes;
		
		private EntitySet<FileFilter> _FileFilters;
		
		private EntitySet<LocalServerFile> _LocalServerFiles;
		
		private EntitySet<ModelChangeRequest> _ModelChangeRequests;
		
		private EntitySet<ProjectAdministrator> _ProjectAdministrators;
		
		private EntitySet<ProjectRevitFile> _ProjectRevitFiles;
		
		private EntitySet<ProjectRevitUser> _ProjectRevitUsers;
		
		private EntitySet<ReadOnlyUser> _ReadOnlyUsers;
		
		private EntitySet<FavoriteProject> _FavoriteProjects;
		
		private EntitySet<ProjectSetting> _ProjectSettings;
		
		private EntitySet<PreferredTaskProcessor> _PreferredTaskProcessors;
		
		private EntitySet<FolderPermission> _FolderPermissions;
		
		private EntitySet<UserGroupProject> _UserGroupProjects;
		
		private EntitySet<ProjectAdministratorGroup> _ProjectAdministratorGroups;
		
		private EntitySet<ReadOnlyUserGroup> _ReadOnlyUserGroups;
		
		private EntitySet<ProjectTaskCoordinator> _ProjectTaskCoordinators;
		
		private EntitySet<ProjectTaskCoordinatorGroup> _ProjectTaskCoordinatorGroups;
		
		private EntitySet<DataEditRule> _DataEditRules;
		
		private EntitySet<ProjectTag> _ProjectTags;
		
		private EntitySet<ServerProcess> _ServerProcesses;
		
		private EntitySet<ProjectMetric> _ProjectMetrics;
		
		private EntitySet<PreferredTaskProcessorOffice> _PreferredTaskProcessorOffices;
		
		private EntitySet<ProjectOAuthToken> _ProjectOAuthTokens;
		
		private EntitySet<ProjectSyncLog> _ProjectSyncLogs;
		
		private EntitySet<ProjectSync> _ProjectSyncs;
		
		private EntitySet<ModelEvent> _ModelEvents;
		
		private EntitySet<ExternalRevitModel> _ExternalRevitModels;
		
		private EntitySet<AdditionalWorkingFolder> _AdditionalWorkingFolders;
		
		private EntitySet<RevitServerModel> _RevitServerModels;
		
		private EntitySet<FirmMetricGuidanceSummary> _FirmMetricGuidanceSummaries;
		
		private EntitySet<IndexProjectValidationResult> _IndexProjectValidationResults;
		
		private EntitySet<AssignedProjectPluginSetting> _AssignedProjectPluginSettings;
		
		private EntitySet<CommonTaskTargets> _CommonTaskTargets;
		
		/// <summary>
		/// Holds the Office that has been loaded or assigned. Its HasLoadedOrAssignedValue flag
		/// decides whether OfficeId may still be written directly.
		/// </summary>
		private EntityRef<Office> _Office;

		/// <summary>
		/// Answers from the project's side. It looks for the user id among this project's direct
		/// administrator rows, then among the members of each group linked as an administrator
		/// group. Roles such as a global administrator are not consulted here;
		/// HasAdministratorAccess adds those. Example: user 42 with no ProjectAdministrator row,
		/// but listed in the UserGroupRevitUsers of a group attached through
		/// ProjectAdministratorGroups, yields true from the loop.
		/// </summary>
		public bool IsProjectAdministrator(int revitUserId)
		{
			// A direct assignment returns before any group or membership collection is read.
			if(ProjectAdministrators.Where(pa => pa.RevitUserId == revitUserId).Count() > 0)
				return true;
			
			// Each linked group's UserGroup and its membership rows are walked in turn. The first
			// group containing the user ends the search, and an empty group list leaves the result
			// false.
			foreach(ProjectAdministratorGroup paGroup in ProjectAdministratorGroups)
			{
				if(paGroup.UserGroup.UserGroupRevitUsers.Where(ugru => ugru.RevitUserId == revitUserId).Count() > 0)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Checks only whether this exact group id is linked as an administrator group. It does not
		/// look at individual users or at the members of the group.
		/// </summary>
		public bool IsProjectAdministratorGroup(int groupId)
		{
			if(ProjectAdministratorGroups.Where(pag => pag.UserGroupId == groupId).Count() > 0)
				return true;
			return false;

		}
		
		/// <summary>
		/// Only direct task coordinator rows count here. Coordinator groups, administrators and
		/// roles are left to IsTaskCoordinatorGroup and HasTaskCoordinatorAccess.
		/// </summary>
		public bool IsTaskCoordinator(int revitUserId)
		{
			if(ProjectTaskCoordinators.Where(pa => pa.RevitUserId == revitUserId).Count() > 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Reads the backing field directly. That field is the same EntitySet the
		/// ProjectTaskCoordinatorGroups property returns, so the result matches a check made
		/// through the property.
		/// </summary>
		public bool IsTaskCoordinatorGroup(int groupId)
		{
			if(_ProjectTaskCoordinatorGroups.Where(rug => rug.UserGroupId == groupId).Count() > 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// True when at least one ReadOnlyUser row of this project carries the id. Membership in a
		/// read-only group is not counted; HasReadOnlyUserAssigned covers that.
		/// </summary>
		public bool IsReadOnlyUser(int revitUserId)
		{
			return ReadOnlyUsers.Where(pa => pa.RevitUserId == revitUserId).Count() > 0;
		}
		
		/// <summary>
		/// Matches the group id against this project's ReadOnlyUserGroup links only. It says
		/// nothing about which users belong to that group.
		/// </summary>
		public bool IsReadOnlyGroup(int groupId)
		{
			if(ReadOnlyUserGroups.Where(rug => rug.UserGroupId == groupId).Count() > 0)
					return true;
			return false;
		}
		
		/// <summary>
		/// Combines IsReadOnlyUser with group membership: the direct rows are checked first, then
		/// every read-only group's member list. A user who is read-only only through a group gets
		/// false from IsReadOnlyUser but true here.
		/// </summary>
		public bool HasReadOnlyUserAssigned(int revitUserId)
		{
			if(ReadOnlyUsers.Where(pa => pa.RevitUserId == revitUserId).Count() > 0)
				return true;
			
			foreach(ReadOnlyUserGroup roGroup in ReadOnlyUserGroups)
			{
				if(roGroup.UserGroup.UserGroupRevitUsers.Any(ugru => ugru.RevitUserId == revitUserId))
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Grants administrator access through four routes, tried in order: a global administrator
		/// role, a project coordinator role on a project that is not secure, a direct administrator
		/// row on this project, or membership in a group linked to this project as an administrator
		/// group. The first route that matches returns true.
		/// </summary>
		public bool HasAdministratorAccess(RevitUser revitUser)
		{
			// A missing user never has access. Returning early keeps the role and membership
			// lookups below from running on null.
			if(revitUser == null)
				return false;
			
			// Role types are trimmed and lower-cased before comparing, so a stored type of
			// Administrator padded with spaces still matches.
			if(revitUser.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "administrator").Count() > 0)
				return true;
			// A project coordinator role counts only while IsSecure is false; on a secure project
			// such a user needs one of the project-specific routes below. Example: a role of type
			// Project Coordinator on a project with IsSecure true falls through to the next check.
			if(revitUser.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "project coordinator").Count() > 0 && !IsSecure)
				return true;
			// Compares against revitUser.Id, so the user object must carry its database id for
			// this route to match.
			if(ProjectAdministrators.Where(pa => pa.RevitUserId == revitUser.Id).Count() > 0)
				return true;
			// Unlike IsProjectAdministrator, the group route starts from the user. Each group the
			// user belongs to is asked whether it has an administrator link whose ProjectId equals
			// this project's Id.
			foreach(UserGroup ug in revitUser.UserGroupRevitUsers.Select(ugru => ugru.UserGroup))
			{
				if(ug.ProjectAdministratorGroups.Where(pag => pag.ProjectId == Id).Count() > 0)
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// Widens HasAdministratorAccess with task coordinator routes. It runs the same role,
		/// IsSecure and administrator checks, then accepts a direct task coordinator row or
		/// membership in a task coordinator group for this project. The user must not be null,
		/// since its roles are read first with no early return.
		/// </summary>
		public bool HasTaskCoordinatorAccess(RevitUser revitUser)
		{
			if(revitUser.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "administrator").Count() > 0)
				return true;
			if(revitUser.RevitUserRoles.Where(rur => rur.UserRole.Type.Trim().ToLower() == "project coordinator").Count() > 0 && !IsSecure)
				return true;
			if(ProjectAdministrators.Where(pa => pa.RevitUserId == revitUser.Id).Count() > 0)
				return true;
			// Reached only when no role or administrator route matched. A direct coordinator row
			// for revitUser.Id then grants access.
			if(ProjectTaskCoordinators.Where(pa => pa.RevitUserId == revitUser.Id).Count() > 0)
				return true;
			foreach(UserGroup ug in revitUser.UserGroupRevitUsers.Select(ugru => ugru.UserGroup))
			{
				if(ug.ProjectAdministratorGroups.Where(pag => pag.ProjectId == Id).Count() > 0)
					return true;
				// Within one group, an administrator link is tried before a coordinator link;
				// either one for this project's Id is enough.
				if(ug.ProjectTaskCoordinatorGroups.Where(ptcg => ptcg.ProjectId == Id).Count() > 0)
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// A lighter check than HasTaskCoordinatorAccess. It relies on the user's own
		/// IsAdministrator and IsProjectCoordinator flags and on the user's direct administrator
		/// and coordinator rows. This method reads neither IsSecure nor any group membership.
		/// </summary>
		public bool UserHasTaskAccess(RevitUser user)
		{
			// Id is copied into a local so each lambda compares rows against a plain integer
			// captured once.
			int projectId = Id;
			return user.IsAdministrator || user.IsProjectCoordinator
				|| user.ProjectAdministrators.Any(x => x.ProjectId == projectId)
				|| user.ProjectTaskCoordinators.Any(x => x.ProjectId == projectId);
		}
		
		/// <summary>
		/// Not mapped to a column: the value lives only on this instance and starts false.
		/// </summary>
		public bool IsGlueAvailable { get; set; }
		
		/// <summary>
		/// Lists working folder paths that Directory.Exists reports as absent, starting with
		/// WorkingFolder and then each additional folder in set order. Directory.Exists also
		/// returns false for paths that are invalid or not permitted to the process, so those paths
		/// appear here as well.
		/// </summary>
		public IList<string> MissingWorkingFolders
		{
			get
			{
				// The list is built on the first read only. Later reads return the same list
				// instance without touching the file system again.
				if(_cannotAccessWorkingPaths == null)
				{
					_cannotAccessWorkingPaths = new List<string>();
					
					// Null or empty paths are skipped rather than reported. Example: an empty
					// WorkingFolder and two additional folders, one of them missing on disk, gives
					// a list with one entry.
					if(!String.IsNullOrEmpty(WorkingFolder) && !System.IO.Directory.Exists(WorkingFolder))
						_cannotAccessWorkingPaths.Add(WorkingFolder);
					// Additional folders are checked independently of the main one. A missing path
					// that appears in both places is therefore listed twice.
					foreach(AdditionalWorkingFolder additionalFolder in AdditionalWorkingFolders)
					{
						if(!String.IsNullOrEmpty(additionalFolder.WorkingFolder) && !System.IO.Directory.Exists(additionalFolder.WorkingFolder))
							_cannotAccessWorkingPaths.Add(additionalFolder.WorkingFolder);
					}
				}
				return _cannotAccessWorkingPaths;
			}
		}
		
		/// <summary>
		/// These auto-properties carry no mapping attributes, so they are neither loaded nor saved
		/// with the row. Whatever uses them must set them on each instance.
		/// </summary>
		public List<RevitServerModel> RecentServerModels { get; set; }
		
		public List<ActivityItem> RecentActivities { get; set; }
		
		public DateTime? LastDatabaseExport { get; set; }
		
		public DateTime? LastActivity { get; set; }
		
		public TimeSpan CompletedTasksTime { get; set; }
		
		public bool IsFavorite { get; set; }

		/// <summary>
		/// Each child collection is created with a pair of callbacks. The EntitySet invokes them
		/// when an entity is added or removed, which keeps the child's Project reference in step
		/// with membership.
		/// </summary>
		public Project()
		{
			this._AssetFieldAttributes = new EntitySet<AssetFieldAttribute>(new Action<AssetFieldAttribute>(this.attach_AssetFieldAttributes), new Action<AssetFieldAttribute>(this.detach_AssetFieldAttributes));
			this._FileFilters = new EntitySet<FileFilter>(new Action<FileFilter>(this.attach_FileFilters), new Action<FileFilter>(this.detach_FileFilters));
			this._LocalServerFiles = new EntitySet<LocalServerFile>(new Action<LocalServerFile>(this.attach_LocalServerFiles), new Action<LocalServerFile>(this.detach_LocalServerFiles));
			this._ModelChangeRequests = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests));
			this._ProjectAdministrators = new EntitySet<ProjectAdministrator>(new Action<ProjectAdministrator>(this.attach_ProjectAdministrators), new Action<ProjectAdministrator>(this.detach_ProjectAdministrators));
			this._ProjectRevitFiles = new EntitySet<ProjectRevitFile>(new Action<ProjectRevitFile>(this.attach_ProjectRevitFiles), new Action<ProjectRevitFile>(this.detach_ProjectRevitFiles));
			this._ProjectRevitUsers = new EntitySet<ProjectRevitUser>(new Action<ProjectRevitUser>(this.attach_ProjectRevitUsers), new Action<ProjectRevitUser>(this.detach_ProjectRevitUsers));
			this._ReadOnlyUsers = new EntitySet<ReadOnlyUser>(new Action<ReadOnlyUser>(this.attach_ReadOnlyUsers), new Action<ReadOnlyUser>(this.detach_ReadOnlyUsers));
			this._FavoriteProjects = new EntitySet<FavoriteProject>(new Action<FavoriteProject>(this.attach_FavoriteProjects), new Action<FavoriteProject>(this.detach_FavoriteProjects));
			this._ProjectSettings = new EntitySet<ProjectSetting>(new Action<ProjectSetting>(this.attach_ProjectSettings), new Action<ProjectSetting>(this.detach_ProjectSettings));
			this._PreferredTaskProcessors = new EntitySet<PreferredTaskProcessor>(new Action<PreferredTaskProcessor>(this.attach_PreferredTaskProcessors), new Action<PreferredTaskProcessor>(this.detach_PreferredTaskProcessors));
			this._FolderPermissions = new EntitySet<FolderPermission>(new Action<FolderPermission>(this.attach_FolderPermissions), new Action<FolderPermission>(this.detach_FolderPermissions));
			this._UserGroupProjects = new EntitySet<UserGroupProject>(new Action<UserGroupProject>(this.attach_UserGroupProjects), new Action<UserGroupProject>(this.detach_UserGroupProjects));
			this._ProjectAdministratorGroups = new EntitySet<ProjectAdministratorGroup>(new Action<ProjectAdministratorGroup>(this.attach_ProjectAdministratorGroups), new Action<ProjectAdministratorGroup>(this.detach_ProjectAdministratorGroups));
			this._ReadOnlyUserGroups = new EntitySet<ReadOnlyUserGroup>(new Action<ReadOnlyUserGroup>(this.attach_ReadOnlyUserGroups), new Action<ReadOnlyUserGroup>(this.detach_ReadOnlyUserGroups));
			this._ProjectTaskCoordinators = new EntitySet<ProjectTaskCoordinator>(new Action<ProjectTaskCoordinator>(this.attach_ProjectTaskCoordinators), new Action<ProjectTaskCoordinator>(this.detach_ProjectTaskCoordinators));
			this._ProjectTaskCoordinatorGroups = new EntitySet<ProjectTaskCoordinatorGroup>(new Action<ProjectTaskCoordinatorGroup>(this.attach_ProjectTaskCoordinatorGroups), new Action<ProjectTaskCoordinatorGroup>(this.detach_ProjectTaskCoordinatorGroups));
			this._DataEditRules = new EntitySet<DataEditRule>(new Action<DataEditRule>(this.attach_DataEditRules), new Action<DataEditRule>(this.detach_DataEditRules));
			this._ProjectTags = new EntitySet<ProjectTag>(new Action<ProjectTag>(this.attach_ProjectTags), new Action<ProjectTag>(this.detach_ProjectTags));
			this._ServerProcesses = new EntitySet<ServerProcess>(new Action<ServerProcess>(this.attach_ServerProcesses), new Action<ServerProcess>(this.detach_ServerProcesses));
			this._ProjectMetrics = new EntitySet<ProjectMetric>(new Action<ProjectMetric>(this.attach_ProjectMetrics), new Action<ProjectMetric>(this.detach_ProjectMetrics));
			this._PreferredTaskProcessorOffices = new EntitySet<PreferredTaskProcessorOffice>(new Action<PreferredTaskProcessorOffice>(this.attach_PreferredTaskProcessorOffices), new Action<PreferredTaskProcessorOffice>(this.detach_PreferredTaskProcessorOffices));
			this._ProjectOAuthTokens = new EntitySet<ProjectOAuthToken>(new Action<ProjectOAuthToken>(this.attach_ProjectOAuthTokens), new Action<ProjectOAuthToken>(this.detach_ProjectOAuthTokens));
			this._ProjectSyncLogs = new EntitySet<ProjectSyncLog>(new Action<ProjectSyncLog>(this.attach_ProjectSyncLogs), new Action<ProjectSyncLog>(this.detach_ProjectSyncLogs));
			this._ProjectSyncs = new EntitySet<ProjectSync>(new Action<ProjectSync>(this.attach_ProjectSyncs), new Action<ProjectSync>(this.detach_ProjectSyncs));
			this._ModelEvents = new EntitySet<ModelEvent>(new Action<ModelEvent>(this.attach_ModelEvents), new Action<ModelEvent>(this.detach_ModelEvents));
			this._ExternalRevitModels = new EntitySet<ExternalRevitModel>(new Action<ExternalRevitModel>(this.attach_ExternalRevitModels), new Action<ExternalRevitModel>(this.detach_ExternalRevitModels));
			this._AdditionalWorkingFolders = new EntitySet<AdditionalWorkingFolder>(new Action<AdditionalWorkingFolder>(this.attach_AdditionalWorkingFolders), new Action<AdditionalWorkingFolder>(this.detach_AdditionalWorkingFolders));
			this._RevitServerModels = new EntitySet<RevitServerModel>(new Action<RevitServerModel>(this.attach_RevitServerModels), new Action<RevitServerModel>(this.detach_RevitServerModels));
			this._FirmMetricGuidanceSummaries = new EntitySet<FirmMetricGuidanceSummary>(new Action<FirmMetricGuidanceSummary>(this.attach_FirmMetricGuidanceSummaries), new Action<FirmMetricGuidanceSummary>(this.detach_FirmMetricGuidanceSummaries));
			this._IndexProjectValidationResults = new EntitySet<IndexProjectValidationResult>(new Action<IndexProjectValidationResult>(this.attach_IndexProjectValidationResults), new Action<IndexProjectValidationResult>(this.detach_IndexProjectValidationResults));
			this._AssignedProjectPluginSettings = new EntitySet<AssignedProjectPluginSetting>(new Action<AssignedProjectPluginSetting>(this.attach_AssignedProjectPluginSettings), new Action<AssignedProjectPluginSetting>(this.detach_AssignedProjectPluginSettings));
			this._CommonTaskTargets = new EntitySet<CommonTaskTargets>(new Action<CommonTaskTargets>(this.attach_CommonTaskTargets), new Action<CommonTaskTargets>(this.detach_CommonTaskTargets));
			// An empty EntityRef has no loaded or assigned value. OfficeId can therefore be
			// written directly until Office is loaded or set.
			this._Office = default(EntityRef<Office>);
		}
		
		/// <summary>
		/// The database assigns the identity, and AutoSync OnInsert reads it back into _Id after
		/// insert. Association keys and the ProjectId comparisons in the access checks rely on that
		/// value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// Every column setter follows this pattern: an equal value changes nothing and
				// raises no events, so the row is not marked as modified.
				if ((this._Id != value))
				{
					// Changing is raised before the field is written, so a listening change
					// tracker can record the original value. Changed follows with the property
					// name.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// Mapped to a NOT NULL column of up to 38 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(38) NOT NULL", CanBeNull=false)]
		public string ExternalId
		{
			get
			{
				return this._ExternalId;
			}
			set
			{
				if ((this._ExternalId != value))
				{
					this.SendPropertyChanging();
					this._ExternalId = value;
					this.SendPropertyChanged("ExternalId");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL in the database, with no length limit on the text.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectDatabase", DbType="NVarChar(MAX)")]
		public string ProjectDatabase
		{
			get
			{
				return this._ProjectDatabase;
			}
			set
			{
				if ((this._ProjectDatabase != value))
				{
					this.SendPropertyChanging();
					this._ProjectDatabase = value;
					this.SendPropertyChanged("ProjectDatabase");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GlobalMessage", DbType="NVarChar(MAX)")]
		public string GlobalMessage
		{
			get
			{
				return this._GlobalMessage;
			}
			set
			{
				if ((this._GlobalMessage != value))
				{
					this.SendPropertyChanging();
					this._GlobalMessage = value;
					this.SendPropertyChanged("GlobalMessage");
				}
			}
		}
		
		/// <summary>
		/// Nullable in both the column and the property, so a missing date reads as null rather
		/// than DateTime.MinValue.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateCreated
		{
			get
			{
				return this._DateCreated;
			}
			set
			{
				if ((this._DateCreated != value))
				{
					this.SendPropertyChanging();
					this._DateCreated = value;
					this.SendPropertyChanged("DateCreated");
				}
			}
		}
		
		/// <summary>
		/// NOT NULL column capped at 50 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitServerVersion", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string RevitServerVersion
		{
			get
			{
				return this._RevitServerVersion;
			}
			set
			{
				if ((this._RevitServerVersion != value))
				{
					this.SendPropertyChanging();
					this._RevitServerVersion = value;
					this.SendPropertyChanged("RevitServerVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WorkingFolder", DbType="NVarChar(MAX)")]
		public string WorkingFolder
		{
			get
			{
				return this._WorkingFolder;
			}
			set
			{
				if ((this._WorkingFolder != value))
				{
					this.SendPropertyChanging();
					this._WorkingFolder = value;
					this.SendPropertyChanged("WorkingFolder");
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL columns such as this one map to plain bool, so a new instance starts false.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseReady", DbType="Bit NOT NULL")]
		public bool DatabaseReady
		{
			get
			{
				return this._DatabaseReady;
			}
			set
			{
				if ((this._DatabaseReady != value))
				{
					this.SendPropertyChanging();
					this._DatabaseReady = value;
					this.SendPropertyChanged("DatabaseReady");
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never keeps this binary out of the optimistic concurrency comparison. An
		/// update therefore does not compare the stored image against the one originally read.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Photo", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Photo
		{
			get
			{
				return this._Photo;
			}
			set
			{
				if ((this._Photo != value))
				{
					this.SendPropertyChanging();
					this._Photo = value;
					this.SendPropertyChanged("Photo");
				}
			}
		}
		
		/// <summary>
		/// Stored as a separate column of up to 25 characters; nothing in this class ties it to
		/// Photo.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PhotoMime", DbType="NVarChar(25)")]
		public string PhotoMime
		{
			get
			{
				return this._PhotoMime;
			}
			set
			{
				if ((this._PhotoMime != value))
				{
					this.SendPropertyChanging();
					this._PhotoMime = value;
					this.SendPropertyChanged("PhotoMime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Location", DbType="NVarChar(MAX)")]
		public string Location
		{
			get
			{
				return this._Location;
			}
			set
			{
				if ((this._Location != value))
				{
					this.SendPropertyChanging();
					this._Location = value;
					this.SendPropertyChanged("Location");
				}
			}
		}
		
		/// <summary>
		/// Decimal(9,6) allows three digits before the point and six after, for example 123.456789.
		/// LocationLong uses the same precision.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LocationLat", DbType="Decimal(9,6)")]
		public System.Nullable<decimal> LocationLat
		{
			get
			{
				return this._LocationLat;
			}
			set
			{
				if ((this._LocationLat != value))
				{
					this.SendPropertyChanging();
					this._LocationLat = value;
					this.SendPropertyChanged("LocationLat");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LocationLong", DbType="Decimal(9,6)")]
		public System.Nullable<decimal> LocationLong
		{
			get
			{
				return this._LocationLong;
			}
			set
			{
				if ((this._LocationLong != value))
				{
					this.SendPropertyChanging();
					this._LocationLong = value;
					this.SendPropertyChanged("LocationLong");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalProjectId", DbType="NVarChar(100)")]
		public string ExternalProjectId
		{
			get
			{
				return this._ExternalProjectId;
			}
			set
			{
				if ((this._ExternalProjectId != value))
				{
					this.SendPropertyChanging();
					this._ExternalProjectId = value;
					this.SendPropertyChanged("ExternalProjectId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalProjectRevitVersion", DbType="NVarChar(100)")]
		public string ExternalProjectRevitVersion
		{
			get
			{
				return this._ExternalProjectRevitVersion;
			}
			set
			{
				if ((this._ExternalProjectRevitVersion != value))
				{
					this.SendPropertyChanging();
					this._ExternalProjectRevitVersion = value;
					this.SendPropertyChanged("ExternalProjectRevitVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ViewerVersion", DbType="NVarChar(250)")]
		public string ViewerVersion
		{
			get
			{
				return this._ViewerVersion;
			}
			set
			{
				if ((this._ViewerVersion != value))
				{
					this.SendPropertyChanging();
					this._ViewerVersion = value;
					this.SendPropertyChanged("ViewerVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectExternalDatasource", DbType="NVarChar(MAX)")]
		public string ProjectExternalDatasource
		{
			get
			{
				return this._ProjectExternalDatasource;
			}
			set
			{
				if ((this._ProjectExternalDatasource != value))
				{
					this.SendPropertyChanging();
					this._ProjectExternalDatasource = value;
					this.SendPropertyChanged("ProjectExternalDatasource");
				}
			}
		}
		
		/// <summary>
		/// Stored as text of up to 2000 characters, not as a numeric type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Number", DbType="NVarChar(2000)")]
		public string Number
		{
			get
			{
				return this._Number;
			}
			set
			{
				if ((this._Number != value))
				{
					this.SendPropertyChanging();
					this._Number = value;
					this.SendPropertyChanged("Number");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalWorkingFolder", DbType="NVarChar(2000)")]
		public string ExternalWorkingFolder
		{
			get
			{
				return this._ExternalWorkingFolder;
			}
			set
			{
				if ((this._ExternalWorkingFolder != value))
				{
					this.SendPropertyChanging();
					this._ExternalWorkingFolder = value;
					this.SendPropertyChanged("ExternalWorkingFolder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteMonitored", DbType="Bit NOT NULL")]
		public bool RemoteMonitored
		{
			get
			{
				return this._RemoteMonitored;
			}
			set
			{
				if ((this._RemoteMonitored != value))
				{
					this.SendPropertyChanging();
					this._RemoteMonitored = value;
					this.SendPropertyChanged("RemoteMonitored");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Active", DbType="Bit NOT NULL")]
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				if ((this._Active != value))
				{
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="NVarChar(MAX)")]
		public string CreatedBy
		{
			get
			{
				return this._CreatedBy;
			}
			set
			{
				if ((this._CreatedBy != value))
				{
					this.SendPropertyChanging();
					this._CreatedBy = value;
					this.SendPropertyChanged("CreatedBy");
				}
			}
		}
		
		/// <summary>
		/// Raw foreign key for Office; a null value means no office is linked.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeId", DbType="Int")]
		public System.Nullable<int> OfficeId
		{
			get
			{
				return this._OfficeId;
			}
			set
			{
				if ((this._OfficeId != value))
				{
					// Once the Office reference has been loaded or assigned, writing the key
					// directly throws, so the key and the reference cannot disagree. Change Office
					// instead; its setter updates _OfficeId itself.
					if (this._Office.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OfficeId = value;
					this.SendPropertyChanged("OfficeId");
				}
			}
		}
		
		/// <summary>
		/// IsSecure gates the project coordinator role in HasAdministratorAccess and
		/// HasTaskCoordinatorAccess. When it is true, that role alone no longer grants access.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsSecure", DbType="Bit NOT NULL")]
		public bool IsSecure
		{
			get
			{
				return this._IsSecure;
			}
			set
			{
				if ((this._IsSecure != value))
				{
					this.SendPropertyChanging();
					this._IsSecure = value;
					this.SendPropertyChanged("IsSecure");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemoteMachine", DbType="NVarChar(2000)")]
		public string RemoteMachine
		{
			get
			{
				return this._RemoteMachine;
			}
			set
			{
				if ((this._RemoteMachine != value))
				{
					this.SendPropertyChanging();
					this._RemoteMachine = value;
					this.SendPropertyChanged("RemoteMachine");
				}
			}
		}
		
		// Written by the monitoring service (018) after each scan; a new row takes the default.
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastScanDate", DbType="DateTime NOT NULL DEFAULT GETUTCDATE()", IsDbGenerated=true, AutoSync=AutoSync.Never, UpdateCheck=UpdateCheck.Never)]
		public System.DateTime LastScanDate
		{
			// No setter exists, so the mapping writes the Storage field. AutoSync.Never means the
			// value is not read back after insert or update, so an instance created in code keeps
			// DateTime.MinValue until it is reloaded. UpdateCheck.Never leaves the value out of
			// concurrency checks.
			get
			{
				return this._LastScanDate;
			}
		}
		
		/// <summary>
		/// Each association below links children whose ProjectId equals this project's Id. The
		/// getter hands out the EntitySet created in the constructor.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_AssetFieldAttribute", Storage="_AssetFieldAttributes", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<AssetFieldAttribute> AssetFieldAttributes
		{
			get
			{
				return this._AssetFieldAttributes;
			}
			set
			{
				// Assign replaces the contents of the existing set with the given sequence instead
				// of swapping the instance. The attach and detach callbacks wired in the
				// constructor therefore remain in effect.
				this._AssetFieldAttributes.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FileFilter", Storage="_FileFilters", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<FileFilter> FileFilters
		{
			get
			{
				return this._FileFilters;
			}
			set
			{
				this._FileFilters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_LocalServerFile", Storage="_LocalServerFiles", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<LocalServerFile> LocalServerFiles
		{
			get
			{
				return this._LocalServerFiles;
			}
			set
			{
				this._LocalServerFiles.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ModelChangeRequest", Storage="_ModelChangeRequests", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ModelChangeRequest> ModelChangeRequests
		{
			get
			{
				return this._ModelChangeRequests;
			}
			set
			{
				this._ModelChangeRequests.Assign(value);
			}
		}
		
		/// <summary>
		/// Direct administrator rows, read by IsProjectAdministrator, HasAdministratorAccess and
		/// HasTaskCoordinatorAccess.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectAdministrator", Storage="_ProjectAdministrators", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectAdministrator> ProjectAdministrators
		{
			get
			{
				return this._ProjectAdministrators;
			}
			set
			{
				this._ProjectAdministrators.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectRevitFile", Storage="_ProjectRevitFiles", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectRevitFile> ProjectRevitFiles
		{
			get
			{
				return this._ProjectRevitFiles;
			}
			set
			{
				this._ProjectRevitFiles.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectRevitUser", Storage="_ProjectRevitUsers", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectRevitUser> ProjectRevitUsers
		{
			get
			{
				return this._ProjectRevitUsers;
			}
			set
			{
				this._ProjectRevitUsers.Assign(value);
			}
		}
		
		/// <summary>
		/// Direct read-only rows, used by IsReadOnlyUser and HasReadOnlyUserAssigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ReadOnlyUser", Storage="_ReadOnlyUsers", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ReadOnlyUser> ReadOnlyUsers
		{
			get
			{
				return this._ReadOnlyUsers;
			}
			set
			{
				this._ReadOnlyUsers.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FavoriteProject", Storage="_FavoriteProjects", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<FavoriteProject> FavoriteProjects
		{
			get
			{
				return this._FavoriteProjects;
			}
			set
			{
				this._FavoriteProjects.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectSetting", Storage="_ProjectSettings", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectSetting> ProjectSettings
		{
			get
			{
				return this._ProjectSettings;
			}
			set
			{
				this._ProjectSettings.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_PreferredTaskProcessor", Storage="_PreferredTaskProcessors", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<PreferredTaskProcessor> PreferredTaskProcessors
		{
			get
			{
				return this._PreferredTaskProcessors;
			}
			set
			{
				this._PreferredTaskProcessors.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FolderPermission", Storage="_FolderPermissions", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<FolderPermission> FolderPermissions
		{
			get
			{
				return this._FolderPermissions;
			}
			set
			{
				this._FolderPermissions.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_UserGroupProject", Storage="_UserGroupProjects", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<UserGroupProject> UserGroupProjects
		{
			get
			{
				return this._UserGroupProjects;
			}
			set
			{
				this._UserGroupProjects.Assign(value);
			}
		}
		
		/// <summary>
		/// Group links used on the project side by IsProjectAdministrator and
		/// IsProjectAdministratorGroup. The user-side checks reach the same rows through each
		/// UserGroup instead.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectAdministratorGroup", Storage="_ProjectAdministratorGroups", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectAdministratorGroup> ProjectAdministratorGroups
		{
			get
			{
				return this._ProjectAdministratorGroups;
			}
			set
			{
				this._ProjectAdministratorGroups.Assign(value);
			}
		}
		
		/// <summary>
		/// Read-only group links, walked by HasReadOnlyUserAssigned and matched by id in
		/// IsReadOnlyGroup.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ReadOnlyUserGroup", Storage="_ReadOnlyUserGroups", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ReadOnlyUserGroup> ReadOnlyUserGroups
		{
			get
			{
				return this._ReadOnlyUserGroups;
			}
			set
			{
				this._ReadOnlyUserGroups.Assign(value);
			}
		}
		
		/// <summary>
		/// Direct coordinator rows, read by HasTaskCoordinatorAccess and IsTaskCoordinator.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectTaskCoordinator", Storage="_ProjectTaskCoordinators", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectTaskCoordinator> ProjectTaskCoordinators
		{
			get
			{
				return this._ProjectTaskCoordinators;
			}
			set
			{
				this._ProjectTaskCoordinators.Assign(value);
			}
		}
		
		/// <summary>
		/// Read by IsTaskCoordinatorGroup. HasTaskCoordinatorAccess reaches the same kind of rows
		/// from the user's groups instead.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectTaskCoordinatorGroup", Storage="_ProjectTaskCoordinatorGroups", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups
		{
			get
			{
				return this._ProjectTaskCoordinatorGroups;
			}
			set
			{
				this._ProjectTaskCoordinatorGroups.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_DataEditRule", Storage="_DataEditRules", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<DataEditRule> DataEditRules
		{
			get
			{
				return this._DataEditRules;
			}
			set
			{
				this._DataEditRules.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectTag", Storage="_ProjectTags", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectTag> ProjectTags
		{
			get
			{
				return this._ProjectTags;
			}
			set
			{
				this._ProjectTags.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ServerProcess", Storage="_ServerProcesses", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ServerProcess> ServerProcesses
		{
			get
			{
				return this._ServerProcesses;
			}
			set
			{
				this._ServerProcesses.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectMetric", Storage="_ProjectMetrics", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectMetric> ProjectMetrics
		{
			get
			{
				return this._ProjectMetrics;
			}
			set
			{
				this._ProjectMetrics.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_PreferredTaskProcessorOffice", Storage="_PreferredTaskProcessorOffices", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices
		{
			get
			{
				return this._PreferredTaskProcessorOffices;
			}
			set
			{
				this._PreferredTaskProcessorOffices.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectOAuthToken", Storage="_ProjectOAuthTokens", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectOAuthToken> ProjectOAuthTokens
		{
			get
			{
				return this._ProjectOAuthTokens;
			}
			set
			{
				this._ProjectOAuthTokens.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectSyncLog", Storage="_ProjectSyncLogs", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectSyncLog> ProjectSyncLogs
		{
			get
			{
				return this._ProjectSyncLogs;
			}
			set
			{
				this._ProjectSyncLogs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectSync", Storage="_ProjectSyncs", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ProjectSync> ProjectSyncs
		{
			get
			{
				return this._ProjectSyncs;
			}
			set
			{
				this._ProjectSyncs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ModelEvent", Storage="_ModelEvents", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ModelEvent> ModelEvents
		{
			get
			{
				return this._ModelEvents;
			}
			set
			{
				this._ModelEvents.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ExternalRevitModel", Storage="_ExternalRevitModels", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<ExternalRevitModel> ExternalRevitModels
		{
			get
			{
				return this._ExternalRevitModels;
			}
			set
			{
				this._ExternalRevitModels.Assign(value);
			}
		}
		
		/// <summary>
		/// Source of the extra paths that MissingWorkingFolders tests after WorkingFolder.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_AdditionalWorkingFolder", Storage="_AdditionalWorkingFolders", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<AdditionalWorkingFolder> AdditionalWorkingFolders
		{
			get
			{
				return this._AdditionalWorkingFolders;
			}
			set
			{
				this._AdditionalWorkingFolders.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_RevitServerModel", Storage="_RevitServerModels", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<RevitServerModel> RevitServerModels
		{
			get
			{
				return this._RevitServerModels;
			}
			set
			{
				this._RevitServerModels.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FirmMetricGuidanceSummary", Storage="_FirmMetricGuidanceSummaries", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<FirmMetricGuidanceSummary> FirmMetricGuidanceSummaries
		{
			get
			{
				return this._FirmMetricGuidanceSummaries;
			}
			set
			{
				this._FirmMetricGuidanceSummaries.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_IndexProjectValidationResult", Storage="_IndexProjectValidationResults", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<IndexProjectValidationResult> IndexProjectValidationResults
		{
			get
			{
				return this._IndexProjectValidationResults;
			}
			set
			{
				this._IndexProjectValidationResults.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_AssignedProjectPluginSetting", Storage="_AssignedProjectPluginSettings", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<AssignedProjectPluginSetting> AssignedProjectPluginSettings
		{
			get
			{
				return this._AssignedProjectPluginSettings;
			}
			set
			{
				this._AssignedProjectPluginSettings.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_CommonTaskTargets", Storage="_CommonTaskTargets", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<CommonTaskTargets> CommonTaskTargets
		{
			get
			{
				return this._CommonTaskTargets;
			}
			set
			{
				this._CommonTaskTargets.Assign(value);
			}
		}
		
		/// <summary>
		/// The only many-to-one association here: OfficeId on this row matches Id on Office, and
		/// IsForeignKey marks this side as the one holding the key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_Project", Storage="_Office", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true)]
		public Office Office
		{
			get
			{
				return this._Office.Entity;
			}
			set
			{
				// The previous office is captured before any change so it can be unlinked
				// afterwards.
				Office previousValue = this._Office.Entity;
				// Proceeds when the new office differs from the current one, or when the reference
				// has not yet been loaded or assigned. Setting the same office again after it is
				// loaded does nothing.
				if (((previousValue != value) 
							|| (this._Office.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The old office loses this project from its Projects collection. The
					// reference is cleared first, so it no longer points at that office while the
					// collection is updated.
					if ((previousValue != null))
					{
						this._Office.Entity = null;
						previousValue.Projects.Remove(this);
					}
					// Assigning Entity marks the reference as assigned. From then on the OfficeId
					// setter refuses direct writes.
					this._Office.Entity = value;
					if ((value != null))
					{
						value.Projects.Add(this);
						// The key is written to the field rather than through OfficeId, whose
						// setter would now throw. Example: moving from office 3 to office 5
						// removes the project from office 3's Projects, adds it to office 5's, and
						// leaves _OfficeId at 5.
						this._OfficeId = value.Id;
					}
					else
					{
						// Clearing the office also clears the key to null.
						this._OfficeId = default(Nullable<int>);
					}
					// Only Office is named in the changed event. No separate OfficeId notification
					// is raised, even though the key changed.
					this.SendPropertyChanged("Office");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Every setter and every attach or detach callback calls this before mutating; with no
		/// subscriber it does nothing.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raises PropertyChanged with a new args object carrying the member name; it does nothing
		/// when no one is subscribed.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Invoked by the AssetFieldAttributes set when an entity is added. This project raises
		/// Changing, then becomes the child's Project; the detach twin sets that reference back to
		/// null.
		/// </summary>
		private void attach_AssetFieldAttributes(AssetFieldAttribute entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_AssetFieldAttributes(AssetFieldAttribute entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_FileFilters(FileFilter entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_FileFilters(FileFilter entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ModelChangeRequests(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ModelChangeRequests(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		/// <summary>
		/// Rows added here affect the access checks above on their next call, since those checks
		/// read this set each time.
		/// </summary>
		private void attach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectRevitFiles(ProjectRevitFile entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectRevitFiles(ProjectRevitFile entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectRevitUsers(ProjectRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectRevitUsers(ProjectRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ReadOnlyUsers(ReadOnlyUser entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ReadOnlyUsers(ReadOnlyUser entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_FavoriteProjects(FavoriteProject entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_FavoriteProjects(FavoriteProject entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectSettings(ProjectSetting entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectSettings(ProjectSetting entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_PreferredTaskProcessors(PreferredTaskProcessor entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_PreferredTaskProcessors(PreferredTaskProcessor entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_UserGroupProjects(UserGroupProject entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_UserGroupProjects(UserGroupProject entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		/// <summary>
		/// Children attached here are the administrator groups walked by IsProjectAdministrator.
		/// Detaching one clears the child's Project link.
		/// </summary>
		private void attach_ProjectAdministratorGroups(ProjectAdministratorGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectAdministratorGroups(ProjectAdministratorGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ReadOnlyUserGroups(ReadOnlyUserGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ReadOnlyUserGroups(ReadOnlyUserGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		/// <summary>
		/// Attaching a coordinator row here is what lets IsTaskCoordinator and
		/// HasTaskCoordinatorAccess find the user on their next call.
		/// </summary>
		private void attach_ProjectTaskCoordinators(ProjectTaskCoordinator entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectTaskCoordinators(ProjectTaskCoordinator entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectTaskCoordinatorGroups(ProjectTaskCoordinatorGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectTaskCoordinatorGroups(ProjectTaskCoordinatorGroup entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_DataEditRules(DataEditRule entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_DataEditRules(DataEditRule entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectTags(ProjectTag entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectTags(ProjectTag entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ServerProcesses(ServerProcess entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ServerProcesses(ServerProcess entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectMetrics(ProjectMetric entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectMetrics(ProjectMetric entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectOAuthTokens(ProjectOAuthToken entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectOAuthTokens(ProjectOAuthToken entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectSyncLogs(ProjectSyncLog entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectSyncLogs(ProjectSyncLog entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ProjectSyncs(ProjectSync entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ProjectSyncs(ProjectSync entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ModelEvents(ModelEvent entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ModelEvents(ModelEvent entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_ExternalRevitModels(ExternalRevitModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_ExternalRevitModels(ExternalRevitModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		/// <summary>
		/// Attaching a folder does not clear the MissingWorkingFolders cache, so a list that has
		/// already been built stays as it was.
		/// </summary>
		private void attach_AdditionalWorkingFolders(AdditionalWorkingFolder entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_AdditionalWorkingFolders(AdditionalWorkingFolder entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_RevitServerModels(RevitServerModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_RevitServerModels(RevitServerModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_FirmMetricGuidanceSummaries(FirmMetricGuidanceSummary entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_FirmMetricGuidanceSummaries(FirmMetricGuidanceSummary entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_IndexProjectValidationResults(IndexProjectValidationResult entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_IndexProjectValidationResults(IndexProjectValidationResult entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		private void attach_AssignedProjectPluginSettings(AssignedProjectPluginSetting entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_AssignedProjectPluginSettings(AssignedProjectPluginSetting entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		
		/// <summary>
		/// The last of the callback pairs. Like the rest, it raises Changing on this project before
		/// pointing the child at it.
		/// </summary>
		private void attach_CommonTaskTargets(CommonTaskTargets entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}
		
		private void detach_CommonTaskTargets(CommonTaskTargets entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
	}
}
#pragma warning restore 1591
