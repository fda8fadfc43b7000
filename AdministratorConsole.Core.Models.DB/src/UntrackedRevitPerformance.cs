/*
 * Maps one row of dbo.UntrackedRevitPerformance. It has the same operation columns as
 * RevitPerformance except ModelId, ProjectId and Duration, and no members that live only on the
 * object. Every setter returns early on an unchanged value; otherwise it brackets the store with
 * PropertyChanging and PropertyChanged so LINQ to SQL can track the edit. The class declares no
 * associations, so rows are read and written on their own.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UntrackedRevitPerformance")]
	public class UntrackedRevitPerformance : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared changing-args instance with an empty name serves every property, so listeners
		/// cannot tell which property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _RevitUsername;

		private long _ModelSize;
		
		private string _RevitVersion;
		
		private string _Operation;

		private string _FromMachine;
		
		private string _Accelerator;
		
		private System.DateTime _Created;
		
		private string _ModelPath;
		
		/// <summary>
		/// Metric is the only timing value stored here and may be null. Unlike RevitPerformance,
		/// there is no Duration column to fall back to.
		/// </summary>
		private System.Nullable<double> _Metric;
		
		private string _SourceIP;
		
		private string _SourceApplication;
		
		public UntrackedRevitPerformance()
		{
		}
		
		/// <summary>
		/// The database generates the id on insert and it is written back after submit, so a new
		/// row reads 0 until then.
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
		/// The setter accepts any string, so the NOT NULL and 2000-character limits of the column
		/// hold only if callers keep them.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUsername", DbType="NVarChar(2000) NOT NULL", CanBeNull=false)]
		public string RevitUsername
		{
			get
			{
				return this._RevitUsername;
			}
			set
			{
				// String != compares contents, so an equal string assigned again raises no events.
				if ((this._RevitUsername != value))
				{
					this.SendPropertyChanging();
					this._RevitUsername = value;
					this.SendPropertyChanged("RevitUsername");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelSize", DbType="BigInt NOT NULL")]
		public long ModelSize
		{
			get
			{
				return this._ModelSize;
			}
			set
			{
				if ((this._ModelSize != value))
				{
					this.SendPropertyChanging();
					this._ModelSize = value;
					this.SendPropertyChanged("ModelSize");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitVersion", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string RevitVersion
		{
			get
			{
				return this._RevitVersion;
			}
			set
			{
				if ((this._RevitVersion != value))
				{
					this.SendPropertyChanging();
					this._RevitVersion = value;
					this.SendPropertyChanged("RevitVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Operation", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Operation
		{
			get
			{
				return this._Operation;
			}
			set
			{
				if ((this._Operation != value))
				{
					this.SendPropertyChanging();
					this._Operation = value;
					this.SendPropertyChanged("Operation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FromMachine", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string FromMachine
		{
			get
			{
				return this._FromMachine;
			}
			set
			{
				if ((this._FromMachine != value))
				{
					this.SendPropertyChanging();
					this._FromMachine = value;
					this.SendPropertyChanged("FromMachine");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Accelerator", DbType="NVarChar(250)")]
		public string Accelerator
		{
			get
			{
				return this._Accelerator;
			}
			set
			{
				if ((this._Accelerator != value))
				{
					this.SendPropertyChanging();
					this._Accelerator = value;
					this.SendPropertyChanged("Accelerator");
				}
			}
		}
		
		/// <summary>
		/// Created maps to SQL datetime, which cannot hold default(DateTime), so set it before
		/// inserting the row.
		/// </summary>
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelPath", DbType="NVarChar(1024)")]
		public string ModelPath
		{
			get
			{
				return this._ModelPath;
			}
			set
			{
				if ((this._ModelPath != value))
				{
					this.SendPropertyChanging();
					this._ModelPath = value;
					this.SendPropertyChanged("ModelPath");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Metric", DbType="Float")]
		public System.Nullable<double> Metric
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SourceIP", DbType="NVarChar(50)")]
		public string SourceIP
		{
			get
			{
				return this._SourceIP;
			}
			set
			{
				if ((this._SourceIP != value))
				{
					this.SendPropertyChanging();
					this._SourceIP = value;
					this.SendPropertyChanged("SourceIP");
				}
			}
		}
		
		/// <summary>
		/// SourceApplication is NOT NULL, like RevitUsername, RevitVersion, Operation and
		/// FromMachine. Accelerator, ModelPath, SourceIP and Metric may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SourceApplication", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string SourceApplication
		{
			get
			{
				return this._SourceApplication;
			}
			set
			{
				if ((this._SourceApplication != value))
				{
					this.SendPropertyChanging();
					this._SourceApplication = value;
					this.SendPropertyChanged("SourceApplication");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised only when a handler is attached, and before the field is written.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// A fresh args object carrying the property name is built for each change.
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
