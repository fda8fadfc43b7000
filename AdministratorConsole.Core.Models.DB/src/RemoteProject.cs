/*
 * Maps one row of table dbo.RemoteProject to an object for LINQ to SQL. Each property is bound
 * through its ColumnAttribute to the private field named in Storage, and LINQ to SQL writes that
 * field directly when it loads a row, so loading raises no events. Every setter runs the same
 * steps: compare with the stored value, raise PropertyChanging, assign, then raise PropertyChanged
 * with the property's name. A DataContext that tracks the object listens to these events to learn
 * which objects changed, and SubmitChanges writes those changes back.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RemoteProject")]
	public partial class RemoteProject : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One instance is shared by every object and every property, and its property name is
		/// empty, so PropertyChanging handlers learn which object is about to change but not which
		/// property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _ExternalId;

		private string _Name;

		private string _CentralServerName;

		private string _ProjectType;

		private System.DateTime _DateCreated;

		private string _Number;

		private string _Office;

		private bool _Active;

		private bool _UseSecureRequests;

		public RemoteProject()
		{
		}

		/// <summary>
		/// The database assigns Id on insert (IDENTITY, IsDbGenerated). AutoSync.OnInsert makes
		/// LINQ to SQL read the new value back into _Id after SubmitChanges inserts the row; until
		/// then a new object holds 0.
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
				// Assigning the value already held raises no events, so the object is not reported
				// as changed; for the string properties this comparison is by content, so an equal
				// but separate string counts as no change.
				if ((this._Id != value))
				{
					// PropertyChanging fires before the field is overwritten so that a listener
					// can still read the old value at that moment.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// The setter does no checks of its own; the column's limits (at most 50 characters, no
		/// null) apply only when the row is written to the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ExternalId
		{
			get
			{
				return this._ExternalId;
			}
			set
			{
				if ((this._ExternalId != value))
				{
					this.SendPropertyChanging();
					this._ExternalId = value;
					this.SendPropertyChanged("ExternalId");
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CentralServerName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string CentralServerName
		{
			get
			{
				return this._CentralServerName;
			}
			set
			{
				if ((this._CentralServerName != value))
				{
					this.SendPropertyChanging();
					this._CentralServerName = value;
					this.SendPropertyChanged("CentralServerName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectType", DbType="NVarChar(50)")]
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

		/// <summary>
		/// The column is NOT NULL and the field is a non-nullable DateTime, so a new object holds
		/// DateTime.MinValue until this is set. That is earlier than SQL Server's datetime type
		/// accepts (year 1753), so set it before inserting.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL")]
		public System.DateTime DateCreated
		{
			get
			{
				return this._DateCreated;
			}
			set
			{
				if ((this._DateCreated != value))
				{
					this.SendPropertyChanging();
					this._DateCreated = value;
					this.SendPropertyChanged("DateCreated");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Number", DbType="NVarChar(MAX)")]
		public string Number
		{
			get
			{
				return this._Number;
			}
			set
			{
				if ((this._Number != value))
				{
					this.SendPropertyChanging();
					this._Number = value;
					this.SendPropertyChanged("Number");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Office", DbType="NVarChar(MAX)")]
		public string Office
		{
			get
			{
				return this._Office;
			}
			set
			{
				if ((this._Office != value))
				{
					this.SendPropertyChanging();
					this._Office = value;
					this.SendPropertyChanged("Office");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Active", DbType="Bit NOT NULL")]
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				if ((this._Active != value))
				{
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UseSecureRequests", DbType="Bit NOT NULL")]
		public bool UseSecureRequests
		{
			get
			{
				return this._UseSecureRequests;
			}
			set
			{
				if ((this._UseSecureRequests != value))
				{
					this.SendPropertyChanging();
					this._UseSecureRequests = value;
					this.SendPropertyChanged("UseSecureRequests");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Virtual so a subclass can change how the event is raised; it does nothing when no
		/// handler is attached and always passes the shared empty-name args.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Builds a new PropertyChangedEventArgs on each call, carrying the name that each setter
		/// passes as a string literal; renaming a property means changing that literal too.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
