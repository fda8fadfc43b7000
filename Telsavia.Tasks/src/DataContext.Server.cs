/*
 * Maps three database tables (dbo.RevitUser, dbo.ServerProcess and dbo.SettingCategories) onto
 * entity classes that LINQ to SQL reads, tracks and writes through the Table, Column and
 * Association attributes. Every scalar setter follows one sequence: compare with the stored value,
 * raise PropertyChanging, store into the backing field, then raise PropertyChanged with the
 * property name. That sequence is how the change tracker learns which objects need saving. Child
 * collections are EntitySets whose attach and detach callbacks point each child's back reference
 * at its parent. ServerProcess works the other way, holding an EntityRef to a Project and keeping
 * its ProjectId key in step with that reference.
 */
namespace Telsavia.Tasks {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System;
    
    
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitUser")]
	public class RevitUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging
		/// notification, because SendPropertyChanging takes no name; listeners learn that this
		/// object is about to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing field for the identity primary key. The database generates the value on insert
		/// and AutoSync.OnInsert copies it back, so a newly constructed user holds zero until its
		/// row has been inserted.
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
		
		/// <summary>
		/// Nullable, so a null here is stored as SQL NULL, unlike the non-nullable DateCreated.
		/// </summary>
		private System.Nullable<System.DateTime> _DateLastLoggedIn;
		
		private bool _ActiveDirectoryEnabled;
		
		private string _ActiveDirectoryUserId;
		
		private System.Nullable<System.DateTime> _Expires;
		
		private bool _Disabled;

        private bool _ReceivesEmails;

        private string _AutodeskId;

        private bool _ReceivesITEmails;
		
		/// <summary>
		/// Each EntitySet below holds the child rows whose foreign key column equals this user's
		/// Id. The Association attribute on the matching property names that column.
		/// </summary>
		private EntitySet<ProjectAdministrator> _ProjectAdministrators;
		
		private EntitySet<ProjectRevitUser> _ProjectRevitUsers;
		
		private EntitySet<ReadOnlyUser> _ReadOnlyUsers;
		
		private EntitySet<RevitUserRole> _RevitUserRoles;
		
		/// <summary>
		/// This set and the next one hold the same child type but follow different keys: this one
		/// matches LastUpdateUserId and the next matches RequestingUserId. Their callbacks
		/// therefore set different references on the child.
		/// </summary>
		private EntitySet<ModelChangeRequest> _ModelChangeRequests;
		
		private EntitySet<ModelChangeRequest> _ModelChangeRequests1;
		
		private EntitySet<UserGroupRevitUser> _UserGroupRevitUsers;
		
		private EntitySet<ProjectTaskCoordinator> _ProjectTaskCoordinators;
		
		private EntitySet<ExternalRevitModel> _ExternalRevitModels;
		
		private EntitySet<ExternalAccessKey> _ExternalAccessKeys;
		
