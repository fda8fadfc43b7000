using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskSchedules")]
	public partial class TaskSchedule : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _Name;

		private bool _Enabled;

		private string _TaskType;

		private string _Scope;

		private string _Target;

		private int _ProjectId;

		private string _ScheduleOption;

		private System.Nullable<System.TimeSpan> _ScheduleTime;

		private System.Nullable<System.DateTime> _LastRunTime;

		private System.Nullable<System.DateTime> _NextRunTime;

		private bool _ManualLaunchable;

		private bool _EmailNotification;

		private bool _AdministratorRequired;

		private string _Notes;

		private int _Priority;

		private string _DaysOfWeek;

		private string _PostTaskActionType;

		private bool _OnlyOnChange;

		private System.DateTime _LastModified;

		private string _TimedScheduleType;

		private string _DaysOfMonth;

		private System.Nullable<int> _TaskTemplateId;

		private bool _IsTemplate;

		private System.Nullable<System.DateTime> _Starting;

		private bool _SpecificUserCredentials;

		private string _Username;

		private string _Password;

		private bool _ManualTarget;

		private string _WebTriggerId;

		private string _TriggerType;

		private string _CreatedBy;

		private System.Nullable<System.DateTime> _CreatedOn;

		private string _LastModifiedBy;

		private System.Nullable<System.DateTime> _Ending;

		private EntityRef<Project> _Project;

		private EntitySet<TaskActionParameter> _TaskActionParameters;

		private EntitySet<TaskScheduleParameter> _TaskScheduleParameters;

		public TaskSchedule()
		{
			this._TaskActionParameters = new EntitySet<TaskActionParameter>(new Action<TaskActionParameter>(this.attach_TaskActionParameters), new Action<TaskActionParameter>(this.detach_TaskActionParameters));
			this._TaskScheduleParameters = new EntitySet<TaskScheduleParameter>(new Action<TaskScheduleParameter>(this.attach_TaskScheduleParameters), new Action<TaskScheduleParameter>(this.detach_TaskScheduleParameters));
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Enabled", DbType="Bit NOT NULL")]
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				if ((this._Enabled != value))
				{
					this.SendPropertyChanging();
					this._Enabled = value;
					this.SendPropertyChanged("Enabled");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string TaskType
		{
			get
			{
				return this._TaskType;
			}
			set
			{
				if ((this._TaskType != value))
				{
					this.SendPropertyChanging();
					this._TaskType = value;
					this.SendPropertyChanged("TaskType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scope", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Scope
		{
			get
			{
				return this._Scope;
			}
			set
			{
				if ((this._Scope != value))
				{
					this.SendPropertyChanging();
					this._Scope = value;
					this.SendPropertyChanged("Scope");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Target", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Target
		{
			get
			{
				return this._Target;
			}
			set
			{
				if ((this._Target != value))
				{
					this.SendPropertyChanging();
					this._Target = value;
					this.SendPropertyChanged("Target");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int NOT NULL")]
		public int ProjectId
		{
			get
			{
				return this._ProjectId;
			}
			set
			{
				if ((this._ProjectId != value))
				{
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleOption", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ScheduleOption
		{
			get
			{
				return this._ScheduleOption;
			}
			set
			{
				if ((this._ScheduleOption != value))
				{
					this.SendPropertyChanging();
					this._ScheduleOption = value;
					this.SendPropertyChanged("ScheduleOption");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTime", DbType="Time")]
		public System.Nullable<System.TimeSpan> ScheduleTime
		{
			get
			{
				return this._ScheduleTime;
			}
			set
			{
				if ((this._ScheduleTime != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTime = value;
					this.SendPropertyChanged("ScheduleTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastRunTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastRunTime
		{
			get
			{
				return this._LastRunTime;
			}
			set
			{
				if ((this._LastRunTime != value))
				{
					this.SendPropertyChanging();
					this._LastRunTime = value;
					this.SendPropertyChanged("LastRunTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NextRunTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> NextRunTime
		{
			get
			{
				return this._NextRunTime;
			}
			set
			{
				if ((this._NextRunTime != value))
				{
					this.SendPropertyChanging();
					this._NextRunTime = value;
					this.SendPropertyChanged("NextRunTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManualLaunchable", DbType="Bit NOT NULL")]
		public bool ManualLaunchable
		{
			get
			{
				return this._ManualLaunchable;
			}
			set
			{
				if ((this._ManualLaunchable != value))
				{
					this.SendPropertyChanging();
					this._ManualLaunchable = value;
					this.SendPropertyChanged("ManualLaunchable");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EmailNotification", DbType="Bit NOT NULL")]
		public bool EmailNotification
		{
			get
			{
				return this._EmailNotification;
			}
			set
			{
				if ((this._EmailNotification != value))
				{
					this.SendPropertyChanging();
					this._EmailNotification = value;
					this.SendPropertyChanged("EmailNotification");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AdministratorRequired", DbType="Bit NOT NULL")]
		public bool AdministratorRequired
		{
			get
			{
				return this._AdministratorRequired;
			}
			set
			{
				if ((this._AdministratorRequired != value))
				{
					this.SendPropertyChanging();
					this._AdministratorRequired = value;
					this.SendPropertyChanged("AdministratorRequired");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notes", DbType="NVarChar(MAX)")]
		public string Notes
		{
			get
			{
				return this._Notes;
			}
			set
			{
				if ((this._Notes != value))
				{
					this.SendPropertyChanging();
					this._Notes = value;
					this.SendPropertyChanged("Notes");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Priority", DbType="Int NOT NULL")]
		public int Priority
		{
			get
			{
				return this._Priority;
			}
			set
			{
				if ((this._Priority != value))
				{
					this.SendPropertyChanging();
					this._Priority = value;
					this.SendPropertyChanged("Priority");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DaysOfWeek", DbType="NVarChar(255)")]
		public string DaysOfWeek
		{
			get
			{
				return this._DaysOfWeek;
			}
			set
			{
				if ((this._DaysOfWeek != value))
				{
					this.SendPropertyChanging();
					this._DaysOfWeek = value;
					this.SendPropertyChanged("DaysOfWeek");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostTaskActionType", DbType="NVarChar(250)")]
		public string PostTaskActionType
		{
			get
			{
				return this._PostTaskActionType;
			}
			set
			{
				if ((this._PostTaskActionType != value))
				{
					this.SendPropertyChanging();
					this._PostTaskActionType = value;
					this.SendPropertyChanged("PostTaskActionType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OnlyOnChange", DbType="Bit NOT NULL")]
		public bool OnlyOnChange
		{
			get
			{
				return this._OnlyOnChange;
			}
			set
			{
				if ((this._OnlyOnChange != value))
				{
					this.SendPropertyChanging();
					this._OnlyOnChange = value;
					this.SendPropertyChanged("OnlyOnChange");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModified", DbType="DateTime NOT NULL")]
		public System.DateTime LastModified
		{
			get
			{
				return this._LastModified;
			}
			set
			{
				if ((this._LastModified != value))
				{
					this.SendPropertyChanging();
					this._LastModified = value;
					this.SendPropertyChanged("LastModified");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimedScheduleType", DbType="NVarChar(50)")]
		public string TimedScheduleType
		{
			get
			{
				return this._TimedScheduleType;
			}
			set
			{
				if ((this._TimedScheduleType != value))
				{
					this.SendPropertyChanging();
					this._TimedScheduleType = value;
					this.SendPropertyChanged("TimedScheduleType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DaysOfMonth", DbType="NVarChar(250)")]
		public string DaysOfMonth
		{
			get
			{
				return this._DaysOfMonth;
			}
			set
			{
				if ((this._DaysOfMonth != value))
				{
					this.SendPropertyChanging();
					this._DaysOfMonth = value;
					this.SendPropertyChanged("DaysOfMonth");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskTemplateId", DbType="Int")]
		public System.Nullable<int> TaskTemplateId
		{
			get
			{
				return this._TaskTemplateId;
			}
			set
			{
				if ((this._TaskTemplateId != value))
				{
					this.SendPropertyChanging();
					this._TaskTemplateId = value;
					this.SendPropertyChanged("TaskTemplateId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsTemplate", DbType="Bit NOT NULL")]
		public bool IsTemplate
		{
			get
			{
				return this._IsTemplate;
			}
			set
			{
				if ((this._IsTemplate != value))
				{
					this.SendPropertyChanging();
					this._IsTemplate = value;
					this.SendPropertyChanged("IsTemplate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Starting", DbType="DateTime")]
		public System.Nullable<System.DateTime> Starting
		{
			get
			{
				return this._Starting;
			}
			set
			{
				if ((this._Starting != value))
				{
					this.SendPropertyChanging();
					this._Starting = value;
					this.SendPropertyChanged("Starting");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SpecificUserCredentials", DbType="Bit NOT NULL")]
		public bool SpecificUserCredentials
		{
			get
			{
				return this._SpecificUserCredentials;
			}
			set
			{
				if ((this._SpecificUserCredentials != value))
				{
					this.SendPropertyChanging();
					this._SpecificUserCredentials = value;
					this.SendPropertyChanged("SpecificUserCredentials");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="NVarChar(MAX)")]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="NVarChar(MAX)")]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ManualTarget", DbType="Bit NOT NULL")]
		public bool ManualTarget
		{
			get
			{
				return this._ManualTarget;
			}
			set
			{
				if ((this._ManualTarget != value))
				{
					this.SendPropertyChanging();
					this._ManualTarget = value;
					this.SendPropertyChanged("ManualTarget");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WebTriggerId", DbType="VarChar(36)")]
		public string WebTriggerId
		{
			get
			{
				return this._WebTriggerId;
			}
			set
			{
				if ((this._WebTriggerId != value))
				{
					this.SendPropertyChanging();
					this._WebTriggerId = value;
					this.SendPropertyChanged("WebTriggerId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TriggerType", DbType="NVarChar(50)")]
		public string TriggerType
		{
			get
			{
				return this._TriggerType;
			}
			set
			{
				if ((this._TriggerType != value))
				{
					this.SendPropertyChanging();
					this._TriggerType = value;
					this.SendPropertyChanged("TriggerType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="NVarChar(255)")]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedOn", DbType="DateTime")]
		public System.Nullable<System.DateTime> CreatedOn
		{
			get
			{
				return this._CreatedOn;
			}
			set
			{
				if ((this._CreatedOn != value))
				{
					this.SendPropertyChanging();
					this._CreatedOn = value;
					this.SendPropertyChanged("CreatedOn");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModifiedBy", DbType="NVarChar(255)")]
		public string LastModifiedBy
		{
			get
			{
				return this._LastModifiedBy;
			}
			set
			{
				if ((this._LastModifiedBy != value))
				{
					this.SendPropertyChanging();
					this._LastModifiedBy = value;
					this.SendPropertyChanged("LastModifiedBy");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Ending", DbType="DateTime")]
		public System.Nullable<System.DateTime> Ending
		{
			get
			{
				return this._Ending;
			}
			set
			{
				if ((this._Ending != value))
				{
					this.SendPropertyChanging();
					this._Ending = value;
					this.SendPropertyChanged("Ending");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskSchedule_TaskActionParameter", Storage="_TaskActionParameters", ThisKey="Id", OtherKey="TaskScheduleId")]
		public EntitySet<TaskActionParameter> TaskActionParameters
		{
			get
			{
				return this._TaskActionParameters;
			}
			set
			{
				this._TaskActionParameters.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskSchedule_TaskScheduleParameter", Storage="_TaskScheduleParameters", ThisKey="Id", OtherKey="TaskScheduleId")]
		public EntitySet<TaskScheduleParameter> TaskScheduleParameters
		{
			get
			{
				return this._TaskScheduleParameters;
			}
			set
			{
				this._TaskScheduleParameters.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_TaskSchedule", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._Project.Entity = value;
					if ((value != null))
					{
						this._ProjectId = value.Id;
					}
					else
					{
						this._ProjectId = default(int);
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

		private void attach_TaskActionParameters(TaskActionParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskSchedule = this;
		}

		private void detach_TaskActionParameters(TaskActionParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskSchedule = null;
		}

		private void attach_TaskScheduleParameters(TaskScheduleParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskSchedule = this;
		}

		private void detach_TaskScheduleParameters(TaskScheduleParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskSchedule = null;
		}
	}
}
