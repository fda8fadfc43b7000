/*
 * Maps dbo.AssetFieldAttribute to a LINQ to SQL entity holding per-project text about one field of
 * a named table: its group, display name, tooltip, data type, whether it is editable and a
 * free-form Additional value. Each setter writes only on a real change, raising PropertyChanging
 * before and PropertyChanged after, so a tracking DataContext sees the old value first. The owning
 * project is held both as ProjectId and as the Project reference; the Project setter moves the
 * entity between projects' AssetFieldAttributes collections and copies the id, and ProjectId
 * rejects direct changes once the reference is loaded or assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AssetFieldAttribute")]
	public partial class AssetFieldAttribute : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// A single shared instance serves every PropertyChanging notice, so it carries the same
		/// name whichever property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private string _TableName;

		private string _FieldName;

		private string _GroupName;

		private string _DisplayName;

		private string _Tooltip;

		private bool _IsEditable;

		private string _DataType;

		private string _Additional;

		private EntityRef<Project> _Project;

		public AssetFieldAttribute()
		{
			// The reference starts unloaded and unassigned, which lets ProjectId be set freely on
			// a new entity before Project is touched.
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
					// Throws ForeignKeyReferenceAlreadyHasValueException when the project
					// reference is already in place, since changing only the id would leave the
					// reference pointing at a different project than ProjectId names.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableName", DbType="NVarChar(250)")]
		public string TableName
		{
			get
			{
				return this._TableName;
			}
			set
			{
				if ((this._TableName != value))
				{
					this.SendPropertyChanging();
					this._TableName = value;
					this.SendPropertyChanged("TableName");
				}
			}
		}

		/// <summary>
		/// FieldName is the only required text column here (NOT NULL, CanBeNull=false); TableName,
		/// GroupName, DisplayName, Tooltip, DataType and Additional are all nullable.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FieldName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string FieldName
		{
			get
			{
				return this._FieldName;
			}
			set
			{
				if ((this._FieldName != value))
				{
					this.SendPropertyChanging();
					this._FieldName = value;
					this.SendPropertyChanged("FieldName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupName", DbType="NVarChar(250)")]
		public string GroupName
		{
			get
			{
				return this._GroupName;
			}
			set
			{
				if ((this._GroupName != value))
				{
					this.SendPropertyChanging();
					this._GroupName = value;
					this.SendPropertyChanged("GroupName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayName", DbType="NVarChar(250)")]
		public string DisplayName
		{
			get
			{
				return this._DisplayName;
			}
			set
			{
				if ((this._DisplayName != value))
				{
					this.SendPropertyChanging();
					this._DisplayName = value;
					this.SendPropertyChanged("DisplayName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tooltip", DbType="NVarChar(MAX)")]
		public string Tooltip
		{
			get
			{
				return this._Tooltip;
			}
			set
			{
				if ((this._Tooltip != value))
				{
					this.SendPropertyChanging();
					this._Tooltip = value;
					this.SendPropertyChanged("Tooltip");
				}
			}
		}

		/// <summary>
		/// A bool column, so a new entity whose IsEditable is never set is sent as false.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsEditable", DbType="Bit NOT NULL")]
		public bool IsEditable
		{
			get
			{
				return this._IsEditable;
			}
			set
			{
				if ((this._IsEditable != value))
				{
					this.SendPropertyChanging();
					this._IsEditable = value;
					this.SendPropertyChanged("IsEditable");
				}
			}
		}

		/// <summary>
		/// DataType holds at most 50 characters in the database, narrower than the 250 allowed for
		/// the name columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataType", DbType="NVarChar(50)")]
		public string DataType
		{
			get
			{
				return this._DataType;
			}
			set
			{
				if ((this._DataType != value))
				{
					this.SendPropertyChanging();
					this._DataType = value;
					this.SendPropertyChanged("DataType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Additional", DbType="NVarChar(MAX)")]
		public string Additional
		{
			get
			{
				return this._Additional;
			}
			set
			{
				if ((this._Additional != value))
				{
					this.SendPropertyChanging();
					this._Additional = value;
					this.SendPropertyChanged("Additional");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_AssetFieldAttribute", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Runs when the project actually changes or when the reference has never been
				// loaded or assigned, so a first assignment of the same project is still recorded.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The old project's collection is updated before the new one is, so within
						// this setter the entity is never listed under both projects at once.
						this._Project.Entity = null;
						previousValue.AssetFieldAttributes.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.AssetFieldAttributes.Add(this);
						// Example: assigning project 12 adds this entity to project 12's
						// collection and sets ProjectId to 12; assigning null instead leaves
						// ProjectId at 0.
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
