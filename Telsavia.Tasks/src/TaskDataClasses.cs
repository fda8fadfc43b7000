/*
 * Maps database tables to LINQ to SQL entity classes and wraps them in a DataContext. The context
 * exposes one Table<T> per mapped type, calls the dbo.LoadProjectAdministrators stored procedure,
 * and can check pending string and binary values against their column sizes before they are sent.
 * The three entity classes shown map columns and associations through attributes that the
 * context's AttributeMappingSource reads. Each raises PropertyChanging before and PropertyChanged
 * after a field changes. Foreign-key ids and their association references are kept in step:
 * setting a reference writes the id and updates the parent's collection, while setting the id
 * directly is refused once the reference is loaded or assigned.
 */
namespace Telsavia.Tasks {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using Telsavia.Tasks;
    
	/// <summary>
	/// Queries made through the table properties are translated to SQL and run when enumerated.
	/// Inserts and edits on tracked entities wait in the change set until SubmitChanges sends them,
	/// and CheckChanges reads that same change set.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="SelvaTia")]
	public class TaskDataClassesDataContext : System.Data.Linq.DataContext {
		/// <summary>
		/// Static, so every context built by the first two constructors shares one attribute-based
		/// mapping.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		/// <summary>
		/// Accepts whatever string DataContext accepts, such as a connection string, and uses the
		/// shared attribute mapping.
		/// </summary>
		public TaskDataClassesDataContext(string connection) : 
				base(connection, mappingSource) {
		}
		
		/// <summary>
		/// Runs over a connection object the caller supplies instead of one built from a string,
		/// still with the shared attribute mapping.
		/// </summary>
		public TaskDataClassesDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource) {
		}
		
