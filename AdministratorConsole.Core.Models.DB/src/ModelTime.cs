/*
 * Maps each row of dbo.ModelTime: a project id, an optional model path, a time value and three
 * element counts. Every setter compares with the stored value and, only when it differs, raises
 * PropertyChanging before the write and PropertyChanged with the property name after, so a LINQ to
 * SQL DataContext can mark the row as changed. ProjectId here is a plain column with no
 * association, so it can be set at any time without the exception that guarded keys throw.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelTime")]
	public partial class ModelTime : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One instance is reused for all PropertyChanging events; listeners see an empty property
		/// name and must wait for PropertyChanged to learn which value changed.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private string _ModelPath;

		private double _TimeSpent;

		private int _ElementsAdded;

		private int _ElementsModified;

		private int _ElementsDeleted;

		public ModelTime()
		{
		}

		/// <summary>
		/// Database-generated identity; after an insert is submitted, AutoSync writes the new key
		/// back, so a fresh object reads 0 before that.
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
		/// The only nullable column in this table, limited to 1024 characters; null is stored as
		/// SQL NULL.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TimeSpent", DbType="Float NOT NULL")]
		public double TimeSpent
		{
			get
			{
				return this._TimeSpent;
			}
			set
			{
				// Double comparison is exact: 1.5 versus 1.5000001 counts as a change, and NaN
				// always differs from itself, so assigning NaN raises both events every time.
				if ((this._TimeSpent != value))
				{
					this.SendPropertyChanging();
					this._TimeSpent = value;
					this.SendPropertyChanged("TimeSpent");
				}
			}
		}

		/// <summary>
		/// The three counts are plain ints with no range check in the setters, so negative values
		/// are accepted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ElementsAdded", DbType="Int NOT NULL")]
		public int ElementsAdded
		{
			get
			{
				return this._ElementsAdded;
			}
			set
			{
				if ((this._ElementsAdded != value))
				{
					this.SendPropertyChanging();
					this._ElementsAdded = value;
					this.SendPropertyChanged("ElementsAdded");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ElementsModified", DbType="Int NOT NULL")]
		public int ElementsModified
		{
			get
			{
				return this._ElementsModified;
			}
			set
			{
				if ((this._ElementsModified != value))
				{
					this.SendPropertyChanging();
					this._ElementsModified = value;
					this.SendPropertyChanged("ElementsModified");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ElementsDeleted", DbType="Int NOT NULL")]
		public int ElementsDeleted
		{
			get
			{
				return this._ElementsDeleted;
			}
			set
			{
				if ((this._ElementsDeleted != value))
				{
					this.SendPropertyChanging();
					this._ElementsDeleted = value;
					this.SendPropertyChanged("ElementsDeleted");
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
