/*
 * Maps one row of the dbo.TaskProcessor table to an object for LINQ to SQL. Each column property
 * follows one setter sequence: skip an unchanged value, call the Changing hook, raise
 * PropertyChanging, store, raise PropertyChanged, then call the Changed hook. The object owns two
 * child collections, PreferredTaskProcessors and TaskPlugins. Their attach and detach callbacks
 * set each child's TaskProcessor, so adding or removing a child also updates its back-reference.
 * The optional Office link and the OfficeId key are kept consistent by the Office setter. The
 * _environmentXML field is the cache used by the XML-reading properties in the TaskProcessor-Added
 * part of this class.
 */
#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
    using System;
    using System.Xml;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskProcessor")]
	public partial class TaskProcessor : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared empty-name instance serves every PropertyChanging event, so no per-change
		/// allocation is made and listeners are not told which property changes.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Server;
		
		private string _Name;
		
		private System.Nullable<System.DateTime> _DateLastUpdated;
		
		private string _DalrafenVersion;
		
		private string _Environment;
		
		private System.Nullable<System.DateTime> _DateLastCheckedIn;
		
		private string _UpdateVersion;
		
		private int _MaxNumberOfProcesses;
		
		private int _MaxMemoryConsumption;
		
		private bool _AllowMultipleWinSessions;
		
		private bool _IsPaused;
		
		private string _UpdateStatus;
		
		private string _TimeZone;
		
		private System.Nullable<System.DateTime> _LastTaskProcessed;
		
		/// <summary>
		/// Nullable, because a processor need not belong to an office.
		/// </summary>
		private System.Nullable<int> _OfficeId;
		
		/// <summary>
		/// These EntitySets are created in the constructor with callbacks that fix up each child's
		/// back-reference.
		/// </summary>
		private EntitySet<PreferredTaskProcessor> _PreferredTaskProcessors;
		
		private EntitySet<TaskPlugin> _TaskPlugins;
		
		/// <summary>
		/// Holds the related Office. Once it is loaded or assigned, OfficeId can no longer be set
		/// directly.
		/// </summary>
		private EntityRef<Office> _Office;
        /// <summary>
        /// No column attribute, so this field is not stored in the table. It holds the parsed
        /// Environment XML between reads.
        /// </summary>
        private XmlDocument _environmentXML;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Partial hooks with no body anywhere are dropped together with their calls. A body in another
    /// part of the class runs around each column change.
    /// </summary>
    partial void OnCreated();
    partial void OnIdChanging(int value);
    partial void OnIdChanged();
    partial void OnServerChanging(string value);
    partial void OnServerChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnDateLastUpdatedChanging(System.Nullable<System.DateTime> value);
    partial void OnDateLastUpdatedChanged();
    partial void OnDalrafenVersionChanging(string value);
    partial void OnDalrafenVersionChanged();
    partial void OnEnvironmentChanging(string value);
    partial void OnEnvironmentChanged();
    partial void OnDateLastCheckedInChanging(System.Nullable<System.DateTime> value);
    partial void OnDateLastCheckedInChanged();
    partial void OnUpdateVersionChanging(string value);
    partial void OnUpdateVersionChanged();
    partial void OnMaxNumberOfProcessesChanging(int value);
    partial void OnMaxNumberOfProcessesChanged();
    partial void OnMaxMemoryConsumptionChanging(int value);
    partial void OnMaxMemoryConsumptionChanged();
    partial void OnAllowMultipleWinSessionsChanging(bool value);
    partial void OnAllowMultipleWinSessionsChanged();
    partial void OnIsPausedChanging(bool value);
    partial void OnIsPausedChanged();
    partial void OnUpdateStatusChanging(string value);
    partial void OnUpdateStatusChanged();
    partial void OnTimeZoneChanging(string value);
    partial void OnTimeZoneChanged();
    partial void OnLastTaskProcessedChanging(System.Nullable<System.DateTime> value);
    partial void OnLastTaskProcessedChanged();
    partial void OnOfficeIdChanging(System.Nullable<int> value);
    partial void OnOfficeIdChanged();
    #endregion
    
    public TaskProcessor()
		{
			// The callbacks are what make Add and Remove on these collections also set or clear
			// the child's TaskProcessor.
			this._PreferredTaskProcessors = new EntitySet<PreferredTaskProcessor>(new Action<PreferredTaskProcessor>(this.attach_PreferredTaskProcessors), new Action<PreferredTaskProcessor>(this.detach_PreferredTaskProcessors));
			this._TaskPlugins = new EntitySet<TaskPlugin>(new Action<TaskPlugin>(this.attach_TaskPlugins), new Action<TaskPlugin>(this.detach_TaskPlugins));
			this._Office = default(EntityRef<Office>);
			// Runs after the collections and the Office reference are initialised, so a hook body
			// can use them.
			OnCreated();
		}
		
		/// <summary>
		/// The database assigns this identity key and AutoSync.OnInsert copies it back after
		/// insert, so new objects read 0 until they are submitted.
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
				// An equal value leaves the setter silent, so no Changing or Changed event fires
				// and the row is not marked changed.
				if ((this._Id != value))
				{
					this.OnIdChanging(value);
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
					this.OnIdChanged();
				}
			}
		}
		
		/// <summary>
		/// Server and Name are each capped at 50 characters and may not be null when saved.
		/// Together they form ServerProcessorName.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Server", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Server
		{
			get
			{
				return this._Server;
			}
			set
			{
				if ((this._Server != value))
				{
					this.OnServerChanging(value);
					this.SendPropertyChanging();
					this._Server = value;
					this.SendPropertyChanged("Server");
					this.OnServerChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateLastUpdated", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateLastUpdated
		{
			get
			{
				return this._DateLastUpdated;
			}
			set
			{
				if ((this._DateLastUpdated != value))
				{
					this.OnDateLastUpdatedChanging(value);
					this.SendPropertyChanging();
					this._DateLastUpdated = value;
					this.SendPropertyChanged("DateLastUpdated");
					this.OnDateLastUpdatedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DalrafenVersion", DbType="NVarChar(MAX)")]
		public string DalrafenVersion
		{
			get
			{
				return this._DalrafenVersion;
			}
			set
			{
				if ((this._DalrafenVersion != value))
				{
					this.OnDalrafenVersionChanging(value);
					this.SendPropertyChanging();
					this._DalrafenVersion = value;
					this.SendPropertyChanged("DalrafenVersion");
					this.OnDalrafenVersionChanged();
				}
			}
		}
		
		/// <summary>
		/// Holds free-form XML text. The Environment-based properties in the other part of this
		/// class read nodes under /Environment from it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Environment", DbType="NVarChar(MAX)")]
		public string Environment
		{
			get
			{
				return this._Environment;
			}
			set
			{
				// Changing the text does not clear _environmentXML here, so a document already
				// parsed stays in use.
				if ((this._Environment != value))
				{
					this.OnEnvironmentChanging(value);
					this.SendPropertyChanging();
					this._Environment = value;
					this.SendPropertyChanged("Environment");
					this.OnEnvironmentChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateLastCheckedIn", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateLastCheckedIn
		{
			get
			{
				return this._DateLastCheckedIn;
			}
			set
			{
				if ((this._DateLastCheckedIn != value))
				{
					this.OnDateLastCheckedInChanging(value);
					this.SendPropertyChanging();
					this._DateLastCheckedIn = value;
					this.SendPropertyChanged("DateLastCheckedIn");
					this.OnDateLastCheckedInChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdateVersion", DbType="NVarChar(MAX)")]
		public string UpdateVersion
		{
			get
			{
				return this._UpdateVersion;
			}
			set
			{
				if ((this._UpdateVersion != value))
				{
					this.OnUpdateVersionChanging(value);
					this.SendPropertyChanging();
					this._UpdateVersion = value;
					this.SendPropertyChanged("UpdateVersion");
					this.OnUpdateVersionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxNumberOfProcesses", DbType="Int NOT NULL")]
		public int MaxNumberOfProcesses
		{
			get
			{
				return this._MaxNumberOfProcesses;
			}
			set
			{
				if ((this._MaxNumberOfProcesses != value))
				{
					this.OnMaxNumberOfProcessesChanging(value);
					this.SendPropertyChanging();
					this._MaxNumberOfProcesses = value;
					this.SendPropertyChanged("MaxNumberOfProcesses");
					this.OnMaxNumberOfProcessesChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxMemoryConsumption", DbType="Int NOT NULL")]
		public int MaxMemoryConsumption
		{
			get
			{
				return this._MaxMemoryConsumption;
			}
			set
			{
				if ((this._MaxMemoryConsumption != value))
				{
					this.OnMaxMemoryConsumptionChanging(value);
					this.SendPropertyChanging();
					this._MaxMemoryConsumption = value;
					this.SendPropertyChanged("MaxMemoryConsumption");
					this.OnMaxMemoryConsumptionChanged();
				}
			}
		}
		
		/// <summary>
		/// Bit NOT NULL maps to a plain bool, so false is written when this is never set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowMultipleWinSessions", DbType="Bit NOT NULL")]
		public bool AllowMultipleWinSessions
		{
			get
			{
				return this._AllowMultipleWinSessions;
			}
			set
			{
				if ((this._AllowMultipleWinSessions != value))
				{
					this.OnAllowMultipleWinSessionsChanging(value);
					this.SendPropertyChanging();
					this._AllowMultipleWinSessions = value;
					this.SendPropertyChanged("AllowMultipleWinSessions");
					this.OnAllowMultipleWinSessionsChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsPaused", DbType="Bit NOT NULL")]
		public bool IsPaused
		{
			get
			{
				return this._IsPaused;
			}
			set
			{
				if ((this._IsPaused != value))
				{
					this.OnIsPausedChanging(value);
					this.SendPropertyChanging();
					this._IsPaused = value;
					this.SendPropertyChanged("IsPaused");
					this.OnIsPausedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdateStatus", DbType="NVarChar(250)")]
		public string UpdateStatus
		{
			get
			{
				return this._UpdateStatus;
			}
			set
			{
				if ((this._UpdateStatus != value))
				{
					this.OnUpdateStatusChanging(value);
					this.SendPropertyChanging();
					this._UpdateStatus = value;
					this.SendPropertyChanged("UpdateStatus");
					this.OnUpdateStatusChanged();
				}
			}
		}
		
		/// <summary>
		/// TimeZone is stored as text of up to 250 characters; nothing in this class interprets it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeZone", DbType="NVarChar(250)")]
		public string TimeZone
		{
			get
			{
				return this._TimeZone;
			}
			set
			{
				if ((this._TimeZone != value))
				{
					this.OnTimeZoneChanging(value);
					this.SendPropertyChanging();
					this._TimeZone = value;
					this.SendPropertyChanged("TimeZone");
					this.OnTimeZoneChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastTaskProcessed", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastTaskProcessed
		{
			get
			{
				return this._LastTaskProcessed;
			}
			set
			{
				if ((this._LastTaskProcessed != value))
				{
					this.OnLastTaskProcessedChanging(value);
					this.SendPropertyChanging();
					this._LastTaskProcessed = value;
					this.SendPropertyChanged("LastTaskProcessed");
					this.OnLastTaskProcessedChanged();
				}
			}
		}
		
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
					// When an Office object is already loaded or assigned, changing only the key
					// would leave it out of step, so the exception forces the change through the
					// Office property.
					if (this._Office.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnOfficeIdChanging(value);
					this.SendPropertyChanging();
					this._OfficeId = value;
					this.SendPropertyChanged("OfficeId");
					this.OnOfficeIdChanged();
				}
			}
		}
		
		/// <summary>
		/// Children are matched where their TaskProcessorId equals this Id. Assign replaces the
		/// current contents, so detach runs for removed items and attach for added ones.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskProcessor_PreferredTaskProcessor", Storage="_PreferredTaskProcessors", ThisKey="Id", OtherKey="TaskProcessorId")]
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
		
		/// <summary>
		/// Plugins are matched on their ProcessorId. AllSupportedTasks in the other part of this
		/// class lists names from this set.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskProcessor_TaskPlugin", Storage="_TaskPlugins", ThisKey="Id", OtherKey="ProcessorId")]
		public EntitySet<TaskPlugin> TaskPlugins
		{
			get
			{
				return this._TaskPlugins;
			}
			set
			{
				this._TaskPlugins.Assign(value);
			}
		}
		
		/// <summary>
		/// The getter returns the Office held by the EntityRef, loading it if needed.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_TaskProcessor", Storage="_Office", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true)]
		public Office Office
		{
			get
			{
				return this._Office.Entity;
			}
			set
			{
				Office previousValue = this._Office.Entity;
				// The second test lets the first assignment run even when both values are null,
				// which marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._Office.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove, so a call back into this setter
						// from the old office's collection finds no previous value to detach
						// again.
						this._Office.Entity = null;
						previousValue.TaskProcessors.Remove(this);
					}
					this._Office.Entity = value;
					if ((value != null))
					{
						value.TaskProcessors.Add(this);
						// The key is written to the field directly, because the OfficeId setter
						// would throw now that _Office holds an assigned value.
						this._OfficeId = value.Id;
					}
					else
					{
						// Clearing the office sets OfficeId to null, which the nullable column
						// stores as NULL.
						this._OfficeId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Office");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before each field is overwritten, so listeners can still read the old value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Each call builds new arguments carrying the property name, unlike the shared
		/// PropertyChanging arguments.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_PreferredTaskProcessors(PreferredTaskProcessor entity)
		{
			// Notifies listeners that this processor is changing before the child's reference is
			// pointed at it.
			this.SendPropertyChanging();
			entity.TaskProcessor = this;
		}
		
		private void detach_PreferredTaskProcessors(PreferredTaskProcessor entity)
		{
			this.SendPropertyChanging();
			// Clearing the child's reference also updates its key through that child's own setter.
			entity.TaskProcessor = null;
		}

		private void attach_TaskPlugins(TaskPlugin entity)
		{
			this.SendPropertyChanging();
			// Keeps a plugin added to TaskPlugins pointing back at this processor.
			entity.TaskProcessor = this;
		}
		
		private void detach_TaskPlugins(TaskPlugin entity)
		{
			this.SendPropertyChanging();
			// A plugin removed from TaskPlugins loses its link to this processor.
			entity.TaskProcessor = null;
		}

	}
}
#pragma warning restore 1591
