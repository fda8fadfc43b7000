/*
 * Maps a dbo.SkyscraperProjectModel row and its required link to one SkyscraperProject. The link
 * is held twice: the SkyscraperProjectId key column and the _SkyscraperProject reference. Setting
 * the SkyscraperProject property writes both. Setting SkyscraperProjectId directly is allowed only
 * while the reference has not been loaded or assigned. All other properties are independent
 * columns using the compare, notify-changing, write, notify-changed setter pattern.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SkyscraperProjectModel")]
	public partial class SkyscraperProjectModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _SkyscraperProjectId;

		private string _ModelId;

		private string _Name;

		private long _Size;

		private int _Version;

		private System.DateTime _Created;

		private System.Nullable<System.DateTime> _LastUpdated;

		private string _Guid;

		private string _ProjectGuid;

		private string _FullPath;

		private string _ModelType;

		private string _FolderId;

		private System.Nullable<System.DateTime> _LastPublished;

		private System.Nullable<int> _LastPublishedVersion;

		private System.Nullable<int> _OauthTokenId;

		/// <summary>
		/// Holds the referenced project; its HasLoadedOrAssignedValue flag tells the key setter
		/// whether the reference is already in use.
		/// </summary>
		private EntityRef<SkyscraperProject> _SkyscraperProject;

		public SkyscraperProjectModel()
		{
			// Starts as a default EntityRef with no project loaded or assigned, so the key can be
			// set freely until the reference is first touched.
			this._SkyscraperProject = default(EntityRef<SkyscraperProject>);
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
		/// Int NOT NULL, so the key always holds a number, and 0 is what it holds when no project
		/// has been assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SkyscraperProjectId", DbType="Int NOT NULL")]
		public int SkyscraperProjectId
		{
			get
			{
				return this._SkyscraperProjectId;
			}
			set
			{
				if ((this._SkyscraperProjectId != value))
				{
					// Once the reference is loaded or assigned, changing only the key would leave
					// key and reference disagreeing, so the setter throws; change the
					// SkyscraperProject property instead. Writing the same key value never reaches
					// this check, because the outer test is false.
					if (this._SkyscraperProject.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._SkyscraperProjectId = value;
					this.SendPropertyChanged("SkyscraperProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelId", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string ModelId
		{
			get
			{
				return this._ModelId;
			}
			set
			{
				if ((this._ModelId != value))
				{
					this.SendPropertyChanging();
					this._ModelId = value;
					this.SendPropertyChanged("ModelId");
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

		/// <summary>
		/// BigInt maps to long, so sizes beyond the int range still fit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Size", DbType="BigInt NOT NULL")]
		public long Size
		{
			get
			{
				return this._Size;
			}
			set
			{
				if ((this._Size != value))
				{
					this.SendPropertyChanging();
					this._Size = value;
					this.SendPropertyChanged("Size");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="Int NOT NULL")]
		public int Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this.SendPropertyChanging();
					this._Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}

		/// <summary>
		/// A required DateTime must be set before insert, because default(DateTime) lies outside
		/// the SQL DateTime range.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
		public System.DateTime Created
		{
			get
			{
				return this._Created;
			}
			set
			{
				if ((this._Created != value))
				{
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpdated", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastUpdated
		{
			get
			{
				return this._LastUpdated;
			}
			set
			{
				if ((this._LastUpdated != value))
				{
					this.SendPropertyChanging();
					this._LastUpdated = value;
					this.SendPropertyChanged("LastUpdated");
				}
			}
		}

		/// <summary>
		/// Stored as a string of up to 100 characters, not as a Guid value, so any matching against
		/// it is a string comparison.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Guid", DbType="NVarChar(100)")]
		public string Guid
		{
			get
			{
				return this._Guid;
			}
			set
			{
				if ((this._Guid != value))
				{
					this.SendPropertyChanging();
					this._Guid = value;
					this.SendPropertyChanged("Guid");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectGuid", DbType="NVarChar(100)")]
		public string ProjectGuid
		{
			get
			{
				return this._ProjectGuid;
			}
			set
			{
				if ((this._ProjectGuid != value))
				{
					this.SendPropertyChanging();
					this._ProjectGuid = value;
					this.SendPropertyChanged("ProjectGuid");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FullPath", DbType="NVarChar(MAX)")]
		public string FullPath
		{
			get
			{
				return this._FullPath;
			}
			set
			{
				if ((this._FullPath != value))
				{
					this.SendPropertyChanging();
					this._FullPath = value;
					this.SendPropertyChanged("FullPath");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelType", DbType="NVarChar(100)")]
		public string ModelType
		{
			get
			{
				return this._ModelType;
			}
			set
			{
				if ((this._ModelType != value))
				{
					this.SendPropertyChanging();
					this._ModelType = value;
					this.SendPropertyChanged("ModelType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FolderId", DbType="NVarChar(250)")]
		public string FolderId
		{
			get
			{
				return this._FolderId;
			}
			set
			{
				if ((this._FolderId != value))
				{
					this.SendPropertyChanging();
					this._FolderId = value;
					this.SendPropertyChanged("FolderId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastPublished", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastPublished
		{
			get
			{
				return this._LastPublished;
			}
			set
			{
				if ((this._LastPublished != value))
				{
					this.SendPropertyChanging();
					this._LastPublished = value;
					this.SendPropertyChanged("LastPublished");
				}
			}
		}

		/// <summary>
		/// Nullable, unlike the required Version column, so a model can hold no last-published
		/// version at all.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastPublishedVersion", DbType="Int")]
		public System.Nullable<int> LastPublishedVersion
		{
			get
			{
				return this._LastPublishedVersion;
			}
			set
			{
				if ((this._LastPublishedVersion != value))
				{
					this.SendPropertyChanging();
					this._LastPublishedVersion = value;
					this.SendPropertyChanged("LastPublishedVersion");
				}
			}
		}

		/// <summary>
		/// A nullable key column with no association in this class, so no reference object here is
		/// kept in step with it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OauthTokenId", DbType="Int")]
		public System.Nullable<int> OauthTokenId
		{
			get
			{
				return this._OauthTokenId;
			}
			set
			{
				if ((this._OauthTokenId != value))
				{
					this.SendPropertyChanging();
					this._OauthTokenId = value;
					this.SendPropertyChanged("OauthTokenId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SkyscraperProject_SkyscraperProjectModel", Storage="_SkyscraperProject", ThisKey="SkyscraperProjectId", OtherKey="Id", IsForeignKey=true)]
		public SkyscraperProject SkyscraperProject
		{
			get
			{
				return this._SkyscraperProject.Entity;
			}
			set
			{
				SkyscraperProject previousValue = this._SkyscraperProject.Entity;
				// Proceeds when the project differs, or when the reference has never been loaded
				// or assigned. For example, assigning null to a fresh instance still runs the
				// block, marks the reference as assigned and sets the key to 0.
				if (((previousValue != value) 
							|| (this._SkyscraperProject.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Writing Entity marks the reference as assigned, after which the key setter
					// throws on any change. Only this side of the link is updated: no collection
					// on the project is touched.
					this._SkyscraperProject.Entity = value;
					if ((value != null))
					{
						// Writes the field, not the property, so the key setter's guard is skipped
						// and no separate SkyscraperProjectId event fires. For example, a project
						// with Id 7 sets the key to 7, while a project not yet inserted still has
						// Id 0, so 0 is copied.
						this._SkyscraperProjectId = value.Id;
					}
					else
					{
						// Clearing the project resets the non-nullable key to 0, since it cannot
						// be null.
						this._SkyscraperProjectId = default(int);
					}
					this.SendPropertyChanged("SkyscraperProject");
				}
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
	}
}
