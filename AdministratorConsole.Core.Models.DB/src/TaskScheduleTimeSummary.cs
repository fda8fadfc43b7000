/*
 * Maps one row of dbo.TaskScheduleTimeSummary for LINQ to SQL and exposes its four columns as
 * properties that report edits through INotifyPropertyChanging and INotifyPropertyChanged. Every
 * setter runs in the same order: compare, raise PropertyChanging, store, then raise
 * PropertyChanged with the property's name. A change tracker subscribed to these events therefore
 * sees the object both before and after each real edit.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskScheduleTimeSummary")]
	public partial class TaskScheduleTimeSummary : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging event, so
		/// no allocation happens per edit, and listeners cannot tell from it which property is
		/// about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _TaskScheduleId;

		private string _Target;

		private int _TotalTaskTime;

		public TaskScheduleTimeSummary()
		{
		}

		/// <summary>
		/// The database assigns this identity key, and AutoSync.OnInsert reads the new value back
		/// after an insert, so a fresh object holds 0 until then.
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
					this.SendPropertyChanging();
					this._TaskScheduleId = value;
					this.SendPropertyChanged("TaskScheduleId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Target", DbType="NVarChar(MAX)")]
		public string Target
		{
			get
			{
				return this._Target;
			}
			set
			{
				if ((this._Target != value))
				{
					this.SendPropertyChanging();
					this._Target = value;
					this.SendPropertyChanged("Target");
				}
			}
		}

		/// <summary>
		/// The property name differs from the stored column, which is TimeToComplete, so queries on
		/// TotalTaskTime become SQL on that column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="TimeToComplete", Storage="_TotalTaskTime", DbType="Int NOT NULL")]
		public int TotalTaskTime
		{
			get
			{
				return this._TotalTaskTime;
			}
			set
			{
				if ((this._TotalTaskTime != value))
				{
					this.SendPropertyChanging();
					this._TotalTaskTime = value;
					this.SendPropertyChanged("TotalTaskTime");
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
