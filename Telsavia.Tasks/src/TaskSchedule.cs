/*
 * Maps one row of dbo.TaskSchedules for LINQ to SQL and adds the scheduling logic built on that
 * row. Each column property raises PropertyChanging before and PropertyChanged after a real
 * change, so a DataContext can track edits. Two EntitySets keep the parameter child rows pointing
 * back at this schedule through attach and detach callbacks. TimedScheduleType chooses the kind of
 * schedule: GetNextDateTime hands the schedule fields to an external helper to compute the next
 * run, and ScheduledToday checks that result against a given time, deciding whether the task is
 * due and logging any disagreement. GetScope and GetProjectTarget turn the stored Scope and Target
 * strings into the values callers act on.
 */
namespace Telsavia.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using log4net;

    [Table(Name = "dbo.TaskSchedules")]
    public partial class TaskSchedule : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Keys follow the numeric values of System.DayOfWeek, where Sunday is 0 and Saturday is 6,
        /// so GetDayOfWeekString can index by (int)day directly. This field is an instance field,
        /// so every TaskSchedule builds its own copy. The same map is handed to
        /// ScheduleTimeUtils.IsTheAppropriateDayOfWeek in ScheduledToday, which means that check
        /// sees these exact spellings, including the longer "Tues" and "Thurs".
        /// </summary>
        private readonly Dictionary<int, string> _daysOfWeek = new Dictionary<int, string>
            {
                { 0, "Sun" },
                { 1, "Mon" },
                { 2, "Tues" },
                { 3, "Wed" },
                { 4, "Thurs" },
                { 5, "Fri" },
                { 6, "Sat" }
            };

        /// <summary>
        /// One shared instance is passed to every PropertyChanging raise instead of allocating new
        /// arguments per change. Because its property name is empty, handlers learn only that this
        /// entity is about to change, not which property.
        /// </summary>
        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs =
            new System.ComponentModel.PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// These are the named schedule modes. The ScheduleOption column stores its value as free
        /// text rather than as this enum.
        /// </summary>
        public enum ScheduleOptionEnum
        {
            Immediate,
            Timed,
            WebTrigger,
            None
        }

        /// <summary>
        /// Each column property's Column attribute names its backing field as Storage. LINQ to SQL
        /// therefore writes these fields directly when it materializes a row, so loading from the
        /// database runs no setter logic, raises no events and calls no partial hooks.
        /// </summary>
        private int _Id;

        private string _Name;

        private bool _Enabled;

        private string _TaskType;

        private string _Scope;

        private string _Target;

        private int _ProjectId;

        private string _ScheduleOption;

        /// <summary>
        /// This holds a time of day. GetNextDateTime uses only its hours and minutes, while
        /// UpdateNextRunTime adds the whole value, seconds included, to a date.
        /// </summary>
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

        /// <summary>
        /// Unlike the other dates this field is not nullable, so it starts as DateTime.MinValue. A
        /// SQL DateTime column cannot hold that value, so a real value must be assigned before the
        /// row is inserted.
        /// </summary>
        private DateTime _LastModified;

        private string _TimedScheduleType;

        private string _DaysOfMonth;

        private System.Nullable<int> _TaskTemplateId;

        private bool _IsTemplate;

        /// <summary>
        /// When set, this date replaces _LastModified as the anchor date passed to the next-run
        /// calculation in GetNextDateTime.
        /// </summary>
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

        /// <summary>
        /// Each EntitySet is created once in the constructor and never replaced. Its association
        /// setter only reassigns the set's contents, so the attach and detach callbacks wired at
        /// construction stay in effect for this object's whole life.
        /// </summary>
        private EntitySet<TaskScheduleParameter> _TaskScheduleParameters;

        private EntitySet<TaskActionParameter> _TaskActionParameters;

        #region Extensibility Method Definitions
        /// <summary>
        /// These partial methods are hooks for another part of this partial class. Any hook that no
        /// part implements is removed by the compiler together with every call to it, so the
        /// setters cost nothing for unused hooks.
        /// </summary>
        partial void OnCreated();
        partial void OnIdChanging(int value);
        partial void OnIdChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnEnabledChanging(bool value);
        partial void OnEnabledChanged();
        partial void OnTaskTypeChanging(string value);
        partial void OnTaskTypeChanged();
        partial void OnScopeChanging(string value);
        partial void OnScopeChanged();
        partial void OnTargetChanging(string value);
        partial void OnTargetChanged();
        partial void OnProjectIdChanging(int value);
        partial void OnProjectIdChanged();
        partial void OnScheduleOptionChanging(string value);
        partial void OnScheduleOptionChanged();
        partial void OnScheduleTimeChanging(System.Nullable<System.TimeSpan> value);
        partial void OnScheduleTimeChanged();
        partial void OnLastRunTimeChanging(System.Nullable<System.DateTime> value);
        partial void OnLastRunTimeChanged();
        partial void OnNextRunTimeChanging(System.Nullable<System.DateTime> value);
        partial void OnNextRunTimeChanged();
        partial void OnManualLaunchableChanging(bool value);
        partial void OnManualLaunchableChanged();
        partial void OnEmailNotificationChanging(bool value);
        partial void OnEmailNotificationChanged();
        partial void OnAdministratorRequiredChanging(bool value);
        partial void OnAdministratorRequiredChanged();
        partial void OnNotesChanging(string value);
        partial void OnNotesChanged();
        partial void OnPriorityChanging(int value);
        partial void OnPriorityChanged();
        partial void OnDaysOfWeekChanging(string value);
        partial void OnDaysOfWeekChanged();
        partial void OnPostTaskActionTypeChanging(string value);
        partial void OnPostTaskActionTypeChanged();
        partial void OnOnlyOnChangeChanging(bool value);
        partial void OnOnlyOnChangeChanged();
        partial void OnLastModifiedChanging(DateTime value);
        partial void OnLastModifiedChanged();
        partial void OnTimedScheduleTypeChanging(string value);
        partial void OnTimedScheduleTypeChanged();
        partial void OnDaysOfMonthChanging(string value);
        partial void OnDaysOfMonthChanged();
        partial void OnTaskTemplateIdChanging(System.Nullable<int> value);
        partial void OnTaskTemplateIdChanged();
        partial void OnIsTemplateChanging(bool value);
        partial void OnIsTemplateChanged();
        partial void OnStartingChanging(System.Nullable<System.DateTime> value);
        partial void OnStartingChanged();
        partial void OnSpecificUserCredentialsChanging(bool value);
        partial void OnSpecificUserCredentialsChanged();
        partial void OnUsernameChanging(string value);
        partial void OnUsernameChanged();
        partial void OnPasswordChanging(string value);
        partial void OnPasswordChanged();
        partial void OnManualTargetChanging(bool value);
        partial void OnManualTargetChanged();
        partial void OnWebTriggerIdChanging(string value);
        partial void OnWebTriggerIdChanged();
        partial void OnTriggerTypeChanging(string value);
        partial void OnTriggerTypeChanged();
        partial void OnCreatedByChanging(string value);
        partial void OnCreatedByChanged();
        partial void OnCreatedOnChanging(System.Nullable<System.DateTime> value);
        partial void OnCreatedOnChanged();
        partial void OnLastModifiedByChanging(string value);
        partial void OnLastModifiedByChanged();
        partial void OnEndingChanging(System.Nullable<System.DateTime> value);
        partial void OnEndingChanged();
        #endregion

        /// <summary>
        /// The child collections are set up before OnCreated runs, so an OnCreated implementation
        /// can already use TaskScheduleParameters and TaskActionParameters.
        /// </summary>
        public TaskSchedule()
        {
            // Adding an entity to this set calls attach_TaskScheduleParameters, which points the
            // child back at this schedule; removing it calls the detach method, which clears that
            // link.
            this._TaskScheduleParameters = new EntitySet<TaskScheduleParameter>(
                new Action<TaskScheduleParameter>(this.attach_TaskScheduleParameters),
                new Action<TaskScheduleParameter>(this.detach_TaskScheduleParameters));

            // This set behaves the same way for TaskActionParameter children, using their own
            // attach and detach callbacks.
            this._TaskActionParameters = new EntitySet<TaskActionParameter>(
                new Action<TaskActionParameter>(this.attach_TaskActionParameters),
                new Action<TaskActionParameter>(this.detach_TaskActionParameters));
            // OnCreated runs only for objects built through this constructor, which is also the
            // path LINQ to SQL uses when it materializes rows.
            this.OnCreated();
        }

        /// <summary>
        /// The database generates Id as an identity value. AutoSync.OnInsert makes LINQ to SQL copy
        /// the generated value back into _Id after an insert, so before that insert Id stays 0.
        /// </summary>
        [Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey
            = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            // Every column setter below follows the same order: check whether the value differs,
            // call the Changing hook with the new value, raise PropertyChanging, store the value,
            // raise PropertyChanged with the property name, then call the Changed hook.
            set
            {
                // Assigning the value the property already holds does nothing: no hooks run and no
                // events fire, so the change tracker does not mark the entity as modified.
                if ((this._Id != value))
                {
                    this.OnIdChanging(value);
                    // PropertyChanging has to fire before the field is overwritten. A change
                    // tracker listening to it can then record the old values, which it needs when
                    // it writes the update.
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
                }
            }
        }

        /// <summary>
        /// CanBeNull = false makes LINQ to SQL treat Name as required. The 250-character limit is
        /// enforced only by the database column, not by this setter.
        /// </summary>
        [Column(Storage = "_Name", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String comparison with != is by value and case-sensitive, so changing only the
                // letter case of the text still counts as a change and raises both events.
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

        [Column(Storage = "_Enabled", DbType = "Bit NOT NULL")]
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
                    this.OnEnabledChanging(value);
                    this.SendPropertyChanging();
                    this._Enabled = value;
                    this.SendPropertyChanged("Enabled");
                    this.OnEnabledChanged();
                }
            }
        }

        /// <summary>
        /// ToString puts TaskType first in its "TaskType: Scope: ScheduleOption" text.
        /// </summary>
        [Column(Storage = "_TaskType", DbType = "NVarChar(250) NOT NULL", CanBeNull = false)]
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
                    this.OnTaskTypeChanging(value);
                    this.SendPropertyChanging();
                    this._TaskType = value;
                    this.SendPropertyChanged("TaskType");
                    this.OnTaskTypeChanged();
                }
            }
        }

        /// <summary>
        /// GetScope parses this text into Task.TaskScopeEnum. A stored value such as "Project"
        /// becomes TaskScopeEnum.Project.
        /// </summary>
        [Column(Storage = "_Scope", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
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
                    this.OnScopeChanging(value);
                    this.SendPropertyChanging();
                    this._Scope = value;
                    this.SendPropertyChanged("Scope");
                    this.OnScopeChanged();
                }
            }
        }

        /// <summary>
        /// GetProjectTarget returns this value only when no Project is passed to it. A non-null
        /// Project always replaces it with the project's Name.
        /// </summary>
        [Column(Storage = "_Target", DbType = "NVarChar(MAX) NOT NULL", CanBeNull =
            false)]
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
                    this.OnTargetChanging(value);
                    this.SendPropertyChanging();
                    this._Target = value;
                    this.SendPropertyChanged("Target");
                    this.OnTargetChanged();
                }
            }
        }

        [Column(Storage = "_ProjectId", DbType = "Int NOT NULL")]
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
                    this.OnProjectIdChanging(value);
                    this.SendPropertyChanging();
                    this._ProjectId = value;
                    this.SendPropertyChanged("ProjectId");
                    this.OnProjectIdChanged();
                }
            }
        }

        /// <summary>
        /// Only ToString reads this column here. The timing predicates and ScheduledToday look at
        /// TimedScheduleType instead.
        /// </summary>
        [Column(Storage = "_ScheduleOption", DbType = "NVarChar(50) NOT NULL", CanBeNull =
            false)]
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
                    this.OnScheduleOptionChanging(value);
                    this.SendPropertyChanging();
                    this._ScheduleOption = value;
                    this.SendPropertyChanged("ScheduleOption");
                    this.OnScheduleOptionChanged();
                }
            }
        }

        /// <summary>
        /// A null value makes GetNextDateTime pass 0 for both hour and minute. UpdateNextRunTime,
        /// by contrast, expects a value here.
        /// </summary>
        [Column(Storage = "_ScheduleTime", DbType = "Time")]
        public System.Nullable<System.TimeSpan> ScheduleTime
        {
            get
            {
                return this._ScheduleTime;
            }
            set
            {
                // Nullable comparison treats two nulls as equal, so setting null over null raises
                // no events, while a change from null to a value, or from a value to null, does
                // raise them.
                if ((this._ScheduleTime != value))
                {
                    this.OnScheduleTimeChanging(value);
                    this.SendPropertyChanging();
                    this._ScheduleTime = value;
                    this.SendPropertyChanged("ScheduleTime");
                    this.OnScheduleTimeChanged();
                }
            }
        }

        [Column(Storage = "_LastRunTime", DbType = "DateTime")]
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
                    this.OnLastRunTimeChanging(value);
                    this.SendPropertyChanging();
                    this._LastRunTime = value;
                    this.SendPropertyChanged("LastRunTime");
                    this.OnLastRunTimeChanged();
                }
            }
        }

        /// <summary>
        /// UpdateNextRunTime writes this property through its setter, so that recalculation raises
        /// the change events like any other edit.
        /// </summary>
        [Column(Storage = "_NextRunTime", DbType = "DateTime")]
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
                    this.OnNextRunTimeChanging(value);
                    this.SendPropertyChanging();
                    this._NextRunTime = value;
                    this.SendPropertyChanged("NextRunTime");
                    this.OnNextRunTimeChanged();
                }
            }
        }

        [Column(Storage = "_ManualLaunchable", DbType = "Bit NOT NULL")]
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
                    this.OnManualLaunchableChanging(value);
                    this.SendPropertyChanging();
                    this._ManualLaunchable = value;
                    this.SendPropertyChanged("ManualLaunchable");
                    this.OnManualLaunchableChanged();
                }
            }
        }

        [Column(Storage = "_EmailNotification", DbType = "Bit NOT NULL")]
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
                    this.OnEmailNotificationChanging(value);
                    this.SendPropertyChanging();
                    this._EmailNotification = value;
                    this.SendPropertyChanged("EmailNotification");
                    this.OnEmailNotificationChanged();
                }
            }
        }

        [Column(Storage = "_AdministratorRequired", DbType = "Bit NOT NULL")]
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
                    this.OnAdministratorRequiredChanging(value);
                    this.SendPropertyChanging();
                    this._AdministratorRequired = value;
                    this.SendPropertyChanged("AdministratorRequired");
                    this.OnAdministratorRequiredChanged();
                }
            }
        }

        [Column(Storage = "_Notes", DbType = "NVarChar(MAX)")]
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
                    this.OnNotesChanging(value);
                    this.SendPropertyChanging();
                    this._Notes = value;
                    this.SendPropertyChanged("Notes");
                    this.OnNotesChanged();
                }
            }
        }

        [Column(Storage = "_Priority", DbType = "Int NOT NULL")]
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
                    this.OnPriorityChanging(value);
                    this.SendPropertyChanging();
                    this._Priority = value;
                    this.SendPropertyChanged("Priority");
                    this.OnPriorityChanged();
                }
            }
        }

        /// <summary>
        /// ScheduledToday applies a day-of-week filter only when this string is non-empty. A weekly
        /// schedule with no days listed is due on every day.
        /// </summary>
        [Column(Storage = "_DaysOfWeek", DbType = "NVarChar(255)")]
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
                    this.OnDaysOfWeekChanging(value);
                    this.SendPropertyChanging();
                    this._DaysOfWeek = value;
                    this.SendPropertyChanged("DaysOfWeek");
                    this.OnDaysOfWeekChanged();
                }
            }
        }

        [Column(Storage = "_PostTaskActionType", DbType = "NVarChar(250)")]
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
                    this.OnPostTaskActionTypeChanging(value);
                    this.SendPropertyChanging();
                    this._PostTaskActionType = value;
                    this.SendPropertyChanged("PostTaskActionType");
                    this.OnPostTaskActionTypeChanged();
                }
            }
        }

        [Column(Storage = "_OnlyOnChange", DbType = "Bit NOT NULL")]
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
                    this.OnOnlyOnChangeChanging(value);
                    this.SendPropertyChanging();
                    this._OnlyOnChange = value;
                    this.SendPropertyChanged("OnlyOnChange");
                    this.OnOnlyOnChangeChanged();
                }
            }
        }

        /// <summary>
        /// When Starting is null, GetNextDateTime uses this value as the anchor date it formats
        /// with ToString and passes to the next-run helper.
        /// </summary>
        [Column(Storage = "_LastModified", DbType = "DateTime NOT NULL")]
        public DateTime LastModified
        {
            get
            {
                return this._LastModified;
            }
            set
            {
                if ((this._LastModified != value))
                {
                    this.OnLastModifiedChanging(value);
                    this.SendPropertyChanging();
                    this._LastModified = value;
                    this.SendPropertyChanged("LastModified");
                    this.OnLastModifiedChanged();
                }
            }
        }

        /// <summary>
        /// This column decides which Is* predicate holds. The predicates compare lower-cased text
        /// with "weekly", "monthly", "2weeks" and "3weeks", and a null or empty value counts as
        /// weekly.
        /// </summary>
        [Column(Storage = "_TimedScheduleType", DbType = "NVarChar(50)")]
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
                    this.OnTimedScheduleTypeChanging(value);
                    this.SendPropertyChanging();
                    this._TimedScheduleType = value;
                    this.SendPropertyChanged("TimedScheduleType");
                    this.OnTimedScheduleTypeChanged();
                }
            }
        }

        [Column(Storage = "_DaysOfMonth", DbType = "NVarChar(250)")]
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
                    this.OnDaysOfMonthChanging(value);
                    this.SendPropertyChanging();
                    this._DaysOfMonth = value;
                    this.SendPropertyChanged("DaysOfMonth");
                    this.OnDaysOfMonthChanged();
                }
            }
        }

        [Column(Storage = "_TaskTemplateId", DbType = "Int")]
        public int? TaskTemplateId
        {
            get
            {
                return this._TaskTemplateId;
            }
            set
            {
                if ((this._TaskTemplateId != value))
                {
                    this.OnTaskTemplateIdChanging(value);
                    this.SendPropertyChanging();
                    this._TaskTemplateId = value;
                    this.SendPropertyChanged("TaskTemplateId");
                    this.OnTaskTemplateIdChanged();
                }
            }
        }

        [Column(Storage = "_IsTemplate", DbType = "Bit NOT NULL")]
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
                    this.OnIsTemplateChanging(value);
                    this.SendPropertyChanging();
                    this._IsTemplate = value;
                    this.SendPropertyChanged("IsTemplate");
                    this.OnIsTemplateChanged();
                }
            }
        }

        /// <summary>
        /// Setting Starting moves the anchor of GetNextDateTime away from LastModified without
        /// changing LastModified itself.
        /// </summary>
        [Column(Storage = "_Starting", DbType = "DateTime")]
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
                    this.OnStartingChanging(value);
                    this.SendPropertyChanging();
                    this._Starting = value;
                    this.SendPropertyChanged("Starting");
                    this.OnStartingChanged();
                }
            }
        }

        [Column(Storage = "_SpecificUserCredentials", DbType = "Bit NOT NULL")]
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
                    this.OnSpecificUserCredentialsChanging(value);
                    this.SendPropertyChanging();
                    this._SpecificUserCredentials = value;
                    this.SendPropertyChanged("SpecificUserCredentials");
                    this.OnSpecificUserCredentialsChanged();
                }
            }
        }

        [Column(Storage = "_Username", DbType = "NVarChar(MAX)")]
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
                    this.OnUsernameChanging(value);
                    this.SendPropertyChanging();
                    this._Username = value;
                    this.SendPropertyChanged("Username");
                    this.OnUsernameChanged();
                }
            }
        }

        [Column(Storage = "_Password", DbType = "NVarChar(MAX)")]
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
                    this.OnPasswordChanging(value);
                    this.SendPropertyChanging();
                    this._Password = value;
                    this.SendPropertyChanged("Password");
                    this.OnPasswordChanged();
                }
            }
        }

        [Column(Storage = "_ManualTarget", DbType = "Bit NOT NULL")]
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
                    this.OnManualTargetChanging(value);
                    this.SendPropertyChanging();
                    this._ManualTarget = value;
                    this.SendPropertyChanged("ManualTarget");
                    this.OnManualTargetChanged();
                }
            }
        }

        /// <summary>
        /// This is the only string column mapped to VarChar rather than NVarChar, so it is stored
        /// as non-Unicode text limited to 36 characters.
        /// </summary>
        [Column(Storage = "_WebTriggerId", DbType = "VarChar(36)")]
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
                    this.OnWebTriggerIdChanging(value);
                    this.SendPropertyChanging();
                    this._WebTriggerId = value;
                    this.SendPropertyChanged("WebTriggerId");
                    this.OnWebTriggerIdChanged();
                }
            }
        }

        [Column(Storage = "_TriggerType", DbType = "NVarChar(50)")]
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
                    this.OnTriggerTypeChanging(value);
                    this.SendPropertyChanging();
                    this._TriggerType = value;
                    this.SendPropertyChanged("TriggerType");
                    this.OnTriggerTypeChanged();
                }
            }
        }

        [Column(Storage = "_CreatedBy", DbType = "NVarChar(255)")]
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
                    this.OnCreatedByChanging(value);
                    this.SendPropertyChanging();
                    this._CreatedBy = value;
                    this.SendPropertyChanged("CreatedBy");
                    this.OnCreatedByChanged();
                }
            }
        }

        [Column(Storage = "_CreatedOn", DbType = "DateTime")]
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
                    this.OnCreatedOnChanging(value);
                    this.SendPropertyChanging();
                    this._CreatedOn = value;
                    this.SendPropertyChanged("CreatedOn");
                    this.OnCreatedOnChanged();
                }
            }
        }

        [Column(Storage = "_LastModifiedBy", DbType = "NVarChar(255)")]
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
                    this.OnLastModifiedByChanging(value);
                    this.SendPropertyChanging();
                    this._LastModifiedBy = value;
                    this.SendPropertyChanged("LastModifiedBy");
                    this.OnLastModifiedByChanged();
                }
            }
        }

        [Column(Storage = "_Ending", DbType = "DateTime")]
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
                    this.OnEndingChanging(value);
                    this.SendPropertyChanging();
                    this._Ending = value;
                    this.SendPropertyChanged("Ending");
                    this.OnEndingChanged();
                }
            }
        }

        /// <summary>
        /// The link matches this schedule's Id with each TaskScheduleParameter's TaskScheduleId, so
        /// the children can be loaded through this set.
        /// </summary>
        [Association(Name = "TaskSchedule_TaskScheduleParameter", Storage = "_TaskScheduleParameters", ThisKey = "Id", OtherKey = "TaskScheduleId")]
        public EntitySet<TaskScheduleParameter> TaskScheduleParameters
        {
            get
            {
                return this._TaskScheduleParameters;
            }
            set
            {
                // Assign replaces the contents of the existing set rather than swapping in the
                // passed collection, so the attach and detach callbacks fire for the entities
                // added and removed.
                this._TaskScheduleParameters.Assign(value);
            }
        }

        /// <summary>
        /// This association works like TaskScheduleParameters, linking Id to
        /// TaskActionParameter.TaskScheduleId.
        /// </summary>
        [Association(Name = "TaskSchedule_TaskActionParameter", Storage =
            "_TaskActionParameters", ThisKey = "Id", OtherKey = "TaskScheduleId")]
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

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call passes the shared emptyChangingEventArgs. When no handler is subscribed
        /// nothing is raised and nothing is allocated.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Unlike the changing event, this one allocates new arguments carrying the property name,
        /// so handlers can tell which property changed.
        /// </summary>
        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(
                    propertyName));
            }
        }

        /// <summary>
        /// The changing notice is raised before the child's back-reference is set, so a tracker
        /// sees this schedule as about to change when its child collection grows.
        /// </summary>
        private void attach_TaskScheduleParameters(TaskScheduleParameter entity)
        {
            this.SendPropertyChanging();
            // Setting the child's TaskSchedule keeps the object graph consistent in both
            // directions, so the child's foreign key follows this schedule when it is saved.
            entity.TaskSchedule = this;
        }

        private void detach_TaskScheduleParameters(TaskScheduleParameter entity)
        {
            this.SendPropertyChanging();
            // Clearing the back-reference detaches the child from this schedule. What happens to
            // that child row on submit depends on the mapping of TaskScheduleParameter.
            entity.TaskSchedule = null;
        }

        /// <summary>
        /// This mirrors attach_TaskScheduleParameters for action parameters: it raises the changing
        /// notice first, then points the child at this schedule.
        /// </summary>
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

        /// <summary>
        /// For example, TaskType "Backup", Scope "File" and ScheduleOption "Timed" produce "Backup:
        /// File: Timed". A null part simply becomes empty text in the result.
        /// </summary>
        public override string ToString()
        {
            return this.TaskType + ": " + this.Scope + ": " + this.ScheduleOption;
        }

        public bool IsWeekly()
        {
            // Null or empty text counts as weekly, which makes weekly the default kind of
            // schedule. ToLower makes the match case-insensitive, so "Weekly" and "WEEKLY" both
            // match.
            return string.IsNullOrEmpty(this.TimedScheduleType) ||
                this.TimedScheduleType.ToLower() == "weekly";
        }

        public bool IsMonthly()
        {
            // Unlike IsWeekly, this predicate does not check for null or empty text itself.
            // ScheduledToday calls it only after IsWeekly has already taken the null and empty
            // cases.
            return this.TimedScheduleType.ToLower() == "monthly";
        }

        public bool IsTwoWeeks()
        {
            // The text must be exactly "2weeks" after lower-casing. Forms such as "2 weeks" or
            // "twoweeks" do not match.
            return this.TimedScheduleType.ToLower() == "2weeks";
        }

        public bool IsThreeWeeks()
        {
            return this.TimedScheduleType.ToLower() == "3weeks";
        }

        /// <summary>
        /// minutesOffset shifts the reference time from DateTime.Now. For example, an offset of 5
        /// at 10:00 asks for the next run after 10:05, and a negative offset looks back from now.
        /// </summary>
        public DateTime? GetNextDateTime(double minutesOffset = 0)
        {
            // The anchor date is Starting when that value is set, otherwise the stored
            // _LastModified.
            var lastModified = this.Starting == null ? this._LastModified : this.Starting.Value;

            // A null TimedScheduleType skips the calculation and returns null, even though
            // IsWeekly would treat that same schedule as weekly.
            if (lastModified != null && this.TimedScheduleType != null)
            {
                // The anchor date is passed as text formatted in the current culture. ScheduleTime
                // is split into hour and minute, so 07:45:30 becomes 7 and 45 and its seconds are
                // dropped; with no ScheduleTime both are 0.
                var nextRun = ExternalAdminConsole.TaskSchedulingHelper.GetNextRunTime(this.TimedScheduleType, this.DaysOfWeek, lastModified.ToString(), this.ScheduleTime.HasValue ? this.ScheduleTime.Value.Hours : 0, this.ScheduleTime.HasValue ? this.ScheduleTime.Value.Minutes : 0, DateTime.Now.AddMinutes(minutesOffset));
                if (nextRun != null)
                {
                    return nextRun.Value;
                }
            }

            // A null result means no next run could be determined. ScheduledToday accepts that and
            // then relies on its own day check.
            return null;
        }

        public string GetDayOfWeekString(DayOfWeek day)
        {
            // Every defined DayOfWeek value has a key, so for example DayOfWeek.Tuesday returns
            // "Tues". A value cast from an integer outside 0 to 6 throws KeyNotFoundException.
            return this._daysOfWeek[(int)day];
        }

        /// <summary>
        /// This schedules the next run at ScheduleTime today, or tomorrow if that time has already
        /// passed. ScheduleTime must have a value, because both branches read ScheduleTime.Value.
        /// </summary>
        public void UpdateNextRunTime()
        {
            // Subtracting midnight from the current moment gives the time elapsed today, for
            // example 14:30 at half past two in the afternoon.
            TimeSpan now = DateTime.Now - DateTime.Today;
            // This is a lifted nullable comparison. It is true only when ScheduleTime has a value
            // and the current time of day is strictly later; the equal case goes to today.
            if (now > this.ScheduleTime)
            {
                // If now is 14:30 and ScheduleTime is 09:00, today's slot is gone, so NextRunTime
                // becomes tomorrow at 09:00.
                this.NextRunTime = DateTime.Today.AddDays(1).Add(this.ScheduleTime.Value);
            }
            else
            {
                // If now is 14:30 and ScheduleTime is 16:00, NextRunTime becomes today at 16:00.
                // When now is exactly equal to ScheduleTime, it is set to the current moment as
                // well.
                this.NextRunTime = DateTime.Today.Add(this.ScheduleTime.Value);
            }
        }

        /// <summary>
        /// The result decides whether the schedule is due at checkTime. calculatedNextDateTime is
        /// expected to come from GetNextDateTime, and logError receives any mismatch between that
        /// value and the day rules; a mismatch is reported but never changes the result.
        /// </summary>
        internal bool ScheduledToday(
            DateTime? calculatedNextDateTime,
            DateTime checkTime,
            Action<string> logError)
        {
            bool checkDay;
            // IsWeekly is tested first and claims null or empty TimedScheduleType, so the later
            // predicates only ever see non-empty text.
            if (this.IsWeekly())
            {
                if (!string.IsNullOrEmpty(this.DaysOfWeek))
                {
                    // The decision for weekly schedules comes from this external day-of-week
                    // check, which receives the shared abbreviation map.
                    checkDay = ScheduleTimeUtils.IsTheAppropriateDayOfWeek(this, checkTime, this._daysOfWeek);
                    // This consistency test needs the calculated date's weekday to agree with
                    // checkDay. For example, when checkDay is false and the calculated run falls
                    // on another weekday, false equals false and nothing is logged; a null
                    // calculation is never checked.
                    if (!calculatedNextDateTime.HasValue || (calculatedNextDateTime.Value.DayOfWeek == checkTime.DayOfWeek) == checkDay)
                    {
                        // everything is good
                    }
                    else
                    {
                        logError("GetNextDateTime schedule calculation is not returning a weekly day of " + DateTime.Now.DayOfWeek + " but " + calculatedNextDateTime.Value.DayOfWeek);
                    }

                    // Only checkDay decides the weekly outcome. A true value falls through to the
                    // final return true.
                    if (!checkDay)
                    {
                        return false;
                    }
                }
            }
            else if (this.IsMonthly())
            {
                // For monthly schedules the external day-of-month check decides the outcome in the
                // same way checkDay does for weekly ones.
                checkDay = ScheduleTimeUtils.IsTheAppropriateDayOfMonth(this, checkTime);
                // Only the month is compared, not the day, so a calculated run later in the same
                // month agrees with a true checkDay.
                if (!calculatedNextDateTime.HasValue || (calculatedNextDateTime.Value.Month == checkTime.Month) == checkDay)
                {
                    // everything is good
                }
                else
                {
                    logError("GetNextDateTime schedule calculation is not returning a month of " + DateTime.Now.Month + " but " + calculatedNextDateTime.Value.Month);
                }

                if (!checkDay)
                {
                    return false;
                }
            }
            else if ((this.IsTwoWeeks() || this.IsThreeWeeks()) && calculatedNextDateTime.HasValue)
            {
                // For two- and three-week schedules, the calculated next run itself decides, with
                // a tolerance of two minutes either side. For example, a calculation of 09:00 is
                // due at a checkTime of 09:01:30 but not at 09:03.
                if (Math.Abs((calculatedNextDateTime.Value - checkTime).TotalMinutes) > 2)
                {
                    logError($"NOTE: CalculatedNextDateTime: {calculatedNextDateTime} CheckTime: {checkTime}");
                    return false;
                }
            }
            else
            {
                // Any TimedScheduleType other than weekly, monthly, 2weeks or 3weeks ends here and
                // is never due. A two- or three-week schedule whose calculatedNextDateTime is null
                // also ends here, because the branch above requires a value for it.
                logError("Unknown schedule option: " + this.TimedScheduleType);
                return false;
            }

            // This line is reached only by a weekly schedule with no days listed or on a matching
            // day, a monthly schedule on a matching day, or a two- or three-week schedule within
            // the tolerance.
            return true;
        }

        /// <summary>
        /// This turns the free-text Scope into the enum, first by an exact case-insensitive parse
        /// and then, if that fails, by looking at how the text begins.
        /// </summary>
        public Task.TaskScopeEnum GetScope()
        {
            Task.TaskScopeEnum scope = Task.TaskScopeEnum.File;
            // Enum.TryParse ignores case and also accepts numeric text. When it fails it sets
            // scope to the enum's default value, overwriting the File set on the line before, so
            // after a failure only the prefix checks below can choose the result.
            if (!Task.TaskScopeEnum.TryParse(this.Scope, true, out scope))
            {
                _log.Error(string.Format("Weird Error trying to parse task scope: '{0}' in task schedule: " + this.Id.ToString(), this.Scope));
                // The three prefix checks cannot overlap, since none of FILE, PROJECT and SERVER
                // is a prefix of another, so at most one of them applies. For example,
                // "ProjectWide" becomes Project, while text matching no prefix keeps the default
                // left by TryParse.
                if (this.Scope.ToUpper().StartsWith(Task.TaskScopeEnum.File.ToString().ToUpper()))
                {
                    scope = Task.TaskScopeEnum.File;
                }

                if (this.Scope.ToUpper().StartsWith(Task.TaskScopeEnum.Project.ToString().ToUpper()))
                {
                    scope = Task.TaskScopeEnum.Project;
                }

                if (this.Scope.ToUpper().StartsWith(Task.TaskScopeEnum.Server.ToString().ToUpper()))
                {
                    scope = Task.TaskScopeEnum.Server;
                }
            }

            // A successfully parsed value is returned without any of the prefix checks running.
            return scope;
        }

        /// <summary>
        /// The result is the name of the given project if there is one, otherwise the stored
        /// Target. Either way it is logged before being returned.
        /// </summary>
        internal string GetProjectTarget(Project proj)
        {
            string projectTarget = this.Target;

            // if overridden at task level, get identifier name
            if (proj != null)
            {
                // A non-null project always wins, even when its Name is empty, in which case the
                // Target text is ignored and the warning below is logged.
                projectTarget = proj.Name;
            }

            // An empty or null result is only logged as a warning and still returned, so callers
            // must handle that case themselves.
            if (string.IsNullOrEmpty(projectTarget))
            {
                _log.Warn("GetProjectTarget is Null or Empty");
            }
            else
            {
                _log.Info("GetProjectTarget is " + projectTarget);
            }

            return projectTarget;
        }
    }
}
