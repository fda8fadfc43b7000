/*
 * Maps a row of dbo.TaskActionParameter, a named parameter value for an action type under one
 * TaskSchedule, and keeps the TaskScheduleId key and the TaskSchedule reference in agreement. The
 * key can be written directly only while no schedule object has been loaded or assigned. After
 * that, changes go through the TaskSchedule setter, which moves this row between schedules'
 * TaskActionParameters collections and copies the new schedule's Id into the key. Setters skip
 * unchanged values and otherwise raise PropertyChanging before the write and PropertyChanged
 * after.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskActionParameter")]
	public partial class TaskActionParameter : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _TaskScheduleId;

		private string _ActionType;

		private string _ParameterName;

		private string _ParameterValue;

		private EntityRef<TaskSchedule> _TaskSchedule;

		public TaskActionParameter()
		{
			// A default EntityRef holds no entity and reports HasLoadedOrAssignedValue as false
			// until the reference is loaded or set.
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
					// This throw keeps key and reference from disagreeing. For example, once
					// schedule 7 is attached, writing 5 here throws instead of leaving the
					// reference on 7.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActionType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string ActionType
		{
			get
			{
				return this._ActionType;
			}
			set
			{
				if ((this._ActionType != value))
				{
					this.SendPropertyChanging();
					this._ActionType = value;
					this.SendPropertyChanged("ActionType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string ParameterName
		{
			get
			{
				return this._ParameterName;
			}
			set
			{
				if ((this._ParameterName != value))
				{
					this.SendPropertyChanging();
					this._ParameterName = value;
					this.SendPropertyChanged("ParameterName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterValue", DbType="NVarChar(MAX)")]
		public string ParameterValue
		{
			get
			{
				return this._ParameterValue;
			}
			set
			{
				if ((this._ParameterValue != value))
				{
					this.SendPropertyChanging();
					this._ParameterValue = value;
					this.SendPropertyChanged("ParameterValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskSchedule_TaskActionParameter", Storage="_TaskSchedule", ThisKey="TaskScheduleId", OtherKey="Id", IsForeignKey=true)]
		public TaskSchedule TaskSchedule
		{
			get
			{
				return this._TaskSchedule.Entity;
			}
			set
			{
				TaskSchedule previousValue = this._TaskSchedule.Entity;
				// The setter also runs when the value is equal but nothing has been loaded or
				// assigned, so assigning null to an untouched reference still marks it assigned
				// and zeroes the key.
				if (((previousValue != value) 
							|| (this._TaskSchedule.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. If removal calls back into this
						// setter with null, the guard sees null equal to null on an assigned
						// reference and stops instead of recursing.
						this._TaskSchedule.Entity = null;
						previousValue.TaskActionParameters.Remove(this);
					}
					this._TaskSchedule.Entity = value;
					if ((value != null))
					{
						// The reference is already set to value, so if Add calls back with the
						// same schedule, the guard finds no change and returns at once.
						value.TaskActionParameters.Add(this);
						// The key follows the new reference, so schedule Id 7 writes 7 here
						// directly, bypassing the TaskScheduleId setter and its throw.
						this._TaskScheduleId = value.Id;
					}
					else
					{
						// With no schedule, the key falls back to 0.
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
