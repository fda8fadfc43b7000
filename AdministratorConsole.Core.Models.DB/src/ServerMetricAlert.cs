/*
 * Maps one row of dbo.ServerMetricAlert to an object that reports its own changes. Each mapped
 * property writes its private field only when the new value differs. It raises PropertyChanging
 * before the write and PropertyChanged with the property name after it, and the two Send methods
 * are the only place either event is raised. The class declares no associations, so every property
 * is an independent column.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerMetricAlert")]
	public partial class ServerMetricAlert : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance is passed on every changing notification, so no event-args object is
		/// allocated per change; SendPropertyChanged, by contrast, creates a new one on each call.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private bool _Active;

		private string _LocalServer;

		private string _Metric;

		private string _ChangeType;

		private double _Amount;

		private string _Notify;

		private double _Missing;

		private double _MaxMissing;

		public ServerMetricAlert()
		{
		}

		/// <summary>
		/// The database assigns Id on insert (IDENTITY, IsDbGenerated), and AutoSync.OnInsert
		/// copies the generated value back into _Id once the row has been inserted.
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
				// An equal value returns without raising either event, so reassigning the current
				// value does not mark the entity as changed.
				if ((this._Id != value))
				{
					// PropertyChanging must fire before the field is written, because LINQ to SQL
					// change tracking uses it to capture the original values, which are gone after
					// the write.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LocalServer", DbType="NVarChar(MAX)")]
		public string LocalServer
		{
			get
			{
				return this._LocalServer;
			}
			set
			{
				if ((this._LocalServer != value))
				{
					this.SendPropertyChanging();
					this._LocalServer = value;
					this.SendPropertyChanged("LocalServer");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Metric", DbType="NVarChar(MAX)")]
		public string Metric
		{
			get
			{
				return this._Metric;
			}
			set
			{
				if ((this._Metric != value))
				{
					this.SendPropertyChanging();
					this._Metric = value;
					this.SendPropertyChanged("Metric");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChangeType", DbType="NVarChar(MAX)")]
		public string ChangeType
		{
			get
			{
				return this._ChangeType;
			}
			set
			{
				if ((this._ChangeType != value))
				{
					this.SendPropertyChanging();
					this._ChangeType = value;
					this.SendPropertyChanged("ChangeType");
				}
			}
		}

		/// <summary>
		/// Float NOT NULL maps to a non-nullable double. NaN is never equal to itself, so the !=
		/// test passes and every assignment of NaN raises both events again.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Amount", DbType="Float NOT NULL")]
		public double Amount
		{
			get
			{
				return this._Amount;
			}
			set
			{
				if ((this._Amount != value))
				{
					this.SendPropertyChanging();
					this._Amount = value;
					this.SendPropertyChanged("Amount");
				}
			}
		}

		/// <summary>
		/// NVarChar(MAX) without CanBeNull=false, so null is accepted and stored as NULL; the !=
		/// test compares strings by value, not by reference.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Notify", DbType="NVarChar(MAX)")]
		public string Notify
		{
			get
			{
				return this._Notify;
			}
			set
			{
				if ((this._Notify != value))
				{
					this.SendPropertyChanging();
					this._Notify = value;
					this.SendPropertyChanged("Notify");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Missing", DbType="Float NOT NULL")]
		public double Missing
		{
			get
			{
				return this._Missing;
			}
			set
			{
				if ((this._Missing != value))
				{
					this.SendPropertyChanging();
					this._Missing = value;
					this.SendPropertyChanged("Missing");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MaxMissing", DbType="Float NOT NULL")]
		public double MaxMissing
		{
			get
			{
				return this._MaxMissing;
			}
			set
			{
				if ((this._MaxMissing != value))
				{
					this.SendPropertyChanging();
					this._MaxMissing = value;
					this.SendPropertyChanged("MaxMissing");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			// Raises the event only when a handler is attached; with no subscribers the setters
			// just compare and write the field.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				// Each call allocates new args carrying the changed property's name, so listeners
				// of this event can tell which property changed.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
