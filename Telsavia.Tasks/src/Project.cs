/*
 * Maps one row of the dbo.Project table to a LINQ to SQL entity. It has one property per column,
 * one EntitySet per child table joined on ProjectId, and an EntityRef to the owning Office. Each
 * column setter acts only when the value differs: it raises PropertyChanging before writing the
 * field and PropertyChanged after, which is how a DataContext tracking the object learns the row
 * must be updated on SubmitChanges. The EntitySet callbacks and the Office setter keep both ends
 * of each relationship in step, so adding a child to a collection also points that child back at
 * this project. Helper methods build HTML links to the project pages, split the working folder
 * into segments, and pick which Revit version string applies; the version helpers can write
 * ExternalProjectRevitVersion as a side effect.
 */
using System;
using System.IO;
using System.Web;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Telsavia.Tasks
{
	/// <summary>
	/// The Column and Association attributes tell LINQ to SQL how to read and write this class. The
	/// two change-notification interfaces let a DataContext learn about edits from events instead
	/// of comparing every tracked object at submit time.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Project")]
	public class Project : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// event. The change tracker only needs to know that the entity is about to change, not
		/// which property, so this avoids an allocation on each send.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		/// <summary>
		/// Stays 0 on a new instance until an insert writes the database-generated identity back
		/// into it.
		/// </summary>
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
		/// Holds default(DateTime) on a new instance. The column is NOT NULL and that default lies
		/// below the range of SQL Server's datetime type, so set a real value before inserting.
		/// </summary>
		private System.DateTime _LastScanDate;
		/// <summary>
		/// Each EntitySet is created once in the constructor with its attach and detach callbacks,
		/// and the field is never replaced afterward. The association setters copy items into it
		/// with Assign instead.
		/// </summary>
		private EntitySet<ProjectAdministrator> _ProjectAdministrators;
		private EntitySet<ProjectRevitFile> _ProjectRevitFiles;
		private EntitySet<ProjectRevitUser> _ProjectRevitUsers;
		private EntitySet<ReadOnlyUser> _ReadOnlyUsers;
		private EntitySet<FileFilter> _FileFilters;
		private EntitySet<LocalServerFile> _LocalServerFiles;
		private EntitySet<ModelChangeRequest> _ModelChangeRequests;
		private EntitySet<PreferredTaskProcessor> _PreferredTaskProcessors;
		private EntitySet<ProjectAdministratorGroup> _ProjectAdministratorGroups;
		private EntitySet<ProjectTaskCoordinator> _ProjectTaskCoordinators;
		private EntitySet<ProjectTaskCoordinatorGroup> _ProjectTaskCoordinatorGroups;
		private EntitySet<ServerProcess> _ServerProcesses;
		private EntitySet<ReadOnlyUserGroup> _ReadOnlyUserGroups;
		private EntitySet<UserGroupProject> _UserGroupProjects;
		private EntitySet<ProjectTag> _ProjectTags;
		private EntitySet<ProjectSetting> _ProjectSettings;
		private EntitySet<ProjectOAuthToken> _ProjectOAuthTokens;
		private EntitySet<ExternalRevitModel> _ExternalRevitModels;
		private EntitySet<AdditionalWorkingFolder> _AdditionalWorkingFolders;
		private EntitySet<PreferredTaskProcessorOffice> _PreferredTaskProcessorOffices;
		private EntitySet<AssignedProjectPluginSetting> _AssignedProjectPluginSettings;
		private EntitySet<RevitServerModel> _RevitServerModels;
		/// <summary>
		/// Starts as an empty EntityRef with no loaded or assigned value. The Office setter and the
		/// OfficeId setter both check HasLoadedOrAssignedValue on it.
		/// </summary>
		private EntityRef<Office> _Office;

		#region Constructors

		/// <param name="serverUrl">base server url</param>
		/// <returns>html url with hyperlink</returns>
		public string GetProjectUrl(string serverUrl)
		{
			// When there is no server URL, there is nothing to link to, so only the HTML-encoded
			// project name is returned. A name containing markup therefore shows as literal text
			// rather than being rendered.
			if (string.IsNullOrEmpty(serverUrl))
				return HttpUtility.HtmlEncode(Name);

			// The server URL is joined as given with the ExternalId, so serverUrl "srv" and
			// ExternalId "x1" give "srv/CentralAdministrator/Project/Main/x1". A trailing slash on
			// serverUrl is kept in the result.
			string url = string.Format("{0}/CentralAdministrator/Project/Main/{1}", serverUrl,ExternalId);
			// The URL is attribute-encoded so quote characters cannot end the single-quoted href
			// early. The name is HTML-encoded separately because it appears as element content.
			return $"<a href='{HttpUtility.HtmlAttributeEncode(url)}'>{HttpUtility.HtmlEncode(Name)}</a>";
		}

		/// <param name="serverUrl">base server url</param>
		/// <returns>html edit url with hyperlink</returns>
		public string GetProjectEditUrl(string serverUrl)
		{
			// Uses the same fallback as GetProjectUrl: with no server URL, only the encoded name
			// is returned, without a link.
			if (string.IsNullOrEmpty(serverUrl))
				return  HttpUtility.HtmlEncode(Name);

			// Differs from GetProjectUrl only in the Edit path segment and the fixed "Edit Project
			// Setup for" prefix in the link text.
			string url = string.Format("{0}/CentralAdministrator/Project/Edit/{1}",serverUrl, ExternalId);
			return $"<a href='{HttpUtility.HtmlAttributeEncode(url)}'>Edit Project Setup for {HttpUtility.HtmlEncode(Name)}</a>";
		}

		/// <summary>
		/// Turns the slash-separated WorkingFolder into its non-empty segments, for callers that
		/// walk the folder hierarchy one level at a time.
		/// </summary>
		public string[] GetSplitFoldersPath()
		{
			// A null or empty WorkingFolder yields this empty array rather than null, so callers
			// can iterate the result without a null check.
			string[] path = new string[0];
			if (!string.IsNullOrEmpty(this.WorkingFolder))
			{
				// Splits only on forward slashes, so backslashes stay inside the segments. For
				// example, "a\b/c" gives "a\b" and "c".
				path = this.WorkingFolder.Split('/');
				// Drops the empty strings that leading, trailing or doubled slashes produce. For
				// example, "/a//b/" splits into "", "a", "", "b", "" and ends as "a", "b".
				path = path.Where(x => !string.IsNullOrEmpty(x)).ToArray();
			}
			return path;
		}

		/// <summary>
		/// use for project and model revit versions
		/// project setting for remote server will override model setting
		/// </summary>
		/// <returns>string version</returns>
		internal string GetRevitVersion(RevitServerModel model)
		{
			// The result starts as RevitServerVersion. It stays that way only on the remote branch
			// when ExternalProjectRevitVersion is empty; every other branch overwrites it.
			string revitVersion = RevitServerVersion;
			//assume remote is server explorer delimiter
			if (RevitServerInfo.IsRevitServerProject(RevitServerVersion))
			{
				// On the remote branch, a non-empty ExternalProjectRevitVersion wins. Assigning
				// that property to itself writes nothing and raises no events, because the setter
				// finds the values equal.
				if (RevitServerInfo.IsRemote(RevitServerVersion))
				{
					if (!string.IsNullOrEmpty(ExternalProjectRevitVersion))
						revitVersion = ExternalProjectRevitVersion = ExternalProjectRevitVersion;
				}
				else
				{
					// For a non-remote Revit Server project, RevitServerVersion is also copied
					// into ExternalProjectRevitVersion through its setter. This can mark the
					// entity as changed for the DataContext, so a later SubmitChanges may persist
					// it.
					revitVersion = ExternalProjectRevitVersion = RevitServerVersion;
				}

			}
			else
			{
				// Falls back to the model's own RevitVersion. The model is dereferenced only on
				// this branch, so a null model passes through when the project-level test
				// succeeds.
				revitVersion = model.RevitVersion;
			}

			return revitVersion;
		}

		internal string GetRevitVersion(ExternalRevitModel model)
		{
			// Unlike the RevitServerModel overload, this one chooses its branch from the model's
			// Path, so the model must be non-null on every call. The remote test still reads the
			// project's RevitServerVersion, and the assignments to ExternalProjectRevitVersion
			// mirror the other overload.
			string revitVersion = RevitServerVersion;
			//assume remote is server explorer delimiter
			if (RevitServerInfo.IsRevitServerModel(model.Path))
			{
				if (RevitServerInfo.IsRemote(RevitServerVersion))
				{
					if (!string.IsNullOrEmpty(ExternalProjectRevitVersion))
						revitVersion = ExternalProjectRevitVersion = ExternalProjectRevitVersion;
				}
				else
				{
					revitVersion = ExternalProjectRevitVersion = RevitServerVersion;
				}

			}
			else
			{
				// Used when the model's path does not pass the Revit Server test; the
				// project-level values are then ignored.
				revitVersion = model.RevitVersion;
			}

			return revitVersion;
		}

		/// <summary>
		/// Resolves a version from the project alone, with no model. It compares RevitServerVersion
		/// with a fixed set of names instead of calling RevitServerInfo.
		/// </summary>
		internal string GetRevitVersion()
		{
			// Stays null for "file", and also for the listed names when
			// ExternalProjectRevitVersion is empty. Callers must handle a null result.
			string revitVersion = null;
			// RevitServerVersion must be non-null here, since ToLower is called on it. The column
			// is NOT NULL, but a newly constructed instance starts with null. ToLower uses the
			// current culture, and matching ignores case: "Remote" and "REMOTE" take the same
			// branch.
			if (RevitServerVersion.ToLower() == "projectwise" ||
				RevitServerVersion.ToLower() == "skyscraper" ||
				RevitServerVersion.ToLower() == "remote" ||
				RevitServerVersion.ToLower() == "bim360docs")
			{
				// For the four listed names, ExternalProjectRevitVersion is only read, never
				// written. For example, "bim360docs" with an ExternalProjectRevitVersion of "2021"
				// returns "2021".
				if (!string.IsNullOrEmpty(ExternalProjectRevitVersion))
					revitVersion = ExternalProjectRevitVersion;
			}
			else
			{
				// Any other value is treated as the version itself and copied into
				// ExternalProjectRevitVersion. For example, "2020" sets it to "2020" and returns
				// "2020", while "File" returns null and leaves it untouched.
				if (RevitServerVersion.ToLower() != "file")
					revitVersion = ExternalProjectRevitVersion = RevitServerVersion;
			}

			return revitVersion;
		}


		/// <summary>
		/// Wires every child collection to its attach and detach handlers, so adding or removing
		/// items fixes up each child's Project reference. The Office reference starts unloaded.
		/// </summary>
		public Project()
		{
			this._ProjectAdministrators = new EntitySet<ProjectAdministrator>(new Action<ProjectAdministrator>(this.attach_ProjectAdministrators), new Action<ProjectAdministrator>(this.detach_ProjectAdministrators));
			this._ProjectRevitFiles = new EntitySet<ProjectRevitFile>(new Action<ProjectRevitFile>(this.attach_ProjectRevitFiles), new Action<ProjectRevitFile>(this.detach_ProjectRevitFiles));
			this._ProjectRevitUsers = new EntitySet<ProjectRevitUser>(new Action<ProjectRevitUser>(this.attach_ProjectRevitUsers), new Action<ProjectRevitUser>(this.detach_ProjectRevitUsers));
			this._ReadOnlyUsers = new EntitySet<ReadOnlyUser>(new Action<ReadOnlyUser>(this.attach_ReadOnlyUsers), new Action<ReadOnlyUser>(this.detach_ReadOnlyUsers));
			this._FileFilters = new EntitySet<FileFilter>(new Action<FileFilter>(this.attach_FileFilters), new Action<FileFilter>(this.detach_FileFilters));
			this._LocalServerFiles = new EntitySet<LocalServerFile>(new Action<LocalServerFile>(this.attach_LocalServerFiles), new Action<LocalServerFile>(this.detach_LocalServerFiles));
			this._ModelChangeRequests = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests));
			this._PreferredTaskProcessors = new EntitySet<PreferredTaskProcessor>(new Action<PreferredTaskProcessor>(this.attach_PreferredTaskProcessors), new Action<PreferredTaskProcessor>(this.detach_PreferredTaskProcessors));
			this._ProjectAdministratorGroups = new EntitySet<ProjectAdministratorGroup>(new Action<ProjectAdministratorGroup>(this.attach_ProjectAdministratorGroups), new Action<ProjectAdministratorGroup>(this.detach_ProjectAdministratorGroups));
			this._ProjectTaskCoordinators = new EntitySet<ProjectTaskCoordinator>(new Action<ProjectTaskCoordinator>(this.attach_ProjectTaskCoordinators), new Action<ProjectTaskCoordinator>(this.detach_ProjectTaskCoordinators));
			this._ProjectTaskCoordinatorGroups = new EntitySet<ProjectTaskCoordinatorGroup>(new Action<ProjectTaskCoordinatorGroup>(this.attach_ProjectTaskCoordinatorGroups), new Action<ProjectTaskCoordinatorGroup>(this.detach_ProjectTaskCoordinatorGroups));
			this._ServerProcesses = new EntitySet<ServerProcess>(new Action<ServerProcess>(this.attach_ServerProcesses), new Action<ServerProcess>(this.detach_ServerProcesses));
			this._ReadOnlyUserGroups = new EntitySet<ReadOnlyUserGroup>(new Action<ReadOnlyUserGroup>(this.attach_ReadOnlyUserGroups), new Action<ReadOnlyUserGroup>(this.detach_ReadOnlyUserGroups));
			this._UserGroupProjects = new EntitySet<UserGroupProject>(new Action<UserGroupProject>(this.attach_UserGroupProjects), new Action<UserGroupProject>(this.detach_UserGroupProjects));
			this._ProjectTags = new EntitySet<ProjectTag>(new Action<ProjectTag>(this.attach_ProjectTags), new Action<ProjectTag>(this.detach_ProjectTags));
			this._ProjectSettings = new EntitySet<ProjectSetting>(new Action<ProjectSetting>(this.attach_ProjectSettings), new Action<ProjectSetting>(this.detach_ProjectSettings));
			this._ProjectOAuthTokens = new EntitySet<ProjectOAuthToken>(new Action<ProjectOAuthToken>(this.attach_ProjectOAuthTokens), new Action<ProjectOAuthToken>(this.detach_ProjectOAuthTokens));
			this._ExternalRevitModels = new EntitySet<ExternalRevitModel>(new Action<ExternalRevitModel>(this.attach_ExternalRevitModels), new Action<ExternalRevitModel>(this.detach_ExternalRevitModels));
			this._AdditionalWorkingFolders = new EntitySet<AdditionalWorkingFolder>(new Action<AdditionalWorkingFolder>(this.attach_AdditionalWorkingFolders), new Action<AdditionalWorkingFolder>(this.detach_AdditionalWorkingFolders));
			this._PreferredTaskProcessorOffices = new EntitySet<PreferredTaskProcessorOffice>(new Action<PreferredTaskProcessorOffice>(this.attach_PreferredTaskProcessorOffices), new Action<PreferredTaskProcessorOffice>(this.detach_PreferredTaskProcessorOffices));
			this._AssignedProjectPluginSettings = new EntitySet<AssignedProjectPluginSetting>(new Action<AssignedProjectPluginSetting>(this.attach_AssignedProjectPluginSettings), new Action<AssignedProjectPluginSetting>(this.detach_AssignedProjectPluginSettings));
			this._RevitServerModels = new EntitySet<RevitServerModel>(new Action<RevitServerModel>(this.attach_RevitServerModels), new Action<RevitServerModel>(this.detach_RevitServerModels));
			this._Office = default(EntityRef<Office>);
		}

		#endregion

		/// <summary>
		/// The value is generated by the database and copied back after insert (AutoSync.OnInsert).
		/// It is the key that every child association matches against its ProjectId.
		/// </summary>
		[Column(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// Every column setter uses this pattern. Assigning an equal value raises no events
				// and leaves the entity unchanged in the DataContext's tracking.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Required, up to 38 characters. GetProjectUrl and GetProjectEditUrl place it into the
		/// link path as the project's route value.
		/// </summary>
		[Column(Storage = "_ExternalId", DbType = "NVarChar(38) NOT NULL", CanBeNull = false)]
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

		#region Properties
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
		/// Required, up to 50 characters. All three GetRevitVersion overloads branch on it, and the
		/// parameterless one calls ToLower on it directly.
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
		
		/// <summary>
		/// Read by GetSplitFoldersPath, which expects forward slashes as separators.
		/// </summary>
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
		/// UpdateCheck.Never leaves this binary column out of the optimistic concurrency
		/// comparison. Updates therefore do not compare the stored image to detect conflicts.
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
		/// Limited to 25 characters.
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
		/// Decimal(9,6) stores six digits after the point and three before it, so values such as
		/// 123.456789 fit. The same holds for LocationLong below.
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
		
		/// <summary>
		/// Besides being set by callers, this is written by GetRevitVersion on its non-remote
		/// branches, through this setter.
		/// </summary>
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
		
		/// <summary>
		/// This and the other Bit NOT NULL columns map to non-nullable bools, which start as false
		/// on a new instance.
		/// </summary>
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
		/// Foreign key to Office.Id, kept in step with the Office reference.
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
					// Once the Office reference has been loaded or assigned, the key cannot be
					// changed directly, which would leave the two disagreeing. Change the Office
					// property instead, which updates this field itself.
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

		/// <summary>
		/// The column is NOT NULL and the property is a non-nullable DateTime, so an unset value is
		/// sent as default(DateTime).
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastScanDate", DbType="DateTime NOT NULL")]
		public System.DateTime LastScanDate
		{
			get
			{
				return this._LastScanDate;
			}
			set
			{
				if ((this._LastScanDate != value))
				{
					this.SendPropertyChanging();
					this._LastScanDate = value;
					this.SendPropertyChanged("LastScanDate");
				}
			}
		}
		#endregion
		
		#region Association
		/// <summary>
		/// Joins this project's Id to ProjectId on the child table. The other association
		/// properties below follow the same mapping.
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
				// Assign copies the given items into the existing set rather than replacing it.
				// The attach and detach callbacks wired in the constructor therefore stay in
				// effect.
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
		
		/// <summary>
		/// The foreign-key side of the Office relationship. It matches OfficeId here to Id on
		/// Office and stores the loaded entity in _Office.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_Project", Storage="_Office", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true)]
		public Telsavia.Tasks.Office Office
		{
			get
			{
				return this._Office.Entity;
			}
			set
			{
				Telsavia.Tasks.Office previousValue = this._Office.Entity;
				// The second test lets the first assignment go through even when both old and new
				// values are null. That marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._Office.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the project is removed from the old
						// office's Projects. Any call back into this setter with null during that
						// removal then finds previousValue equal to value and returns without
						// removing again.
						this._Office.Entity = null;
						previousValue.Projects.Remove(this);
					}
					this._Office.Entity = value;
					if ((value != null))
					{
						// The project is added to the new office's Projects, and the key is copied
						// from the office's Id. If that office is not yet inserted, its Id may
						// still be 0 at this point.
						value.Projects.Add(this);
						// The field is written directly because the OfficeId setter would throw
						// now that _Office has an assigned value.
						this._OfficeId = value.Id;
					}
					else
					{
						// Assigning null detaches the project from any office and clears the
						// foreign key to null.
						this._OfficeId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Office");
				}
			}
		}
		#endregion
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sends the shared empty-name arguments. It is virtual, so a subclass can add work before
		/// each change.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Unlike SendPropertyChanging, this allocates new arguments each time so that listeners
		/// receive the name of the property that changed.
		/// </summary>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region Attachment handlers
		/// <summary>
		/// Runs when an item is added to ProjectAdministrators. It first announces that this
		/// project is about to change, then points the child's Project back here so both sides
		/// agree. The handler pairs below repeat this for each collection.
		/// </summary>
		private void attach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}

		/// <summary>
		/// Runs when an item is removed from the collection. It clears the child's Project so the
		/// child no longer refers to this project.
		/// </summary>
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
		/// Items added here are the same RevitServerModel type that one GetRevitVersion overload
		/// takes as its model argument.
		/// </summary>
		private void attach_RevitServerModels(RevitServerModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = this;
		}

		/// <summary>
		/// Detaching sets the model's Project to null. A detached model no longer points back to
		/// this project.
		/// </summary>
		private void detach_RevitServerModels(RevitServerModel entity)
		{
			this.SendPropertyChanging();
			entity.Project = null;
		}
		#endregion
	}
}
#pragma warning restore 1591