		/// <summary>
		/// The mappingSource parameter shadows the static field, so the caller's mapping source is
		/// the one passed to the base context, not the attribute mapping.
		/// </summary>
		public TaskDataClassesDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
		}
		
		/// <summary>
		/// As above, but over a caller-supplied connection and a caller-supplied mapping source.
		/// </summary>
		public TaskDataClassesDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource) {
		}

		/// <summary>
		/// Each table property returns the context's Table&lt;T&gt; for that entity type. Nothing
		/// runs until a query over it is enumerated, and entities queued on it with InsertOnSubmit
		/// are written at the next SubmitChanges.
		/// </summary>
		public System.Data.Linq.Table<ProjectAdministrator> ProjectAdministrators {
			get {
				return this.GetTable<ProjectAdministrator>();
			}
		}
		
		public System.Data.Linq.Table<ProjectRevitFile> ProjectRevitFiles {
			get {
				return this.GetTable<ProjectRevitFile>();
			}
		}
		
		public System.Data.Linq.Table<ProjectRevitUser> ProjectRevitUsers {
			get {
				return this.GetTable<ProjectRevitUser>();
			}
		}
		
		public System.Data.Linq.Table<ReadOnlyUser> ReadOnlyUsers {
			get {
				return this.GetTable<ReadOnlyUser>();
			}
		}
		
		public System.Data.Linq.Table<RevitUserRole> RevitUserRoles {
			get {
				return this.GetTable<RevitUserRole>();
			}
		}
		
		public System.Data.Linq.Table<ServerDiagnostic> ServerDiagnostics {
			get {
				return this.GetTable<ServerDiagnostic>();
			}
		}
		
		public System.Data.Linq.Table<ServerHealthPackage> ServerHealthPackages {
			get {
				return this.GetTable<ServerHealthPackage>();
			}
		}
		
		public System.Data.Linq.Table<SystemSetting> SystemSettings {
			get {
				return this.GetTable<SystemSetting>();
			}
		}
		
		public System.Data.Linq.Table<TaskParameter> TaskParameters {
			get {
				return this.GetTable<TaskParameter>();
			}
		}
		
		public System.Data.Linq.Table<TaskScheduleParameter> TaskScheduleParameters {
			get {
				return this.GetTable<TaskScheduleParameter>();
			}
		}
		
		public System.Data.Linq.Table<UserRole> UserRoles {
			get {
				return this.GetTable<UserRole>();
			}
		}
		
		public System.Data.Linq.Table<FileFilter> FileFilters {
			get {
				return this.GetTable<FileFilter>();
			}
		}
		
		public System.Data.Linq.Table<LocalServer> LocalServers {
			get {
				return this.GetTable<LocalServer>();
			}
		}
		
		public System.Data.Linq.Table<DiagnosticChart> DiagnosticCharts {
			get {
				return this.GetTable<DiagnosticChart>();
			}
		}
		
		public System.Data.Linq.Table<Log> Logs {
			get {
				return this.GetTable<Log>();
			}
		}
		
		public System.Data.Linq.Table<LocalServerFile> LocalServerFiles {
			get {
				return this.GetTable<LocalServerFile>();
			}
		}
		
		public System.Data.Linq.Table<ModelChangeRequest> ModelChangeRequests {
			get {
				return this.GetTable<ModelChangeRequest>();
			}
		}
		
		public System.Data.Linq.Table<TaskLog> TaskLogs {
			get {
				return this.GetTable<TaskLog>();
			}
		}
		
		public System.Data.Linq.Table<ActivityItem> ActivityItems {
			get {
				return this.GetTable<ActivityItem>();
			}
		}
		
		public System.Data.Linq.Table<PreferredTaskProcessor> PreferredTaskProcessors {
			get {
				return this.GetTable<PreferredTaskProcessor>();
			}
		}
		
		public System.Data.Linq.Table<ProjectAdministratorGroup> ProjectAdministratorGroups {
			get {
				return this.GetTable<ProjectAdministratorGroup>();
			}
		}
		
		public System.Data.Linq.Table<UserGroup> UserGroups {
			get {
				return this.GetTable<UserGroup>();
			}
		}
		
		public System.Data.Linq.Table<UserGroupRevitUser> UserGroupRevitUsers {
			get {
				return this.GetTable<UserGroupRevitUser>();
			}
		}
		
		public System.Data.Linq.Table<ProjectTaskCoordinator> ProjectTaskCoordinators {
			get {
				return this.GetTable<ProjectTaskCoordinator>();
			}
		}
		
		public System.Data.Linq.Table<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups {
			get {
				return this.GetTable<ProjectTaskCoordinatorGroup>();
			}
		}
		
		public System.Data.Linq.Table<RevitUser> RevitUsers {
			get {
				return this.GetTable<RevitUser>();
			}
		}
		
		public System.Data.Linq.Table<ServerProcess> ServerProcesses {
			get {
				return this.GetTable<ServerProcess>();
			}
		}
		
		public System.Data.Linq.Table<SettingCategory> SettingCategories {
			get {
				return this.GetTable<SettingCategory>();
			}
		}
		
		public System.Data.Linq.Table<RevitPerformance> RevitPerformances {
			get {
				return this.GetTable<RevitPerformance>();
			}
		}
		
		public System.Data.Linq.Table<TaskSequence> TaskSequences {
			get {
				return this.GetTable<TaskSequence>();
			}
		}
		
		public System.Data.Linq.Table<ReadOnlyUserGroup> ReadOnlyUserGroups {
			get {
				return this.GetTable<ReadOnlyUserGroup>();
			}
		}
		
		public System.Data.Linq.Table<UserGroupProject> UserGroupProjects {
			get {
				return this.GetTable<UserGroupProject>();
			}
		}
		
		public System.Data.Linq.Table<ServerMetricAlert> ServerMetricAlerts {
			get {
				return this.GetTable<ServerMetricAlert>();
			}
		}
		
		public System.Data.Linq.Table<ModelMetricAlert> ModelMetricAlerts {
			get {
				return this.GetTable<ModelMetricAlert>();
			}
		}
		
		public System.Data.Linq.Table<TaskServerMetricAlert> TaskServerMetricAlerts {
			get {
				return this.GetTable<TaskServerMetricAlert>();
			}
		}
		
		public System.Data.Linq.Table<ProjectTag> ProjectTags {
			get {
				return this.GetTable<ProjectTag>();
			}
		}
		
		public System.Data.Linq.Table<Tag> Tags {
			get {
				return this.GetTable<Tag>();
			}
		}
		
		public System.Data.Linq.Table<TagCategory> TagCategories {
			get {
				return this.GetTable<TagCategory>();
			}
		}
		
		public System.Data.Linq.Table<ProjectSetting> ProjectSettings {
			get {
				return this.GetTable<ProjectSetting>();
			}
		}
		
		public System.Data.Linq.Table<ProjectSettingCategory> ProjectSettingCategories {
			get {
				return this.GetTable<ProjectSettingCategory>();
			}
		}
		
		public System.Data.Linq.Table<TaskTimeSummary> TaskTimeSummaries {
			get {
				return this.GetTable<TaskTimeSummary>();
			}
		}
		
		public System.Data.Linq.Table<OauthIdentifier> OauthIdentifiers {
			get {
				return this.GetTable<OauthIdentifier>();
			}
		}
		
		public System.Data.Linq.Table<ProjectOAuthToken> ProjectOAuthTokens {
			get {
				return this.GetTable<ProjectOAuthToken>();
			}
		}
		
		public System.Data.Linq.Table<SkyscraperProjectOAuthToken> SkyscraperProjectOAuthTokens {
			get {
				return this.GetTable<SkyscraperProjectOAuthToken>();
			}
		}
		
		public System.Data.Linq.Table<ExternalRevitModel> ExternalRevitModels {
			get {
				return this.GetTable<ExternalRevitModel>();
			}
		}
		
		public System.Data.Linq.Table<UntrackedServerModel> UntrackedServerModels {
			get {
				return this.GetTable<UntrackedServerModel>();
			}
		}
		
		public System.Data.Linq.Table<FirmMetricGuidance> FirmMetricGuidances {
			get {
				return this.GetTable<FirmMetricGuidance>();
			}
		}
		
		public System.Data.Linq.Table<AdditionalWorkingFolder> AdditionalWorkingFolders {
			get {
				return this.GetTable<AdditionalWorkingFolder>();
			}
		}
		
		public System.Data.Linq.Table<RemoteProject> RemoteProjects {
			get {
				return this.GetTable<RemoteProject>();
			}
		}
		
		public System.Data.Linq.Table<Office> Offices {
			get {
				return this.GetTable<Office>();
			}
		}
		
		public System.Data.Linq.Table<TaskProcessor> TaskProcessors {
			get {
				return this.GetTable<TaskProcessor>();
			}
		}
		
		public System.Data.Linq.Table<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices {
			get {
				return this.GetTable<PreferredTaskProcessorOffice>();
			}
		}
		
		public System.Data.Linq.Table<ModelTag> ModelTags {
			get {
				return this.GetTable<ModelTag>();
			}
		}
		
		public System.Data.Linq.Table<ModelModelTag> ModelModelTags {
			get {
				return this.GetTable<ModelModelTag>();
			}
		}
		
		public System.Data.Linq.Table<AssignedProjectPluginSetting> AssignedProjectPluginSettings {
			get {
				return this.GetTable<AssignedProjectPluginSetting>();
			}
		}
		
		public System.Data.Linq.Table<ProjectPluginSetting> ProjectPluginSettings {
			get {
				return this.GetTable<ProjectPluginSetting>();
			}
		}
		
		public System.Data.Linq.Table<ProjectPluginSettingValue> ProjectPluginSettingValues {
			get {
				return this.GetTable<ProjectPluginSettingValue>();
			}
		}
		
		public System.Data.Linq.Table<ExternalAccessKey> ExternalAccessKeys {
			get {
				return this.GetTable<ExternalAccessKey>();
			}
		}
		
		public System.Data.Linq.Table<SecurityRule> SecurityRules {
			get {
				return this.GetTable<SecurityRule>();
			}
		}
		
		public System.Data.Linq.Table<Project> Projects {
			get {
				return this.GetTable<Project>();
			}
		}
		
		public System.Data.Linq.Table<ProjectPlugin> ProjectPlugins {
			get {
				return this.GetTable<ProjectPlugin>();
			}
		}
		
		public System.Data.Linq.Table<TaskPlugin> TaskPlugins {
			get {
				return this.GetTable<TaskPlugin>();
			}
		}
		
		public System.Data.Linq.Table<TaskActionParameter> TaskActionParameters {
			get {
				return this.GetTable<TaskActionParameter>();
			}
		}
		
		public System.Data.Linq.Table<SkyscraperProject> SkyscraperProjects {
			get {
				return this.GetTable<SkyscraperProject>();
			}
		}
		
		public System.Data.Linq.Table<CommonTaskTarget> CommonTaskTargets {
			get {
				return this.GetTable<CommonTaskTarget>();
			}
		}
		
		public System.Data.Linq.Table<Task> Tasks {
			get {
				return this.GetTable<Task>();
			}
		}
		
		public System.Data.Linq.Table<SkyscraperProjectModel> SkyscraperProjectModels {
			get {
				return this.GetTable<SkyscraperProjectModel>();
			}
		}
		
		public System.Data.Linq.Table<TaskSchedule> TaskSchedules {
			get {
				return this.GetTable<TaskSchedule>();
			}
		}
		
		public System.Data.Linq.Table<OauthToken> OauthTokens {
			get {
				return this.GetTable<OauthToken>();
			}
		}
		
		public System.Data.Linq.Table<RevitServerModel> RevitServerModels {
			get {
				return this.GetTable<RevitServerModel>();
			}
		}

		public System.Data.Linq.Table<ModelExport> ModelExports
		{
			get
			{
				return this.GetTable<ModelExport>();
			}
		}
		
		public System.Data.Linq.Table<Bim360ProjectType> Bim360ProjectTypes {
			get {
				return this.GetTable<Bim360ProjectType>();
			}
		}
		
		/// <summary>
		/// The Function and Parameter attributes name the stored procedure and its parameters.
		/// GetCurrentMethod hands this method's metadata to ExecuteMethodCall, which reads those
		/// attributes and passes projectId and userType in declaration order. A null projectId is
		/// sent as a database NULL. The returned ISingleResult maps rows to
		/// LoadProjectAdministratorsResult and can be enumerated only once.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.LoadProjectAdministrators")]
		public ISingleResult<LoadProjectAdministratorsResult> LoadProjectAdministrators([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ProjectId", DbType="Int")] System.Nullable<int> projectId, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="UserType", DbType="NVarChar(25)")] string userType) {
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), projectId, userType);
			return ((ISingleResult<LoadProjectAdministratorsResult>)(result.ReturnValue));
		}
		/// <summary>
		/// Throws InvalidOperationException if any pending insert or update holds a string or
		/// Binary value longer than its column's declared size. Every violation goes into one
		/// message. It reads the unsubmitted change set, so it must run before SubmitChanges to
		/// find anything. Deletes are not checked.
		/// </summary>
		public void CheckChanges() {
			var cs = this.GetChangeSet();
			// Matched by exact declared type, so a data member of any other type, such as byte[]
			// or char[], is not length-checked.
			var typesToCheck = new Type[] { typeof(string), typeof(Binary) };
			// Union gives each pending entity once, even if it is listed in both inserts and
			// updates. The join pairs each entity with the mapped table whose row type equals its
			// runtime type exactly, so an entity whose type is not a table's row type drops out.
			// Only the string and Binary members of that row type are kept.
			var query = from i in cs.Inserts.Union(cs.Updates) join m in Mapping.GetTables() on i.GetType() equals m.RowType.Type select new { Entity = i, Members = m.RowType.DataMembers.Where(dm => typesToCheck.Contains(dm.Type)).ToList() };
			string errorString = string.Empty;
			// Entities with no string or Binary members are skipped. ToList runs the query once
			// before the loops start.
			foreach(var q in query.Where(m => m.Members.Any()).ToList()) {
				foreach(var dataMember in q.Members) {
					// The size comes from the mapping's DbType text. For example, "NVarChar(25)"
					// gives 25, and "Int NOT NULL" gives 0.
					var maxLength = this.GetMaxLength(dataMember.DbType);
					// Members whose accessor reports no loaded or assigned value are not read.
					if(dataMember.MemberAccessor.HasValue(q.Entity)) {
						var valueLength = this.GetMemberValueLength(dataMember.MemberAccessor.GetBoxedValue(q.Entity));
						// A maxLength of 0 means no size could be parsed, for instance from
						// "NVarChar(MAX)", so that member is never flagged. With a limit of 25, a
						// 26-character string is reported and a 25-character one is not.
						if(maxLength > 0 && valueLength > maxLength) {
							// Messages accumulate so one call reports every oversize member across
							// all entities, each on its own line.
							errorString += "Member " + dataMember.Name + " in " + dataMember.DeclaringType.Name + " has a value that will not fit into column " +
								dataMember.MappedName + " (" + dataMember.DbType + ")" + Environment.NewLine;
						}
					}
				}
			}
			// Nothing is thrown when no member exceeded its limit, and the change set is left
			// unchanged either way.
			if(!string.IsNullOrEmpty(errorString))
				throw new InvalidOperationException(errorString);
		}
		/// <summary>
		/// Takes the text between the first "(" and the first ")" after it, then parses it as an
		/// integer. For example, "NVarChar(50) NOT NULL" becomes "50) NOT NULL", then "50", giving
		/// 50. With no parentheses, the whole string is parsed.
		/// </summary>
		private int GetMaxLength(string dbType) {
			int length = 0;
			if(dbType.Contains("(")) {
				dbType = dbType.Substring(dbType.IndexOf("(") + 1);
			}
			if(dbType.Contains(")")) {
				dbType = dbType.Substring(0, dbType.IndexOf(")"));
			}
			// If parsing fails, TryParse leaves length at 0, which CheckChanges treats as no
			// limit. "VarBinary(MAX)" gives 0 this way.
			int.TryParse(dbType, out length);
			return length;
		}
		/// <summary>
		/// Returns characters for a string and bytes for a Binary. A null value counts as 0, so a
		/// null never exceeds a limit.
		/// </summary>
		private int GetMemberValueLength(object value) {
			if(value != null) {
				if(value.GetType() == typeof(string))
					return ((string)value).Length;
				if(value.GetType() == typeof(Binary))
					return ((Binary)value).Length;
				// CheckChanges only passes members declared as string or Binary, so any other
				// runtime type is rejected here instead of measured.
				throw new ArgumentException("Unknown type.");
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Row of dbo.ProjectAdministrator that links one RevitUser to one Project. Each link is held
	/// twice, as an int id column and as an EntityRef association, and the setters keep the two
	/// consistent.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectAdministrator")]
	public class ProjectAdministrator : INotifyPropertyChanging, INotifyPropertyChanged {
		
		/// <summary>
		/// One shared argument object with an empty property name is used for every
		/// PropertyChanging event, so raising it allocates nothing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
		
		private int _Id;
		
		private int _ProjectId;
		
		private int _RevitUserId;
		
		private EntityRef<RevitUser> _RevitUser;
		
		private EntityRef<Project> _Project;
		
		/// <summary>
		/// Both references start empty, neither loaded nor assigned, which is why ProjectId and
		/// RevitUserId can still be set directly on a new instance.
		/// </summary>
		public ProjectAdministrator() {
			this._RevitUser = default(EntityRef<RevitUser>);
			this._Project = default(EntityRef<Project>);
		}
		
		/// <summary>
		/// Database identity: the value is generated on insert, and AutoSync.OnInsert copies it
		/// back into _Id after SubmitChanges inserts the row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id {
			get {
				return this._Id;
			}
			set {
				// Assigning the current value does nothing, so no change events fire and the
				// entity is not marked modified.
				if ((this._Id != value)) {
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int NOT NULL")]
		public int ProjectId {
			get {
				return this._ProjectId;
			}
			set {
				if ((this._ProjectId != value)) {
					// Once the Project reference has been loaded or assigned, the id can no longer
					// be changed on its own. Assign the Project property instead, so id and
					// reference cannot disagree.
					if (this._Project.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId {
			get {
				return this._RevitUserId;
			}
			set {
				if ((this._RevitUserId != value)) {
					// Same rule for the RevitUser reference: change the user through the RevitUser
					// property once it is loaded or assigned.
					if (this._RevitUser.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}
		
		/// <summary>
		/// Setting this moves the entity between RevitUsers' ProjectAdministrators collections and
		/// rewrites RevitUserId to match.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectAdministrator", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser {
			get {
				return this._RevitUser.Entity;
			}
			set {
				RevitUser previousValue = this._RevitUser.Entity;
				// Runs when the value differs or when the reference was never loaded or assigned.
				// Assigning null to an untouched reference therefore still marks it assigned and
				// zeroes the id.
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					// The reference is cleared before leaving the old user's collection. If that
					// removal sets this property back, the setter then finds no previous value.
					if ((previousValue != null)) {
						this._RevitUser.Entity = null;
						previousValue.ProjectAdministrators.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null)) {
						value.ProjectAdministrators.Add(this);
						// The id field is written directly, bypassing the guarded RevitUserId
						// setter and its events. Assigning a user whose Id is 42 makes RevitUserId
						// 42. A user not yet inserted still has Id 0 until its identity is synced
						// back.
						this._RevitUserId = value.Id;
					}
					else {
						// Clearing the reference sets the id to 0, not to a nullable empty value,
						// because the column is Int NOT NULL.
						this._RevitUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
				}
			}
		}
		
		/// <summary>
		/// Same pattern as RevitUser: assigning a Project updates both projects'
		/// ProjectAdministrators collections and copies the new project's Id into ProjectId, or 0
		/// for null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectAdministrator", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project {
			get {
				return this._Project.Entity;
			}
			set {
				Project previousValue = this._Project.Entity;
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._Project.Entity = null;
						previousValue.ProjectAdministrators.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null)) {
						value.ProjectAdministrators.Add(this);
						this._ProjectId = value.Id;
					}
					else {
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a field is overwritten, so a listener such as the context's change tracker
		/// can record the original value first. Moving this call after the assignment would lose
		/// the old value.
		/// </summary>
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised after the new value is stored, with the public property name.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Row of dbo.ProjectRevitFile linking a Project to a file id. Only the project side is an
	/// association, so only ProjectId is guarded against diverging from its reference.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectRevitFile")]
	public class ProjectRevitFile : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
		
		private int _Id;
		
		private int _ProjectId;
		
		private int _RevitFileId;
		
		private EntityRef<Project> _Project;
		
		/// <summary>
		/// The Project reference starts neither loaded nor assigned, so ProjectId may be set
		/// directly until it is.
		/// </summary>
		public ProjectRevitFile() {
			this._Project = default(EntityRef<Project>);
		}
		
		/// <summary>
		/// Identity key filled by the database on insert and copied back through AutoSync.OnInsert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id {
			get {
				return this._Id;
			}
			set {
				if ((this._Id != value)) {
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int NOT NULL")]
		public int ProjectId {
			get {
				return this._ProjectId;
			}
			set {
				if ((this._ProjectId != value)) {
					// Refuses a direct id change once Project is loaded or assigned; set Project
					// instead.
					if (this._Project.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}
		
		/// <summary>
		/// RevitFileId has no association in this class, so it can always be set freely and only
		/// the usual change events apply.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitFileId", DbType="Int NOT NULL")]
		public int RevitFileId {
			get {
				return this._RevitFileId;
			}
			set {
				if ((this._RevitFileId != value)) {
					this.SendPropertyChanging();
					this._RevitFileId = value;
					this.SendPropertyChanged("RevitFileId");
				}
			}
		}
		
		/// <summary>
		/// Keeps ProjectId and each project's ProjectRevitFiles collection in step with the
		/// assigned Project. A null Project sets ProjectId to 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectRevitFile", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project {
			get {
				return this._Project.Entity;
			}
			set {
				Project previousValue = this._Project.Entity;
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._Project.Entity = null;
						previousValue.ProjectRevitFiles.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null)) {
						value.ProjectRevitFiles.Add(this);
						this._ProjectId = value.Id;
					}
					else {
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Fires with the shared empty-name arguments before the field changes, so change tracking
		/// can snapshot the old value.
		/// </summary>
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	/// <summary>
	/// Row of dbo.ProjectRevitUser linking a RevitUser to a Project. It follows the same
	/// id-and-reference rules as ProjectAdministrator, but updates the ProjectRevitUsers
	/// collections.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectRevitUser")]
	public class ProjectRevitUser : INotifyPropertyChanging, INotifyPropertyChanged {
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
		
		private int _Id;
		
		private int _ProjectId;
		
		private int _RevitUserId;
		
		private EntityRef<RevitUser> _RevitUser;
		
		private EntityRef<Project> _Project;
		
		public ProjectRevitUser() {
			this._RevitUser = default(EntityRef<RevitUser>);
			this._Project = default(EntityRef<Project>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id {
			get {
				return this._Id;
			}
			set {
				if ((this._Id != value)) {
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int NOT NULL")]
		public int ProjectId {
			get {
				return this._ProjectId;
			}
			set {
				if ((this._ProjectId != value)) {
					// Changing the project id directly is refused once the Project reference is
					// loaded or assigned.
					if (this._Project.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId {
			get {
				return this._RevitUserId;
			}
			set {
				if ((this._RevitUserId != value)) {
					// Likewise for the user id once RevitUser is loaded or assigned.
					if (this._RevitUser.HasLoadedOrAssignedValue) {
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}
		
		/// <summary>
		/// Assigning a user removes this row from the old user's ProjectRevitUsers, adds it to the
		/// new user's, and copies the new Id into RevitUserId, or 0 for null.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectRevitUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser {
			get {
				return this._RevitUser.Entity;
			}
			set {
				RevitUser previousValue = this._RevitUser.Entity;
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._RevitUser.Entity = null;
						previousValue.ProjectRevitUsers.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null)) {
						value.ProjectRevitUsers.Add(this);
						this._RevitUserId = value.Id;
					}
					else {
						this._RevitUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
				}
			}
		}
		
		/// <summary>
		/// Same for Project: the old and new projects' ProjectRevitUsers collections are updated,
		/// and ProjectId follows the assigned project's Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectRevitUser", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project {
			get {
				return this._Project.Entity;
			}
			set {
				Project previousValue = this._Project.Entity;
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false))) {
					this.SendPropertyChanging();
					if ((previousValue != null)) {
						this._Project.Entity = null;
						previousValue.ProjectRevitUsers.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null)) {
						value.ProjectRevitUsers.Add(this);
						this._ProjectId = value.Id;
					}
					else {
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Must be raised before each field write so the original value can be captured by any
		/// change tracker.
		/// </summary>
		protected virtual void SendPropertyChanging() {
			if ((this.PropertyChanging != null)) {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName) {
			if ((this.PropertyChanged != null)) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
