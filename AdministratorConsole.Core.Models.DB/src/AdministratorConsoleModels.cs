/*
 * Holds the console's data models: two LINQ to SQL entities, FolderPermission and LocalServer,
 * which raise PropertyChanging before and PropertyChanged after each column change and keep both
 * ends of their associations in step, plus plain classes that carry form, level drawing,
 * certificate, diagnostic and lock data. FormField turns a stored value into a display value by a
 * unit factor and checks new input against a SQL column type name. Level cuts SVG markup apart
 * with regular expressions and decorates it for a page. LocalCertificate and LockItem each parse
 * one delimited string in their constructor and expose the parts as properties.
 */
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Maps one row of dbo.FolderPermission: the row points to a project and optionally to a user
    /// or a group. The association setters below keep each id column equal to the id of the
    /// attached entity.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FolderPermission")]
    public class FolderPermission : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Passed to every PropertyChanging notification, so handlers get an empty property name
        /// and learn only that some column of this entity is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private int _Id;
        
        private int _ProjectId;
        
        private System.Nullable<int> _RevitUserId;
        
        private System.Nullable<int> _GroupId;
        
        private string _RelativePath;
        
        private System.Nullable<bool> _AllowAccess;
        
        /// <summary>
        /// EntityRef fields hold the related rows once they are loaded or assigned; after that, the
        /// matching id setter refuses changes.
        /// </summary>
        private EntityRef<UserGroup> _UserGroup;
        
        private EntityRef<RevitUser> _RevitUser;

        private EntityRef<Project> _Project;

        /// <summary>
        /// Display name of whoever the permission applies to: the user's first and last name joined
        /// by a space when RevitUserId is set, else the group name when GroupId is set, else
        /// "Everyone". The user check runs first, so a row carrying both ids reports the user. The
        /// name is read through RevitUser or UserGroup, so the related entity must be available
        /// whenever its id is set.
        /// </summary>
        public string PermissionOwner
        {
            get
            {
                if (RevitUserId.HasValue)
                {
                    return this.RevitUser.Firstname + " " + this.RevitUser.Lastname;
                }
                if (GroupId.HasValue)
                {
                    return this.UserGroup.Name;
                }
                return "Everyone";
            }
        }
        
        public FolderPermission()
        {
            // default(EntityRef<T>) starts each reference with no entity and
            // HasLoadedOrAssignedValue false, which the association setters below test.
            this._UserGroup = default(EntityRef<UserGroup>);
            this._RevitUser = default(EntityRef<RevitUser>);
            this._Project = default(EntityRef<Project>);
        }
        
        /// <summary>
        /// The database generates this identity value, and AutoSync.OnInsert copies it back into
        /// the entity after an insert, so a new entity reads 0 until it is submitted.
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
                // The equality check skips notifications when the same value is assigned again, so
                // change tracking only sees real changes.
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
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
                    // Once the Project reference is loaded or assigned, changing the raw key would
                    // let key and reference disagree, so this throws
                    // ForeignKeyReferenceAlreadyHasValueException. Change the Project property
                    // instead, which updates the key itself.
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int")]
        public System.Nullable<int> RevitUserId
        {
            get
            {
                return this._RevitUserId;
            }
            set
            {
                if ((this._RevitUserId != value))
                {
                    // Same guard as ProjectId: after RevitUser is loaded or assigned, set the
                    // reference rather than the id.
                    if (this._RevitUser.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._RevitUserId = value;
                    this.SendPropertyChanged("RevitUserId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupId", DbType="Int")]
        public System.Nullable<int> GroupId
        {
            get
            {
                return this._GroupId;
            }
            set
            {
                if ((this._GroupId != value))
                {
                    // After UserGroup is loaded or assigned, only the UserGroup setter may change
                    // GroupId.
                    if (this._UserGroup.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._GroupId = value;
                    this.SendPropertyChanged("GroupId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RelativePath", DbType="NVarChar(MAX)")]
        public string RelativePath
        {
            get
            {
                return this._RelativePath;
            }
            set
            {
                if ((this._RelativePath != value))
                {
                    this.SendPropertyChanging();
                    this._RelativePath = value;
                    this.SendPropertyChanged("RelativePath");
                }
            }
        }
        
        /// <summary>
        /// Nullable bit column; this class does not map null to either allow or deny.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AllowAccess", DbType="Bit")]
        public System.Nullable<bool> AllowAccess
        {
            get
            {
                return this._AllowAccess;
            }
            set
            {
                if ((this._AllowAccess != value))
                {
                    this.SendPropertyChanging();
                    this._AllowAccess = value;
                    this.SendPropertyChanged("AllowAccess");
                }
            }
        }
        
        /// <summary>
        /// Joins GroupId to the group's Id. The CASCADE rule describes the database constraint:
        /// deleting the group deletes its folder permissions.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_FolderPermission", Storage="_UserGroup", ThisKey="GroupId", OtherKey="Id", IsForeignKey=true, DeleteRule="CASCADE")]
        public UserGroup UserGroup
        {
            get
            {
                return this._UserGroup.Entity;
            }
            set
            {
                UserGroup previousValue = this._UserGroup.Entity;
                // Runs when the entity differs or when the reference was never loaded or assigned,
                // so assigning null to a fresh reference still marks it as assigned and clears
                // GroupId.
                if (((previousValue != value) 
                            || (this._UserGroup.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before the entity leaves the old group's
                        // collection. If that removal calls back into this setter with null,
                        // previousValue is already null and the call does nothing instead of
                        // recursing.
                        this._UserGroup.Entity = null;
                        previousValue.FolderPermissions.Remove(this);
                    }
                    this._UserGroup.Entity = value;
                    if ((value != null))
                    {
                        // Adding to the new group's collection keeps the other side in step. The
                        // key is written to the field, not the GroupId property, because the
                        // property's guard would throw now that the reference holds a value.
                        value.FolderPermissions.Add(this);
                        this._GroupId = value.Id;
                    }
                    else
                    {
                        // Detaching the group sets the key to null, so the row no longer points to
                        // any group.
                        this._GroupId = default(Nullable<int>);
                    }
                    this.SendPropertyChanged("UserGroup");
                }
            }
        }
        
        /// <summary>
        /// Joins RevitUserId to the user's Id, with the same cascading delete rule as the group
        /// association.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_FolderPermission", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true, DeleteRule="CASCADE")]
        public RevitUser RevitUser
        {
            get
            {
                return this._RevitUser.Entity;
            }
            set
            {
                // Mirrors the UserGroup setter: it clears the old side first, then sets the
                // reference, the new side's collection and the RevitUserId field together.
                RevitUser previousValue = this._RevitUser.Entity;
                if (((previousValue != value) 
                            || (this._RevitUser.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._RevitUser.Entity = null;
                        previousValue.FolderPermissions.Remove(this);
                    }
                    this._RevitUser.Entity = value;
                    if ((value != null))
                    {
                        value.FolderPermissions.Add(this);
                        this._RevitUserId = value.Id;
                    }
                    else
                    {
                        this._RevitUserId = default(Nullable<int>);
                    }
                    this.SendPropertyChanged("RevitUser");
                }
            }
        }
        
        /// <summary>
        /// DeleteOnNull=true makes LINQ to SQL mark this row for deletion when Project is set to
        /// null, which matches ProjectId being NOT NULL.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FolderPermission", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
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
                        previousValue.FolderPermissions.Remove(this);
                    }
                    this._Project.Entity = value;
                    if ((value != null))
                    {
                        value.FolderPermissions.Add(this);
                        this._ProjectId = value.Id;
                    }
                    else
                    {
                        // ProjectId is a non-nullable int, so detaching writes 0 rather than null;
                        // with DeleteOnNull the row is marked for deletion rather than saved with
                        // that key.
                        this._ProjectId = default(int);
                    }
                    this.SendPropertyChanged("Project");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Virtual hooks that raise the two events. Each checks for subscribers first, because
        /// invoking an event with none attached would throw NullReferenceException.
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
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Holds one Id and Title pair; FormField keeps a list of these and looks entries up by either
    /// value.
    /// </summary>
    public class ForeignKeyField
    {
        public string Id { get; set; }

        public string Title { get; set; }
    }
    
    /// <summary>
    /// Describes one editable field of a form: where its value lives (table, column, source), how
    /// it is shown (title, units, tooltip, group, order) and which rules apply to editing it.
    /// </summary>
    public class FormField
    {
        public FormField()
        {
            // Lists start empty rather than null, so the lookups and loops below can iterate them
            // without a null check unless a caller assigns null later.
            ForeignKeyFields = new List<ForeignKeyField>();
            Options = new List<string>();
            DataRules = new List<DataEditRule>();
            DisabledFromEdit = false;
            ReadOnly = false;
            DataType = "String";
            Source = "Revit";
            Units = string.Empty;
            Tooltip = string.Empty;
            Hidden = false;
            DirectEdit = false;
            SequenceNo = 99999;
            GroupName = string.Empty;
            // A factor of 1.0 makes DerivedValue return Value unconverted until a factor above 1
            // is set.
            UnitFactor = 1.0;
        }

        public string Id { get; set; }

        public string Title { get; set; }

        public string DatabaseTable { get; set; }

        public string DatabaseField { get; set; }

        public string DataType { get; set; }

        public string Source { get; set; }

        public string Units { get; set; }

        public double UnitFactor { get; set; }

        public bool Hidden { get; set; }

        public bool DisabledFromEdit { get; set; }

        public bool ReadOnly { get; set; }

        public bool ForeignKey { get; set; }

        /// <summary>
        /// SQL type name read by newValueIsValid, compared after trimming and lower-casing.
        /// </summary>
        public string DatabaseColumnType { get; set; }

        public string Value { get; set; }

        public int ModelRefId { get; set; }

        public string Tooltip { get; set; }

        public string Additional { get; set; }

        public bool DirectEdit { get; set; }

        public int SequenceNo { get; set; }

        public string GroupName { get; set; }
        
        public IList<ForeignKeyField> ForeignKeyFields { get; set; }

        public IList<string> Options { get; set; }

        public IList<DataEditRule> DataRules { get; set; }

        /// <summary>
        /// Display form of Value: null becomes an empty string. When UnitFactor is above 1 on a
        /// field that is not a foreign key, the text is parsed as a number and multiplied. For
        /// example, Value "10" with UnitFactor 2.5 gives "25"; with UnitFactor 1 it stays "10".
        /// </summary>
        public string DerivedValue 
        { 
            get
            {
                string returnString = string.Empty;
                
                if (Value == null)
                {
                    returnString = string.Empty;
                }
                else
                {
                    returnString = Value;
                }

                //use value from model (Value) if this is a foreign key field;
                //also use value if UnitFactor <= 1.0; this prevents silly conversions from "10 days" -> "3,652,500 days"
                if (ForeignKey || UnitFactor <= 1)
                {
                    return returnString;
                }

                try
                {
                    // Parsing and formatting use the current culture. Text that is not a number,
                    // such as "n/a", or the empty string produced from a null Value, makes
                    // double.Parse throw, and the catch returns the text unchanged.
                    double temp = double.Parse(returnString.Trim()) * UnitFactor;
                    return temp.ToString();
                }
                catch (Exception)
                {
                    return returnString;
                }
            }
        } 

        /// <summary>
        /// Returns the Options list itself, not a copy, so changes to the result change the field;
        /// only a null Options yields a fresh empty list.
        /// </summary>
        public IList<string> GetComboOptions()
        {
            if (Options != null)
            {
                return Options;
            }

            return new List<string>();
        }

        /// <summary>
        /// Compares titles after trimming and lower-casing both sides, so " Status " matches
        /// "status". Returns the first match or null. Each entry's Title and the argument must be
        /// non-null, or Trim throws.
        /// </summary>
        public ForeignKeyField GetForeignKeyFieldByName(string fieldName)
        {
            foreach (ForeignKeyField fk in ForeignKeyFields)
            {
                if (fk.Title.Trim().ToLower() == fieldName.Trim().ToLower())
                {
                    return fk;
                }
            }

            return null;
        }

        /// <summary>
        /// Same matching as the title lookup, applied to Id instead.
        /// </summary>
        public ForeignKeyField GetForeignKeyFieldById(string fieldId)
        {
            foreach (ForeignKeyField fk in ForeignKeyFields)
            {
                if (fk.Id.Trim().ToLower() == fieldId.Trim().ToLower())
                {
                    return fk;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether text parses as the type named by DatabaseColumnType, which must be set
        /// because the constructor leaves it null. Integer types accept "12" but not "12.5";
        /// decimal and float accept "12.5"; any other type name, such as nvarchar, accepts
        /// everything.
        /// </summary>
        public bool newValueIsValid(string value)
        {
            switch (DatabaseColumnType.Trim().ToLower())
            {
                case "int":
                case "tinyint":
                case "smallint":
                    try
                    {
                        int test = int.Parse(value);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                // DateTime.Parse follows the current culture's date formats, so the same text can
                // pass or fail depending on the machine's culture.
                case "datetime":
                case "datetime2":
                    try
                    {
                        DateTime temp = DateTime.Parse(value);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                case "decimal":
                case "float":
                    try
                    {
                        double temp2 = double.Parse(value);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                default:
                    return true;
            }
        }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Groups the fields of one form row under an id; the field list starts empty.
    /// </summary>
    public class FormRow
    {
        public FormRow()
        {
            FormFields = new List<FormField>();
        }

        public string UniqueId { get; set; }

        public IList<FormField> FormFields { get; set; }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Pairs an id with a display name.
    /// </summary>
    public class FormType
    {
        public string UniqueId { get; set; }

        public string Name { get; set; }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Simple mutable name and value pair. Being non-generic, it does not clash with the generic
    /// System.Collections.Generic.KeyValuePair imported above.
    /// </summary>
    public class KeyValuePair
    {
        public KeyValuePair(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    using System.Text.RegularExpressions;
    using AdministratorConsole.Core.Models.DB.Reporting;
    
    /// <summary>
    /// One level prepared for display: its SVG drawing in Graphic, its markers, and an optional
    /// phase and model used in its id and title.
    /// </summary>
    public class Level
    {
        public Level()
        {
            LevelMarkers = new List<LevelMarker>();
        }

        public string UniqueId { get; set; }


        public string Name { get; set; }


        public double Elevation { get; set; }


        public string Graphic { get; set; }

        /// <summary>
        /// Builds an element id from the level's UniqueId and, when a phase is set, the phase's
        /// UniqueId, with colons removed from both. For example, level "a:1" in phase "p:2" gives
        /// "level-svg_a1_p2", and without a phase "level-svg_a1_". UniqueId must be non-null.
        /// </summary>
        public string HTMLId
        {
            get
            {
                if (this.Phase != null)
                {
                    return "level-svg_" + this.UniqueId.Replace(":", "") + "_" + this.Phase.UniqueId.Replace(":", "");
                }
                else
                {
                    return "level-svg_" + this.UniqueId.Replace(":", "") + "_";
                }
            }
        }

        /// <summary>
        /// Takes the first opening svg tag from Graphic, or "&lt;svg&gt;" when there is none, and
        /// inserts the id and class attributes right after "&lt;svg". For example, "&lt;svg
        /// width='5'&gt;" becomes "&lt;svg id="..." class="level-svg"  width='5'&gt;". Graphic must
        /// be non-null.
        /// </summary>
        public string SVGElement
        {
            get
            {
                Regex regex = new Regex(@"<svg[^>]*>");
                Match match = regex.Match(this.Graphic);

                string element = (match != null && match.Success) ? match.Value : "<svg>";
                return element.Replace("<svg", "<svg id=\"" + this.HTMLId + "\" class=\"level-svg\" ");
            }
        }

        public List<string> SVGRooms
        {
            get
            {
                // Line breaks are removed first because '.' in the pattern does not match a
                // newline, so a group written over several lines would otherwise not be found.
                // Only Environment.NewLine is removed, so other line endings stay in the text.
                string g = Graphic.Replace(Environment.NewLine, string.Empty);
                List<string> result = new List<string>();

                // Matches "<g " with attributes up to the nearest "</g>". The lazy .*? stops at
                // the first closing tag, so a group holding another group ends at the inner one. A
                // bare "<g>" without attributes is not matched.
                Regex regex = new Regex(@"<g [^>]*>(.*?)</g>");
                foreach (Match m in regex.Matches(g))
                {
                    result.Add(m.Value);
                }

                return result;
            }
        }

        public List<string> SVGTexts
        {
            get
            {
                List<string> result = new List<string>();

                // Unlike SVGRooms, Graphic is searched as is, so a text element whose content
                // spans a line break is not matched.
                Regex regex = new Regex(@"<text[^>]*>(.*?)</text>");
                foreach (Match m in regex.Matches(this.Graphic))
                {
                    result.Add(m.Value);
                }

                return result;
            }
        }

        public bool ShowPhaseInTitle { get; set; }

        public bool ShowModelInTitle { get; set; }

        public Phase Phase { get; set; }

        public IList<LevelMarker> LevelMarkers { get; set; }

        public string ModelName { get; set; }

        public string ModelId { get; set; }

        /// <summary>
        /// Returns the first marker whose UniqueId equals the argument exactly (case-sensitive), or
        /// null.
        /// </summary>
        public LevelMarker GetLevelMarker(string uniqueId)
        {
            return LevelMarkers.FirstOrDefault(l => l.UniqueId == uniqueId);
        }

        /// <summary>
        /// Adds an inline fill style to every "&lt;g " tag in the given markup. For example, "&lt;g
        /// id='r1'&gt;" with "#f00" becomes "&lt;g style='fill:#f00' id='r1'&gt;".
        /// </summary>
        public string AppendFillColorToGroup(string groupElement, string color)
        {
            return groupElement.Replace("<g ", "<g style='fill:" + color + "' ");
        }

        /// <summary>
        /// Returns the first id attribute value, trying single quotes before double quotes. For
        /// "&lt;g id='r1'&gt;" the match is "id='r1'"; removing "id=" leaves "'r1'", and trimming
        /// the quotes gives "r1". Returns an empty string when neither form is present.
        /// </summary>
        public string getIdFromGroup(string groupElement)
        {
            Regex idRegex = new Regex("id='(.*?)'");
            Regex idRegexAlt = new Regex("id=\"(.*?)\"");

            // Each loop returns on its first match, so only the first id in the markup is used.
            foreach (Match idMatch in idRegex.Matches(groupElement))
            {
                return idMatch.Value.Replace("id=", string.Empty).Trim('\'');
            }

            foreach (Match idMatch in idRegexAlt.Matches(groupElement))
            {
                return idMatch.Value.Replace("id=", string.Empty).Trim('\"');
            }

            return string.Empty;
        }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Position of one marker on a level; both coordinates are kept as text.
    /// </summary>
    public class LevelMarker
    {
        public string Type { get; set; }

        public string UniqueId { get; set; }

        public string XPos { get; set; }

        public string YPos { get; set; }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    /// <summary>
    /// Parses a certificate subject written as slash-separated key=value parts, keeping the raw
    /// text and a validity flag passed in by the caller.
    /// </summary>
    public class LocalCertificate
    {
        private string raw;
        private bool valid;
        private string country;
        private string state;
        private string city;
        private string company;
        private string department;
        private string certificateName;
        private string name;
        private string email;

        public LocalCertificate(bool isValid, string certificateRaw)
        {
            this.valid = isValid;
            this.raw = certificateRaw;

            //Iterate through the certificate string to parse the individual values.
            string[] certSplit = certificateRaw.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            // For "/C=US/ST=X/CN=host", splitting on "/" with empty entries removed gives "C=US",
            // "ST=X" and "CN=host". A value that itself contains "/" is split apart.
            foreach (string cs in certSplit)
            {
                // Only the part after the first "=" is kept, so "CN=a=b" stores "a". A part with
                // nothing after "=" has no second element, and indexing it throws
                // IndexOutOfRangeException.
                string[] keyValuePair = cs.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                // Keys are trimmed and compared case-insensitively. Values are stored untrimmed,
                // and unknown keys are ignored, leaving their properties null.
                switch (keyValuePair[0].Trim().ToLower())
                {
                    case "c":
                        this.country = keyValuePair[1];
                        break;

                    case "st":
                        this.state = keyValuePair[1];
                        break;

                    case "l":
                        this.city = keyValuePair[1];
                        break;

                    case "o":
                        this.company = keyValuePair[1];
                        break;
                    
                    case "ou":
                        this.department = keyValuePair[1];
                        break;

                    case "cn":
                        this.certificateName = keyValuePair[1];
                        break;

                    case "name":
                        this.name = keyValuePair[1];
                        break;

                    case "emailaddress":
                        this.email = keyValuePair[1];
                        break;

                }
            }

        }

        //Raw Properties
        public string Raw
        {
            get
            {
                return this.raw;
            }
            // Setting Raw later does not re-parse it; the parsed properties keep the values from
            // the constructor.
            set
            {
                this.raw = value;
            }
        }

        public bool Valid
        {
            get
            {
                return this.valid;
            }
            set
            {
                this.valid = value;
            }
        }
        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                this.country = value;
            }
        }
        public string City
        {
            get
            {
                return this.city;
            }
            set
            {
                this.city = value;
            }
        }
        public string State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }
        public string Company
        {
            get
            {
                return this.company;
            }
            set
            {
                this.company = value;
            }
        }
        public string Department
        {
            get
            {
                return this.department;
            }
            set
            {
                this.department = value;
            }
        }
        public string CertificateName
        {
            get
            {
                return this.certificateName;
            }
            set
            {
                this.certificateName = value;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }

    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;
    
    public class DiagnosticPlotPoint
    {
        private string diagnosticType;
        private DateTime dateRecorded;
        private float value;

        public DiagnosticPlotPoint(string diagnosticType, DateTime dateRecorded, float value)
        {
            this.diagnosticType = diagnosticType;
            this.dateRecorded = dateRecorded;
            this.value = value;
        }

        public string DiagnosticType
        {
            get
            {
                return this.diagnosticType;
            }
            set
            {
                this.diagnosticType = value;
            }
        }
        /// <summary>
        /// Read-only: the recording time can only come through the constructor.
        /// </summary>
        public DateTime DateRecorded
        {
            get
            {
                return this.dateRecorded;
            }
        }
        public float Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
    }
}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Maps one row of dbo.LocalServer, with its files and health packages as one-to-many
    /// associations. Their EntitySets set each child's back reference to this server when it is
    /// added and clear it when it is removed.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.LocalServer")]
    public class LocalServer : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private int _Id;
        
        private string _Name;
        
        private string _ExternalIP;
        
        private System.Nullable<double> _Latitude;
        
        private System.Nullable<double> _Longitude;
        
        private string _Location;
        
        private string _IpAddress;
        
        private string _WebserviceInstallation;
        
        private string _CertificateId;
        private System.Nullable<System.DateTime> _LastConnection;

        private string _ConnectionType;

        private EntitySet<LocalServerFile> _LocalServerFiles;

        private EntitySet<ServerHealthPackage> _ServerHealthPackages;

        /// <summary>
        /// Returns a new list of the server's files ordered by Path on each call. Reading it
        /// enumerates LocalServerFiles, which loads them if they have not been loaded yet, and
        /// changes to the returned list do not touch the EntitySet.
        /// </summary>
        public System.Collections.Generic.List<LocalServerFile> ServerFiles
        {
            get { return this.LocalServerFiles.OrderBy(lsf => lsf.Path).ToList(); }
        }
        
        public LocalServer()
        {
            // The attach and detach callbacks run when an entity is added to or removed from the
            // set, keeping the child's LocalServer reference in step.
            this._LocalServerFiles = new EntitySet<LocalServerFile>(new Action<LocalServerFile>(this.attach_LocalServerFiles), new Action<LocalServerFile>(this.detach_LocalServerFiles));
            this._ServerHealthPackages = new EntitySet<ServerHealthPackage>(new Action<ServerHealthPackage>(this.attach_ServerHealthPackages), new Action<ServerHealthPackage>(this.detach_ServerHealthPackages));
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalIP", DbType="NVarChar(15)")]
        public string ExternalIP
        {
            get
            {
                return this._ExternalIP;
            }
            set
            {
                if ((this._ExternalIP != value))
                {
                    this.SendPropertyChanging();
                    this._ExternalIP = value;
                    this.SendPropertyChanged("ExternalIP");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Latitude", DbType="Float")]
        public System.Nullable<double> Latitude
        {
            get
            {
                return this._Latitude;
            }
            set
            {
                if ((this._Latitude != value))
                {
                    this.SendPropertyChanging();
                    this._Latitude = value;
                    this.SendPropertyChanged("Latitude");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Longitude", DbType="Float")]
        public System.Nullable<double> Longitude
        {
            get
            {
                return this._Longitude;
            }
            set
            {
                if ((this._Longitude != value))
                {
                    this.SendPropertyChanging();
                    this._Longitude = value;
                    this.SendPropertyChanged("Longitude");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Location", DbType="NVarChar(255)")]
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IpAddress", DbType="NVarChar(15)")]
        public string IpAddress
        {
            get
            {
                return this._IpAddress;
            }
            set
            {
                if ((this._IpAddress != value))
                {
                    this.SendPropertyChanging();
                    this._IpAddress = value;
                    this.SendPropertyChanged("IpAddress");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WebserviceInstallation", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
        public string WebserviceInstallation
        {
            get
            {
                return this._WebserviceInstallation;
            }
            set
            {
                if ((this._WebserviceInstallation != value))
                {
                    this.SendPropertyChanging();
                    this._WebserviceInstallation = value;
                    this.SendPropertyChanged("WebserviceInstallation");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CertificateId", DbType="NVarChar(50)")]
        public string CertificateId
        {
            get
            {
                return this._CertificateId;
            }
            set
            {
                if ((this._CertificateId != value))
                {
                    this.SendPropertyChanging();
                    this._CertificateId = value;
                    this.SendPropertyChanged("CertificateId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastConnection", DbType="DateTime")]
        public System.Nullable<System.DateTime> LastConnection
        {
            get
            {
                return this._LastConnection;
            }
            set
            {
                if ((this._LastConnection != value))
                {
                    this.SendPropertyChanging();
                    this._LastConnection = value;
                    this.SendPropertyChanged("LastConnection");
                }
            }
        }
        
        /// <summary>
        /// The database limits ConnectionType to three characters and does not allow null.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConnectionType", DbType="NVarChar(3) NOT NULL", CanBeNull=false)]
        public string ConnectionType
        {
            get
            {
                return this._ConnectionType;
            }
            set
            {
                if ((this._ConnectionType != value))
                {
                    this.SendPropertyChanging();
                    this._ConnectionType = value;
                    this.SendPropertyChanged("ConnectionType");
                }
            }
        }
        
        /// <summary>
        /// Joins this server's Id to each file's ServerId column.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="LocalServer_LocalServerFile", Storage="_LocalServerFiles", ThisKey="Id", OtherKey="ServerId")]
        public EntitySet<LocalServerFile> LocalServerFiles
        {
            get
            {
                return this._LocalServerFiles;
            }
            set
            {
                // Assign replaces the set's contents with the given entities, so the detach and
                // attach callbacks run for removed and added items instead of the field being
                // swapped.
                this._LocalServerFiles.Assign(value);
            }
        }
        
        /// <summary>
        /// Joins this server's Id to each health package's LocalServerId column.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="LocalServer_ServerHealthPackage", Storage="_ServerHealthPackages", ThisKey="Id", OtherKey="LocalServerId")]
        public EntitySet<ServerHealthPackage> ServerHealthPackages
        {
            get
            {
                return this._ServerHealthPackages;
            }
            set
            {
                this._ServerHealthPackages.Assign(value);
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
        
        /// <summary>
        /// Raises PropertyChanging on this server before pointing the child at it, so change
        /// tracking is told that this entity is changing.
        /// </summary>
        private void attach_LocalServerFiles(LocalServerFile entity)
        {
            this.SendPropertyChanging();
            entity.LocalServer = this;
        }
        
        /// <summary>
        /// Removing a file from the set sets its LocalServer to null through the file's own setter.
        /// </summary>
        private void detach_LocalServerFiles(LocalServerFile entity)
        {
            this.SendPropertyChanging();
            entity.LocalServer = null;
        }
        
        private void attach_ServerHealthPackages(ServerHealthPackage entity)
        {
            this.SendPropertyChanging();
            entity.LocalServer = this;
        }
        
        private void detach_ServerHealthPackages(ServerHealthPackage entity)
        {
            this.SendPropertyChanging();
            entity.LocalServer = null;
        }
    }

}
namespace AdministratorConsole.Core.Models.DB
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Parses a lock string of at least three '|'-separated parts: user name, specific lock type
    /// and creation time, in that order.
    /// </summary>
    public class LockItem
    {
        private LockType itemLockType;
        private string username;
        private string specificLockType;
        private string dateCreated;

        public LockItem(string lockString)
        {
            // For "u1|edit|t" the parts are "u1", "edit" and "t". Parts after the third are
            // ignored, and fewer than three throw an Exception whose message includes the whole
            // string.
            string[] splitLockString = lockString.Split('|');

            if (splitLockString.Length >= 3)
            {
                username = splitLockString[0];
                specificLockType = splitLockString[1];
                dateCreated = splitLockString[2];
            }
            else
            {
                throw new Exception("An invalid lock string was provided: " + lockString); 
            }
        }

        public LockType ItemLockType
        {
            get
            {
                return itemLockType;
            }
            set
            {
                itemLockType = value;
            }
        }
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }
        public string SpecificLockType
        {
            get
            {
                return specificLockType;
            }
            set
            {
                specificLockType = value;
            }
        }
        public string DateCreated
        {
            get
            {
                return dateCreated;
            } 
            set
            {
                dateCreated = value;
            }
        }
        /// <summary>
        /// Parses DateCreated with DateTime.Parse in the current culture. If the text cannot be
        /// parsed or is null, it returns the current local time instead, so such a lock looks as if
        /// it was created just now.
        /// </summary>
        public DateTime ParsedDateTime
        {
            get
            {
                try
                {
                    return DateTime.Parse(dateCreated);
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }
    }
}
