/*
 * Maps a row of dbo.RevitServerModelPublished for LINQ to SQL: the project and server model it
 * refers to, the model's external identifier, a Guid and the creation time. ProjectId and
 * RevitServerModelId are plain int columns with no association property, so setting them checks
 * and loads nothing, and unlike RevitServerModel.ProjectId they never throw. Each setter returns
 * early on an equal value; otherwise it raises PropertyChanging, writes, then raises
 * PropertyChanged with the property name.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitServerModelPublished")]
	public partial class RevitServerModelPublished : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private int _RevitServerModelId;

		/// <summary>
		/// Nullable text of at most 50 characters, the same width as RevitServerModel.ExternalId.
		/// </summary>
		private string _RevitServerModelExternalId;

		private System.Guid _DalrafenModelId;

		private System.DateTime _CreatedAtUtc;

		public RevitServerModelPublished()
		{
		}

		/// <summary>
		/// Filled by the database on insert and copied back by AutoSync.OnInsert; a new instance
		/// holds 0 until then.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitServerModelId", DbType="Int NOT NULL")]
		public int RevitServerModelId
		{
			get
			{
				return this._RevitServerModelId;
			}
			set
			{
				if ((this._RevitServerModelId != value))
				{
					this.SendPropertyChanging();
					this._RevitServerModelId = value;
					this.SendPropertyChanged("RevitServerModelId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitServerModelExternalId", DbType="NVarChar(50)")]
		public string RevitServerModelExternalId
		{
			get
			{
				return this._RevitServerModelExternalId;
			}
			set
			{
				if ((this._RevitServerModelExternalId != value))
				{
					this.SendPropertyChanging();
					this._RevitServerModelExternalId = value;
					this.SendPropertyChanged("RevitServerModelExternalId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DalrafenModelId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid DalrafenModelId
		{
			get
			{
				return this._DalrafenModelId;
			}
			set
			{
				if ((this._DalrafenModelId != value))
				{
					this.SendPropertyChanging();
					this._DalrafenModelId = value;
					this.SendPropertyChanged("DalrafenModelId");
				}
			}
		}

		/// <summary>
		/// The setter stores the value as given and converts nothing; an unset value is
		/// DateTime.MinValue, which the SQL DateTime column cannot store.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedAtUtc", DbType="DateTime NOT NULL")]
		public System.DateTime CreatedAtUtc
		{
			get
			{
				return this._CreatedAtUtc;
			}
			set
			{
				if ((this._CreatedAtUtc != value))
				{
					this.SendPropertyChanging();
					this._CreatedAtUtc = value;
					this.SendPropertyChanged("CreatedAtUtc");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Uses the shared empty-named argument, so PropertyChanging handlers cannot tell which
		/// column is about to change.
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
