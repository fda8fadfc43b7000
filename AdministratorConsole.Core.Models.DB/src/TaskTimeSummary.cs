/*
 * Maps a dbo.TaskTimeSummary row for LINQ to SQL, pairing a project id with a total held in a
 * BigInt column, and notifies listeners before and after every real change to a column.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskTimeSummary")]
	public partial class TaskTimeSummary : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		/// <summary>
		/// Plain integer column with no entity reference attached, so it can be reassigned freely.
		/// </summary>
		private int _ProjectId;

		private long _TotalTaskTime;

		public TaskTimeSummary()
		{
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
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		/// <summary>
		/// Unlike TaskScheduleTimeSummary.TotalTaskTime, which is an Int on the TimeToComplete
		/// column, this one is a BigInt mapped to long under its own name, so values past
		/// 2,147,483,647 fit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalTaskTime", DbType="BigInt NOT NULL")]
		public long TotalTaskTime
		{
			get
			{
				return this._TotalTaskTime;
			}
			set
			{
				// An unchanged total, such as 500 over 500, fires no events.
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
