/*
 * Maps a dbo.ProjectSync row for LINQ to SQL: a table name with RequiresIndexing and IsActive
 * flags, tied to one Project through the ProjectId foreign key. The key column and the Project
 * reference are kept in step. Assigning Project copies its Id into ProjectId and moves this row
 * between the old and new project's ProjectSyncs collections. Setting ProjectId directly is
 * refused once a Project reference has been loaded or assigned. Every setter notifies before and
 * after the write and stays silent when the value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectSync")]
	public partial class ProjectSync : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private string _TableName;

		private bool _RequiresIndexing;

		private bool _IsActive;

		/// <summary>
		/// Holds the related Project. Until it is loaded or assigned, ProjectId alone identifies
		/// the parent.
		/// </summary>
		private EntityRef<Project> _Project;

		public ProjectSync()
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
					// Changing the raw key while a Project object is attached would leave the two
					// disagreeing, so LINQ to SQL's exception is thrown instead. Change the
					// Project property in that case.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequiresIndexing", DbType="Bit NOT NULL")]
		public bool RequiresIndexing
		{
			get
			{
				return this._RequiresIndexing;
			}
			set
			{
				if ((this._RequiresIndexing != value))
				{
					this.SendPropertyChanging();
					this._RequiresIndexing = value;
					this.SendPropertyChanged("RequiresIndexing");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsActive", DbType="Bit NOT NULL")]
		public bool IsActive
		{
			get
			{
				return this._IsActive;
			}
			set
			{
				if ((this._IsActive != value))
				{
					this.SendPropertyChanging();
					this._IsActive = value;
					this.SendPropertyChanged("IsActive");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectSync", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Runs when the project differs, and also when nothing has been loaded or assigned
				// yet. So assigning null to a fresh object still marks the reference as set and
				// zeroes ProjectId.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the old project's collection is updated,
						// so during Remove this row no longer points at that project.
						this._Project.Entity = null;
						previousValue.ProjectSyncs.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.ProjectSyncs.Add(this);
						// Example: assigning a project whose Id is 12 sets ProjectId to 12;
						// assigning null sets it to 0 in the branch below.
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
