/*
 * Maps one row of dbo.ExternalRevitModels for LINQ to SQL and adds path helpers on top of the
 * mapped Path column. Name and GetFileName return the last segment of Path after splitting on
 * either kind of slash. MatchesPath compares Path with a user pattern that may contain * wildcards
 * and may or may not begin with the Projects folder. Each mapped setter raises PropertyChanging
 * before storing and PropertyChanged after, and only when the value differs, which is how a change
 * tracker learns of edits. The AddedBy and ProjectId keys are kept in step with the RevitUser and
 * Project references, which also add or remove this model from the other side's
 * ExternalRevitModels collection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace AdministratorConsole.Core.Models.DB
{
    [Table(Name = "dbo.ExternalRevitModels")]
    public class ExternalRevitModel : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Folder segment that MatchesPath tries on either side of the comparison, so a path stored
        /// with or without a leading Projects/ can still match.
        /// </summary>
        private const string PROJECTPREFIX = "Projects";

        private int _Id;
        private string _ExternalId;
        private int _ProjectId;
        private string _Path;
        private string _RevitVersion;
        private int? _VersionNumber;
        private int _Priority;
        private int? _AddedBy;
        private System.DateTime _Added;
        private string _LastModifiedBy;
        private System.DateTime _LastModified;
        private string _URN;
        private long? _ModelSize;
        /// <summary>
        /// Reference behind RevitUser; the key it points through is stored separately in _AddedBy.
        /// </summary>
        private EntityRef<RevitUser> _RevitUser;
        /// <summary>
        /// Reference behind Project; its key is stored separately in _ProjectId.
        /// </summary>
        private EntityRef<Project> _Project;

        /// <summary>
        /// Last segment of Path split on both backslash and forward slash, e.g. Projects\Site/A.rvt
        /// gives A.rvt, and a path ending in a slash gives an empty string. Path must be set, since
        /// a null Path throws on Split.
        /// </summary>
        public string Name
        {
            get
            {
                var pathArray = Path.Split('\\', '/');
                return pathArray.Any() ? pathArray.Last() : string.Empty;
            }
        }

        /// <summary>
        /// Case-insensitive comparison of Path with input after both use forward slashes and lose
        /// any leading slashes. Without a wildcard there are three exact tries: as is, with
        /// Projects/ prepended to Path, and with Projects/ prepended to input, so Site/A.rvt and
        /// /Projects/Site/A.rvt match in either role. A null input throws before the try block is
        /// reached.
        /// </summary>
        public bool MatchesPath(string input)
        {
            // The wildcard check runs on the raw input, before slashes are normalized.
            var wildcard = input.Contains("*");
            input = input.Replace("\\","/").TrimStart('/');
            // Normalized copy whose local name hides the property; both wildcard patterns below
            // are matched against it.
            var Path = this.Path.Replace("\\","/").TrimStart('/');
            if (!wildcard)
            {
                if (Path.ToUpper() == input.ToUpper()) return true;
                if ((PROJECTPREFIX + "/" + Path).ToUpper() == input.ToUpper()) return true;
                if (Path.ToUpper() == (PROJECTPREFIX + "/" + input).ToUpper()) return true;
                return false;
            }
            try
            {
                var regexPattern = System.Text.RegularExpressions.Regex.Escape(input);
                regexPattern = regexPattern.Replace("\\*", ".*");
                var regex = new System.Text.RegularExpressions.Regex("^" + regexPattern + "$",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (regex.IsMatch(Path)) return true;
                regexPattern = PROJECTPREFIX + "/" + regexPattern;
                var prefixedRegex = new System.Text.RegularExpressions.Regex("^" + regexPattern + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return prefixedRegex.IsMatch(Path);
            }
            catch
            {
                // Any exception while building or running either regex is reported as no match
                // instead of reaching the caller.
                return false;
            }
        }

        /// <summary>
        /// Same result as Name: the text after the last slash or backslash, or empty when Path ends
        /// in a separator; a null Path throws.
        /// </summary>
        public string GetFileName()
        {
            string[] x = this.Path.Split('\\', '/');
            return x.Last();
        }

        /// <summary>
        /// default(EntityRef&lt;T&gt;) is an unloaded, unassigned reference, so
        /// HasLoadedOrAssignedValue starts false and the raw key setters accept changes until a
        /// related entity is assigned or loaded.
        /// </summary>
        public ExternalRevitModel()
        {
            this._RevitUser = default(EntityRef<RevitUser>);
            this._Project = default(EntityRef<Project>);
        }

        /// <summary>
        /// Identity key generated by the database; AutoSync.OnInsert copies the generated value
        /// back into _Id after an insert, so it reads 0 on a new unsaved object.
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
                // Both events are skipped when the value is unchanged, so reassigning the same
                // value leaves the entity unmodified; every mapped setter below follows this rule.
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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
                    // Once Project has been loaded or assigned, the raw key can't change by
                    // itself; the exception forces changes through the Project property so that
                    // key and reference can't disagree.
                    if (this._Project.HasLoadedOrAssignedValue)
                    {
                        throw new global::System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ProjectId = value;
                    this.SendPropertyChanged("ProjectId");
                }
            }
        }

        /// <summary>
        /// May hold either slash style; Name, GetFileName and MatchesPath all accept both.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Path", DbType="NVarChar(1024) NOT NULL", CanBeNull=false)]
        public string Path
        {
            get
            {
                return this._Path;
            }
            set
            {
                if ((this._Path != value))
                {
                    this.SendPropertyChanging();
                    this._Path = value;
                    this.SendPropertyChanged("Path");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitVersion", DbType="NVarChar(50)")]
        public string RevitVersion
        {
            get
            {
                return this._RevitVersion;
            }
            set
            {
                if ((this._RevitVersion != value))
                {
                    this.SendPropertyChanging();
                    this._RevitVersion = value;
                    this.SendPropertyChanged("RevitVersion");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VersionNumber", DbType="Int")]
        public int? VersionNumber
        {
            get
            {
                return this._VersionNumber;
            }
            set
            {
                if ((this._VersionNumber != value))
                {
                    this.SendPropertyChanging();
                    this._VersionNumber = value;
                    this.SendPropertyChanged("VersionNumber");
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddedBy", DbType="Int")]
        public int? AddedBy
        {
            get
            {
                return this._AddedBy;
            }
            set
            {
                if ((this._AddedBy != value))
                {
                    // Same guard as ProjectId: once RevitUser is loaded or assigned, change the
                    // user through that property instead.
                    if (this._RevitUser.HasLoadedOrAssignedValue)
                    {
                        throw new global::System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._AddedBy = value;
                    this.SendPropertyChanged("AddedBy");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Added", DbType="DateTime NOT NULL")]
        public System.DateTime Added
        {
            get
            {
                return this._Added;
            }
            set
            {
                if ((this._Added != value))
                {
                    this.SendPropertyChanging();
                    this._Added = value;
                    this.SendPropertyChanged("Added");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModifiedBy", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_URN", DbType="NVarChar(255)")]
        public string URN
        {
            get
            {
                return this._URN;
            }
            set
            {
                if ((this._URN != value))
                {
                    this.SendPropertyChanging();
                    this._URN = value;
                    this.SendPropertyChanged("URN");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelSize", DbType="BigInt")]
        public long? ModelSize
        {
            get
            {
                return this._ModelSize;
            }
            set
            {
                if ((this._ModelSize != value))
                {
                    this.SendPropertyChanging();
                    this._ModelSize = value;
                    this.SendPropertyChanged("ModelSize");
                }
            }
        }

        /// <summary>
        /// Keeps both ends in sync: it detaches this model from the previous user's
        /// ExternalRevitModels, attaches it to the new user's and copies that user's Id into
        /// _AddedBy, or clears _AddedBy to null when given null. The key field is written directly,
        /// bypassing the AddedBy setter and its foreign-key check.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ExternalRevitModel", Storage="_RevitUser", ThisKey="AddedBy", OtherKey="Id", IsForeignKey=true)]
        public RevitUser RevitUser
        {
            get
            {
                return this._RevitUser.Entity;
            }
            set
            {
                RevitUser previousValue = this._RevitUser.Entity;
                // The second condition lets a first assignment run even when it equals the current
                // value, e.g. setting null on a fresh object still marks the reference as
                // assigned.
                if (((previousValue != value) 
                            || (this._RevitUser.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before removal from the old collection, so
                        // anything the removal calls back into finds it already empty.
                        this._RevitUser.Entity = null;
                        previousValue.ExternalRevitModels.Remove(this);
                    }
                    this._RevitUser.Entity = value;
                    if ((value != null))
                    {
                        value.ExternalRevitModels.Add(this);
                        this._AddedBy = value.Id;
                    }
                    else
                    {
                        this._AddedBy = default(int?);
                    }
                    this.SendPropertyChanged("RevitUser");
                }
            }
        }

        /// <summary>
        /// Same pattern as RevitUser for the owning project, with ExternalRevitModels on the
        /// Project side; assigning null sets _ProjectId to 0 because the column is a non-nullable
        /// int.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ExternalRevitModel", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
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
                    if ((previousValue != null))
                    {
                        this._Project.Entity = null;
                        previousValue.ExternalRevitModels.Remove(this);
                    }
                    this._Project.Entity = value;
                    if ((value != null))
                    {
                        value.ExternalRevitModels.Add(this);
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

        /// <summary>
        /// One shared args object with an empty property name serves every changing notification,
        /// which saves an allocation per change; the method is virtual so a subclass can extend it.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// A new args object is made on each call because it carries the property name.
        /// </summary>
        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Static initializers run before any instance is created, so this is ready for
        /// SendPropertyChanging even though it is declared last.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
    }
}
