/*
 * Maps each row of dbo.PreferredTaskProcessor, a link row that pairs one Project with one
 * TaskProcessor through ProjectId and TaskProcessorId. Each key is mirrored by an EntityRef; once
 * a reference has been loaded or assigned, its key can only change through the matching Project or
 * TaskProcessor property, which updates the key, the reference and the other side's
 * PreferredTaskProcessors collection together. All setters raise PropertyChanging before and
 * PropertyChanged after a real change so a LINQ to SQL DataContext can track it.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PreferredTaskProcessor")]
	public partial class PreferredTaskProcessor : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private int _TaskProcessorId;

		private EntityRef<Project> _Project;

		private EntityRef<TaskProcessor> _TaskProcessor;

		/// <summary>
		/// Both references start unloaded, which leaves both key setters writable until LINQ to SQL
		/// loads a related row or a reference setter runs.
		/// </summary>
		public PreferredTaskProcessor()
		{
			this._Project = default(EntityRef<Project>);
			this._TaskProcessor = default(EntityRef<TaskProcessor>);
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
					// A direct key write while the Project reference holds a value would let the
					// two disagree, so it throws ForeignKeyReferenceAlreadyHasValueException;
					// assign Project instead.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskProcessorId", DbType="Int NOT NULL")]
		public int TaskProcessorId
		{
			get
			{
				return this._TaskProcessorId;
			}
			set
			{
				if ((this._TaskProcessorId != value))
				{
					// The same guard, applied to the TaskProcessor reference; assign TaskProcessor
					// instead.
					if (this._TaskProcessor.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskProcessorId = value;
					this.SendPropertyChanged("TaskProcessorId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_PreferredTaskProcessor", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Also runs for a first assignment of null on a never-loaded reference, which
				// marks it assigned.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the collection removal so that, if the removal calls back
						// here with null, the check above finds no change and the setter does not
						// repeat itself.
						this._Project.Entity = null;
						previousValue.PreferredTaskProcessors.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.PreferredTaskProcessors.Add(this);
						// For example, a Project whose Id is 4 makes ProjectId read 4; the field
						// is written directly, so no separate ProjectId events fire.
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskProcessor_PreferredTaskProcessor", Storage="_TaskProcessor", ThisKey="TaskProcessorId", OtherKey="Id", IsForeignKey=true)]
		public TaskProcessor TaskProcessor
		{
			get
			{
				return this._TaskProcessor.Entity;
			}
			set
			{
				TaskProcessor previousValue = this._TaskProcessor.Entity;
				if (((previousValue != value) 
							|| (this._TaskProcessor.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TaskProcessor.Entity = null;
						previousValue.PreferredTaskProcessors.Remove(this);
					}
					this._TaskProcessor.Entity = value;
					if ((value != null))
					{
						value.PreferredTaskProcessors.Add(this);
						// Same as the Project side: the key follows value.Id, or becomes 0 when
						// value is null.
						this._TaskProcessorId = value.Id;
					}
					else
					{
						this._TaskProcessorId = default(int);
					}
					this.SendPropertyChanged("TaskProcessor");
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