		/// <summary>
		/// Creates every child collection before anything else can touch it, each wired to an
		/// attach and a detach callback. EntitySet calls the attach callback when an item is added
		/// and the detach callback when one is removed. Without these callbacks, adding a child
		/// here would leave the child's own reference to this user unset.
		/// </summary>
		public RevitUser()
		{
			this._ProjectAdministrators = new EntitySet<ProjectAdministrator>(new Action<ProjectAdministrator>(this.attach_ProjectAdministrators), new Action<ProjectAdministrator>(this.detach_ProjectAdministrators));
			this._ProjectRevitUsers = new EntitySet<ProjectRevitUser>(new Action<ProjectRevitUser>(this.attach_ProjectRevitUsers), new Action<ProjectRevitUser>(this.detach_ProjectRevitUsers));
			this._ReadOnlyUsers = new EntitySet<ReadOnlyUser>(new Action<ReadOnlyUser>(this.attach_ReadOnlyUsers), new Action<ReadOnlyUser>(this.detach_ReadOnlyUsers));
			this._RevitUserRoles = new EntitySet<RevitUserRole>(new Action<RevitUserRole>(this.attach_RevitUserRoles), new Action<RevitUserRole>(this.detach_RevitUserRoles));
			this._ModelChangeRequests = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests));
			this._ModelChangeRequests1 = new EntitySet<ModelChangeRequest>(new Action<ModelChangeRequest>(this.attach_ModelChangeRequests1), new Action<ModelChangeRequest>(this.detach_ModelChangeRequests1));
			this._UserGroupRevitUsers = new EntitySet<UserGroupRevitUser>(new Action<UserGroupRevitUser>(this.attach_UserGroupRevitUsers), new Action<UserGroupRevitUser>(this.detach_UserGroupRevitUsers));
			this._ProjectTaskCoordinators = new EntitySet<ProjectTaskCoordinator>(new Action<ProjectTaskCoordinator>(this.attach_ProjectTaskCoordinators), new Action<ProjectTaskCoordinator>(this.detach_ProjectTaskCoordinators));
			this._ExternalRevitModels = new EntitySet<ExternalRevitModel>(new Action<ExternalRevitModel>(this.attach_ExternalRevitModels), new Action<ExternalRevitModel>(this.detach_ExternalRevitModels));
			this._ExternalAccessKeys = new EntitySet<ExternalAccessKey>(new Action<ExternalAccessKey>(this.attach_ExternalAccessKeys), new Action<ExternalAccessKey>(this.detach_ExternalAccessKeys));
		}
		
		/// <summary>
		/// The setter pattern below repeats for every scalar column. Assigning the value already
		/// stored raises no events, so the entity is not recorded as changed.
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
				// Comparing before notifying keeps a no-op assignment from raising
				// PropertyChanging, which would otherwise mark the object as modified.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// The column is declared NOT NULL and CanBeNull=false, so a new user must have this string
		/// set before its row is inserted, or the insert fails.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InternalId", DbType="NVarChar(38) NOT NULL", CanBeNull=false)]
		public string InternalId
		{
			get
			{
				return this._InternalId;
			}
			set
			{
				// The C# string != operator compares contents, so assigning an equal string held
				// in a different instance changes nothing and raises no events.
				if ((this._InternalId != value))
				{
					this.SendPropertyChanging();
					this._InternalId = value;
					this.SendPropertyChanged("InternalId");
				}
			}
		}
		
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
		/// Unlike the identifier and name columns, this one is nullable, so a null value is stored
		/// as SQL NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="NVarChar(250)")]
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
		/// NVarChar(MAX) NOT NULL: there is no length limit in the mapping, but null is not allowed
		/// on insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Firstname", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lastname", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUsername", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsSystemAdmin", DbType="Bit NOT NULL")]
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
		
		/// <summary>
		/// Because the field is a non-nullable DateTime, an unset value is DateTime.MinValue. That
		/// value lies below the SQL DateTime range, so a new row fails to insert unless this
		/// property is set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateLastLoggedIn", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateLastLoggedIn
		{
			get
			{
				return this._DateLastLoggedIn;
			}
			set
			{
				// Lifted != on Nullable<DateTime> treats null and null as equal, and null against
				// any date as different. Clearing an already-null value therefore raises no
				// events.
				if ((this._DateLastLoggedIn != value))
				{
					this.SendPropertyChanging();
					this._DateLastLoggedIn = value;
					this.SendPropertyChanged("DateLastLoggedIn");
				}
			}
		}
		
		/// <summary>
		/// Each Bit NOT NULL column maps to a plain bool, which defaults to false when nothing sets
		/// it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActiveDirectoryEnabled", DbType="Bit NOT NULL")]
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
		
		/// <summary>
		/// Nullable NVarChar(500), so null is allowed here even when ActiveDirectoryEnabled is
		/// true. The mapping does not tie the two values together.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActiveDirectoryUserId", DbType="NVarChar(500)")]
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
		/// Null is a legitimate value, stored as SQL NULL. The mapping does not impose any rule on
		/// what a null here means.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Expires", DbType="DateTime")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Disabled", DbType="Bit NOT NULL")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ReceivesEmails", DbType = "Bit NOT NULL")]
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

        /// <summary>
        /// Declared NOT NULL, so the value must be non-null before the row is inserted, even for
        /// users that have no use for it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AutodeskId", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReceivesITEmails", DbType="Bit NOT NULL")]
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

        /// <summary>
        /// ThisKey Id is matched against RevitUserId on ProjectAdministrator. The setter calls
        /// Assign on the existing set instead of replacing the field, so the callbacks wired in the
        /// constructor stay in place.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectAdministrator", Storage="_ProjectAdministrators", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectRevitUser", Storage="_ProjectRevitUsers", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ReadOnlyUser", Storage="_ReadOnlyUsers", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_RevitUserRole", Storage="_RevitUserRoles", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		/// <summary>
		/// Rows whose LastUpdateUserId equals this user's Id. Changes to this set go through
		/// attach_ModelChangeRequests, which writes the child's RevitUser reference.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ModelChangeRequest", Storage="_ModelChangeRequests", ThisKey="Id", OtherKey="LastUpdateUserId")]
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
		/// Rows whose RequestingUserId equals this user's Id. Changes to this set go through
		/// attach_ModelChangeRequests1, which writes the child's RevitUser1 reference instead.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ModelChangeRequest1", Storage="_ModelChangeRequests1", ThisKey="Id", OtherKey="RequestingUserId")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_UserGroupRevitUser", Storage="_UserGroupRevitUsers", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectTaskCoordinator", Storage="_ProjectTaskCoordinators", ThisKey="Id", OtherKey="RevitUserId")]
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
		/// The key column on the child is AddedBy rather than RevitUserId. Any query or join
		/// written by hand against this association must use that column.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ExternalRevitModel", Storage="_ExternalRevitModels", ThisKey="Id", OtherKey="AddedBy")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ExternalAccessKey", Storage="_ExternalAccessKeys", ThisKey="Id", OtherKey="RevitUserId")]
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
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so that a subclass can change how notification happens. When no handler is
		/// subscribed, the null check skips the call entirely.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new args object is created on each call because, unlike the changing event, it carries
		/// the property name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Raises PropertyChanging on this user first, then points the added child back at this
		/// user, so both ends of the relationship agree before any save.
		/// </summary>
		private void attach_ProjectAdministrators(ProjectAdministrator entity)
		{
			this.SendPropertyChanging();
			entity.RevitUser = this;
		}
		
		/// <summary>
		/// Runs when a child leaves the set. Setting the child's reference to null detaches it from
		/// this user.
		/// </summary>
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
		/// Uses RevitUser1, the reference that belongs to the RequestingUserId association. Routing
		/// a child through the wrong callback would write the wrong reference.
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
	}
	
	/// <summary>
	/// A dbo.ServerProcess row: who created it, an action type, a status, free-form log text,
	/// created and completed times, and an optional link to a Project.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerProcess")]
	public class ServerProcess : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private System.Nullable<int> _ProjectId;
		
		private string _CreatedBy;
		
		private string _ActionType;
		
		private string _Status;
		
		private string _Log;
		
		private System.DateTime _Created;
		
		private System.Nullable<System.DateTime> _Completed;
		
		/// <summary>
		/// The reference to the parent Project. While the default value is held,
		/// HasLoadedOrAssignedValue is false, and it stays false until the reference is loaded or
		/// the Project setter runs.
		/// </summary>
		private EntityRef<Project> _Project;
		
		public ServerProcess()
		{
			// Explicitly starts the reference in its unloaded, unassigned state, which is the
			// state the ProjectId setter depends on.
			this._Project = default(EntityRef<Project>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// Nullable key, so a process need not belong to a project. A null value is stored as SQL
		/// NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int")]
		public System.Nullable<int> ProjectId
		{
			get
			{
				return this._ProjectId;
			}
			set
			{
				if ((this._ProjectId != value))
				{
					// Once the Project reference has been loaded or assigned, changing the key
					// directly would leave the key and the reference disagreeing, so the setter
					// throws instead. For example, after Project is set to a project with Id 7,
					// assigning ProjectId 8 throws, while assigning 7 again does nothing because
					// of the equality check above.
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				if ((this._ActionType != value))
				{
					this.SendPropertyChanging();
					this._ActionType = value;
					this.SendPropertyChanged("ActionType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}
		
		/// <summary>
		/// The column name is given in brackets in the mapping. It is nullable NVarChar(MAX), so
		/// the log text has no length limit and may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Log]", Storage="_Log", DbType="NVarChar(MAX)")]
		public string Log
		{
			get
			{
				return this._Log;
			}
			set
			{
				if ((this._Log != value))
				{
					this.SendPropertyChanging();
					this._Log = value;
					this.SendPropertyChanged("Log");
				}
			}
		}
		
		/// <summary>
		/// Non-nullable DateTime: the default DateTime.MinValue lies outside the SQL DateTime
		/// range, so the value must be set before the row is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
		public System.DateTime Created
		{
			get
			{
				return this._Created;
			}
			set
			{
				if ((this._Created != value))
				{
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}
		
		/// <summary>
		/// Nullable, so a process row can exist without any completion time. Null is stored as SQL
		/// NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Completed", DbType="DateTime")]
		public System.Nullable<System.DateTime> Completed
		{
			get
			{
				return this._Completed;
			}
			set
			{
				if ((this._Completed != value))
				{
					this.SendPropertyChanging();
					this._Completed = value;
					this.SendPropertyChanged("Completed");
				}
			}
		}
		
		/// <summary>
		/// ThisKey ProjectId is matched against Project.Id, and IsForeignKey marks this side as the
		/// one holding the key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ServerProcess", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true, DeleteRule="CASCADE")]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Proceeds when a different project is given, or when nothing has been loaded or
				// assigned yet. In the second case even assigning null on a fresh object records
				// an assignment, which from then on blocks direct ProjectId edits.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing this process from the old
						// project's collection. If that removal calls back into this setter with
						// null, the check above finds null already held and an assigned value, and
						// does nothing more.
						this._Project.Entity = null;
						previousValue.ServerProcesses.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						// Adds this process to the new project's collection so that side sees it
						// too. Then it copies the project's Id into the key; for a project with Id
						// 12, ProjectId becomes 12.
						value.ServerProcesses.Add(this);
						// Writes the backing field directly rather than going through the
						// ProjectId setter. That setter would throw here, because the reference
						// has just been assigned.
						this._ProjectId = value.Id;
					}
					else
					{
						// With no project, the key becomes null, so the row is saved without a
						// project link.
						this._ProjectId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// A dbo.SettingCategories row: a name, an optional description and sort order, two flags, and
	/// the SystemSetting rows that point at it through CategoryId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SettingCategories")]
	public class SettingCategory : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Name;
		
		private string _Description;
		
		/// <summary>
		/// Nullable, so a category may have no sort position. The mapping does not define how a
		/// null here orders against numbered categories.
		/// </summary>
		private System.Nullable<int> _SortOrder;
		
		private bool _Visible;
		
		private bool _IsPluginCategory;

        private EntitySet<SystemSetting> _SystemSettings;
		
		/// <summary>
		/// Builds the settings collection with its attach and detach callbacks, so a setting added
		/// here has its SettingCategory reference pointed at this category.
		/// </summary>
		public SettingCategory()
		{
			this._SystemSettings = new EntitySet<SystemSetting>(new Action<SystemSetting>(this.attach_SystemSettings), new Action<SystemSetting>(this.detach_SystemSettings));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// NVarChar(100) NOT NULL: the name must be non-null on insert, and the column holds at
		/// most 100 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(MAX)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SortOrder", DbType="Int")]
		public System.Nullable<int> SortOrder
		{
			get
			{
				return this._SortOrder;
			}
			set
			{
				if ((this._SortOrder != value))
				{
					this.SendPropertyChanging();
					this._SortOrder = value;
					this.SendPropertyChanged("SortOrder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Visible", DbType="Bit NOT NULL")]
		public bool Visible
		{
			get
			{
				return this._Visible;
			}
			set
			{
				if ((this._Visible != value))
				{
					this.SendPropertyChanging();
					this._Visible = value;
					this.SendPropertyChanged("Visible");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsPluginCategory", DbType="Bit NOT NULL")]
		public bool IsPluginCategory
		{
			get
			{
				return this._IsPluginCategory;
			}
			set
			{
				if ((this._IsPluginCategory != value))
				{
					this.SendPropertyChanging();
					this._IsPluginCategory = value;
					this.SendPropertyChanged("IsPluginCategory");
				}
			}
		}
		
		/// <summary>
		/// ThisKey Id is matched against CategoryId on SystemSetting. Assign replaces the set's
		/// contents while keeping the same EntitySet and its callbacks.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SettingCategory_SystemSetting", Storage="_SystemSettings", ThisKey="Id", OtherKey="CategoryId")]
		public EntitySet<SystemSetting> SystemSettings
		{
			get
			{
				return this._SystemSettings;
			}
			set
			{
				this._SystemSettings.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Raises PropertyChanging on the category, then sets the setting's SettingCategory so its
		/// side of the link names this category.
		/// </summary>
		private void attach_SystemSettings(SystemSetting entity)
		{
			this.SendPropertyChanging();
			entity.SettingCategory = this;
		}
		
		/// <summary>
		/// Clears the setting's SettingCategory when the setting is removed from this category's
		/// collection.
		/// </summary>
		private void detach_SystemSettings(SystemSetting entity)
		{
			this.SendPropertyChanging();
			entity.SettingCategory = null;
		}
	}
}
#pragma warning restore 1591
