/*
 * Maps one row of dbo.FileFilter, an include or exclude rule that tests a model name or path
 * against Text in one of five ways chosen by the FilterType string. FilterType is parsed into
 * FilterSelectionType on each read, so FilterSelectionType, FilterReadable and Test all throw when
 * the stored string names no enum member. Test does the matching, while FilterReadable and
 * ToString describe the rule for display. Mapped setters raise change events, and a Project
 * reference is kept in step with ProjectId and with that project's FileFilters collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AdministratorConsole.Core.Models.DB
{
    [Table(Name = "dbo.FileFilter")]
    public class FileFilter : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the regex last built by Test; it is rebuilt on every Regex test, so no compiled
        /// pattern carries over between calls.
        /// </summary>
        private Regex _regex;
        private int _Id;
        private string _ExternalId;
        private int _ProjectId;
        private bool _Include;
        private string _FilterType;
        private string _Text;
        private EntityRef<Project> _Project;

        /// <summary>
        /// Has no Column attribute, so LINQ to SQL never loads or saves it; the value lives only on
        /// this object.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Case-insensitive parse, so equals, EQUALS and Equals give the same member; an unknown
        /// name throws ArgumentException and a null FilterType also throws.
        /// </summary>
        public FilterSelectionType FilterSelectionType
        {
            get
            {
                return (FilterSelectionType)Enum.Parse(typeof(FilterSelectionType), this.FilterType, true);
            }
        }

        /// <summary>
        /// Builds a sentence for display, e.g. Include false, FilterType startswith and Text Old_
        /// give Exclude models that start with Old_. Regex and any other member share the regular
        /// expression wording.
        /// </summary>
        public string FilterReadable
        {
            get
            {
                string retVal = "";
                if (Include)
                    retVal += "Include ";
                else
                    retVal += "Exclude ";
                retVal += "models that ";
                switch ((FilterSelectionType)Enum.Parse(typeof(FilterSelectionType), this.FilterType, true))
                {
                    case(FilterSelectionType.Equals):
                        retVal += "match ";
                        break;
                    case (FilterSelectionType.Contains):
                        retVal += "contain ";
                        break;
                    case (FilterSelectionType.EndsWith):
                        retVal += "end with ";
                        break;
                    case (FilterSelectionType.StartsWith):
                        retVal += "start with ";
                        break;
                    case (FilterSelectionType.Regex):
                    default:
                        retVal += "match the regular expression ";
                        break;

                }
                retVal += this.Text;
                return retVal;
            }
        }

        /// <summary>
        /// Uses the raw stored FilterType rather than the parsed member, so it doesn't throw on an
        /// unknown type; e.g. Include, contains, Site gives Include contains Site.
        /// </summary>
        public override string ToString()
        {
            return (this.Include ? "Include" : "Exclude") + " " + _FilterType + " " + _Text;
        }

        /// <summary>
        /// Returns whether text meets the condition; Include is not consulted, so the caller
        /// decides whether a true result keeps or drops the model. Null text is treated as empty,
        /// so a Contains filter with empty Text still returns true for it.
        /// </summary>
        public bool Test(string text)
        {
            if (text == null) text = string.Empty;
            switch (this.FilterSelectionType)
            {
                case FilterSelectionType.Equals:
                    // String tests compare upper-cased copies to ignore case; _Text must be
                    // non-null, or ToUpper throws.
                    return (text.ToUpper() == _Text.ToUpper());
                case FilterSelectionType.Contains:
                    return (text.ToUpper().Contains(_Text.ToUpper()));
                case FilterSelectionType.EndsWith:
                    return (text.ToUpper().EndsWith(_Text.ToUpper()));
                case FilterSelectionType.StartsWith:
                    return (text.ToUpper().StartsWith(_Text.ToUpper()));
                case FilterSelectionType.Regex:
                    // Unanchored search: pattern rvt matches any text containing rvt in any case.
                    // An invalid pattern makes the Regex constructor throw ArgumentException to
                    // the caller.
                    _regex = new Regex(_Text, RegexOptions.IgnoreCase);
                    return _regex.IsMatch(text);
                default:
                    // Reached only for a parsed member that none of the cases above handles.
                    throw new ApplicationException("Unrecognized Filter Type: " + this.FilterSelectionType.ToString());
            }
        }

        /// <summary>
        /// Starts with an unassigned Project reference so ProjectId can be set directly until a
        /// Project is assigned or loaded.
        /// </summary>
        public FileFilter()
        {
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
                    // Blocks a raw key change once Project is loaded or assigned; change the
                    // project through the Project property instead.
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Include", DbType="Bit NOT NULL")]
        public bool Include
        {
            get
            {
                return this._Include;
            }
            set
            {
                if ((this._Include != value))
                {
                    this.SendPropertyChanging();
                    this._Include = value;
                    this.SendPropertyChanged("Include");
                }
            }
        }

        /// <summary>
        /// Must hold a FilterSelectionType name; the setter doesn't check it, so a bad value only
        /// fails later, when it is parsed.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FilterType", DbType="NVarChar(25) NOT NULL", CanBeNull=false)]
        public string FilterType
        {
            get
            {
                return this._FilterType;
            }
            set
            {
                if ((this._FilterType != value))
                {
                    this.SendPropertyChanging();
                    this._FilterType = value;
                    this.SendPropertyChanged("FilterType");
                }
            }
        }

        /// <summary>
        /// Literal text or a regular expression, depending on FilterType.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Text", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
        public string Text
        {
            get
            {
                return this._Text;
            }
            set
            {
                if ((this._Text != value))
                {
                    this.SendPropertyChanging();
                    this._Text = value;
                    this.SendPropertyChanged("Text");
                }
            }
        }
        
        /// <summary>
        /// Moves this filter from the previous project's FileFilters to the new one's and copies
        /// the new Id into _ProjectId, or 0 when given null. The reference is cleared before the
        /// old removal, and a first assignment runs even if it equals the current value.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FileFilter", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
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
                        previousValue.FileFilters.Remove(this);
                    }
                    this._Project.Entity = value;
                    if ((value != null))
                    {
                        value.FileFilters.Add(this);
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
        /// One shared empty-name args object serves every changing notification.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
    }
}
