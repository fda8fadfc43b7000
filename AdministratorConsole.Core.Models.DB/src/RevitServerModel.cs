/*
 * Maps a row of dbo.RevitServerModels for LINQ to SQL: a model's path, Revit version and build,
 * version number, last change, size, identifiers, priority and an optional project. Each column
 * setter ignores an equal value and otherwise brackets the write with PropertyChanging and
 * PropertyChanged, which is how a tracking DataContext notices edits. The project link is kept two
 * ways: ProjectId holds the key, and the Project setter keeps Project.RevitServerModels in step by
 * removing this model from the old project's collection and adding it to the new one's.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitServerModels")]
	public partial class RevitServerModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument with an empty property name serves every PropertyChanging call, so
		/// handlers cannot tell which column is about to change.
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
		/// Nullable, so a model may belong to no project; this key and _Project must agree, which
		/// the ProjectId and Project setters enforce.
		/// </summary>
		private System.Nullable<int> _ProjectId;

		private int _Priority;

		private string _RevitBuild;

		private string _URN;

		private System.Nullable<long> _ModelSize;

		private System.Guid _DalrafenModelId;

		private EntityRef<Project> _Project;

		public RevitServerModel()
		{
			this._Project = default(EntityRef<Project>);
		}

		/// <summary>
		/// Assigned by the database on insert; AutoSync.OnInsert reads the new value back into this
		/// property once the insert is submitted.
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
		/// The column rejects null, and the database limits the text to 1024 characters.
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

		/// <summary>
		/// Non-nullable, so an unset value is DateTime.MinValue, which lies outside the range the
		/// SQL DateTime type can store; set it before inserting.
		/// </summary>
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
					// alone would split the two, so it throws
					// ForeignKeyReferenceAlreadyHasValueException; change Project instead.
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_RevitServerModel", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Also entered when the reference has never been loaded or assigned, so even a
				// first null assignment marks it as set.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The old project is cleared from the reference before this model is removed
					// from its collection, so during that removal this model already reports no
					// project.
					if ((previousValue != null))
					{
						this._Project.Entity = null;
						previousValue.RevitServerModels.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						// Example: moving a model from project 3 to project 7 removes it from
						// project 3's RevitServerModels, adds it to project 7's and sets ProjectId
						// to 7.
						value.RevitServerModels.Add(this);
						this._ProjectId = value.Id;
					}
					else
					{
						// Clearing Project makes ProjectId null, so the model no longer belongs to
						// any project.
						this._ProjectId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised with the shared empty-named argument before every write; nothing is raised when
		/// no handler is attached.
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
