/*
 * Maps a dbo.TaskLog row, a text entry stamped with a creation time and tied to a task by TaskId,
 * for LINQ to SQL. Setters raise PropertyChanging before a real change and PropertyChanged after
 * it, so a DataContext can track edits. The Task property keeps TaskId and the task's TaskLogs
 * collection in step.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskLog")]
	public partial class TaskLog : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One instance serves every PropertyChanging call, so listeners learn that something will
		/// change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _TaskId;

		private System.DateTime _Created;

		private string _LogEntry;

		private EntityRef<Task> _Task;

		public TaskLog()
		{
			this._Task = default(EntityRef<Task>);
		}

		/// <summary>
		/// The database fills this identity on insert and AutoSync copies it back, so a new entry
		/// reads 0 until then.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskId", DbType="Int NOT NULL")]
		public int TaskId
		{
			get
			{
				return this._TaskId;
			}
			set
			{
				if ((this._TaskId != value))
				{
					// Once the Task reference is loaded or assigned, the key may change only
					// through the Task property, which keeps the two from disagreeing.
					if (this._Task.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskId = value;
					this.SendPropertyChanged("TaskId");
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LogEntry", DbType="NVarChar(MAX)")]
		public string LogEntry
		{
			get
			{
				return this._LogEntry;
			}
			set
			{
				if ((this._LogEntry != value))
				{
					this.SendPropertyChanging();
					this._LogEntry = value;
					this.SendPropertyChanged("LogEntry");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Task_TaskLog", Storage="_Task", ThisKey="TaskId", OtherKey="Id", IsForeignKey=true)]
		public Task Task
		{
			get
			{
				return this._Task.Entity;
			}
			set
			{
				Task previousValue = this._Task.Entity;
				if (((previousValue != value) 
							|| (this._Task.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove and set again before Add. A
						// collection callback that reassigns Task therefore finds nothing left to
						// change.
						this._Task.Entity = null;
						previousValue.TaskLogs.Remove(this);
					}
					this._Task.Entity = value;
					if ((value != null))
					{
						value.TaskLogs.Add(this);
						// Copies the task's key; a task not yet inserted still has Id 0 here.
						this._TaskId = value.Id;
					}
					else
					{
						// With no task, the key resets to 0.
						this._TaskId = default(int);
					}
					this.SendPropertyChanged("Task");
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
