/*
 * Maps a row of dbo.Tasks to an object tracked by the LINQ to SQL DataContext. The row holds a
 * task's type, target, status, timing, claiming processor, error details, credentials and activity
 * output, plus the TaskLog and TaskParameter rows whose TaskId equals this Id. Each column setter
 * returns early on an unchanged value; otherwise it raises PropertyChanging, writes the field and
 * raises PropertyChanged, in that order, so a change tracker can copy original values first. The
 * partial part adds members derived from TypeName, Processor and Server. Adding to or removing
 * from either child set runs a callback that sets or clears the child's Task.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Tasks")]
	public partial class Task : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One instance is shared by every PropertyChanging event; its empty name says only that
		/// some property of this task is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _RevitUserId;

		private string _TypeName;

		private string _Scope;

		private string _Target;

		private string _Status;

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

		private System.Nullable<System.DateTime> _DateClaimed;

		private int _RetryCount;

		private string _LaunchedByType;

		private bool _CreateActivity;

		private string _ActivityMessage;

		private string _ActivityURL;

		private string _ThumbnailURL;

		private EntitySet<TaskLog> _TaskLogs;

		private EntitySet<TaskParameter> _TaskParameters;

		public Task()
		{
			// Both child sets are built here with this class's attach and detach methods as
			// callbacks, so they are never null and every Add or Remove updates the child's Task
			// reference.
			this._TaskLogs = new EntitySet<TaskLog>(new Action<TaskLog>(this.attach_TaskLogs), new Action<TaskLog>(this.detach_TaskLogs));
			this._TaskParameters = new EntitySet<TaskParameter>(new Action<TaskParameter>(this.attach_TaskParameters), new Action<TaskParameter>(this.detach_TaskParameters));
		}

		/// <summary>
		/// The database assigns this identity on insert and AutoSync.OnInsert reads it back; a new
		/// Task holds 0 until then.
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
		/// NOT NULL int with no association declared; a new task starts at 0 and nothing in this
		/// class checks the value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId
		{
			get
			{
				return this._RevitUserId;
			}
			set
			{
				if ((this._RevitUserId != value))
				{
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}

		/// <summary>
		/// Required, up to 250 characters; TaskTypeName in the partial part returns this value
		/// unchanged.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TypeName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string TypeName
		{
			get
			{
				return this._TypeName;
			}
			set
			{
				if ((this._TypeName != value))
				{
					this.SendPropertyChanging();
					this._TypeName = value;
					this.SendPropertyChanged("TypeName");
				}
			}
		}

		/// <summary>
		/// Scope, Target and Status are NOT NULL strings that start null on a new Task, so all
		/// three must be set before insert. Scope and Status hold at most 50 characters; Target is
		/// NVarChar(MAX).
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
		/// NOT NULL, and a new Task holds default(DateTime), year 1, which is below the SQL Server
		/// datetime range that starts in 1753. It must be set before insert.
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

		/// <summary>
		/// The lifted != treats null and a date as different, so moving from null to a date, or
		/// back to null, raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCompleted", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateCompleted
		{
			get
			{
				return this._DateCompleted;
			}
			set
			{
				if ((this._DateCompleted != value))
				{
					this.SendPropertyChanging();
					this._DateCompleted = value;
					this.SendPropertyChanged("DateCompleted");
				}
			}
		}

		/// <summary>
		/// NOT NULL int that starts at 0; this class neither bounds it nor orders tasks by it.
		/// </summary>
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

		/// <summary>
		/// Holds at most 50 characters. ProcessingServer takes the trimmed text before the first
		/// backslash: "SRV1\worker" gives "SRV1", "SRV1" with no backslash gives "SRV1", and null
		/// or empty gives null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Processor", DbType="NVarChar(50)")]
		public string Processor
		{
			get
			{
				return this._Processor;
			}
			set
			{
				if ((this._Processor != value))
				{
					this.SendPropertyChanging();
					this._Processor = value;
					this.SendPropertyChanged("Processor");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorMessage", DbType="NVarChar(MAX)")]
		public string ErrorMessage
		{
			get
			{
				return this._ErrorMessage;
			}
			set
			{
				if ((this._ErrorMessage != value))
				{
					this.SendPropertyChanging();
					this._ErrorMessage = value;
					this.SendPropertyChanged("ErrorMessage");
				}
			}
		}

		/// <summary>
		/// CanBeProcessedByTaskServer treats a null or empty Server as matching any server.
		/// Otherwise it compares both trimmed values ignoring case, so " srv1 " matches "SRV1".
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Server", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._Server = value;
					this.SendPropertyChanged("Server");
				}
			}
		}

		/// <summary>
		/// NOT NULL int with no association, so unlike a foreign key backed by an EntityRef,
		/// nothing here guards it or loads the row it names.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefinitionId", DbType="Int NOT NULL")]
		public int DefinitionId
		{
			get
			{
				return this._DefinitionId;
			}
			set
			{
				if ((this._DefinitionId != value))
				{
					this.SendPropertyChanging();
					this._DefinitionId = value;
					this.SendPropertyChanged("DefinitionId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> StartDate
		{
			get
			{
				return this._StartDate;
			}
			set
			{
				if ((this._StartDate != value))
				{
					this.SendPropertyChanging();
					this._StartDate = value;
					this.SendPropertyChanged("StartDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250)")]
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

		/// <summary>
		/// Nullable, with no association. ProjectName in the partial part is not a column and is
		/// not derived from this id.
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
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		/// <summary>
		/// Holds at most 2000 characters; the setter stores the path text as given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LogFile", DbType="NVarChar(2000)")]
		public string LogFile
		{
			get
			{
				return this._LogFile;
			}
			set
			{
				if ((this._LogFile != value))
				{
					this.SendPropertyChanging();
					this._LogFile = value;
					this.SendPropertyChanged("LogFile");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskProcessId", DbType="Int")]
		public System.Nullable<int> TaskProcessId
		{
			get
			{
				return this._TaskProcessId;
			}
			set
			{
				if ((this._TaskProcessId != value))
				{
					this.SendPropertyChanging();
					this._TaskProcessId = value;
					this.SendPropertyChanged("TaskProcessId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileLoadTime", DbType="Int")]
		public System.Nullable<int> FileLoadTime
		{
			get
			{
				return this._FileLoadTime;
			}
			set
			{
				if ((this._FileLoadTime != value))
				{
					this.SendPropertyChanging();
					this._FileLoadTime = value;
					this.SendPropertyChanged("FileLoadTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorType", DbType="NVarChar(250)")]
		public string ErrorType
		{
			get
			{
				return this._ErrorType;
			}
			set
			{
				if ((this._ErrorType != value))
				{
					this.SendPropertyChanging();
					this._ErrorType = value;
					this.SendPropertyChanged("ErrorType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutputFileCount", DbType="Int")]
		public System.Nullable<int> OutputFileCount
		{
			get
			{
				return this._OutputFileCount;
			}
			set
			{
				if ((this._OutputFileCount != value))
				{
					this.SendPropertyChanging();
					this._OutputFileCount = value;
					this.SendPropertyChanged("OutputFileCount");
				}
			}
		}

		/// <summary>
		/// Refers to another task only by value; with no association declared, nothing keeps it in
		/// step with a Tasks row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentId", DbType="Int")]
		public System.Nullable<int> ParentId
		{
			get
			{
				return this._ParentId;
			}
			set
			{
				if ((this._ParentId != value))
				{
					this.SendPropertyChanging();
					this._ParentId = value;
					this.SendPropertyChanged("ParentId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessingApplication", DbType="NVarChar(50)")]
		public string ProcessingApplication
		{
			get
			{
				return this._ProcessingApplication;
			}
			set
			{
				if ((this._ProcessingApplication != value))
				{
					this.SendPropertyChanging();
					this._ProcessingApplication = value;
					this.SendPropertyChanged("ProcessingApplication");
				}
			}
		}

		/// <summary>
		/// SQL Float maps to double; null means no value was recorded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalJobTime", DbType="Float")]
		public System.Nullable<double> ExternalJobTime
		{
			get
			{
				return this._ExternalJobTime;
			}
			set
			{
				if ((this._ExternalJobTime != value))
				{
					this.SendPropertyChanging();
					this._ExternalJobTime = value;
					this.SendPropertyChanged("ExternalJobTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalJobData", DbType="NVarChar(MAX)")]
		public string ExternalJobData
		{
			get
			{
				return this._ExternalJobData;
			}
			set
			{
				if ((this._ExternalJobData != value))
				{
					this.SendPropertyChanging();
					this._ExternalJobData = value;
					this.SendPropertyChanged("ExternalJobData");
				}
			}
		}

		/// <summary>
		/// Bit NOT NULL maps to bool, so a new Task starts with false here, as it does for IsLocal
		/// and CreateActivity.
		/// </summary>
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

		/// <summary>
		/// Username and Password are NVarChar(MAX) columns; these setters store exactly the string
		/// given, with no transformation.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OutputRootFolder", DbType="NVarChar(MAX)")]
		public string OutputRootFolder
		{
			get
			{
				return this._OutputRootFolder;
			}
			set
			{
				if ((this._OutputRootFolder != value))
				{
					this.SendPropertyChanging();
					this._OutputRootFolder = value;
					this.SendPropertyChanged("OutputRootFolder");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLocal", DbType="Bit NOT NULL")]
		public bool IsLocal
		{
			get
			{
				return this._IsLocal;
			}
			set
			{
				if ((this._IsLocal != value))
				{
					this.SendPropertyChanging();
					this._IsLocal = value;
					this.SendPropertyChanged("IsLocal");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ErrorNumber", DbType="Int")]
		public System.Nullable<int> ErrorNumber
		{
			get
			{
				return this._ErrorNumber;
			}
			set
			{
				if ((this._ErrorNumber != value))
				{
					this.SendPropertyChanging();
					this._ErrorNumber = value;
					this.SendPropertyChanged("ErrorNumber");
				}
			}
		}

		/// <summary>
		/// Nullable. The lifted != comparison means clearing it to null counts as a change and
		/// raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateClaimed", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateClaimed
		{
			get
			{
				return this._DateClaimed;
			}
			set
			{
				if ((this._DateClaimed != value))
				{
					this.SendPropertyChanging();
					this._DateClaimed = value;
					this.SendPropertyChanged("DateClaimed");
				}
			}
		}

		/// <summary>
		/// NOT NULL int starting at 0; nothing in this class increments it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RetryCount", DbType="Int NOT NULL")]
		public int RetryCount
		{
			get
			{
				return this._RetryCount;
			}
			set
			{
				if ((this._RetryCount != value))
				{
					this.SendPropertyChanging();
					this._RetryCount = value;
					this.SendPropertyChanged("RetryCount");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LaunchedByType", DbType="NVarChar(50)")]
		public string LaunchedByType
		{
			get
			{
				return this._LaunchedByType;
			}
			set
			{
				if ((this._LaunchedByType != value))
				{
					this.SendPropertyChanging();
					this._LaunchedByType = value;
					this.SendPropertyChanged("LaunchedByType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateActivity", DbType="Bit NOT NULL")]
		public bool CreateActivity
		{
			get
			{
				return this._CreateActivity;
			}
			set
			{
				if ((this._CreateActivity != value))
				{
					this.SendPropertyChanging();
					this._CreateActivity = value;
					this.SendPropertyChanged("CreateActivity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActivityMessage", DbType="NVarChar(MAX)")]
		public string ActivityMessage
		{
			get
			{
				return this._ActivityMessage;
			}
			set
			{
				if ((this._ActivityMessage != value))
				{
					this.SendPropertyChanging();
					this._ActivityMessage = value;
					this.SendPropertyChanged("ActivityMessage");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActivityURL", DbType="NVarChar(2000)")]
		public string ActivityURL
		{
			get
			{
				return this._ActivityURL;
			}
			set
			{
				if ((this._ActivityURL != value))
				{
					this.SendPropertyChanging();
					this._ActivityURL = value;
					this.SendPropertyChanged("ActivityURL");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ThumbnailURL", DbType="NVarChar(2000)")]
		public string ThumbnailURL
		{
			get
			{
				return this._ThumbnailURL;
			}
			set
			{
				if ((this._ThumbnailURL != value))
				{
					this.SendPropertyChanging();
					this._ThumbnailURL = value;
					this.SendPropertyChanged("ThumbnailURL");
				}
			}
		}

		/// <summary>
		/// Links this task's Id to TaskLog.TaskId; the set is the one built in the constructor.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Task_TaskLog", Storage="_TaskLogs", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskLog> TaskLogs
		{
			get
			{
				return this._TaskLogs;
			}
			set
			{
				// Assign moves the given items into the existing set, so the attach and detach
				// callbacks run for entries that enter or leave.
				this._TaskLogs.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Task_TaskParameter", Storage="_TaskParameters", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskParameter> TaskParameters
		{
			get
			{
				return this._TaskParameters;
			}
			set
			{
				this._TaskParameters.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fires only when a handler is attached and reuses the shared empty-named args, so
		/// listeners learn that a change is coming but not which property.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// A new args object carries the exact property name; the names passed by the setters must
		/// match the property names for bindings to pick them up.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void attach_TaskLogs(TaskLog entity)
		{
			// PropertyChanging is raised before the child's link is touched, so the tracker
			// records this task before the relationship changes.
			this.SendPropertyChanging();
			entity.Task = this;
		}

		private void detach_TaskLogs(TaskLog entity)
		{
			this.SendPropertyChanging();
			// Clearing the child's Task mirrors attach_TaskLogs and runs when a log leaves the
			// set.
			entity.Task = null;
		}

		private void attach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			// Same pattern as the log callbacks, applied to parameter rows.
			entity.Task = this;
		}

		private void detach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
	}
}
