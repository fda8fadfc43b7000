/*
 * Maps one row of the dbo.RevitUser table to a LINQ to SQL entity that reports its own changes.
 * Each column property raises PropertyChanging before it stores a new value and PropertyChanged
 * after it. A DataContext can use these events to track edits. The child collections are
 * EntitySets. Their attach and detach callbacks set or clear the child's back-reference, so both
 * ends of a relationship stay in step. The helper members after the mapping work out permissions,
 * role flags and display strings by walking these collections and the navigation properties they
 * lead to.
 */
namespace AdministratorConsole.Core.Models.DB {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using AssociationAttribute = System.Data.Linq.Mapping.AssociationAttribute;
	using System.Data;
	using System.ComponentModel.DataAnnotations;
	using System.Collections.Generic;
	using System.Linq;
	using System;
	using System.ComponentModel;


	/// <summary>
	/// Table maps the class to dbo.RevitUser. MetadataType points DataAnnotations validation at
	/// RevitUser_Validation, so validation attributes for these properties are read from that class
	/// and not from the properties here.
	/// </summary>
	[Table(Name = "dbo.RevitUser")]
	[MetadataType(typeof(RevitUser_Validation))]
	public class RevitUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Static and shared by every instance, so one object is reused on each PropertyChanging
		/// raise and none is allocated per change. Because it is shared, listeners get no specific
		/// property name from SendPropertyChanging.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		/// <summary>
		/// Holds the identity value that the database assigns on insert. It stays 0 on a new object
		/// until the insert is submitted.
		/// </summary>
		private int _Id;

		private string _InternalId;

		private string _ExternalId;

		private string _Password;

		private string _Email;

		private string _Firstname;

		private string _Lastname;

		private string _RevitUsername;

		private bool _IsSystemAdmin;

		private System.DateTime _DateCreated;

		private System.Nullable<System.DateTime> _DateLastLoggedIn;

		private bool _ActiveDirectoryEnabled;

		private string _ActiveDirectoryUserId;

		private System.Nullable<System.DateTime> _Expires;

		private bool _Disabled;

		private bool _ReceivesEmails;

		private string _AutodeskId;

		private bool _ReceivesITEmails;

		private System.Nullable<System.DateTime> _DatePreviouslyLoggedIn;

		private int _FailedLoginAttempts;

		private EntitySet<CompanyRevitUser> _CompanyRevitUsers;

		private EntitySet<InstantMessenger> _InstantMessengers;

		private EntitySet<ModelChangeRequest> _ModelChangeRequests;

		/// <summary>
		/// A second set of the same child type, kept apart from _ModelChangeRequests because it
		/// follows a different foreign key: RequestingUserId instead of LastUpdateUserId.
		/// </summary>
		private EntitySet<ModelChangeRequest> _ModelChangeRequests1;

		private EntitySet<ProjectAdministrator> _ProjectAdministrators;

		private EntitySet<ProjectRevitUser> _ProjectRevitUsers;

		private EntitySet<ReadOnlyUser> _ReadOnlyUsers;

		private EntitySet<RevitUserRole> _RevitUserRoles;

		private EntitySet<FavoriteProject> _FavoriteProjects;

		private EntitySet<UserGroupRevitUser> _UserGroupRevitUsers;

		private EntitySet<FolderPermission> _FolderPermissions;

		private EntitySet<ProjectTaskCoordinator> _ProjectTaskCoordinators;

		private EntitySet<ExternalRevitModel> _ExternalRevitModels;

		private EntitySet<ExternalAccessKey> _ExternalAccessKeys;

		private EntitySet<UserSetting> _UserSettings;

		private EntitySet<OfficeRevitUser> _OfficeRevitUsers;

