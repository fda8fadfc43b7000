/*
 * Maps one row of dbo.ActivityItem to a LINQ to SQL entity. Each mapped property reads its private
 * field, and its setter writes only when the new value differs, raising PropertyChanging before
 * the write and PropertyChanged with the property name after it. A DataContext or bound view
 * subscribed to these events therefore sees the old value first and then the change. ProjectId,
 * FileId and UserId are plain nullable columns with no entity references attached, so setting them
 * never loads or checks a related row.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActivityItem")]
	public partial class ActivityItem : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument object serves every PropertyChanging notice, so raising it allocates
		/// nothing, and it carries the same property name whichever property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private System.Nullable<int> _ProjectId;

		private System.Nullable<int> _FileId;

		private System.Nullable<int> _UserId;

		private string _Type;

		private string _Message;

		private string _ActivityURL;

		private string _ThumbnailURL;

		private System.DateTime _DateStamp;

		public ActivityItem()
		{
		}

		/// <summary>
		/// The database fills this identity key on insert, and AutoSync.OnInsert has LINQ to SQL
		/// read it back into the entity once the insert is submitted; until then a new item holds
		/// 0.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="Int")]
		public System.Nullable<int> ProjectId
		{
			get
			{
				return this._ProjectId;
			}
			set
			{
				// The comparison is on nullable ints: null against null counts as equal and raises
				// nothing, while null against 5 counts as a change.
				if ((this._ProjectId != value))
				{
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileId", DbType="Int")]
		public System.Nullable<int> FileId
		{
			get
			{
				return this._FileId;
			}
			set
			{
				if ((this._FileId != value))
				{
					this.SendPropertyChanging();
					this._FileId = value;
					this.SendPropertyChanged("FileId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserId", DbType="Int")]
		public System.Nullable<int> UserId
		{
			get
			{
				return this._UserId;
			}
			set
			{
				if ((this._UserId != value))
				{
					this.SendPropertyChanging();
					this._UserId = value;
					this.SendPropertyChanged("UserId");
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
				// Strings compare by value here, so assigning an equal string raises no events,
				// but null and an empty string count as different.
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Message", DbType="NVarChar(MAX)")]
		public string Message
		{
			get
			{
				return this._Message;
			}
			set
			{
				if ((this._Message != value))
				{
					this.SendPropertyChanging();
					this._Message = value;
					this.SendPropertyChanged("Message");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActivityURL", DbType="NVarChar(2000)")]
		public string ActivityURL
		{
			get
			{
				return this._ActivityURL;
			}
			set
			{
				if ((this._ActivityURL != value))
				{
					this.SendPropertyChanging();
					this._ActivityURL = value;
					this.SendPropertyChanged("ActivityURL");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ThumbnailURL", DbType="NVarChar(2000)")]
		public string ThumbnailURL
		{
			get
			{
				return this._ThumbnailURL;
			}
			set
			{
				if ((this._ThumbnailURL != value))
				{
					this.SendPropertyChanging();
					this._ThumbnailURL = value;
					this.SendPropertyChanged("ThumbnailURL");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateStamp", DbType="DateTime NOT NULL")]
		public System.DateTime DateStamp
		{
			get
			{
				return this._DateStamp;
			}
			set
			{
				if ((this._DateStamp != value))
				{
					this.SendPropertyChanging();
					this._DateStamp = value;
					this.SendPropertyChanged("DateStamp");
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
		/// A fresh argument object is built per call because, unlike the changing notice, this one
		/// carries the name of the property that changed.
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
