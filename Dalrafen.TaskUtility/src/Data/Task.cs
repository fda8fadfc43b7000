/*
 * Maps one row of the dbo.Tasks table to an object for LINQ to SQL, with one property per column
 * and two child sets, TaskParameters and TaskLogs, matched on this Id against their TaskId. Every
 * column setter does nothing when the new value equals the stored one. Otherwise it raises
 * PropertyChanging, writes the field, then raises PropertyChanged with the property name, so the
 * first listener still sees the old value and the second sees the new one. The attach and detach
 * callbacks handed to both child sets set each child's Task reference as items enter or leave
 * them.
 */
using Dalrafen.TaskUtility.CustomControl;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.Data
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Tasks")]
	public class Task : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is passed to every PropertyChanging
		/// event, so listeners learn that something is about to change but not which property. LINQ
		/// to SQL change tracking uses this event to capture the entity's original values before an
		/// edit, which needs no name.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _RevitUserId;

		private string _TypeName;

		private string _Scope;

		private string _Target;

		private string _Status;

		/// <summary>
		/// Non-nullable, unlike DateCompleted and StartDate, so it always holds a value:
		/// DateTime.MinValue on a new Task until one is assigned.
		/// </summary>
		private System.DateTime _DateCreated;

		private System.Nullable<System.DateTime> _DateCompleted;

		private int _Priority;

		private string _Processor;

		private string _ErrorMessage;

		private string _Server;

		private int _DefinitionId;

		private System.Nullable<System.DateTime> _StartDate;

		private string _Name;

		private System.Nullable<int> _ProjectId;

		private string _LogFile;

		private System.Nullable<int> _TaskProcessId;

		private System.Nullable<int> _FileLoadTime;

		private string _ErrorType;

		private System.Nullable<int> _OutputFileCount;

		private System.Nullable<int> _ParentId;

		private string _ProcessingApplication;

		private System.Nullable<double> _ExternalJobTime;

		private string _ExternalJobData;

		private bool _SpecificUserCredentials;

		private string _Username;

		private string _Password;

		private string _OutputRootFolder;

		private bool _IsLocal;

		private System.Nullable<int> _ErrorNumber;

		private EntitySet<TaskParameter> _TaskParameters;

		private EntitySet<TaskLog> _TaskLogs;

		/// <summary>
		/// The sets must be created here because the association getters return the fields directly
		/// and would otherwise return null. Each set is bound to this instance's attach and detach
		/// callbacks, which run as items are added or removed.
		/// </summary>
		public Task()
		{
			_TaskParameters = new EntitySet<TaskParameter>(attach_TaskParameters, detach_TaskParameters);
			_TaskLogs = new EntitySet<TaskLog>(attach_TaskLogs, detach_TaskLogs);
		}

		/// <summary>
		/// Identity primary key: the database generates it, and AutoSync.OnInsert copies the
		/// generated value back after an insert, so a new Task reads 0 until it has been submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				// The equality check skips both events on a no-op assignment: setting Id to 5 when
				// it already holds 5 raises nothing.
				if ((_Id != value))
				{
					this.SendPropertyChanging();
					_Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId
		{
			get
			{
				return _RevitUserId;
			}
			set
			{
				if ((_RevitUserId != value))
				{
					this.SendPropertyChanging();
					_RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}

		/// <summary>
		/// CanBeNull=false mirrors the NOT NULL column, but the setter itself does not check for
		/// null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TypeName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string TypeName
		{
			get
			{
				return _TypeName;
			}
			set
			{
				// String != compares contents, not references, so assigning an equal string built
				// elsewhere raises no events.
				if ((_TypeName != value))
				{
					this.SendPropertyChanging();
					_TypeName = value;
					this.SendPropertyChanged("TypeName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scope", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Scope
		{
			get
			{
				return _Scope;
			}
			set
			{
				if ((_Scope != value))
				{
					this.SendPropertyChanging();
					_Scope = value;
					this.SendPropertyChanged("Scope");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Target", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Target
		{
			get
			{
				return _Target;
			}
			set
			{
				if ((_Target != value))
				{
					this.SendPropertyChanging();
					_Target = value;
					this.SendPropertyChanged("Target");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Status
		{
			get
			{
				return _Status;
			}
			set
			{
				if ((_Status != value))
				{
					this.SendPropertyChanging();
					_Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL")]
		public System.DateTime DateCreated
		{
			get
			{
				return _DateCreated;
			}
			set
			{
				if ((_DateCreated != value))
				{
					this.SendPropertyChanging();
					_DateCreated = value;
					this.SendPropertyChanged("DateCreated");
				}
			}
		}

		/// <summary>
		/// The lifted != treats two nulls as equal and null versus any date as different. Clearing
		/// an already-null value therefore raises nothing, while clearing a set date raises both
		/// events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCompleted", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateCompleted
		{
			get
			{
				return _DateCompleted;
			}
			set
			{
				if ((_DateCompleted != value))
				{
					this.SendPropertyChanging();
					_DateCompleted = value;
					this.SendPropertyChanged("DateCompleted");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Priority", DbType="Int NOT NULL")]
		public int Priority
		{
			get
			{
				return _Priority;
			}
			set
			{
				if ((_Priority != value))
				{
					this.SendPropertyChanging();
					_Priority = value;
					this.SendPropertyChanged("Priority");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Processor", DbType="NVarChar(50)")]
		public string Processor
		{
			get
			{
				return _Processor;
			}
			set
			{
				if ((_Processor != value))
				{
					this.SendPropertyChanging();
					_Processor = value;
					this.SendPropertyChanged("Processor");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorMessage", DbType="NVarChar(MAX)")]
		public string ErrorMessage
		{
			get
			{
				return _ErrorMessage;
			}
			set
			{
				if ((_ErrorMessage != value))
				{
					this.SendPropertyChanging();
					_ErrorMessage = value;
					this.SendPropertyChanged("ErrorMessage");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Server", DbType="NVarChar(50)")]
		public string Server
		{
			get
			{
				return _Server;
			}
			set
			{
				if ((_Server != value))
				{
					this.SendPropertyChanging();
					_Server = value;
					this.SendPropertyChanged("Server");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefinitionId", DbType="Int NOT NULL")]
		public int DefinitionId
		{
			get
			{
				return _DefinitionId;
			}
			set
			{
				if ((_DefinitionId != value))
				{
					this.SendPropertyChanging();
					_DefinitionId = value;
					this.SendPropertyChanged("DefinitionId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> StartDate
		{
			get
			{
				return _StartDate;
			}
			set
			{
				if ((_StartDate != value))
				{
					this.SendPropertyChanging();
					_StartDate = value;
					this.SendPropertyChanged("StartDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250)")]
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if ((_Name != value))
				{
					this.SendPropertyChanging();
					_Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// A plain nullable column with no association declared in this class, so setting it
		/// changes only the stored number.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int")]
		public System.Nullable<int> ProjectId
		{
			get
			{
				return _ProjectId;
			}
			set
			{
				if ((_ProjectId != value))
				{
					this.SendPropertyChanging();
					_ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LogFile", DbType="NVarChar(2000)")]
		public string LogFile
		{
			get
			{
				return _LogFile;
			}
			set
			{
				if ((_LogFile != value))
				{
					this.SendPropertyChanging();
					_LogFile = value;
					this.SendPropertyChanged("LogFile");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskProcessId", DbType="Int")]
		public System.Nullable<int> TaskProcessId
		{
			get
			{
				return _TaskProcessId;
			}
			set
			{
				if ((_TaskProcessId != value))
				{
					this.SendPropertyChanging();
					_TaskProcessId = value;
					this.SendPropertyChanged("TaskProcessId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileLoadTime", DbType="Int")]
		public System.Nullable<int> FileLoadTime
		{
			get
			{
				return _FileLoadTime;
			}
			set
			{
				if ((_FileLoadTime != value))
				{
					this.SendPropertyChanging();
					_FileLoadTime = value;
					this.SendPropertyChanged("FileLoadTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorType", DbType="NVarChar(250)")]
		public string ErrorType
		{
			get
			{
				return _ErrorType;
			}
			set
			{
				if ((_ErrorType != value))
				{
					this.SendPropertyChanging();
					_ErrorType = value;
					this.SendPropertyChanged("ErrorType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutputFileCount", DbType="Int")]
		public System.Nullable<int> OutputFileCount
		{
			get
			{
				return _OutputFileCount;
			}
			set
			{
				if ((_OutputFileCount != value))
				{
					this.SendPropertyChanging();
					_OutputFileCount = value;
					this.SendPropertyChanged("OutputFileCount");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentId", DbType="Int")]
		public System.Nullable<int> ParentId
		{
			get
			{
				return _ParentId;
			}
			set
			{
				if ((_ParentId != value))
				{
					this.SendPropertyChanging();
					_ParentId = value;
					this.SendPropertyChanged("ParentId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessingApplication", DbType="NVarChar(50)")]
		public string ProcessingApplication
		{
			get
			{
				return _ProcessingApplication;
			}
			set
			{
				if ((_ProcessingApplication != value))
				{
					this.SendPropertyChanging();
					_ProcessingApplication = value;
					this.SendPropertyChanged("ProcessingApplication");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalJobTime", DbType="Float")]
		public System.Nullable<double> ExternalJobTime
		{
			get
			{
				return _ExternalJobTime;
			}
			set
			{
				// NaN compares unequal to itself even through Nullable<double>, so assigning NaN
				// when NaN is already stored still raises both events.
				if ((_ExternalJobTime != value))
				{
					this.SendPropertyChanging();
					_ExternalJobTime = value;
					this.SendPropertyChanged("ExternalJobTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalJobData", DbType="NVarChar(MAX)")]
		public string ExternalJobData
		{
			get
			{
				return _ExternalJobData;
			}
			set
			{
				if ((_ExternalJobData != value))
				{
					this.SendPropertyChanging();
					_ExternalJobData = value;
					this.SendPropertyChanged("ExternalJobData");
				}
			}
		}

		/// <summary>
		/// Bit NOT NULL maps to a non-nullable bool, whose default false is what a new Task holds
		/// until set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SpecificUserCredentials", DbType="Bit NOT NULL")]
		public bool SpecificUserCredentials
		{
			get
			{
				return _SpecificUserCredentials;
			}
			set
			{
				if ((_SpecificUserCredentials != value))
				{
					this.SendPropertyChanging();
					_SpecificUserCredentials = value;
					this.SendPropertyChanged("SpecificUserCredentials");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="NVarChar(MAX)")]
		public string Username
		{
			get
			{
				return _Username;
			}
			set
			{
				if ((_Username != value))
				{
					this.SendPropertyChanging();
					_Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="NVarChar(MAX)")]
		public string Password
		{
			get
			{
				return _Password;
			}
			set
			{
				if ((_Password != value))
				{
					this.SendPropertyChanging();
					_Password = value;
					this.SendPropertyChanged("Password");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutputRootFolder", DbType="NVarChar(MAX)")]
		public string OutputRootFolder
		{
			get
			{
				return _OutputRootFolder;
			}
			set
			{
				if ((_OutputRootFolder != value))
				{
					this.SendPropertyChanging();
					_OutputRootFolder = value;
					this.SendPropertyChanged("OutputRootFolder");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLocal", DbType="Bit NOT NULL")]
		public bool IsLocal
		{
			get
			{
				return _IsLocal;
			}
			set
			{
				if ((_IsLocal != value))
				{
					this.SendPropertyChanging();
					_IsLocal = value;
					this.SendPropertyChanged("IsLocal");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorNumber", DbType="Int")]
		public System.Nullable<int> ErrorNumber
		{
			get
			{
				return _ErrorNumber;
			}
			set
			{
				if ((_ErrorNumber != value))
				{
					this.SendPropertyChanging();
					_ErrorNumber = value;
					this.SendPropertyChanged("ErrorNumber");
				}
			}
		}

		/// <summary>
		/// Parent side of the association: a TaskParameter belongs here when its TaskId equals this
		/// Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Task_TaskParameter", Storage="_TaskParameters", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskParameter> TaskParameters
		{
			get
			{
				return _TaskParameters;
			}
			set
			{
				// Assign replaces the contents of the existing set instead of swapping the set
				// object. Removed and added items therefore pass through detach_TaskParameters and
				// attach_TaskParameters, and the callbacks stay wired.
				_TaskParameters.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Task_TaskLog", Storage="_TaskLogs", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskLog> TaskLogs
		{
			get
			{
				return _TaskLogs;
			}
			set
			{
				_TaskLogs.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised before a field is written, so listeners can still read the previous value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((PropertyChanging != null))
			{
				PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Raised after the write. A new args object is made on each call because it carries the
		/// specific property name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((PropertyChanged != null))
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Raises PropertyChanging on this Task, then points the added parameter's Task at this
		/// instance, so the child's side matches the set it joined.
		/// </summary>
		private void attach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}

		/// <summary>
		/// Raises PropertyChanging on this Task, then clears the removed parameter's Task
		/// reference.
		/// </summary>
		private void detach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}

		/// <summary>
		/// Same pairing as for parameters: the added log's Task is set to this instance.
		/// </summary>
		private void attach_TaskLogs(TaskLog entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}

		/// <summary>
		/// The removed log's Task reference is cleared after this Task raises PropertyChanging.
		/// </summary>
		private void detach_TaskLogs(TaskLog entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
	}
}
