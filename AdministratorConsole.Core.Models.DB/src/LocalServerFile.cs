/*
 * Maps one row of dbo.LocalServerFile for LINQ to SQL: a path and a model id held against one
 * LocalServer and one Project. ServerId and ProjectId each have an association property. When set,
 * it copies the related entity's Id into the key and moves this object between the old and new
 * parent's LocalServerFiles collections. Once a parent is loaded or assigned, its raw key setter
 * throws. ModelId and Path are plain columns, and each setter raises PropertyChanging and
 * PropertyChanged only when the value differs.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.LocalServerFile")]
	public partial class LocalServerFile : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		/// <summary>
		/// Holds LocalServer.Id; the LocalServer association below names this field's property as
		/// its ThisKey.
		/// </summary>
		private int _ServerId;

		private int _ProjectId;

		/// <summary>
		/// No association is mapped for ModelId, so it can be set at any time and nothing here
		/// checks it against another table.
		/// </summary>
		private int _ModelId;

		private string _Path;

		private EntityRef<LocalServer> _LocalServer;

		private EntityRef<Project> _Project;

		public LocalServerFile()
		{
			this._LocalServer = default(EntityRef<LocalServer>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerId", DbType="Int NOT NULL")]
		public int ServerId
		{
			get
			{
				return this._ServerId;
			}
			set
			{
				if ((this._ServerId != value))
				{
					// Once the LocalServer is loaded or assigned, it owns this key, so a direct
					// change throws; set LocalServer instead.
					if (this._LocalServer.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ServerId = value;
					this.SendPropertyChanged("ServerId");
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
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelId", DbType="Int NOT NULL")]
		public int ModelId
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="LocalServer_LocalServerFile", Storage="_LocalServer", ThisKey="ServerId", OtherKey="Id", IsForeignKey=true)]
		public LocalServer LocalServer
		{
			get
			{
				return this._LocalServer.Entity;
			}
			set
			{
				LocalServer previousValue = this._LocalServer.Entity;
				// Runs on a real change or on a first assignment, even of the same value, so
				// setting null on a fresh object still marks the reference as assigned and sets
				// ServerId to 0.
				if (((previousValue != value) 
							|| (this._LocalServer.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Detached first, so that a call back into this setter from Remove finds
						// no change and returns.
						this._LocalServer.Entity = null;
						previousValue.LocalServerFiles.Remove(this);
					}
					this._LocalServer.Entity = value;
					if ((value != null))
					{
						value.LocalServerFiles.Add(this);
						// Written to the field because the ServerId setter would throw now that
						// the reference is assigned.
						this._ServerId = value.Id;
					}
					else
					{
						this._ServerId = default(int);
					}
					this.SendPropertyChanged("LocalServer");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_LocalServerFile", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Same rules as the LocalServer setter, applied to the Project side and ProjectId.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Project.Entity = null;
						previousValue.LocalServerFiles.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.LocalServerFiles.Add(this);
						this._ProjectId = value.Id;
					}
					else
					{
						this._ProjectId = default(int);
					}
					// Reports "Project" only; ProjectId gets no PropertyChanged of its own.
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
