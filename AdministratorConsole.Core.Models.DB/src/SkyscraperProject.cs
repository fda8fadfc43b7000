/*
 * Maps one dbo.SkyscraperProject row: identifying strings, hub fields, and query and scan
 * timestamps. Every property follows the same setter pattern. When the value differs, it raises
 * PropertyChanging, writes the field, then raises PropertyChanged with the property name; an equal
 * value raises nothing. The class declares no association of its own, though
 * SkyscraperProjectModel refers to it by Id.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SkyscraperProject")]
	public partial class SkyscraperProject : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _SkyscraperId;

		private string _HostName;

		private string _Name;

		private System.Nullable<System.DateTime> _LastQueried;

		private string _HubType;

		private string _HubId;

		private string _HubRegion;

		private System.DateTime _InitialScanDate;

		private string _ProjectType;

		public SkyscraperProject()
		{
		}

		/// <summary>
		/// The database fills Id on insert. Until then a new instance holds 0, and that is the
		/// value any model linked to it at that moment copies as its key.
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
		/// Required: NOT NULL with CanBeNull=false, limited to 100 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SkyscraperId", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string SkyscraperId
		{
			get
			{
				return this._SkyscraperId;
			}
			set
			{
				if ((this._SkyscraperId != value))
				{
					this.SendPropertyChanging();
					this._SkyscraperId = value;
					this.SendPropertyChanged("SkyscraperId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HostName", DbType="NVarChar(MAX)")]
		public string HostName
		{
			get
			{
				return this._HostName;
			}
			set
			{
				if ((this._HostName != value))
				{
					this.SendPropertyChanging();
					this._HostName = value;
					this.SendPropertyChanged("HostName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(MAX)")]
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
		/// Nullable timestamp; null leaves the column NULL instead of storing a date.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastQueried", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastQueried
		{
			get
			{
				return this._LastQueried;
			}
			set
			{
				if ((this._LastQueried != value))
				{
					this.SendPropertyChanging();
					this._LastQueried = value;
					this.SendPropertyChanged("LastQueried");
				}
			}
		}

		/// <summary>
		/// HubType, HubId and HubRegion are each optional and each limited to 250 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HubType", DbType="NVarChar(250)")]
		public string HubType
		{
			get
			{
				return this._HubType;
			}
			set
			{
				if ((this._HubType != value))
				{
					this.SendPropertyChanging();
					this._HubType = value;
					this.SendPropertyChanged("HubType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HubId", DbType="NVarChar(250)")]
		public string HubId
		{
			get
			{
				return this._HubId;
			}
			set
			{
				if ((this._HubId != value))
				{
					this.SendPropertyChanging();
					this._HubId = value;
					this.SendPropertyChanged("HubId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HubRegion", DbType="NVarChar(250)")]
		public string HubRegion
		{
			get
			{
				return this._HubRegion;
			}
			set
			{
				if ((this._HubRegion != value))
				{
					this.SendPropertyChanging();
					this._HubRegion = value;
					this.SendPropertyChanged("HubRegion");
				}
			}
		}

		/// <summary>
		/// A non-nullable DateTime mapped to DateTime NOT NULL must be set before insert, because
		/// default(DateTime) is earlier than the earliest date the SQL DateTime type can store, and
		/// such an insert fails.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InitialScanDate", DbType="DateTime NOT NULL")]
		public System.DateTime InitialScanDate
		{
			get
			{
				return this._InitialScanDate;
			}
			set
			{
				if ((this._InitialScanDate != value))
				{
					this.SendPropertyChanging();
					this._InitialScanDate = value;
					this.SendPropertyChanged("InitialScanDate");
				}
			}
		}

		/// <summary>
		/// VarChar rather than NVarChar makes this a non-Unicode column, so characters outside the
		/// database code page may not survive a round trip.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectType", DbType="VarChar(100)")]
		public string ProjectType
		{
			get
			{
				return this._ProjectType;
			}
			set
			{
				if ((this._ProjectType != value))
				{
					this.SendPropertyChanging();
					this._ProjectType = value;
					this.SendPropertyChanged("ProjectType");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			// With no handler attached, a setter costs only the comparison and the field write.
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
