/*
 * Maps one row of dbo.RevitPerformance, which records a single operation with its user, model
 * size, duration, version, machine, application and optional model, project and metric values.
 * Every mapped setter does nothing when the value is unchanged. Otherwise it raises
 * PropertyChanging, stores the value and raises PropertyChanged with the property name, which LINQ
 * to SQL change tracking and any bound view listen to. ModelSizeFormatted and DurationMinutes
 * carry no column attribute, so they are never read from or written to the table.
 * ModelSizeFormatted stays null unless set, and DurationMinutes is computed on each read.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitPerformance")]
	public class RevitPerformance : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every PropertyChanging event. Its property name is empty, so listeners learn
		/// only that this object is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _RevitUsername;
		
		/// <summary>
		/// ModelId and ProjectId are nullable: a null value is stored as NULL, meaning the row
		/// carries no such id.
		/// </summary>
		private System.Nullable<int> _ModelId;

		private long _ModelSize;
		
		/// <summary>
		/// Duration is always present, but DurationMinutes uses it only when Metric is null.
		/// </summary>
		private double _Duration;
		
		private string _RevitVersion;
		
		private string _Operation;

		private string _FromMachine;
		
		private string _Accelerator;
		
		private System.DateTime _Created;
		
		private string _ModelPath;
		
		private System.Nullable<int> _ProjectId;
		
		/// <summary>
		/// When Metric has a value, even 0, DurationMinutes prefers it over Duration.
		/// </summary>
		private System.Nullable<double> _Metric;
		
		private string _SourceIP;
		
		private string _SourceApplication;
		
		public RevitPerformance()
		{
		}
		
		/// <summary>
		/// The database generates the id on insert and it is copied back afterwards, so before
		/// submit a new record reads 0.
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
		/// The setter accepts any string, so the column's NOT NULL and 2000-character limits hold
		/// only if callers keep them. CanBeNull=false also tells LINQ to SQL the column is
		/// non-nullable.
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
				// String != compares contents, so assigning an equal but separate string raises no
				// events.
				if ((this._RevitUsername != value))
				{
					this.SendPropertyChanging();
					this._RevitUsername = value;
					this.SendPropertyChanged("RevitUsername");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelId", DbType="Int")]
		public System.Nullable<int> ModelId
		{
			get
			{
				return this._ModelId;
			}
			set
			{
				if ((this._ModelId != value))
				{
					this.SendPropertyChanging();
					this._ModelId = value;
					this.SendPropertyChanged("ModelId");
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Duration", DbType="Float NOT NULL")]
		public double Duration
		{
			get
			{
				return this._Duration;
			}
			set
			{
				if ((this._Duration != value))
				{
					this.SendPropertyChanging();
					this._Duration = value;
					this.SendPropertyChanged("Duration");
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
		/// Created maps to SQL datetime, which cannot hold default(DateTime), so it must be set
		/// before the row is inserted.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int")]
		public System.Nullable<int> ProjectId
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
		/// FromMachine. Accelerator, ModelPath and SourceIP may be null.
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
		/// Raised only when a handler is attached, and always before the field is written, so
		/// listeners still see the old value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// A new args object carrying the property name is created per change, unlike the shared
		/// changing args.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Client-side only
		/// </summary>
		public string ModelSizeFormatted { get; set; }

		/// <summary>
		/// Client-side only
		/// </summary>
		public double DurationMinutes
		{
			get
			{
				// Prefers Metric and falls back to Duration, dividing either by 60. A Metric of 90
				// gives 1.5, a null Metric with a Duration of 300 gives 5, and a Metric of 0 gives
				// 0 even when Duration is set.
				return Metric.HasValue ? Metric.Value / 60 : Duration / 60;
			}
		}
	}
}
