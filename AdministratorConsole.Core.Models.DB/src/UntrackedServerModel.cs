/*
 * Maps a dbo.UntrackedServerModel row for LINQ to SQL: a required path of up to 1024 characters
 * and an optional model type. Each is exposed through a property that announces changes before and
 * after they happen.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UntrackedServerModel")]
	public partial class UntrackedServerModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _FullPath;

		private string _ModelType;

		public UntrackedServerModel()
		{
		}

		/// <summary>
		/// Id stays 0 on a new object until an insert runs; then AutoSync.OnInsert copies the
		/// server-assigned identity back.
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
		/// Required by the mapping, but the setter makes no length or null check of its own.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FullPath", DbType="NVarChar(1024) NOT NULL", CanBeNull=false)]
		public string FullPath
		{
			get
			{
				return this._FullPath;
			}
			set
			{
				// Comparison is by string value, so assigning an equal path held in another string
				// instance changes nothing and raises no events.
				if ((this._FullPath != value))
				{
					this.SendPropertyChanging();
					this._FullPath = value;
					this.SendPropertyChanged("FullPath");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelType", DbType="NVarChar(50)")]
		public string ModelType
		{
			get
			{
				return this._ModelType;
			}
			set
			{
				if ((this._ModelType != value))
				{
					this.SendPropertyChanging();
					this._ModelType = value;
					this.SendPropertyChanged("ModelType");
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

		/// <summary>
		/// PropertyChanged is raised after the field is written, so handlers that read FullPath see
		/// the new value.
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