		/// <summary>
		/// Each EntitySet gets a pair of callbacks: the attach method runs when an entity is added
		/// to the set and the detach method runs when one is removed. So favoriteProjects.Add(x)
		/// also sets x.RevitUser to this user. Scalar fields keep their defaults (0, null, false,
		/// DateTime.MinValue) until they are set or loaded.
		/// </summary>
		public RevitUser()
		{
			this._CompanyRevitUsers = new EntitySet<CompanyRevitUser>(new Action<CompanyRevitUser>(this.attach_CompanyRevitUsers), new Action<CompanyRevitUser>(this.detach_CompanyRevitUsers));
			this._InstantMessengers = new EntitySet<InstantMessenger>(new Action<InstantMessenger>(this.attach_InstantMessengers), new Action<InstantMessenger>(this.detach_InstantMessengers));
			this._ModelChangeRequests = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests));
			this._ModelChangeRequests1 = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests1), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests1));
			this._ProjectAdministrators = new EntitySet<ProjectAdministrator>(new Action<ProjectAdministrator>(this.attach_ProjectAdministrators), new Action<ProjectAdministrator>(this.detach_ProjectAdministrators));
			this._ProjectRevitUsers = new EntitySet<ProjectRevitUser>(new Action<ProjectRevitUser>(this.attach_ProjectRevitUsers), new Action<ProjectRevitUser>(this.detach_ProjectRevitUsers));
			this._ReadOnlyUsers = new EntitySet<ReadOnlyUser>(new Action<ReadOnlyUser>(this.attach_ReadOnlyUsers), new Action<ReadOnlyUser>(this.detach_ReadOnlyUsers));
			this._RevitUserRoles = new EntitySet<RevitUserRole>(new Action<RevitUserRole>(this.attach_RevitUserRoles), new Action<RevitUserRole>(this.detach_RevitUserRoles));
			this._FavoriteProjects = new EntitySet<FavoriteProject>(new Action<FavoriteProject>(this.attach_FavoriteProjects), new Action<FavoriteProject>(this.detach_FavoriteProjects));
			this._UserGroupRevitUsers = new EntitySet<UserGroupRevitUser>(new Action<UserGroupRevitUser>(this.attach_UserGroupRevitUsers), new Action<UserGroupRevitUser>(this.detach_UserGroupRevitUsers));
			this._FolderPermissions = new EntitySet<FolderPermission>(new Action<FolderPermission>(this.attach_FolderPermissions), new Action<FolderPermission>(this.detach_FolderPermissions));
			this._ProjectTaskCoordinators = new EntitySet<ProjectTaskCoordinator>(new Action<ProjectTaskCoordinator>(this.attach_ProjectTaskCoordinators), new Action<ProjectTaskCoordinator>(this.detach_ProjectTaskCoordinators));
			this._ExternalRevitModels = new EntitySet<ExternalRevitModel>(new Action<ExternalRevitModel>(this.attach_ExternalRevitModels), new Action<ExternalRevitModel>(this.detach_ExternalRevitModels));
			this._ExternalAccessKeys = new EntitySet<ExternalAccessKey>(new Action<ExternalAccessKey>(this.attach_ExternalAccessKeys), new Action<ExternalAccessKey>(this.detach_ExternalAccessKeys));
			this._UserSettings = new EntitySet<UserSetting>(new Action<UserSetting>(this.attach_UserSettings), new Action<UserSetting>(this.detach_UserSettings));
			this._OfficeRevitUsers = new EntitySet<OfficeRevitUser>(new Action<OfficeRevitUser>(this.attach_OfficeRevitUsers), new Action<OfficeRevitUser>(this.detach_OfficeRevitUsers));
		}

		/// <summary>
		/// IsDbGenerated marks the value as produced by the database. AutoSync.OnInsert makes LINQ
		/// to SQL read the generated identity back into _Id after the row is inserted.
		/// </summary>
		[Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// The equality guard means that assigning the current value raises no events, so
				// an unchanged entity is not marked as modified. For example, setting Id to 5 when
				// it is already 5 does nothing.
				if ((this._Id != value))
				{
					// PropertyChanging is raised before the field is written so that a change
					// tracker can capture the original values. PropertyChanged follows only once
					// the new value is stored.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Column of up to 38 characters declared NOT NULL. The setter does not reject null, so a
		/// null left here is refused by the database when changes are submitted.
		/// </summary>
		[Column(Storage = "_InternalId", DbType = "NVarChar(38) NOT NULL", CanBeNull = false)]
		public string InternalId
		{
			get
			{
				return this._InternalId;
			}
			set
			{
				// String != compares values ordinally, so changing only the letter case still
				// counts as a change and raises both events.
				if ((this._InternalId != value))
				{
					this.SendPropertyChanging();
					this._InternalId = value;
					this.SendPropertyChanged("InternalId");
				}
			}
		}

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

		/// <summary>
		/// Nullable column of up to 250 characters. The setter stores whatever it is given, with no
		/// length check.
		/// </summary>
		[Column(Storage = "_Password", DbType = "NVarChar(250)")]
		public string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				if ((this._Password != value))
				{
					this.SendPropertyChanging();
					this._Password = value;
					this.SendPropertyChanged("Password");
				}
			}
		}

		/// <summary>
		/// NOT NULL column of unlimited length. The setter does no format or length checking.
		/// </summary>
		[Column(Storage = "_Email", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string Email
		{
			get
			{
				return this._Email;
			}
			set
			{
				if ((this._Email != value))
				{
					this.SendPropertyChanging();
					this._Email = value;
					this.SendPropertyChanged("Email");
				}
			}
		}

		[Column(Storage = "_Firstname", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string Firstname
		{
			get
			{
				return this._Firstname;
			}
			set
			{
				if ((this._Firstname != value))
				{
					this.SendPropertyChanging();
					this._Firstname = value;
					this.SendPropertyChanged("Firstname");
				}
			}
		}

		[Column(Storage = "_Lastname", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string Lastname
		{
			get
			{
				return this._Lastname;
			}
			set
			{
				if ((this._Lastname != value))
				{
					this.SendPropertyChanging();
					this._Lastname = value;
					this.SendPropertyChanged("Lastname");
				}
			}
		}

		[Column(Storage = "_RevitUsername", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string RevitUsername
		{
			get
			{
				return this._RevitUsername;
			}
			set
			{
				if ((this._RevitUsername != value))
				{
					this.SendPropertyChanging();
					this._RevitUsername = value;
					this.SendPropertyChanged("RevitUsername");
				}
			}
		}

		[Column(Storage = "_IsSystemAdmin", DbType = "Bit NOT NULL")]
		public bool IsSystemAdmin
		{
			get
			{
				return this._IsSystemAdmin;
			}
			set
			{
				if ((this._IsSystemAdmin != value))
				{
					this.SendPropertyChanging();
					this._IsSystemAdmin = value;
					this.SendPropertyChanged("IsSystemAdmin");
				}
			}
		}

		[Column(Storage = "_DateCreated", DbType = "DateTime NOT NULL")]
		public System.DateTime DateCreated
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
		/// Nullable column. The lifted != on Nullable&lt;DateTime&gt; treats two nulls as equal, so
		/// assigning null over null raises no events, while null against a value counts as a
		/// change.
		/// </summary>
		[Column(Storage = "_DateLastLoggedIn", DbType = "DateTime")]
		public System.Nullable<System.DateTime> DateLastLoggedIn
		{
			get
			{
				return this._DateLastLoggedIn;
			}
			set
			{
				if ((this._DateLastLoggedIn != value))
				{
					this.SendPropertyChanging();
					this._DateLastLoggedIn = value;
					this.SendPropertyChanged("DateLastLoggedIn");
				}
			}
		}

		[Column(Storage = "_ActiveDirectoryEnabled", DbType = "Bit NOT NULL")]
		public bool ActiveDirectoryEnabled
		{
			get
			{
				return this._ActiveDirectoryEnabled;
			}
			set
			{
				if ((this._ActiveDirectoryEnabled != value))
				{
					this.SendPropertyChanging();
					this._ActiveDirectoryEnabled = value;
					this.SendPropertyChanged("ActiveDirectoryEnabled");
				}
			}
		}

		[Column(Storage = "_ActiveDirectoryUserId", DbType = "NVarChar(500)")]
		public string ActiveDirectoryUserId
		{
			get
			{
				return this._ActiveDirectoryUserId;
			}
			set
			{
				if ((this._ActiveDirectoryUserId != value))
				{
					this.SendPropertyChanging();
					this._ActiveDirectoryUserId = value;
					this.SendPropertyChanged("ActiveDirectoryUserId");
				}
			}
		}

		/// <summary>
		/// Null means no expiry date, as ExpiresFormatted shows.
		/// </summary>
		[Column(Storage = "_Expires", DbType = "DateTime")]
		public System.Nullable<System.DateTime> Expires
		{
			get
			{
				return this._Expires;
			}
			set
			{
				if ((this._Expires != value))
				{
					this.SendPropertyChanging();
					this._Expires = value;
					this.SendPropertyChanged("Expires");
				}
			}
		}

		[Column(Storage = "_Disabled", DbType = "Bit NOT NULL")]
		public bool Disabled
		{
			get
			{
				return this._Disabled;
			}
			set
			{
				if ((this._Disabled != value))
				{
					this.SendPropertyChanging();
					this._Disabled = value;
					this.SendPropertyChanged("Disabled");
				}
			}
		}

		[Column(Storage = "_ReceivesEmails", DbType = "Bit NOT NULL")]
		public bool ReceivesEmails
		{
			get
			{
				return this._ReceivesEmails;
			}
			set
			{
				if ((this._ReceivesEmails != value))
				{
					this.SendPropertyChanging();
					this._ReceivesEmails = value;
					this.SendPropertyChanged("ReceivesEmails");
				}
			}
		}

		[Column(Storage = "_AutodeskId", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string AutodeskId
		{
			get
			{
				return this._AutodeskId;
			}
			set
			{
				if ((this._AutodeskId != value))
				{
					this.SendPropertyChanging();
					this._AutodeskId = value;
					this.SendPropertyChanged("AutodeskId");
				}
			}
		}

		[Column(Storage = "_ReceivesITEmails", DbType = "Bit NOT NULL")]
		public bool ReceivesITEmails
		{
			get
			{
				return this._ReceivesITEmails;
			}
			set
			{
				if ((this._ReceivesITEmails != value))
				{
					this.SendPropertyChanging();
					this._ReceivesITEmails = value;
					this.SendPropertyChanged("ReceivesITEmails");
				}
			}
		}

		[Column(Storage = "_DatePreviouslyLoggedIn", DbType = "DateTime")]
		public System.Nullable<System.DateTime> DatePreviouslyLoggedIn
		{
			get
			{
				return this._DatePreviouslyLoggedIn;
			}
			set
			{
				if ((this._DatePreviouslyLoggedIn != value))
				{
					this.SendPropertyChanging();
					this._DatePreviouslyLoggedIn = value;
					this.SendPropertyChanged("DatePreviouslyLoggedIn");
				}
			}
		}

		/// <summary>
		/// Int NOT NULL column. The setter has no range check, so any int, including a negative
		/// one, is stored and raised as a change.
		/// </summary>
		[Column(Storage = "_FailedLoginAttempts", DbType = "Int NOT NULL")]
		public int FailedLoginAttempts
		{
			get
			{
				return this._FailedLoginAttempts;
			}
			set
			{
				if ((this._FailedLoginAttempts != value))
				{
					this.SendPropertyChanging();
					this._FailedLoginAttempts = value;
					this.SendPropertyChanged("FailedLoginAttempts");
				}
			}
		}

		/// <summary>
		/// The children are those whose RevitUserId equals this Id. The setter calls Assign, which
		/// replaces the contents of the existing set instead of swapping the instance, so the
		/// attach and detach callbacks and tracking wired in the constructor stay in place.
		/// </summary>
		[Association(Name = "RevitUser_CompanyRevitUser", Storage = "_CompanyRevitUsers", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<CompanyRevitUser> CompanyRevitUsers
		{
			get
			{
				return this._CompanyRevitUsers;
			}
			set
			{
				this._CompanyRevitUsers.Assign(value);
			}
		}

		[Association(Name = "RevitUser_InstantMessenger", Storage = "_InstantMessengers", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<InstantMessenger> InstantMessengers
		{
			get
			{
				return this._InstantMessengers;
			}
			set
			{
				this._InstantMessengers.Assign(value);
			}
		}

		/// <summary>
		/// Links ModelChangeRequest rows through LastUpdateUserId. Its attach and detach callbacks
		/// set the child's RevitUser.
		/// </summary>
		[Association(Name = "RevitUser_ModelChangeRequest", Storage = "_ModelChangeRequests", ThisKey = "Id", OtherKey = "LastUpdateUserId")]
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
		/// Links ModelChangeRequest rows through RequestingUserId. Its attach and detach callbacks
		/// set RevitUser1 instead of RevitUser.
		/// </summary>
		[Association(Name = "RevitUser_ModelChangeRequest1", Storage = "_ModelChangeRequests1", ThisKey = "Id", OtherKey = "RequestingUserId")]
		public EntitySet<ModelChangeRequest> ModelChangeRequests1
		{
			get
			{
				return this._ModelChangeRequests1;
			}
			set
			{
				this._ModelChangeRequests1.Assign(value);
			}
		}

		[Association(Name = "RevitUser_ProjectAdministrator", Storage = "_ProjectAdministrators", ThisKey = "Id", OtherKey = "RevitUserId")]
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

		[Association(Name = "RevitUser_ProjectRevitUser", Storage = "_ProjectRevitUsers", ThisKey = "Id", OtherKey = "RevitUserId")]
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

		[Association(Name = "RevitUser_ReadOnlyUser", Storage = "_ReadOnlyUsers", ThisKey = "Id", OtherKey = "RevitUserId")]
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

		[Association(Name = "RevitUser_RevitUserRole", Storage = "_RevitUserRoles", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<RevitUserRole> RevitUserRoles
		{
			get
			{
				return this._RevitUserRoles;
			}
			set
			{
				this._RevitUserRoles.Assign(value);
			}
		}

		[Association(Name = "RevitUser_FavoriteProject", Storage = "_FavoriteProjects", ThisKey = "Id", OtherKey = "RevitUserId")]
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

		[Association(Name = "RevitUser_UserGroupRevitUser", Storage = "_UserGroupRevitUsers", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<UserGroupRevitUser> UserGroupRevitUsers
		{
			get
			{
				return this._UserGroupRevitUsers;
			}
			set
			{
				this._UserGroupRevitUsers.Assign(value);
			}
		}

		[Association(Name = "RevitUser_FolderPermission", Storage = "_FolderPermissions", ThisKey = "Id", OtherKey = "RevitUserId")]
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

		[Association(Name = "RevitUser_ProjectTaskCoordinator", Storage = "_ProjectTaskCoordinators", ThisKey = "Id", OtherKey = "RevitUserId")]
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
		/// Unlike most sets here, the child key is AddedBy and not RevitUserId.
		/// </summary>
		[Association(Name = "RevitUser_ExternalRevitModel", Storage = "_ExternalRevitModels", ThisKey = "Id", OtherKey = "AddedBy")]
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

		[Association(Name = "RevitUser_ExternalAccessKey", Storage = "_ExternalAccessKeys", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<ExternalAccessKey> ExternalAccessKeys
		{
			get
			{
				return this._ExternalAccessKeys;
			}
			set
			{
				this._ExternalAccessKeys.Assign(value);
			}
		}

		/// <summary>
		/// The child key here is UserId.
		/// </summary>
		[Association(Name = "RevitUser_UserSetting", Storage = "_UserSettings", ThisKey = "Id", OtherKey = "UserId")]
		public EntitySet<UserSetting> UserSettings
		{
			get
			{
				return this._UserSettings;
			}
			set
			{
				this._UserSettings.Assign(value);
			}
		}

		[Association(Name = "RevitUser_OfficeRevitUser", Storage = "_OfficeRevitUsers", ThisKey = "Id", OtherKey = "RevitUserId")]
		public EntitySet<OfficeRevitUser> OfficeRevitUsers
		{
			get
			{
				return this._OfficeRevitUsers;
			}
			set
			{
				this._OfficeRevitUsers.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Checks for subscribers before raising, so nothing happens when no handler is attached.
		/// The shared argument object is passed every time. The method is virtual, so a subclass
		/// can change how notifications are sent.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// A new argument object carrying the property name is created on each raise, unlike the
		/// shared one used for PropertyChanging.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises PropertyChanging on this user first, so the parent is reported as changing as
		/// well. It then points the child's RevitUser at this user, keeping both ends of the
		/// relationship in agreement after an add.
		/// </summary>
		private void attach_CompanyRevitUsers(CompanyRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		/// <summary>
		/// Runs when a child is removed from the set and clears the child's RevitUser reference.
		/// </summary>
		private void detach_CompanyRevitUsers(CompanyRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_InstantMessengers(InstantMessenger entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_InstantMessengers(InstantMessenger entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ModelChangeRequests(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ModelChangeRequests(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		/// <summary>
		/// Same pattern as the other attach methods, but it sets RevitUser1, the navigation
		/// property that matches the RequestingUserId association.
		/// </summary>
		private void attach_ModelChangeRequests1(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser1 = this;
		}

		private void detach_ModelChangeRequests1(ModelChangeRequest entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser1 = null;
		}

		private void attach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ProjectRevitUsers(ProjectRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ProjectRevitUsers(ProjectRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ReadOnlyUsers(ReadOnlyUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ReadOnlyUsers(ReadOnlyUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_RevitUserRoles(RevitUserRole entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_RevitUserRoles(RevitUserRole entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_FavoriteProjects(FavoriteProject entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_FavoriteProjects(FavoriteProject entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_UserGroupRevitUsers(UserGroupRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_UserGroupRevitUsers(UserGroupRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ProjectTaskCoordinators(ProjectTaskCoordinator entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ProjectTaskCoordinators(ProjectTaskCoordinator entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ExternalRevitModels(ExternalRevitModel entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ExternalRevitModels(ExternalRevitModel entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_ExternalAccessKeys(ExternalAccessKey entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_ExternalAccessKeys(ExternalAccessKey entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_UserSettings(UserSetting entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_UserSettings(UserSetting entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		private void attach_OfficeRevitUsers(OfficeRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}

		private void detach_OfficeRevitUsers(OfficeRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = null;
		}

		/// <summary>
		/// True if this user administers at least one project. Reading Count on the EntitySet uses
		/// the whole set of ProjectAdministrators.
		/// </summary>
		public bool IsProjectAdministrator()
		{
			return (this.ProjectAdministrators.Count > 0);
		}

		/// <summary>
		/// Filters ProjectAdministrators by ProjectId and counts the matches. For example, rows for
		/// projects 3 and 7 give true for 7 and false for 4.
		/// </summary>
		public bool IsProjectAdministrator(int projectId)
		{
		    if (this.ProjectAdministrators.Where(pa => (pa.ProjectId == projectId)).Count() > 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same check as IsProjectAdministrator(int), but against ProjectTaskCoordinators.
		/// </summary>
		public bool isProjectTaskCoordinator(int projectId)
		{
			return this.ProjectTaskCoordinators.Where(pr => (pr.ProjectId == projectId)).Count() > 0;
		}

		/// <summary>
		/// The checks run in a fixed order. A user who holds the administrator or project
		/// coordinator role on any project gets false straight away, even with a read-only row for
		/// this project. After that, a direct ReadOnlyUsers row gives true. Last, any group flagged
		/// read-only for the project gives true. For example, a user with no roles and no direct
		/// row, in a group whose ReadOnlyUserGroups contains project 7, gets true for 7 and false
		/// for 8.
		/// </summary>
		public bool isProjectReadOnlyUser(int projectId)
		{
            if (IsAdministrator || IsProjectCoordinator) {
                return false;
            }

			if (this.ReadOnlyUsers.Where(pr => (pr.ProjectId == projectId)).Count() > 0) {
				return true;
			}

			foreach (UserGroupRevitUser ugru in UserGroupRevitUsers) {

                // Follows each membership to its UserGroup and then to that group's
                // ReadOnlyUserGroups. Any stops at the first row that matches the project.
                bool hasReadonlyFlag = ugru.UserGroup.ReadOnlyUserGroups.Any(roug => (roug.ProjectId == projectId));
                if (hasReadonlyFlag) {
                    return true;
                }
            }

			return false;
		}

		/// <summary>
		/// Access is granted in two ways: through any group whose UserGroupProjects lists the
		/// project, or through a direct ProjectRevitUsers row. Groups are checked first and return
		/// as soon as one matches. Roles and ReadOnlyUsers are not consulted here.
		/// </summary>
		public bool CanAccessProject(int projectId)
		{
			// Select is deferred, so each UserGroup is resolved only as the loop reaches it.
			IEnumerable<UserGroup> listGroups = this.UserGroupRevitUsers.Select(ugru => ugru.UserGroup);

			foreach (UserGroup group in listGroups) {
				if (group.UserGroupProjects.Where(ugp => (ugp.ProjectId == projectId)).Count() > 0) {
					return true;
				}
			}

			return (this.ProjectRevitUsers.Where(pru => (pru.ProjectId == projectId)).Count() > 0);
		}

		public bool HasUserRole(int userRoleId)
		{
			// Compares UserRoleId directly, so holding the role id matters and the role's Type
			// text does not.
			return (this.RevitUserRoles.Where(ur => (ur.UserRoleId == userRoleId)).Count() > 0);
		}

		public bool HasUserGroup(int groupId)
		{
			// Checks membership by UserGroupId on the link rows, without loading the groups
			// themselves.
			return (this.UserGroupRevitUsers.Where(ugru => (ugru.UserGroupId == groupId)).Count() > 0);
		}

		public bool HasProjectSelected(string projectId)
		{
			// Matches on the project's ExternalId string, not its numeric Id. The comparison is
			// exact and case-sensitive, and it reaches through each link's Project navigation.
			return (this.ProjectRevitUsers.Where(pu => (pu.Project.ExternalId == projectId)).Count() > 0);
		}

		public bool HasCompanySelected(string companyId)
		{
            // Same as HasProjectSelected, but for companies through CompanyRevitUsers and
            // Company.ExternalId.
            return (this.CompanyRevitUsers.Where(cu => (cu.Company.ExternalId == companyId)).Count() > 0);
		}

		/// <summary>
		/// Each role's Type is trimmed and lower-cased before it is compared, so " Administrator "
		/// and "ADMINISTRATOR" both match. Every linked UserRole is expected to have a non-null
		/// Type, because Trim is called on it. ToLower uses the current culture.
		/// </summary>
		public bool IsAdministrator
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "administrator") {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same scan as IsAdministrator, matching the text "project coordinator".
		/// isProjectReadOnlyUser relies on it.
		/// </summary>
		public bool IsProjectCoordinator
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "project coordinator") {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same scan, matching the text "web editor".
		/// </summary>
		public bool IsWebEditor
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "web editor") {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same scan, matching the text "change request editor".
		/// </summary>
		public bool IsChangeRequestEditor
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "change request editor") {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Gives the same answer as IsAdministrator, turned into "Yes" or "No" text for display.
		/// </summary>
		public string IsAdministratorFormatted
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "administrator") {
						return "Yes";
					}
				}
				return "No";
			}
		}

		/// <summary>
		/// Gives the same answer as IsProjectCoordinator, as "Yes" or "No".
		/// </summary>
		public string IsProjectCoordinatorFormatted
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "project coordinator") {
						return "Yes";
					}
				}
				return "No";
			}
		}

		/// <summary>
		/// Gives the same answer as IsWebEditor, as "Yes" or "No".
		/// </summary>
		public string IsWebEditorFormatted
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "web editor") {
						return "Yes";
					}
				}
				return "No";
			}
		}

		/// <summary>
		/// Gives the same answer as IsChangeRequestEditor, as "Yes" or "No".
		/// </summary>
		public string IsChangeRequestEditorFormatted
		{
			get
			{
				foreach (RevitUserRole rur in RevitUserRoles) {
					if (rur.UserRole.Type.Trim().ToLower() == "change request editor") {
						return "Yes";
					}
				}
				return "No";
			}
		}

		/// <summary>
		/// Has no Column attribute, so it is never loaded from or saved to the table. It holds only
		/// what callers set on this instance.
		/// </summary>
		public string ProjectUserType
		{
			get;
			set;
		}

		/// <summary>
		/// Joins the names with one space. Concatenation treats null as empty, so a null Lastname
		/// with Firstname "Ann" gives "Ann " with a trailing space.
		/// </summary>
		public string Name
		{
			get
			{
				return Firstname + " " + Lastname;
			}
		}

		/// <summary>
		/// Collects the Company of each link row and joins their names with ", ". For example,
		/// companies named A and B give "A, B", and a user with no links gets an empty string.
		/// </summary>
		public string CompanyName
		{
			get
			{
				List<Company> companyList = this.CompanyRevitUsers.Select(cru => cru.Company).ToList();
				if (companyList.Count > 0) {
					return string.Join(", ", companyList.Select(c => c.Name).ToList());
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Not mapped to any column. It is a plain in-memory value.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Display text for the Disabled column: "Yes" when it is true, otherwise "No".
        /// </summary>
        public string DisabledFormatted
		{
			get
			{
				if (Disabled) {
					return "Yes";
				}

				return "No";
			}
		}

		/// <summary>
		/// The format gives an abbreviated month, a two-digit day, a four-digit year, and a 12-hour
		/// clock time with an AM/PM designator, all in the current culture. A null Expires shows as
		/// "Does not expire".
		/// </summary>
		public string ExpiresFormatted
		{
			get
			{
				if (Expires.HasValue) {
					return Expires.Value.ToString("MMM dd, yyyy hh:mm tt");
				}
    			return "Does not expire";
			}
		}

		/// <summary>
		/// Uses the same format as ExpiresFormatted. A null value shows as "Never logged in".
		/// </summary>
		public string DateLastLoggedInFormatted
		{
			get
			{
				if (DateLastLoggedIn.HasValue) {
					return DateLastLoggedIn.Value.ToString("MMM dd, yyyy hh:mm tt");
				}
				return "Never logged in";
			}
		}

		/// <summary>
		/// Counts only the projects linked directly through ProjectRevitUsers. Access granted
		/// through user groups is not included. The result is returned as text for display.
		/// </summary>
		public string ProjectCount
		{
			get
			{
				if (ProjectRevitUsers != null) {
					return ProjectRevitUsers.Count.ToString();
				}
				return "0";
			}
		}
	}
}
