/*
 * Maps three tables to entity classes through the System.Data.Linq mapping attributes: Revit
 * server models, local servers and external Revit models. Every column setter does nothing when
 * the value is unchanged; otherwise it raises PropertyChanging, stores the value, then raises
 * PropertyChanged with the property name. Foreign-key columns and their EntityRef properties are
 * kept in step, and each EntitySet is built with attach and detach callbacks that set or clear the
 * child's back-reference. Both model classes also match stored paths against user input. They
 * treat '\' and '/' alike, ignore case, and allow an optional leading "Projects" folder.
 * RevitServerModel also splits its path into project name, relative path and file name.
 */
namespace Telsavia.Tasks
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
	/// Row of dbo.RevitServerModels. Id is generated by the database. The model may belong to a
	/// Project through the nullable ProjectId and owns a set of LocalServerFile rows through their
	/// ModelId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitServerModels")]
	public class RevitServerModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// A single shared instance is passed with every PropertyChanging event from this class.
		/// Because its property name is empty, listeners learn that something is about to change
		/// but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _Path;

		private System.DateTime _LastModified;

		private string _RevitVersion;

		private int _VersionNumber;

		private string _LastModifiedBy;

		private string _ExternalId;

		/// <summary>
		/// Nullable, so a model can exist without a project; the Project setter writes this field
		/// directly to keep it equal to the Project's Id.
		/// </summary>
		private System.Nullable<int> _ProjectId;

		private int _Priority;

		private string _RevitBuild;

		private string _URN;

		private System.Nullable<long> _ModelSize;

		private System.Guid _DalrafenModelId;

		/// <summary>
		/// Created in the constructor with callbacks, so adding or removing a file here also sets
		/// or clears that file's RevitServerModel.
		/// </summary>
		private EntitySet<LocalServerFile> _LocalServerFiles;

		/// <summary>
		/// Holds the Project reference loaded or assigned for ProjectId; once it has a value,
		/// ProjectId can no longer be set directly.
		/// </summary>
		private EntityRef<Project> _Project;

        public override string ToString()
        {
			// LastModified is concatenated with the current culture's default DateTime format, so
			// the text differs between machines with different cultures.
			return this.Path + " ver: " + this.VersionNumber.ToString() + " date: " + this.LastModified;
        }

		/// <summary>
		/// Compared case-insensitively with the start of Path and then removed by its length of
		/// eight characters.
		/// </summary>
		const string PROJECTPREFIX = "Projects";
        /// <summary>
        /// Takes the first folder after an optional leading "Projects" as the project name. For
        /// example, "Projects\Alpha\Models\a.rvt" loses "Projects" to give "\Alpha\Models\a.rvt",
        /// then loses the backslash to give "Alpha\Models\a.rvt". The first separator is at index
        /// 5, so the result is "Alpha". "Alpha\a.rvt" gives "Alpha" as well.
        /// </summary>
        public string GetProject()
        {
			string path = this.Path;
			if(this.Path.ToUpper().StartsWith(PROJECTPREFIX.ToUpper()))
            {
				path = this.Path.Substring(PROJECTPREFIX.Length);
            }

			// Only a single leading backslash is removed here.
			if (path.StartsWith(@"\")) { path = path.Substring(1);  }

			int index = path.IndexOfAny(new char[] { '\\', '/' });

			// If there is no separator, the whole remaining path is treated as the project name. A
			// Path of exactly "Projects" gives an empty string.
			if (index > 0)
            {
				path = path.Substring(0, index);
            }

			return path;
        }

		/// <summary>
		/// Returns Path after the project name found by GetProject. For
		/// "Projects\Alpha\Models\a.rvt" the project is "Alpha", found at index 9; adding its
		/// length 5 gives 14. Substring(14) is "\Models\a.rvt", and trimming the backslash leaves
		/// "Models\a.rvt".
		/// </summary>
		public string GetPathWithoutProject()
        {
			string project = this.GetProject();
			// IndexOf finds the first occurrence, compared by the current culture and
			// case-sensitively. An empty project name is found at index 0, so the whole Path is
			// returned, minus one leading backslash.
			int index = this.Path.IndexOf(project);

			index += project.Length;

			string path = this.Path.Substring(index);
			if (path.StartsWith(@"\")) { path = path.Substring(1);  }

			return path;
        }

		/// <summary>
		/// Returns the text after the last '\' or '/', so "Alpha/Models\a.rvt" gives "a.rvt". A
		/// path with no separator is returned unchanged, and a path ending in a separator gives an
		/// empty string.
		/// </summary>
		public string GetName()
        {
			string name = this.Path;
			int index = this.Path.LastIndexOfAny(new char[] { '\\', '/' });

			if(index>= 0)
            {
				name = name.Substring(index + 1);
            }

			return name;
        }

		//! Returns model hash code based on the model name.
		// This enables a "reference" Id number when model not yet registered.
		//
		public Int32 GetModelRefId()
        {
			// The value is computed from GetName's result alone, so the folders in Path play no
			// part in it.
			return this.GetName().GetLegacyHashCode();
        }

		//! Returns whether input modelId matches the model ExternalId.
		//
		public Boolean MatchesModelId(String modelId)
        {
			// A null input never matches, even when ExternalId is also null.
			if (modelId == null)
            {
				return false;
            }

			// String equality is ordinal and case-sensitive, unlike the path matching below.
			if (modelId == this.ExternalId) { return true; }
			return false;
		}


		/// <summary>
		/// Input must not be null: Contains is called before the try block. Both sides are
		/// normalised first. Without '*' the compare is an exact, case-insensitive one that also
		/// accepts a "Projects/" prefix on either side. With '*' a regular expression anchored to
		/// the whole path is built.
		/// </summary>
		public Boolean MatchesPath(string input)
		{
			bool usesWildcard = input.Contains("*");

			// Turning every backslash into '/' and trimming all leading slashes makes
			// "\Projects\Alpha\a.rvt" and "Projects/Alpha/a.rvt" the same text.
			input = input.Replace(@"\", "/").TrimStart(new char[] { '/' });
			string path = this.Path.Replace(@"\", "/").TrimStart(new char[] { '/' });

			if (usesWildcard == false)
			{
				// Equal texts match, and so do texts that differ only by a leading "Projects/" on
				// either side. For example, input "alpha/a.rvt" matches Path
				// "Projects\Alpha\a.rvt" through the third check.
				if (path.ToUpper() == input.ToUpper()) { return true; }
				if (("Projects/" + path).ToUpper() == input.ToUpper()) { return true; }
				if (path.ToUpper() == ("Projects/" + input).ToUpper()) { return true; }
				return false;
			}

			//this part only if the input uses wildcard
			try
			{
				string pattern = System.Text.RegularExpressions.Regex.Escape(input);
				pattern = pattern.Replace(@"\*", ".*");

				var regx = new System.Text.RegularExpressions.Regex("^" + pattern + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				// first, match without prefix - only search
				var match = regx.IsMatch(path);
				if (match)
				{
					return true;
				}

				// match with Projects prefix
				pattern = "Projects/" + pattern;
				regx = new System.Text.RegularExpressions.Regex("^" + pattern + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				// The prefix is matched under IgnoreCase as well. Only the pattern gains the
				// prefix, so a path stored with "Projects/" still matches an input written without
				// it.
				return (regx.IsMatch(path));
			}
			catch
			{
				// Any exception while building or running either expression is reported as no
				// match.
				return false;
			}
		}

		public RevitServerModel()
		{
			// The EntitySet receives the attach and detach callbacks defined at the end of this
			// class, which keep each LocalServerFile's back-reference in step with this set.
			this._LocalServerFiles = new EntitySet<LocalServerFile>(new Action<LocalServerFile>(this.attach_LocalServerFiles), new Action<LocalServerFile>(this.detach_LocalServerFiles));
			this._Project = default(EntityRef<Project>);
		}

		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert: the database assigns the identity when the row is
		/// inserted, and the value is read back into this property.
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
				// The pattern repeated by every column setter: an unchanged value raises no
				// events. PropertyChanging is sent before the field changes, so a listener can
				// still see the old value.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitVersion", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VersionNumber", DbType="Int NOT NULL")]
		public int VersionNumber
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModifiedBy", DbType="NVarChar(50)")]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(50)")]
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
					// Once the Project reference has been loaded or assigned, changing the key
					// directly throws. After that point, move the model to another project through
					// the Project property.
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitBuild", DbType="NVarChar(128)")]
		public string RevitBuild
		{
			get
			{
				return this._RevitBuild;
			}
			set
			{
				if ((this._RevitBuild != value))
				{
					this.SendPropertyChanging();
					this._RevitBuild = value;
					this.SendPropertyChanged("RevitBuild");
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
		public System.Nullable<long> ModelSize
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DalrafenModelId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid DalrafenModelId
		{
			get
			{
				return this._DalrafenModelId;
			}
			set
			{
				if ((this._DalrafenModelId != value))
				{
					this.SendPropertyChanging();
					this._DalrafenModelId = value;
					this.SendPropertyChanged("DalrafenModelId");
				}
			}
		}

		/// <summary>
		/// Links this model's Id to LocalServerFile.ModelId. The setter replaces the set's contents
		/// through Assign instead of swapping the instance, so the callbacks stay wired.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitServerModel_LocalServerFile", Storage="_LocalServerFiles", ThisKey="Id", OtherKey="ModelId")]
		public EntitySet<LocalServerFile> LocalServerFiles
		{
			get
			{
				return this._LocalServerFiles;
			}
			set
			{
				this._LocalServerFiles.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_RevitServerModel", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				// The block runs when the project differs or the reference has not yet been loaded
				// or assigned. The model is first removed from the old project's
				// RevitServerModels, with the reference cleared beforehand, and then added to the
				// new one.
				Project previousValue = this._Project.Entity;
				if (((previousValue != value)
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Project.Entity = null;
						previousValue.RevitServerModels.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.RevitServerModels.Add(this);
						// The field is written directly, which bypasses the ProjectId setter and
						// the exception it throws once the reference holds a value.
						this._ProjectId = value.Id;
					}
					else
					{
						// Clearing the project also clears the key to null, which the nullable
						// column allows.
						this._ProjectId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Virtual, so a derived class can change how the notifications are raised. No event is
		/// raised when there are no subscribers.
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

		/// <summary>
		/// Called by the EntitySet when a file is added; it points the file back at this model.
		/// </summary>
		private void attach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.RevitServerModel = this;
		}

		/// <summary>
		/// Called by the EntitySet when a file is removed; it clears the file's model reference.
		/// </summary>
		private void detach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.RevitServerModel = null;
		}
	}

	/// <summary>
	/// Row of dbo.LocalServer. It owns ServerHealthPackage rows through LocalServerId and
	/// LocalServerFile rows through ServerId, with the same attach and detach wiring as
	/// RevitServerModel.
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

		private EntitySet<ServerHealthPackage> _ServerHealthPackages;

		private EntitySet<LocalServerFile> _LocalServerFiles;

		public override string ToString()
		{
			// A null IpAddress or CertificateId is concatenated as empty text.
			return this.Name + ": " + this.IpAddress + ": " + this.CertificateId;
		}

		public LocalServer()
		{
			// Both sets get callbacks that set or clear the child's LocalServer, so adding a child
			// here updates its foreign key side too.
			this._ServerHealthPackages = new EntitySet<ServerHealthPackage>(new Action<ServerHealthPackage>(this.attach_ServerHealthPackages), new Action<ServerHealthPackage>(this.detach_ServerHealthPackages));
			this._LocalServerFiles = new EntitySet<LocalServerFile>(new Action<LocalServerFile>(this.attach_LocalServerFiles), new Action<LocalServerFile>(this.detach_LocalServerFiles));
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
		/// Declared NOT NULL and limited to three characters, so it must hold a value before the
		/// row is inserted.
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
		/// Links this server's Id to ServerHealthPackage.LocalServerId; Assign replaces the
		/// contents and keeps the set instance.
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="LocalServer_LocalServerFile", Storage="_LocalServerFiles", ThisKey="Id", OtherKey="ServerId")]
		public EntitySet<LocalServerFile> LocalServerFiles
		{
			get
			{
				return this._LocalServerFiles;
			}
			set
			{
				this._LocalServerFiles.Assign(value);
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
		/// Called by the EntitySet when a package is added; it makes the package refer back to this
		/// server.
		/// </summary>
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

		private void attach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.LocalServer = this;
		}

		/// <summary>
		/// Called by the EntitySet when a file is removed; it clears the file's server reference.
		/// </summary>
		private void detach_LocalServerFiles(LocalServerFile entity)
		{
			this.SendPropertyChanging();
			entity.LocalServer = null;
		}
	}

	/// <summary>
	/// Row of dbo.ExternalRevitModels. It needs a Project (ProjectId is not nullable) and a
	/// RevitUser through AddedBy. It has no child collections.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ExternalRevitModels")]
	public class ExternalRevitModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		const string PROJECTPREFIX = "Projects";

		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _ExternalId;

		/// <summary>
		/// Not nullable, so clearing Project leaves 0 here instead of null.
		/// </summary>
		private int _ProjectId;

		private string _Path;

		private string _RevitVersion;

		private System.Nullable<int> _VersionNumber;

		private int _Priority;

		/// <summary>
		/// Foreign key to RevitUser.Id, kept in step by the RevitUser setter.
		/// </summary>
		private int _AddedBy;

		private System.DateTime _Added;

		private string _LastModifiedBy;

		private System.DateTime _LastModified;

		private string _URN;

		private System.Nullable<long> _ModelSize;

		private EntityRef<RevitUser> _RevitUser;

		private EntityRef<Project> _Project;

		/// <summary>
		/// Matches paths by the same rules as RevitServerModel.MatchesPath: normalised slashes, an
		/// optional "Projects/" prefix, a case-insensitive compare, and '*' meaning any characters
		/// within a pattern that must match the whole path.
		/// </summary>
		public Boolean MatchesPath(string input)
		{
			bool usesWildcard = input.Contains("*");

			input = input.Replace(@"\", "/").TrimStart(new char[] { '/' });
			string path = this.Path.Replace(@"\", "/").TrimStart(new char[] { '/' });

			if (usesWildcard == false)
			{
				if (path.ToUpper() == input.ToUpper()) { return true; }
				if (("Projects/" + path).ToUpper() == input.ToUpper()) { return true; }
				if (path.ToUpper() == ("Projects/" + input).ToUpper()) { return true; }
				return false;
			}

			//this part only if the input uses wildcard
			try
			{
				string pattern = System.Text.RegularExpressions.Regex.Escape(input);
				pattern = pattern.Replace(@"\*", ".*");

				var regx = new System.Text.RegularExpressions.Regex("^" + pattern + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				// first, match without prefix - only search
				var match = regx.IsMatch(path);
				if (match)
				{
					return true;
				}

				// match with Projects prefix
				pattern = "Projects/" + pattern;
				regx = new System.Text.RegularExpressions.Regex("^" + pattern + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				return (regx.IsMatch(path));
			}
			catch
			{
				return false;
			}
		}

		public ExternalRevitModel()
		{
			// Both references start empty. Until one is assigned or loaded, ProjectId and AddedBy
			// can be set directly.
			this._RevitUser = default(EntityRef<RevitUser>);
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

		/// <summary>
		/// NOT NULL here, unlike RevitServerModel.ExternalId, so every external model must carry an
		/// id.
		/// </summary>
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
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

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
		public System.Nullable<int> VersionNumber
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AddedBy", DbType="Int NOT NULL")]
		public int AddedBy
		{
			get
			{
				return this._AddedBy;
			}
			set
			{
				if ((this._AddedBy != value))
				{
					// Once the RevitUser reference has been loaded or assigned, AddedBy can only
					// change through the RevitUser property.
					if (this._RevitUser.HasLoadedOrAssignedValue)
					{
						throw new ForeignKeyReferenceAlreadyHasValueException();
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
		public System.Nullable<long> ModelSize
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ExternalRevitModel", Storage="_RevitUser", ThisKey="AddedBy", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				// The same steps as the Project setter: remove the model from the old user's
				// ExternalRevitModels, add it to the new one, and write _AddedBy directly from the
				// user's Id.
				RevitUser previousValue = this._RevitUser.Entity;
				if (((previousValue != value)
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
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
						// The column is a non-nullable int, so clearing the user stores 0.
						this._AddedBy = default(int);
					}
					this.SendPropertyChanged("RevitUser");
				}
			}
		}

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
						// The column is a non-nullable int, so clearing the project stores 0.
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sends the shared empty-name arguments, as in the other two classes; each class keeps its
		/// own static instance.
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
