/*
 * Maps a dbo.TaskScheduleParameter row, a named value of a task schedule plus a flag saying
 * whether users may customize it, for LINQ to SQL. The TaskSchedule property and the schedule's
 * TaskScheduleParameters set call into each other. The schedule's attach and detach callbacks
 * assign this property, and this setter adds to or removes from that set, so TaskScheduleId, the
 * reference and the set stay consistent.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskScheduleParameter")]
	public partial class TaskScheduleParameter : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _TaskScheduleId;

		private string _Name;

		private string _Value;

		/// <summary>
		/// Only parameters with this flag set are offered by TaskSchedule.TaskInputParameters and
		/// counted by HasCustomizableParameter.
		/// </summary>
		private bool _IsCustomizable;

		private EntityRef<TaskSchedule> _TaskSchedule;

		public TaskScheduleParameter()
		{
			this._TaskSchedule = default(EntityRef<TaskSchedule>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskScheduleId", DbType="Int NOT NULL")]
		public int TaskScheduleId
		{
			get
			{
				return this._TaskScheduleId;
			}
			set
			{
				if ((this._TaskScheduleId != value))
				{
					// Throws when the schedule reference is loaded or assigned, so the key cannot
					// point at a different schedule than TaskSchedule does.
					if (this._TaskSchedule.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskScheduleId = value;
					this.SendPropertyChanged("TaskScheduleId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="NVarChar(MAX)")]
		public string Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsCustomizable", DbType="Bit NOT NULL")]
		public bool IsCustomizable
		{
			get
			{
				return this._IsCustomizable;
			}
			set
			{
				// Equal values return without events, so rewriting the same flag marks nothing as
				// changed.
				if ((this._IsCustomizable != value))
				{
					this.SendPropertyChanging();
					this._IsCustomizable = value;
					this.SendPropertyChanged("IsCustomizable");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskSchedule_TaskScheduleParameter", Storage="_TaskSchedule", ThisKey="TaskScheduleId", OtherKey="Id", IsForeignKey=true)]
		public TaskSchedule TaskSchedule
		{
			get
			{
				return this._TaskSchedule.Entity;
			}
			set
			{
				TaskSchedule previousValue = this._TaskSchedule.Entity;
				if (((previousValue != value) 
							|| (this._TaskSchedule.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Nulling the reference first matters because Remove runs the schedule's
						// detach callback, which sets TaskSchedule to null again. That nested call
						// sees no previous schedule, an assigned reference and a null value, so it
						// does nothing.
						this._TaskSchedule.Entity = null;
						previousValue.TaskScheduleParameters.Remove(this);
					}
					// The reference is set before Add for the same reason: the attach callback
					// assigns this schedule back, finds it already current and returns without
					// recursing.
					this._TaskSchedule.Entity = value;
					if ((value != null))
					{
						value.TaskScheduleParameters.Add(this);
						// Copies the schedule's Id; for a schedule not yet inserted, that is 0.
						this._TaskScheduleId = value.Id;
					}
					else
					{
						this._TaskScheduleId = default(int);
					}
					this.SendPropertyChanged("TaskSchedule");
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
