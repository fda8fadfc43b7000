// The SelvaTia tables of TaskDataClassesDataContext that the task engine reads and writes, mapped by attribute.
namespace Telsavia.Tasks {
	using System;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// A row of dbo.Tasks and parent of the TaskParameter and TaskLog rows through their TaskId.
	/// Nullable columns use nullable types, so a database NULL reads as null. The NOT NULL int,
	/// bool and DateTime columns read as plain values and are inserted with whatever the property
	/// holds, so DateCreated must be set first, since the default DateTime lies before the earliest
	/// date a SQL datetime column holds.
	/// </summary>
	[Table(Name="dbo.Tasks")]
	public class Task {
		private EntitySet<TaskParameter> _TaskParameters;
		private EntitySet<TaskLog> _TaskLogs;
		public Task() {
			// The add callback sets the child's Task, whose setter runs EntityLinks.Set and copies
			// this task's Id into TaskId. For a task with Id 42, adding a parameter gives TaskId
			// 42. The remove callback clears Task, which sets TaskId to 0.
			_TaskParameters = new EntitySet<TaskParameter>(e => e.Task = this, e => e.Task = null);
			_TaskLogs = new EntitySet<TaskLog>(e => e.Task = this, e => e.Task = null);
		}

		/// <summary>
		/// The identity key. IsDbGenerated keeps it out of the INSERT, and AutoSync.OnInsert reads
		/// the generated value back afterwards. Until then it is 0, so a child linked to an unsaved
		/// task copies 0 into its key at the moment of linking.
		/// </summary>
		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		/// <summary>
		/// A plain key with no association in this class, so no navigation property reaches the
		/// user row.
		/// </summary>
		[Column(DbType="Int NOT NULL")] public int RevitUserId { get; set; }
		/// <summary>
		/// CanBeNull=false marks these strings as required, to match their NOT NULL columns.
		/// TypeName allows 250 characters, while Scope and Status allow 50.
		/// </summary>
		[Column(DbType="NVarChar(250) NOT NULL", CanBeNull=false)] public string TypeName { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Scope { get; set; }
		[Column(DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)] public string Target { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Status { get; set; }
		[Column(DbType="DateTime NOT NULL")] public DateTime DateCreated { get; set; }
		[Column(DbType="DateTime")] public DateTime? DateCompleted { get; set; }
		[Column(DbType="Int NOT NULL")] public int Priority { get; set; }
		[Column(DbType="NVarChar(50)")] public string Processor { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ErrorMessage { get; set; }
		[Column(DbType="NVarChar(50)")] public string Server { get; set; }
		/// <summary>
		/// DefinitionId, ParentId and ProjectId below are plain columns. No association links them
		/// to other rows here.
		/// </summary>
		[Column(DbType="Int NOT NULL")] public int DefinitionId { get; set; }
		[Column(DbType="DateTime")] public DateTime? StartDate { get; set; }
		[Column(DbType="NVarChar(250)")] public string Name { get; set; }
		[Column(DbType="Int")] public int? ProjectId { get; set; }
		[Column(DbType="NVarChar(2000)")] public string LogFile { get; set; }
		[Column(DbType="Int")] public int? TaskProcessId { get; set; }
		[Column(DbType="Int")] public int? FileLoadTime { get; set; }
		[Column(DbType="NVarChar(250)")] public string ErrorType { get; set; }
		[Column(DbType="Int")] public int? OutputFileCount { get; set; }
		[Column(DbType="Int")] public int? ParentId { get; set; }
		[Column(DbType="NVarChar(50)")] public string ProcessingApplication { get; set; }
		[Column(DbType="Float")] public double? ExternalJobTime { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ExternalJobData { get; set; }
		/// <summary>
		/// A NOT NULL bit: false unless set before insert. Username and Password are separate
		/// nullable text columns.
		/// </summary>
		[Column(DbType="Bit NOT NULL")] public bool SpecificUserCredentials { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Username { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Password { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string OutputRootFolder { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool IsLocal { get; set; }
		[Column(DbType="Int")] public int? ErrorNumber { get; set; }
		/// <summary>
		/// NOT NULL, so a task inserted without setting it starts at 0.
		/// </summary>
		[Column(DbType="Int NOT NULL")] public int RetryCount { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ActivityMessage { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ActivityURL { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ThumbnailURL { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool CreateActivity { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string LaunchedByType { get; set; }

		/// <summary>
		/// Storage names the private field, so LINQ to SQL fills the set directly instead of
		/// calling the setter. The setter uses Assign, which keeps the same set object with its add
		/// and remove callbacks and only replaces the items.
		/// </summary>
		[Association(Name="Task_TaskParameter", Storage="_TaskParameters", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskParameter> TaskParameters { get { return _TaskParameters; } set { _TaskParameters.Assign(value); } }

		[Association(Name="Task_TaskLog", Storage="_TaskLogs", ThisKey="Id", OtherKey="TaskId")]
		public EntitySet<TaskLog> TaskLogs { get { return _TaskLogs; } set { _TaskLogs.Assign(value); } }
		/// <summary>
		/// Scope and Status are string columns, and the mapping does not bind these enums to them,
		/// so any conversion happens where the columns are read or written.
		/// </summary>
		public enum TaskScopeEnum { Server, Project, File }
		public enum TaskStatusEnum { New, Claimed, InProgress, Completed, Error }
	}

	/// <summary>
	/// A row of dbo.TaskProcessor. It is a child of Office through the nullable OfficeId and the
	/// parent of TaskPlugin and PreferredTaskProcessor rows.
	/// </summary>
	[Table(Name="dbo.TaskProcessor")]
	public class TaskProcessor {
		private EntityRef<Office> _Office;
		private EntitySet<TaskPlugin> _TaskPlugins;
		private EntitySet<PreferredTaskProcessor> _PreferredTaskProcessors;
		private int? _OfficeId;
		public TaskProcessor() {
			// Adding a plugin or preferred-processor row to these sets points that row's
			// TaskProcessor at this row, and removing one clears it.
			_TaskPlugins = new EntitySet<TaskPlugin>(e => e.TaskProcessor = this, e => e.TaskProcessor = null);
			_PreferredTaskProcessors = new EntitySet<PreferredTaskProcessor>(e => e.TaskProcessor = this, e => e.TaskProcessor = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Server { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Name { get; set; }
		[Column(DbType="DateTime")] public DateTime? DateLastUpdated { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string DalrafenVersion { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Environment { get; set; }
		[Column(DbType="DateTime")] public DateTime? DateLastCheckedIn { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string UpdateVersion { get; set; }
		/// <summary>
		/// NOT NULL limits, read as 0 when never set.
		/// </summary>
		[Column(DbType="Int NOT NULL")] public int MaxNumberOfProcesses { get; set; }
		[Column(DbType="Int NOT NULL")] public int MaxMemoryConsumption { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool AllowMultipleWinSessions { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool IsPaused { get; set; }
		[Column(DbType="NVarChar(250)")] public string UpdateStatus { get; set; }
		[Column(DbType="NVarChar(250)")] public string TimeZone { get; set; }
		[Column(DbType="DateTime")] public DateTime? LastTaskProcessed { get; set; }
		/// <summary>
		/// LINQ to SQL and the Office setter both write _OfficeId, so the two agree after Office is
		/// set. Setting OfficeId directly changes only the key and leaves any loaded Office
		/// reference as it was.
		/// </summary>
		[Column(Storage="_OfficeId", DbType="Int")] public int? OfficeId { get { return _OfficeId; } set { _OfficeId = value; } }

		/// <summary>
		/// IsForeignKey puts the key on this side. The setter takes this row out of the old
		/// office's TaskProcessors, adds it to the new one's and copies the new Id. Moving from
		/// office 3 to office 5 leaves _OfficeId at 5, and clearing Office leaves it null rather
		/// than 0, because the key is nullable.
		/// </summary>
		[Association(Name="Office_TaskProcessor", Storage="_Office", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true)]
		public Office Office { get { return _Office.Entity; } set { EntityLinks.Set(ref _Office, value, this, p => p.TaskProcessors, p => _OfficeId = p?.Id); } }

		/// <summary>
		/// Children point back through TaskPlugin.ProcessorId.
		/// </summary>
		[Association(Name="TaskProcessor_TaskPlugin", Storage="_TaskPlugins", ThisKey="Id", OtherKey="ProcessorId")]
		public EntitySet<TaskPlugin> TaskPlugins { get { return _TaskPlugins; } set { _TaskPlugins.Assign(value); } }

		/// <summary>
		/// Children point back through PreferredTaskProcessor.TaskProcessorId.
		/// </summary>
		[Association(Name="TaskProcessor_PreferredTaskProcessor", Storage="_PreferredTaskProcessors", ThisKey="Id", OtherKey="TaskProcessorId")]
		public EntitySet<PreferredTaskProcessor> PreferredTaskProcessors { get { return _PreferredTaskProcessors; } set { _PreferredTaskProcessors.Assign(value); } }
	}

	/// <summary>
	/// A row of dbo.SystemSettings. Value is required text, and DataType and Range are stored next
	/// to it as text. The mapping does no typed conversion of Value.
	/// </summary>
	[Table(Name="dbo.SystemSettings")]
	public class SystemSetting {
		private EntityRef<SettingCategory> _SettingCategory;
		private int? _CategoryId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(100) NOT NULL", CanBeNull=false)] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)] public string Value { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string DataType { get; set; }
		[Column(DbType="NVarChar(500)")] public string Description { get; set; }
		[Column(DbType="TinyInt")] public byte? SortOrder { get; set; }
		/// <summary>
		/// Nullable, so a setting may have no category. Clearing SettingCategory sets it back to
		/// null.
		/// </summary>
		[Column(Storage="_CategoryId", DbType="Int")] public int? CategoryId { get { return _CategoryId; } set { _CategoryId = value; } }
		[Column(DbType="NVarChar(MAX)")] public string Range { get; set; }

		/// <summary>
		/// The setter keeps this row in the category's SystemSettings set, through EntityLinks.Set.
		/// </summary>
		[Association(Name="SettingCategory_SystemSetting", Storage="_SettingCategory", ThisKey="CategoryId", OtherKey="Id", IsForeignKey=true)]
		public SettingCategory SettingCategory { get { return _SettingCategory.Entity; } set { EntityLinks.Set(ref _SettingCategory, value, this, p => p.SystemSettings, p => _CategoryId = p?.Id); } }
	}

	/// <summary>
	/// A row of dbo.FileFilter: a required include or exclude flag, a filter type and text, tied to
	/// one project.
	/// </summary>
	[Table(Name="dbo.FileFilter")]
	public class FileFilter {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(38) NOT NULL", CanBeNull=false)] public string ExternalId { get; set; }
		/// <summary>
		/// A NOT NULL key. Clearing Project through its setter writes 0 here, not null.
		/// </summary>
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(DbType="Bit NOT NULL")] public bool Include { get; set; }
		[Column(DbType="NVarChar(25) NOT NULL", CanBeNull=false)] public string FilterType { get; set; }
		[Column(DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)] public string Text { get; set; }

		/// <summary>
		/// When EntityLinks.Set removes this row from the old project's FileFilters, that set's
		/// remove callback clears Project again. The reference is already null by then, so the
		/// nested call returns at once.
		/// </summary>
		[Association(Name="Project_FileFilter", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.FileFilters, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.RevitPerformance. ModelId and ProjectId are plain nullable columns with no
	/// association, so no navigation property reaches a model or project from here.
	/// </summary>
	[Table(Name="dbo.RevitPerformance")]
	public class RevitPerformance {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(2000) NOT NULL", CanBeNull=false)] public string RevitUsername { get; set; }
		[Column(DbType="Int")] public int? ModelId { get; set; }
		/// <summary>
		/// BigInt maps to long, so model sizes above the int range fit.
		/// </summary>
		[Column(DbType="BigInt NOT NULL")] public long ModelSize { get; set; }
		[Column(DbType="Float NOT NULL")] public double Duration { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string RevitVersion { get; set; }
		[Column(DbType="NVarChar(100) NOT NULL", CanBeNull=false)] public string Operation { get; set; }
		[Column(DbType="NVarChar(250) NOT NULL", CanBeNull=false)] public string FromMachine { get; set; }
		[Column(DbType="NVarChar(250)")] public string Accelerator { get; set; }
		[Column(DbType="DateTime NOT NULL")] public DateTime Created { get; set; }
		[Column(DbType="NVarChar(1024)")] public string ModelPath { get; set; }
		[Column(DbType="Int")] public int? ProjectId { get; set; }
		[Column(DbType="Float")] public double? Metric { get; set; }
		[Column(DbType="NVarChar(50)")] public string SourceIP { get; set; }
		[Column(DbType="NVarChar(250) NOT NULL", CanBeNull=false)] public string SourceApplication { get; set; }
	}

	/// <summary>
	/// A row of dbo.FirmMetricGuidance. Metric, Type and SourceApplication are required, while the
	/// bounds, factors, sequence and score columns may each be null.
	/// </summary>
	[Table(Name="dbo.FirmMetricGuidance")]
	public class FirmMetricGuidance {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(100) NOT NULL", CanBeNull=false)] public string Metric { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Type { get; set; }
		[Column(DbType="NVarChar(50)")] public string Severity { get; set; }
		[Column(DbType="Int")] public int? OKUpper { get; set; }
		[Column(DbType="Int")] public int? IssueLower { get; set; }
		[Column(DbType="Float")] public double? SmallModelFactor { get; set; }
		[Column(DbType="Float")] public double? LargeModelFactor { get; set; }
		[Column(DbType="Int")] public int? SequenceNo { get; set; }
		[Column(DbType="Int")] public int? PointScore { get; set; }
		[Column(DbType="NVarChar(250) NOT NULL", CanBeNull=false)] public string SourceApplication { get; set; }
	}

	/// <summary>
	/// A row of dbo.OauthIdentifier with no associations. OauthToken rows refer to it only through
	/// a plain OauthIdentifierId column.
	/// </summary>
	[Table(Name="dbo.OauthIdentifier")]
	public class OauthIdentifier {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string ExternalId { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Name { get; set; }
		[Column(DbType="NVarChar(50) NOT NULL", CanBeNull=false)] public string Route { get; set; }
		[Column(DbType="NVarChar(2000)")] public string HelpLink { get; set; }
		[Column(DbType="NVarChar(200) NOT NULL", CanBeNull=false)] public string OauthType { get; set; }
		[Column(DbType="VarChar(100) NULL", CanBeNull=false)] public string DisplayName { get; set; }
	}

	/// <summary>
	/// A row of dbo.Office and the parent of Project and TaskProcessor rows through their OfficeId.
	/// </summary>
	[Table(Name="dbo.Office")]
	public class Office {
		private EntitySet<Project> _Projects;
		private EntitySet<TaskProcessor> _TaskProcessors;
		public Office() {
			// The callbacks keep each child's Office reference and OfficeId in step when a child
			// is added to or removed from these sets.
			_Projects = new EntitySet<Project>(e => e.Office = this, e => e.Office = null);
			_TaskProcessors = new EntitySet<TaskProcessor>(e => e.Office = this, e => e.Office = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }

		/// <summary>
		/// Project.OfficeId holds the link; that class is not declared here.
		/// </summary>
		[Association(Name="Office_Project", Storage="_Projects", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<Project> Projects { get { return _Projects; } set { _Projects.Assign(value); } }

		[Association(Name="Office_TaskProcessor", Storage="_TaskProcessors", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<TaskProcessor> TaskProcessors { get { return _TaskProcessors; } set { _TaskProcessors.Assign(value); } }
		/// <summary>
		/// Returns Name unchanged, and the column allows it to be null.
		/// </summary>
		public override string ToString() { return Name; }
	}

	/// <summary>
	/// A row of dbo.ReadOnlyUsers: a link between one project and one Revit user. Both keys are NOT
	/// NULL, so clearing either reference writes 0.
	/// </summary>
	[Table(Name="dbo.ReadOnlyUsers")]
	public class ReadOnlyUser {
		private EntityRef<Project> _Project;
		private EntityRef<RevitUser> _RevitUser;
		private int _ProjectId;
		private int _RevitUserId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_RevitUserId", DbType="Int NOT NULL")] public int RevitUserId { get { return _RevitUserId; } set { _RevitUserId = value; } }

		/// <summary>
		/// Kept in step with the project's ReadOnlyUsers set.
		/// </summary>
		[Association(Name="Project_ReadOnlyUser", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ReadOnlyUsers, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with the user's ReadOnlyUsers set.
		/// </summary>
		[Association(Name="RevitUser_ReadOnlyUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.ReadOnlyUsers, p => _RevitUserId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.LocalServerFile, tying a project, a Revit Server model and a local server
	/// together. Each reference has its own NOT NULL key and its own parent set named
	/// LocalServerFiles.
	/// </summary>
	[Table(Name="dbo.LocalServerFile")]
	public class LocalServerFile {
		private EntityRef<Project> _Project;
		private EntityRef<RevitServerModel> _RevitServerModel;
		private EntityRef<LocalServer> _LocalServer;
		private int _ProjectId;
		private int _ModelId;
		private int _ServerId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_ModelId", DbType="Int NOT NULL")] public int ModelId { get { return _ModelId; } set { _ModelId = value; } }
		[Column(Storage="_ServerId", DbType="Int NOT NULL")] public int ServerId { get { return _ServerId; } set { _ServerId = value; } }

		[Association(Name="Project_LocalServerFile", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.LocalServerFiles, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// ThisKey is ModelId, so the model reference sets ModelId and not a column named after the
		/// model class.
		/// </summary>
		[Association(Name="RevitServerModel_LocalServerFile", Storage="_RevitServerModel", ThisKey="ModelId", OtherKey="Id", IsForeignKey=true)]
		public RevitServerModel RevitServerModel { get { return _RevitServerModel.Entity; } set { EntityLinks.Set(ref _RevitServerModel, value, this, p => p.LocalServerFiles, p => _ModelId = p?.Id ?? default(int)); } }

		/// <summary>
		/// ServerId holds the local server's Id.
		/// </summary>
		[Association(Name="LocalServer_LocalServerFile", Storage="_LocalServer", ThisKey="ServerId", OtherKey="Id", IsForeignKey=true)]
		public LocalServer LocalServer { get { return _LocalServer.Entity; } set { EntityLinks.Set(ref _LocalServer, value, this, p => p.LocalServerFiles, p => _ServerId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ModelChangeRequest. It refers to RevitUser twice, once as the last updater and
	/// once as the requester, and each reference writes its own key column.
	/// </summary>
	[Table(Name="dbo.ModelChangeRequest")]
	public class ModelChangeRequest {
		private EntityRef<Project> _Project;
		private EntityRef<RevitUser> _RevitUser;
		private EntityRef<RevitUser> _RevitUser1;
		private int _ProjectId;
		private int _LastUpdateUserId;
		private int _RequestingUserId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		/// <summary>
		/// A required GUID column; the row's Id stays the identity key.
		/// </summary>
		[Column(DbType="UniqueIdentifier NOT NULL")] public Guid GroupId { get; set; }
		/// <summary>
		/// A plain NOT NULL column with no association in this class.
		/// </summary>
		[Column(DbType="Int NOT NULL")] public int ModelRefId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string TableName { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ElementName { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string UniqueId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Comment { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Status { get; set; }
		/// <summary>
		/// NOT NULL, so it must be set before insert.
		/// </summary>
		[Column(DbType="DateTime NOT NULL")] public DateTime RequestDate { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ChangeType { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ParameterName { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string FromValue { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ToValue { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_LastUpdateUserId", DbType="Int NOT NULL")] public int LastUpdateUserId { get { return _LastUpdateUserId; } set { _LastUpdateUserId = value; } }
		[Column(Storage="_RequestingUserId", DbType="Int NOT NULL")] public int RequestingUserId { get { return _RequestingUserId; } set { _RequestingUserId = value; } }

		[Association(Name="Project_ModelChangeRequest", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ModelChangeRequests, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Despite its name, RevitUser maps LastUpdateUserId and keeps this row in the user's
		/// ModelChangeRequests set.
		/// </summary>
		[Association(Name="RevitUser_ModelChangeRequest", Storage="_RevitUser", ThisKey="LastUpdateUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.ModelChangeRequests, p => _LastUpdateUserId = p?.Id ?? default(int)); } }

		/// <summary>
		/// RevitUser1 maps RequestingUserId and uses the user's ModelChangeRequests1 set, so the
		/// same user can hold a request in both sets.
		/// </summary>
		[Association(Name="RevitUser_ModelChangeRequest1", Storage="_RevitUser1", ThisKey="RequestingUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser1 { get { return _RevitUser1.Entity; } set { EntityLinks.Set(ref _RevitUser1, value, this, p => p.ModelChangeRequests1, p => _RequestingUserId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.PreferredTaskProcessor, linking a project to a task processor it prefers.
	/// </summary>
	[Table(Name="dbo.PreferredTaskProcessor")]
	public class PreferredTaskProcessor {
		private EntityRef<Project> _Project;
		private EntityRef<TaskProcessor> _TaskProcessor;
		private int _ProjectId;
		private int _TaskProcessorId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_TaskProcessorId", DbType="Int NOT NULL")] public int TaskProcessorId { get { return _TaskProcessorId; } set { _TaskProcessorId = value; } }

		[Association(Name="Project_PreferredTaskProcessor", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.PreferredTaskProcessors, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// The setter adds this row to TaskProcessor.PreferredTaskProcessors, and that set's
		/// callbacks, declared in TaskProcessor, point the row back here.
		/// </summary>
		[Association(Name="TaskProcessor_PreferredTaskProcessor", Storage="_TaskProcessor", ThisKey="TaskProcessorId", OtherKey="Id", IsForeignKey=true)]
		public TaskProcessor TaskProcessor { get { return _TaskProcessor.Entity; } set { EntityLinks.Set(ref _TaskProcessor, value, this, p => p.PreferredTaskProcessors, p => _TaskProcessorId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ProjectAdministratorGroup, linking a project to a user group. Both keys are NOT
	/// NULL.
	/// </summary>
	[Table(Name="dbo.ProjectAdministratorGroup")]
	public class ProjectAdministratorGroup {
		private EntityRef<Project> _Project;
		private EntityRef<UserGroup> _UserGroup;
		private int _ProjectId;
		private int _UserGroupId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_UserGroupId", DbType="Int NOT NULL")] public int UserGroupId { get { return _UserGroupId; } set { _UserGroupId = value; } }

		[Association(Name="Project_ProjectAdministratorGroup", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectAdministratorGroups, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with UserGroup.ProjectAdministratorGroups, one of the sets the UserGroup
		/// constructor wires.
		/// </summary>
		[Association(Name="UserGroup_ProjectAdministratorGroup", Storage="_UserGroup", ThisKey="UserGroupId", OtherKey="Id", IsForeignKey=true)]
		public UserGroup UserGroup { get { return _UserGroup.Entity; } set { EntityLinks.Set(ref _UserGroup, value, this, p => p.ProjectAdministratorGroups, p => _UserGroupId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ProjectTaskCoordinator. The project key is required, while the user key may be
	/// null.
	/// </summary>
	[Table(Name="dbo.ProjectTaskCoordinator")]
	public class ProjectTaskCoordinator {
		private EntityRef<Project> _Project;
		private EntityRef<RevitUser> _RevitUser;
		private int _ProjectId;
		private int? _RevitUserId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_RevitUserId", DbType="Int")] public int? RevitUserId { get { return _RevitUserId; } set { _RevitUserId = value; } }

		[Association(Name="Project_ProjectTaskCoordinator", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectTaskCoordinators, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// RevitUserId is nullable, so clearing RevitUser writes null, whereas clearing Project
		/// writes 0.
		/// </summary>
		[Association(Name="RevitUser_ProjectTaskCoordinator", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.ProjectTaskCoordinators, p => _RevitUserId = p?.Id); } }
	}

	/// <summary>
	/// A row of dbo.ProjectTaskCoordinatorGroup: the group counterpart of ProjectTaskCoordinator,
	/// with a nullable UserGroupId.
	/// </summary>
	[Table(Name="dbo.ProjectTaskCoordinatorGroup")]
	public class ProjectTaskCoordinatorGroup {
		private EntityRef<Project> _Project;
		private EntityRef<UserGroup> _UserGroup;
		private int _ProjectId;
		private int? _UserGroupId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_UserGroupId", DbType="Int")] public int? UserGroupId { get { return _UserGroupId; } set { _UserGroupId = value; } }

		[Association(Name="Project_ProjectTaskCoordinatorGroup", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectTaskCoordinatorGroups, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Clearing UserGroup sets UserGroupId to null.
		/// </summary>
		[Association(Name="UserGroup_ProjectTaskCoordinatorGroup", Storage="_UserGroup", ThisKey="UserGroupId", OtherKey="Id", IsForeignKey=true)]
		public UserGroup UserGroup { get { return _UserGroup.Entity; } set { EntityLinks.Set(ref _UserGroup, value, this, p => p.ProjectTaskCoordinatorGroups, p => _UserGroupId = p?.Id); } }
	}

	/// <summary>
	/// A row of dbo.ReadOnlyUserGroup. UserGroupId is a plain column with no association, and the
	/// UserGroup class has no set for these rows.
	/// </summary>
	[Table(Name="dbo.ReadOnlyUserGroup")]
	public class ReadOnlyUserGroup {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int UserGroupId { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		/// <summary>
		/// Only the project side is kept in step, through Project.ReadOnlyUserGroups.
		/// </summary>
		[Association(Name="Project_ReadOnlyUserGroup", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ReadOnlyUserGroups, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.UserGroupProject, linking a user group to a project. Both keys are NOT NULL.
	/// </summary>
	[Table(Name="dbo.UserGroupProject")]
	public class UserGroupProject {
		private EntityRef<Project> _Project;
		private EntityRef<UserGroup> _UserGroup;
		private int _UserGroupId;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_UserGroupId", DbType="Int NOT NULL")] public int UserGroupId { get { return _UserGroupId; } set { _UserGroupId = value; } }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		[Association(Name="Project_UserGroupProject", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.UserGroupProjects, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with UserGroup.UserGroupProjects.
		/// </summary>
		[Association(Name="UserGroup_UserGroupProject", Storage="_UserGroup", ThisKey="UserGroupId", OtherKey="Id", IsForeignKey=true)]
		public UserGroup UserGroup { get { return _UserGroup.Entity; } set { EntityLinks.Set(ref _UserGroup, value, this, p => p.UserGroupProjects, p => _UserGroupId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ProjectTag. TagId is a plain column, and the Tag class declares no association
	/// back to these rows.
	/// </summary>
	[Table(Name="dbo.ProjectTag")]
	public class ProjectTag {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int TagId { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		[Association(Name="Project_ProjectTag", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectTags, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ProjectSetting: a name and value pair for one project, with an optional
	/// category.
	/// </summary>
	[Table(Name="dbo.ProjectSetting")]
	public class ProjectSetting {
		private EntityRef<Project> _Project;
		private EntityRef<ProjectSettingCategory> _ProjectSettingCategory;
		private int _ProjectId;
		private int? _ProjectSettingCategoryId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Value { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		/// <summary>
		/// Name maps this property to the CategoryId column, so queries and SQL use different names
		/// for the same value.
		/// </summary>
		[Column(Storage="_ProjectSettingCategoryId", Name="CategoryId", DbType="Int")] public int? ProjectSettingCategoryId { get { return _ProjectSettingCategoryId; } set { _ProjectSettingCategoryId = value; } }

		[Association(Name="Project_ProjectSetting", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectSettings, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// A nullable key: clearing the category writes null.
		/// </summary>
		[Association(Name="ProjectSettingCategory_ProjectSetting", Storage="_ProjectSettingCategory", ThisKey="ProjectSettingCategoryId", OtherKey="Id", IsForeignKey=true)]
		public ProjectSettingCategory ProjectSettingCategory { get { return _ProjectSettingCategory.Entity; } set { EntityLinks.Set(ref _ProjectSettingCategory, value, this, p => p.ProjectSettings, p => _ProjectSettingCategoryId = p?.Id); } }
	}

	/// <summary>
	/// A row of dbo.ProjectOAuthToken. OauthTokenId is a plain column, and OauthToken declares no
	/// set for these rows.
	/// </summary>
	[Table(Name="dbo.ProjectOAuthToken")]
	public class ProjectOAuthToken {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int OauthTokenId { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		[Association(Name="Project_ProjectOAuthToken", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.ProjectOAuthTokens, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.AdditionalWorkingFolder: one more folder path stored for a project, as nullable
	/// text.
	/// </summary>
	[Table(Name="dbo.AdditionalWorkingFolder")]
	public class AdditionalWorkingFolder {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string WorkingFolder { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		[Association(Name="Project_AdditionalWorkingFolder", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.AdditionalWorkingFolders, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.PreferredTaskProcessorOffice. OfficeId is a plain nullable column, and the
	/// Office constructor wires sets only for Projects and TaskProcessors.
	/// </summary>
	[Table(Name="dbo.PreferredTaskProcessorOffice")]
	public class PreferredTaskProcessorOffice {
		private EntityRef<Project> _Project;
		private int _ProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int")] public int? OfficeId { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }

		[Association(Name="Project_PreferredTaskProcessorOffice", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.PreferredTaskProcessorOffices, p => _ProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.AssignedProjectPluginSetting, linking a project to a plugin setting set.
	/// </summary>
	[Table(Name="dbo.AssignedProjectPluginSetting")]
	public class AssignedProjectPluginSetting {
		private EntityRef<Project> _Project;
		private EntityRef<ProjectPluginSetting> _ProjectPluginSetting;
		private int _ProjectId;
		private int _ProjectPluginSettingId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_ProjectId", DbType="Int NOT NULL")] public int ProjectId { get { return _ProjectId; } set { _ProjectId = value; } }
		[Column(Storage="_ProjectPluginSettingId", DbType="Int NOT NULL")] public int ProjectPluginSettingId { get { return _ProjectPluginSettingId; } set { _ProjectPluginSettingId = value; } }

		[Association(Name="Project_AssignedProjectPluginSetting", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project { get { return _Project.Entity; } set { EntityLinks.Set(ref _Project, value, this, p => p.AssignedProjectPluginSettings, p => _ProjectId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with ProjectPluginSetting.AssignedProjectPluginSettings, whose callbacks
		/// are set in that class's constructor.
		/// </summary>
		[Association(Name="ProjectPluginSetting_AssignedProjectPluginSetting", Storage="_ProjectPluginSetting", ThisKey="ProjectPluginSettingId", OtherKey="Id", IsForeignKey=true)]
		public ProjectPluginSetting ProjectPluginSetting { get { return _ProjectPluginSetting.Entity; } set { EntityLinks.Set(ref _ProjectPluginSetting, value, this, p => p.AssignedProjectPluginSettings, p => _ProjectPluginSettingId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.RevitUserRole, linking a Revit user to a role. Both keys are NOT NULL.
	/// </summary>
	[Table(Name="dbo.RevitUserRole")]
	public class RevitUserRole {
		private EntityRef<RevitUser> _RevitUser;
		private EntityRef<UserRole> _UserRole;
		private int _RevitUserId;
		private int _UserRoleId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_RevitUserId", DbType="Int NOT NULL")] public int RevitUserId { get { return _RevitUserId; } set { _RevitUserId = value; } }
		[Column(Storage="_UserRoleId", DbType="Int NOT NULL")] public int UserRoleId { get { return _UserRoleId; } set { _UserRoleId = value; } }

		[Association(Name="RevitUser_RevitUserRole", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.RevitUserRoles, p => _RevitUserId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with UserRole.RevitUserRoles.
		/// </summary>
		[Association(Name="UserRole_RevitUserRole", Storage="_UserRole", ThisKey="UserRoleId", OtherKey="Id", IsForeignKey=true)]
		public UserRole UserRole { get { return _UserRole.Entity; } set { EntityLinks.Set(ref _UserRole, value, this, p => p.RevitUserRoles, p => _UserRoleId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.UserGroupRevitUser: membership of one Revit user in one user group.
	/// </summary>
	[Table(Name="dbo.UserGroupRevitUser")]
	public class UserGroupRevitUser {
		private EntityRef<RevitUser> _RevitUser;
		private EntityRef<UserGroup> _UserGroup;
		private int _RevitUserId;
		private int _UserGroupId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(Storage="_RevitUserId", DbType="Int NOT NULL")] public int RevitUserId { get { return _RevitUserId; } set { _RevitUserId = value; } }
		[Column(Storage="_UserGroupId", DbType="Int NOT NULL")] public int UserGroupId { get { return _UserGroupId; } set { _UserGroupId = value; } }

		[Association(Name="RevitUser_UserGroupRevitUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.UserGroupRevitUsers, p => _RevitUserId = p?.Id ?? default(int)); } }

		/// <summary>
		/// Kept in step with UserGroup.UserGroupRevitUsers.
		/// </summary>
		[Association(Name="UserGroup_UserGroupRevitUser", Storage="_UserGroup", ThisKey="UserGroupId", OtherKey="Id", IsForeignKey=true)]
		public UserGroup UserGroup { get { return _UserGroup.Entity; } set { EntityLinks.Set(ref _UserGroup, value, this, p => p.UserGroupRevitUsers, p => _UserGroupId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ExternalAccessKey, holding a resource name for one Revit user.
	/// </summary>
	[Table(Name="dbo.ExternalAccessKey")]
	public class ExternalAccessKey {
		private EntityRef<RevitUser> _RevitUser;
		private int _RevitUserId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ResourceName { get; set; }
		[Column(Storage="_RevitUserId", DbType="Int NOT NULL")] public int RevitUserId { get { return _RevitUserId; } set { _RevitUserId = value; } }

		[Association(Name="RevitUser_ExternalAccessKey", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser { get { return _RevitUser.Entity; } set { EntityLinks.Set(ref _RevitUser, value, this, p => p.ExternalAccessKeys, p => _RevitUserId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.SkyscraperProjectOAuthToken. OauthTokenId is plain, while the project side is
	/// an association kept in step with the parent's SkyscraperProjectOAuthTokens set.
	/// </summary>
	[Table(Name="dbo.SkyscraperProjectOAuthToken")]
	public class SkyscraperProjectOAuthToken {
		private EntityRef<SkyscraperProject> _SkyscraperProject;
		private int _SkyscraperProjectId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int OauthTokenId { get; set; }
		[Column(Storage="_SkyscraperProjectId", DbType="Int NOT NULL")] public int SkyscraperProjectId { get { return _SkyscraperProjectId; } set { _SkyscraperProjectId = value; } }

		[Association(Name="SkyscraperProject_SkyscraperProjectOAuthToken", Storage="_SkyscraperProject", ThisKey="SkyscraperProjectId", OtherKey="Id", IsForeignKey=true)]
		public SkyscraperProject SkyscraperProject { get { return _SkyscraperProject.Entity; } set { EntityLinks.Set(ref _SkyscraperProject, value, this, p => p.SkyscraperProjectOAuthTokens, p => _SkyscraperProjectId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.TaskParameters: one name and value pair of a task, both nullable text.
	/// </summary>
	[Table(Name="dbo.TaskParameters")]
	public class TaskParameter {
		private EntityRef<Task> _Task;
		private int _TaskId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Value { get; set; }
		[Column(Storage="_TaskId", DbType="Int NOT NULL")] public int TaskId { get { return _TaskId; } set { _TaskId = value; } }

		/// <summary>
		/// Setting Task moves this row between the tasks' TaskParameters sets and copies the task's
		/// Id. A null task writes 0.
		/// </summary>
		[Association(Name="Task_TaskParameter", Storage="_Task", ThisKey="TaskId", OtherKey="Id", IsForeignKey=true)]
		public Task Task { get { return _Task.Entity; } set { EntityLinks.Set(ref _Task, value, this, p => p.TaskParameters, p => _TaskId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.TaskLog: one timestamped entry of a task.
	/// </summary>
	[Table(Name="dbo.TaskLog")]
	public class TaskLog {
		private EntityRef<Task> _Task;
		private int _TaskId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		/// <summary>
		/// NOT NULL, so Created must be set before insert.
		/// </summary>
		[Column(DbType="DateTime NOT NULL")] public DateTime Created { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string LogEntry { get; set; }
		[Column(Storage="_TaskId", DbType="Int NOT NULL")] public int TaskId { get { return _TaskId; } set { _TaskId = value; } }

		/// <summary>
		/// Kept in step with Task.TaskLogs, in the same way as TaskParameter.
		/// </summary>
		[Association(Name="Task_TaskLog", Storage="_Task", ThisKey="TaskId", OtherKey="Id", IsForeignKey=true)]
		public Task Task { get { return _Task.Entity; } set { EntityLinks.Set(ref _Task, value, this, p => p.TaskLogs, p => _TaskId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ActivityItem. Project, file and user are plain nullable ids with no
	/// associations. Only DateStamp is required.
	/// </summary>
	[Table(Name="dbo.ActivityItem")]
	public class ActivityItem {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int")] public int? ProjectId { get; set; }
		[Column(DbType="Int")] public int? FileId { get; set; }
		[Column(DbType="Int")] public int? UserId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Type { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Message { get; set; }
		[Column(DbType="DateTime NOT NULL")] public DateTime DateStamp { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ActivityURL { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ThumbnailURL { get; set; }
	}

	/// <summary>
	/// A row of dbo.DiagnosticChart: a name with chart and y-axis titles.
	/// </summary>
	[Table(Name="dbo.DiagnosticChart")]
	public class DiagnosticChart {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Title { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string yTitle { get; set; }
	}

	/// <summary>
	/// A row of dbo.Log. It stores ids and names side by side with no associations, so the names
	/// are copies, not lookups.
	/// </summary>
	[Table(Name="dbo.Log")]
	public class Log {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int")] public int? ProjectId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ProjectName { get; set; }
		[Column(DbType="Int")] public int? RevitUserId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Username { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Action { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Target { get; set; }
		[Column(DbType="DateTime NOT NULL")] public DateTime DateLogged { get; set; }
	}

	/// <summary>
	/// Only the key is mapped, so queries through this class read and write Id alone.
	/// </summary>
	[Table(Name="dbo.ModelExport")]
	public class ModelExport {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
	}

	/// <summary>
	/// A row of dbo.ModelMetricAlert. Apart from Active and Amount, every column is free text.
	/// </summary>
	[Table(Name="dbo.ModelMetricAlert")]
	public class ModelMetricAlert {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool Active { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Model { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Project { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Operation { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ChangeType { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Direction { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Since { get; set; }
		[Column(DbType="Float NOT NULL")] public double Amount { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Notify { get; set; }
	}

	/// <summary>
	/// A row of dbo.ModelModelTag. ModelId is a plain column, while ModelTagId is an association
	/// kept in step with ModelTag.ModelModelTags.
	/// </summary>
	[Table(Name="dbo.ModelModelTag")]
	public class ModelModelTag {
		private EntityRef<ModelTag> _ModelTag;
		private int _ModelTagId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int ModelId { get; set; }
		[Column(Storage="_ModelTagId", DbType="Int NOT NULL")] public int ModelTagId { get { return _ModelTagId; } set { _ModelTagId = value; } }

		[Association(Name="ModelTag_ModelModelTag", Storage="_ModelTag", ThisKey="ModelTagId", OtherKey="Id", IsForeignKey=true)]
		public ModelTag ModelTag { get { return _ModelTag.Entity; } set { EntityLinks.Set(ref _ModelTag, value, this, p => p.ModelModelTags, p => _ModelTagId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ModelTag and the parent of ModelModelTag rows through ModelTagId.
	/// </summary>
	[Table(Name="dbo.ModelTag")]
	public class ModelTag {
		private EntitySet<ModelModelTag> _ModelModelTags;
		public ModelTag() {
			_ModelModelTags = new EntitySet<ModelModelTag>(e => e.ModelTag = this, e => e.ModelTag = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string InternalName { get; set; }

		[Association(Name="ModelTag_ModelModelTag", Storage="_ModelModelTags", ThisKey="Id", OtherKey="ModelTagId")]
		public EntitySet<ModelModelTag> ModelModelTags { get { return _ModelModelTags; } set { _ModelModelTags.Assign(value); } }
	}

	/// <summary>
	/// A row of dbo.OauthToken. OauthIdentifierId is a plain NOT NULL column with no association.
	/// Expires is nullable, and the two NOT NULL bits read as false unless set.
	/// </summary>
	[Table(Name="dbo.OauthToken")]
	public class OauthToken {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int OauthIdentifierId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Alias { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string AuthenticatedBy { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string TokenType { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string AuthToken { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string RefreshToken { get; set; }
		[Column(DbType="DateTime")] public DateTime? Expires { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool IsPrimary { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool InvalidToken { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string AutodeskOxygenId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string KeyId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string PrivateKey { get; set; }
	}

	/// <summary>
	/// A row of dbo.ProjectPlugin with only Id and Name mapped.
	/// </summary>
	[Table(Name="dbo.ProjectPlugin")]
	public class ProjectPlugin {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
	}

	/// <summary>
	/// A row of dbo.ProjectPluginSetting. Only the key is mapped, and the rest is reached through
	/// its two child sets.
	/// </summary>
	[Table(Name="dbo.ProjectPluginSetting")]
	public class ProjectPluginSetting {
		private EntitySet<ProjectPluginSettingValue> _ProjectPluginSettingValues;
		private EntitySet<AssignedProjectPluginSetting> _AssignedProjectPluginSettings;
		public ProjectPluginSetting() {
			// Adding a value or assignment row points its ProjectPluginSetting here and copies
			// this Id into its ProjectPluginSettingId.
			_ProjectPluginSettingValues = new EntitySet<ProjectPluginSettingValue>(e => e.ProjectPluginSetting = this, e => e.ProjectPluginSetting = null);
			_AssignedProjectPluginSettings = new EntitySet<AssignedProjectPluginSetting>(e => e.ProjectPluginSetting = this, e => e.ProjectPluginSetting = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }

		[Association(Name="ProjectPluginSetting_ProjectPluginSettingValue", Storage="_ProjectPluginSettingValues", ThisKey="Id", OtherKey="ProjectPluginSettingId")]
		public EntitySet<ProjectPluginSettingValue> ProjectPluginSettingValues { get { return _ProjectPluginSettingValues; } set { _ProjectPluginSettingValues.Assign(value); } }

		[Association(Name="ProjectPluginSetting_AssignedProjectPluginSetting", Storage="_AssignedProjectPluginSettings", ThisKey="Id", OtherKey="ProjectPluginSettingId")]
		public EntitySet<AssignedProjectPluginSetting> AssignedProjectPluginSettings { get { return _AssignedProjectPluginSettings; } set { _AssignedProjectPluginSettings.Assign(value); } }
	}

	/// <summary>
	/// A row of dbo.ProjectPluginSettingValue: one name and value pair of a plugin setting.
	/// </summary>
	[Table(Name="dbo.ProjectPluginSettingValue")]
	public class ProjectPluginSettingValue {
		private EntityRef<ProjectPluginSetting> _ProjectPluginSetting;
		private int _ProjectPluginSettingId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Value { get; set; }
		[Column(Storage="_ProjectPluginSettingId", DbType="Int NOT NULL")] public int ProjectPluginSettingId { get { return _ProjectPluginSettingId; } set { _ProjectPluginSettingId = value; } }

		[Association(Name="ProjectPluginSetting_ProjectPluginSettingValue", Storage="_ProjectPluginSetting", ThisKey="ProjectPluginSettingId", OtherKey="Id", IsForeignKey=true)]
		public ProjectPluginSetting ProjectPluginSetting { get { return _ProjectPluginSetting.Entity; } set { EntityLinks.Set(ref _ProjectPluginSetting, value, this, p => p.ProjectPluginSettingValues, p => _ProjectPluginSettingId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ProjectSettingCategory and the parent of ProjectSetting rows through their
	/// CategoryId column.
	/// </summary>
	[Table(Name="dbo.ProjectSettingCategory")]
	public class ProjectSettingCategory {
		private EntitySet<ProjectSetting> _ProjectSettings;
		public ProjectSettingCategory() {
			_ProjectSettings = new EntitySet<ProjectSetting>(e => e.ProjectSettingCategory = this, e => e.ProjectSettingCategory = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }

		[Association(Name="ProjectSettingCategory_ProjectSetting", Storage="_ProjectSettings", ThisKey="Id", OtherKey="ProjectSettingCategoryId")]
		public EntitySet<ProjectSetting> ProjectSettings { get { return _ProjectSettings; } set { _ProjectSettings.Assign(value); } }
	}

	/// <summary>
	/// Only the key is mapped; no other column of the table is read through this class.
	/// </summary>
	[Table(Name="dbo.SecurityRule")]
	public class SecurityRule {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
	}

	/// <summary>
	/// A row of dbo.ServerDiagnostic: one named value within a server health package.
	/// </summary>
	[Table(Name="dbo.ServerDiagnostic")]
	public class ServerDiagnostic {
		private EntityRef<ServerHealthPackage> _ServerHealthPackage;
		private int _ServerHealthPackageId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		/// <summary>
		/// NOT NULL float mapped to double, so a diagnostic always has a value, 0 when never set.
		/// </summary>
		[Column(DbType="Float NOT NULL")] public double Value { get; set; }
		[Column(Storage="_ServerHealthPackageId", DbType="Int NOT NULL")] public int ServerHealthPackageId { get { return _ServerHealthPackageId; } set { _ServerHealthPackageId = value; } }

		[Association(Name="ServerHealthPackage_ServerDiagnostic", Storage="_ServerHealthPackage", ThisKey="ServerHealthPackageId", OtherKey="Id", IsForeignKey=true)]
		public ServerHealthPackage ServerHealthPackage { get { return _ServerHealthPackage.Entity; } set { EntityLinks.Set(ref _ServerHealthPackage, value, this, p => p.ServerDiagnostics, p => _ServerHealthPackageId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.ServerMetricAlert. The local server, metric, change type and notify columns are
	/// text, while Amount, Missing and MaxMissing are required floats.
	/// </summary>
	[Table(Name="dbo.ServerMetricAlert")]
	public class ServerMetricAlert {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool Active { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string LocalServer { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Metric { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ChangeType { get; set; }
		[Column(DbType="Float NOT NULL")] public double Amount { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Notify { get; set; }
		[Column(DbType="Float NOT NULL")] public double Missing { get; set; }
		[Column(DbType="Float NOT NULL")] public double MaxMissing { get; set; }
	}

	/// <summary>
	/// A row of dbo.Tag. TagCategoryId is a plain column, and TagCategory has no set of tags.
	/// </summary>
	[Table(Name="dbo.Tag")]
	public class Tag {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int TagCategoryId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Value { get; set; }
	}

	[Table(Name="dbo.TagCategory")]
	public class TagCategory {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
	}

	/// <summary>
	/// A row of dbo.TaskScheduleParameter: one name and value pair of a task schedule, kept in step
	/// with the schedule's TaskScheduleParameters set.
	/// </summary>
	[Table(Name="dbo.TaskScheduleParameter")]
	public class TaskScheduleParameter {
		private EntityRef<TaskSchedule> _TaskSchedule;
		private int _TaskScheduleId;

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Value { get; set; }
		[Column(Storage="_TaskScheduleId", DbType="Int NOT NULL")] public int TaskScheduleId { get { return _TaskScheduleId; } set { _TaskScheduleId = value; } }

		[Association(Name="TaskSchedule_TaskScheduleParameter", Storage="_TaskSchedule", ThisKey="TaskScheduleId", OtherKey="Id", IsForeignKey=true)]
		public TaskSchedule TaskSchedule { get { return _TaskSchedule.Entity; } set { EntityLinks.Set(ref _TaskSchedule, value, this, p => p.TaskScheduleParameters, p => _TaskScheduleId = p?.Id ?? default(int)); } }
	}

	/// <summary>
	/// A row of dbo.TaskSequence, relating a ParentId to a ChildId at a SequenceNo. All three are
	/// plain NOT NULL ints with no associations.
	/// </summary>
	[Table(Name="dbo.TaskSequence")]
	public class TaskSequence {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int ParentId { get; set; }
		[Column(DbType="Int NOT NULL")] public int SequenceNo { get; set; }
		[Column(DbType="Int NOT NULL")] public int ChildId { get; set; }
	}

	/// <summary>
	/// A row of dbo.TaskServerMetricAlert: the same columns as ServerMetricAlert, with TaskServer
	/// in place of LocalServer.
	/// </summary>
	[Table(Name="dbo.TaskServerMetricAlert")]
	public class TaskServerMetricAlert {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool Active { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string TaskServer { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Metric { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ChangeType { get; set; }
		[Column(DbType="Float NOT NULL")] public double Amount { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Notify { get; set; }
		[Column(DbType="Float NOT NULL")] public double Missing { get; set; }
		[Column(DbType="Float NOT NULL")] public double MaxMissing { get; set; }
	}

	/// <summary>
	/// A row of dbo.TaskTimeSummary: a total task time per project id, with no association.
	/// </summary>
	[Table(Name="dbo.TaskTimeSummary")]
	public class TaskTimeSummary {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="Int NOT NULL")] public int ProjectId { get; set; }
		[Column(DbType="Int NOT NULL")] public int TotalTaskTime { get; set; }
	}

	/// <summary>
	/// A row of dbo.UntrackedServerModel: only a path, as nullable text.
	/// </summary>
	[Table(Name="dbo.UntrackedServerModel")]
	public class UntrackedServerModel {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string FullPath { get; set; }
	}

	/// <summary>
	/// A row of dbo.UserGroup and the parent of four link tables. ReadOnlyUserGroup is not among
	/// them, because its UserGroupId is unmapped as an association.
	/// </summary>
	[Table(Name="dbo.UserGroup")]
	public class UserGroup {
		private EntitySet<ProjectAdministratorGroup> _ProjectAdministratorGroups;
		private EntitySet<ProjectTaskCoordinatorGroup> _ProjectTaskCoordinatorGroups;
		private EntitySet<UserGroupRevitUser> _UserGroupRevitUsers;
		private EntitySet<UserGroupProject> _UserGroupProjects;
		public UserGroup() {
			// Each set's callbacks point added rows at this group and clear the reference on rows
			// that are removed.
			_ProjectAdministratorGroups = new EntitySet<ProjectAdministratorGroup>(e => e.UserGroup = this, e => e.UserGroup = null);
			_ProjectTaskCoordinatorGroups = new EntitySet<ProjectTaskCoordinatorGroup>(e => e.UserGroup = this, e => e.UserGroup = null);
			_UserGroupRevitUsers = new EntitySet<UserGroupRevitUser>(e => e.UserGroup = this, e => e.UserGroup = null);
			_UserGroupProjects = new EntitySet<UserGroupProject>(e => e.UserGroup = this, e => e.UserGroup = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }

		[Association(Name="UserGroup_ProjectAdministratorGroup", Storage="_ProjectAdministratorGroups", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<ProjectAdministratorGroup> ProjectAdministratorGroups { get { return _ProjectAdministratorGroups; } set { _ProjectAdministratorGroups.Assign(value); } }

		[Association(Name="UserGroup_ProjectTaskCoordinatorGroup", Storage="_ProjectTaskCoordinatorGroups", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups { get { return _ProjectTaskCoordinatorGroups; } set { _ProjectTaskCoordinatorGroups.Assign(value); } }

		[Association(Name="UserGroup_UserGroupRevitUser", Storage="_UserGroupRevitUsers", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<UserGroupRevitUser> UserGroupRevitUsers { get { return _UserGroupRevitUsers; } set { _UserGroupRevitUsers.Assign(value); } }

		[Association(Name="UserGroup_UserGroupProject", Storage="_UserGroupProjects", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<UserGroupProject> UserGroupProjects { get { return _UserGroupProjects; } set { _UserGroupProjects.Assign(value); } }
	}

	/// <summary>
	/// A row of dbo.UserRole and the parent of RevitUserRole rows through UserRoleId.
	/// </summary>
	[Table(Name="dbo.UserRole")]
	public class UserRole {
		private EntitySet<RevitUserRole> _RevitUserRoles;
		public UserRole() {
			_RevitUserRoles = new EntitySet<RevitUserRole>(e => e.UserRole = this, e => e.UserRole = null);
		}

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Type { get; set; }

		[Association(Name="UserRole_RevitUserRole", Storage="_RevitUserRoles", ThisKey="Id", OtherKey="UserRoleId")]
		public EntitySet<RevitUserRole> RevitUserRoles { get { return _RevitUserRoles; } set { _RevitUserRoles.Assign(value); } }
	}

	/// <summary>
	/// A row of dbo.RemoteProject. Office and ProjectType are text here, not keys into other
	/// tables, and DateCreated may be null.
	/// </summary>
	[Table(Name="dbo.RemoteProject")]
	public class RemoteProject {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ExternalId { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Name { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Number { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string Office { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string ProjectType { get; set; }
		[Column(DbType="NVarChar(MAX)")] public string CentralServerName { get; set; }
		[Column(DbType="DateTime")] public DateTime? DateCreated { get; set; }
		/// <summary>
		/// Two NOT NULL bits, read as false unless set before insert.
		/// </summary>
		[Column(DbType="Bit NOT NULL")] public bool Active { get; set; }
		[Column(DbType="Bit NOT NULL")] public bool UseSecureRequests { get; set; }
	}

	/// <summary>
	/// A row of the dbo.LoadProjectAdministrators procedure; nothing in the service reads its columns.
	/// </summary>
	public class LoadProjectAdministratorsResult {

	}

	/// <summary>
	/// Only the key is mapped, so queries through this class read and write Id alone.
	/// </summary>
	[Table(Name="dbo.Bim360ProjectType")]
	public class Bim360ProjectType {

		[Column(AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)] public int Id { get; set; }
	}

}
