/*
 * Maps a row of dbo.ModelEvent for LINQ to SQL with change notification on every column. The only
 * reference, Project, keyed by ProjectId, moves this object between projects' ModelEvents
 * collections and copies the project's Id into ProjectId; once it is loaded or assigned, ProjectId
 * cannot be set directly. ModelId and ModelPath are plain columns tied to no reference here.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelEvent")]
	public partial class ModelEvent : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared empty-named arguments for every PropertyChanging raise, so listeners are not told
		/// which property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private int _ModelId;

		private string _ModelPath;

		private System.DateTime _Created;

		private EntityRef<Project> _Project;

		public ModelEvent()
		{
			this._Project = default(EntityRef<Project>);
		}

		/// <summary>
		/// Filled by the database on insert and read back into _Id; 0 until the row is submitted.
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
					// Throws once Project is loaded or assigned; setting ProjectId to 5 while
					// Project holds a project with Id 3 fails rather than leaving the two
					// disagreeing.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelPath", DbType="NVarChar(1024)")]
		public string ModelPath
		{
			get
			{
				return this._ModelPath;
			}
			set
			{
				// Nullable and limited to 1024 characters by the column, but the setter checks
				// neither length nor content.
				if ((this._ModelPath != value))
				{
					this.SendPropertyChanging();
					this._ModelPath = value;
					this.SendPropertyChanged("ModelPath");
				}
			}
		}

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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ModelEvent", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Also runs when value equals the current entity but the reference was never
				// loaded or assigned, so assigning null to a fresh event records the assignment
				// and sets ProjectId to 0.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before Remove, so a call back into this setter from the
						// collection finds nothing left to detach.
						this._Project.Entity = null;
						previousValue.ModelEvents.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.ModelEvents.Add(this);
						// Written to the field to bypass the ProjectId setter, which would throw
						// now that the reference holds a value.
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
				// Handlers receive the shared empty-named arguments, so they learn only that this
				// object is about to change.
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
