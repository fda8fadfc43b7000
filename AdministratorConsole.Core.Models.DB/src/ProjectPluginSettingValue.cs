/*
 * Maps one row of dbo.ProjectPluginSettingValue for LINQ to SQL, holding a Name, an optional Value
 * and a SequenceNo under a ProjectPluginSettingId key. No association is mapped here, so the key
 * is a plain integer with no reference to keep it in step. Each setter notifies before and after a
 * real change so a DataContext can track edits.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectPluginSettingValue")]
	public partial class ProjectPluginSettingValue : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One empty-named argument shared by all PropertyChanging raises.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectPluginSettingId;

		private string _Name;

		private string _Value;

		private int _SequenceNo;

		public ProjectPluginSettingValue()
		{
		}

		/// <summary>
		/// Generated by the database and written back after insert; 0 on a new object.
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

		/// <summary>
		/// No mapped reference backs this key, so the setter has no lock and any integer is
		/// accepted; the database decides at save time whether it is valid.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectPluginSettingId", DbType="Int NOT NULL")]
		public int ProjectPluginSettingId
		{
			get
			{
				return this._ProjectPluginSettingId;
			}
			set
			{
				if ((this._ProjectPluginSettingId != value))
				{
					this.SendPropertyChanging();
					this._ProjectPluginSettingId = value;
					this.SendPropertyChanged("ProjectPluginSettingId");
				}
			}
		}

		/// <summary>
		/// Required and at most 250 characters per the mapping; unchecked here.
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

		/// <summary>
		/// NVarChar(MAX) without NOT NULL, so null is a storable value, unlike Name.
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
				if ((this._Value != value))
				{
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}

		/// <summary>
		/// NOT NULL integer, 0 on a new object unless set; nothing here orders rows by it or checks
		/// it for duplicates.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SequenceNo", DbType="Int NOT NULL")]
		public int SequenceNo
		{
			get
			{
				return this._SequenceNo;
			}
			set
			{
				if ((this._SequenceNo != value))
				{
					this.SendPropertyChanging();
					this._SequenceNo = value;
					this.SendPropertyChanged("SequenceNo");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised ahead of the write so original values can be kept; no-op when unsubscribed.
		/// </summary>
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
