/*
 * Maps one row of dbo.Log for LINQ to SQL: when an action was logged, the action text, and
 * optional user, target, extra text and project details. It has no associations. RevitUserId and
 * ProjectId are plain nullable ints beside the Username and ProjectName text, so setting them
 * never throws and nothing keeps ids and names consistent. Each setter raises PropertyChanging and
 * PropertyChanged only when the value changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Log")]
	public partial class Log : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		/// <summary>
		/// Database identity read back after insert; it is 0 until the row is submitted.
		/// </summary>
		private int _Id;

		/// <summary>
		/// Not filled in here. A new object holds DateTime.MinValue, below the range of a SQL
		/// DateTime column, so it must be set before submitting.
		/// </summary>
		private System.DateTime _DateLogged;

		/// <summary>
		/// Nullable and not mapped as an association, so null is storable and no RevitUser entity
		/// is loaded or checked against it.
		/// </summary>
		private System.Nullable<int> _RevitUserId;

		private string _Username;

		private string _Action;

		private string _Target;

		private string _Additional;

		private System.Nullable<int> _ProjectId;

		private string _ProjectName;

		public Log()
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateLogged", DbType="DateTime NOT NULL")]
		public System.DateTime DateLogged
		{
			get
			{
				return this._DateLogged;
			}
			set
			{
				if ((this._DateLogged != value))
				{
					this.SendPropertyChanging();
					this._DateLogged = value;
					this.SendPropertyChanged("DateLogged");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int")]
		public System.Nullable<int> RevitUserId
		{
			get
			{
				return this._RevitUserId;
			}
			set
			{
				// Lifted comparison on Nullable<int>: null to null counts as equal and raises
				// nothing, while null to 5 or 5 to null counts as a change.
				if ((this._RevitUserId != value))
				{
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="NVarChar(250)")]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		/// <summary>
		/// The only text column that is NOT NULL, up to 250 characters; the other text columns
		/// accept null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Action", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Action
		{
			get
			{
				return this._Action;
			}
			set
			{
				if ((this._Action != value))
				{
					this.SendPropertyChanging();
					this._Action = value;
					this.SendPropertyChanged("Action");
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Additional", DbType="NVarChar(MAX)")]
		public string Additional
		{
			get
			{
				return this._Additional;
			}
			set
			{
				if ((this._Additional != value))
				{
					this.SendPropertyChanging();
					this._Additional = value;
					this.SendPropertyChanged("Additional");
				}
			}
		}

		/// <summary>
		/// Like RevitUserId, a plain nullable column; ProjectName below is stored separately and
		/// not derived from it.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectName", DbType="NVarChar(250)")]
		public string ProjectName
		{
			get
			{
				return this._ProjectName;
			}
			set
			{
				if ((this._ProjectName != value))
				{
					this.SendPropertyChanging();
					this._ProjectName = value;
					this.SendPropertyChanged("ProjectName");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the shared empty-name arguments, so handlers learn that something is changing but
		/// not which property.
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
