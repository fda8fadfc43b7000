/*
 * Maps one dbo.RevitWarning row to an object that LINQ to SQL can track. Each setter returns early
 * on an equal value. Otherwise it raises PropertyChanging, writes the backing field, then raises
 * PropertyChanged with the property's name. Id is generated by the database. Guid, Name and
 * Encountered are NOT NULL columns, while Type, Description and both severities may be null.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitWarning")]
	public partial class RevitWarning : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging event, so
		/// listeners learn that the object is about to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _Guid;

		private string _Type;

		private string _Name;

		private string _Description;

		private string _RevitSeverity;

		private string _DalrafenSeverity;

		private int _Encountered;

		public RevitWarning()
		{
		}

		/// <summary>
		/// The database assigns this identity value on insert and AutoSync.OnInsert copies it back
		/// into _Id; before that it reads 0 unless set by hand.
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
				// Equal values return early, so reassigning the current value raises neither
				// event.
				if ((this._Id != value))
				{
					// The changing event fires while the field still holds the old value, so a
					// listener can capture it before the write.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// Held as a string of up to 50 characters rather than as System.Guid; the column is NOT
		/// NULL, so it must be set before the row is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Guid", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Guid
		{
			get
			{
				return this._Guid;
			}
			set
			{
				// String inequality compares contents, so assigning an equal string held in a
				// different object raises no events.
				if ((this._Guid != value))
				{
					this.SendPropertyChanging();
					this._Guid = value;
					this.SendPropertyChanged("Guid");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(250)")]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(MAX)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitSeverity", DbType="NVarChar(50)")]
		public string RevitSeverity
		{
			get
			{
				return this._RevitSeverity;
			}
			set
			{
				if ((this._RevitSeverity != value))
				{
					this.SendPropertyChanging();
					this._RevitSeverity = value;
					this.SendPropertyChanged("RevitSeverity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DalrafenSeverity", DbType="NVarChar(50)")]
		public string DalrafenSeverity
		{
			get
			{
				return this._DalrafenSeverity;
			}
			set
			{
				if ((this._DalrafenSeverity != value))
				{
					this.SendPropertyChanging();
					this._DalrafenSeverity = value;
					this.SendPropertyChanged("DalrafenSeverity");
				}
			}
		}

		/// <summary>
		/// Non-nullable in both the class and the column; a new warning holds 0 until assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Encountered", DbType="Int NOT NULL")]
		public int Encountered
		{
			get
			{
				return this._Encountered;
			}
			set
			{
				if ((this._Encountered != value))
				{
					this.SendPropertyChanging();
					this._Encountered = value;
					this.SendPropertyChanged("Encountered");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Invoked by every setter before its write; does nothing when no handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Builds new event arguments on each call carrying the changed property's name, unlike the
		/// shared, unnamed arguments of the changing event.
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
