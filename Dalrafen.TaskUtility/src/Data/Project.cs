/*
 * Maps the dbo.Project table for LINQ to SQL as one project row. The row holds an identity key,
 * descriptive, version and path columns, status flags, an optional location and photo, and a
 * nullable OfficeId foreign key. Two child collections are EntitySets whose attach and detach
 * callbacks set or clear each child's Project reference. The parent side is an EntityRef to Office
 * kept in step with OfficeId: assigning Office moves the project between offices' Projects
 * collections and rewrites OfficeId. Setting OfficeId directly is allowed only before any Office
 * has been loaded or assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Dalrafen.TaskUtility.Data
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Project")]
	public class Project : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private int _Id;
		
		private string _ExternalId;
		
		private string _Name;
		
		private string _ProjectDatabase;
		
		private string _GlobalMessage;
		
		private System.Nullable<System.DateTime> _DateCreated;
		
		private string _RevitServerVersion;
		
		private string _WorkingFolder;
		
		private bool _DatabaseReady;
		
		private Binary _Photo;
		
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

        private System.DateTime _LastScanDate;

        private EntitySet<PreferredTaskProcessor> _PreferredTaskProcessors;
		
		private EntitySet<PreferredTaskProcessorOffice> _PreferredTaskProcessorOffices;
		
		private EntityRef<Office> _Office;
		
		public Project()
		{
			// The callbacks are bound once here. The collection fields are never replaced
			// afterwards, which is why their setters use Assign.
			this._PreferredTaskProcessors = new EntitySet<PreferredTaskProcessor>(new Action<PreferredTaskProcessor>(this.attach_PreferredTaskProcessors), new Action<PreferredTaskProcessor>(this.detach_PreferredTaskProcessors));
			this._PreferredTaskProcessorOffices = new EntitySet<PreferredTaskProcessorOffice>(new Action<PreferredTaskProcessorOffice>(this.attach_PreferredTaskProcessorOffices), new Action<PreferredTaskProcessorOffice>(this.detach_PreferredTaskProcessorOffices));
			// A default EntityRef holds no entity and reports HasLoadedOrAssignedValue as false,
			// so OfficeId can still be set directly on a new Project.
			this._Office = default(EntityRef<Office>);
		}
		
		/// <summary>
		/// The database generates Id, and AutoSync.OnInsert copies the value back after insert, so
		/// a new Project holds 0 until submitted.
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
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		/// <summary>
		/// ExternalId is required and limited to 38 characters in the column.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateCreated
		{
			get
			{
				return this._DateCreated;
			}
			set
			{
				// The nullable comparison is lifted, so null to null counts as equal and raises
				// nothing, while null to a date counts as a change.
				if ((this._DateCreated != value))
				{
					this.SendPropertyChanging();
					this._DateCreated = value;
					this.SendPropertyChanged("DateCreated");
				}
			}
		}
		
		/// <summary>
		/// This column is NOT NULL with CanBeNull false, so it must be given a value before insert.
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
		/// UpdateCheck.Never leaves Photo out of the optimistic concurrency check on update, so a
		/// photo change made by another writer is not reported as a conflict.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Photo", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public Binary Photo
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
		/// Decimal(9,6) keeps six digits after the point and three before it. For example,
		/// 51.507400 fits, and the largest magnitude is 999.999999.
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
		/// Bit NOT NULL columns map to non-nullable bool, so a new Project starts with false.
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
		/// OfficeId is the foreign key matched against Office.Id. Null means the project has no
		/// office.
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
					// Once an Office has been loaded or assigned, the key may change only through
					// the Office property. For example, after project.Office = someOffice, setting
					// project.OfficeId = 7 throws.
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RemoteMachine", DbType = "NVarChar(2000)")]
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
        /// LastScanDate is non-nullable, so a new Project holds default(DateTime) until it is set.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LastScanDate", DbType = "DateTime NOT NULL")]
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

        /// <summary>
        /// A PreferredTaskProcessor row belongs to this project when its ProjectId equals this Id.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_PreferredTaskProcessor", Storage="_PreferredTaskProcessors", ThisKey="Id", OtherKey="ProjectId")]
		public EntitySet<PreferredTaskProcessor> PreferredTaskProcessors
		{
			get
			{
				return this._PreferredTaskProcessors;
			}
			set
			{
				// Assign fills the existing set, keeping the callbacks bound in the constructor.
				this._PreferredTaskProcessors.Assign(value);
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
		
		/// <summary>
		/// IsForeignKey marks this side as the holder of the key, OfficeId, pointing at Office.Id.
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
				Office previousValue = this._Office.Entity;
				// The second test lets the first assignment through even when the value matches.
				// For example, on a new project with OfficeId set to 5, assigning Office = null
				// finds previousValue null, equal to value. Because nothing has been assigned yet,
				// the setter still runs, marks the reference as assigned and clears OfficeId.
				if (((previousValue != value) 
							|| (this._Office.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The entity is cleared before the Remove call. Remove runs the old
						// office's detach_Projects, which sets this.Office = null again, and that
						// re-entry finds previousValue null equal to value with the reference
						// already assigned, so it returns at once.
						this._Office.Entity = null;
						previousValue.Projects.Remove(this);
					}
					// The new office is stored before the Add call for the same reason. Add runs
					// attach_Projects, which assigns this.Office = value again, and that re-entry
					// sees previousValue equal to value and stops there.
					this._Office.Entity = value;
					if ((value != null))
					{
						value.Projects.Add(this);
						// The key is written to the field rather than the OfficeId property,
						// because the property would throw now that _Office holds an assigned
						// value.
						this._OfficeId = value.Id;
					}
					else
					{
						// With no office, the key becomes null, so the row is saved without an
						// office.
						this._OfficeId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Office");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The one shared empty-name args object is reused here, and the event fires before the
		/// field changes so listeners can capture the old value.
		/// </summary>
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
		
		private void attach_PreferredTaskProcessors(PreferredTaskProcessor entity)
		{
			this.SendPropertyChanging();
			// The child's Project reference follows collection membership: being added points it
			// here, and being detached clears it.
			entity.Project = this;
		}

        private void detach_PreferredTaskProcessors(PreferredTaskProcessor entity)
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

        /// <summary>
        /// This static is created once for the type and shared by all Project instances for every
        /// PropertyChanging event.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
