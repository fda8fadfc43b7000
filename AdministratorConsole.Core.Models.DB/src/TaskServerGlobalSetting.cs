/*
 * Maps a dbo.TaskServerGlobalSetting row for LINQ to SQL, holding a named setting with its group,
 * type, value, state, sort order, display name and tooltip. Each property setter compares the new
 * value against the stored field. Only on a real change does it raise PropertyChanging before the
 * write and PropertyChanged after it, which is how an attached change tracker learns that the
 * entity is modified.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskServerGlobalSetting")]
	public partial class TaskServerGlobalSetting : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _GroupName;

		private string _Name;

		private string _Type;

		private string _Value;

		private string _State;

		private System.Nullable<int> _SortOrder;

		private string _DisplayName;

		private string _Tooltip;

		public TaskServerGlobalSetting()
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

		/// <summary>
		/// Name is the one text column declared NOT NULL, and CanBeNull=false tells the mapping the
		/// same, but the setter itself accepts null without complaint.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(50)")]
		public string Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}

		/// <summary>
		/// Value and Tooltip are NVarChar(MAX), so the mapping gives them no length cap. The other
		/// text columns are capped at 50 or 250 characters by their DbType.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="NVarChar(MAX)")]
		public string Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				// String != compares contents ordinally, so a change of case only, as from "On" to
				// "on", still counts as a change and raises both events.
				if ((this._Value != value))
				{
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="NVarChar(50)")]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				if ((this._State != value))
				{
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
				}
			}
		}

		/// <summary>
		/// SortOrder is the only nullable number here; its column is Int without NOT NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SortOrder", DbType="Int")]
		public System.Nullable<int> SortOrder
		{
			get
			{
				return this._SortOrder;
			}
			set
			{
				// The lifted != on Nullable<int> treats two nulls as equal and treats null against
				// any number, such as null to 2, as different. Clearing or setting a missing order
				// therefore raises the events once.
				if ((this._SortOrder != value))
				{
					this.SendPropertyChanging();
					this._SortOrder = value;
					this.SendPropertyChanged("SortOrder");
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
