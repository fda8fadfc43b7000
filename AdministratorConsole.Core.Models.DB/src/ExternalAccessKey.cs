/*
 * Maps one row of dbo.ExternalAccessKey for LINQ to SQL: an AccessKey string tied to a RevitUser,
 * plus a required ResourceName and optional QueryParams. The RevitUser reference and the
 * RevitUserId key are kept in step. Assigning RevitUser updates the key and moves this row between
 * the users' ExternalAccessKeys collections. RevitUserId cannot be set directly once a user is
 * loaded or assigned. The other setters write only on change, raising PropertyChanging before and
 * PropertyChanged after.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ExternalAccessKey")]
	public partial class ExternalAccessKey : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _AccessKey;

		private int _RevitUserId;

		private string _ResourceName;

		private string _QueryParams;

		/// <summary>
		/// Holds the owning user. The constructor leaves it with no loaded or assigned value, so
		/// RevitUserId may be set directly until the reference is loaded or assigned.
		/// </summary>
		private EntityRef<RevitUser> _RevitUser;

		public ExternalAccessKey()
		{
			this._RevitUser = default(EntityRef<RevitUser>);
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

		/// <summary>
		/// Limited to 100 characters and NOT NULL, but the setter checks neither.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AccessKey", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string AccessKey
		{
			get
			{
				return this._AccessKey;
			}
			set
			{
				if ((this._AccessKey != value))
				{
					this.SendPropertyChanging();
					this._AccessKey = value;
					this.SendPropertyChanged("AccessKey");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId
		{
			get
			{
				return this._RevitUserId;
			}
			set
			{
				if ((this._RevitUserId != value))
				{
					// Refuses a raw key change while a RevitUser is attached, since the key and
					// the object would then disagree.
					if (this._RevitUser.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResourceName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string ResourceName
		{
			get
			{
				return this._ResourceName;
			}
			set
			{
				if ((this._ResourceName != value))
				{
					this.SendPropertyChanging();
					this._ResourceName = value;
					this.SendPropertyChanged("ResourceName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QueryParams", DbType="NVarChar(MAX)")]
		public string QueryParams
		{
			get
			{
				return this._QueryParams;
			}
			set
			{
				if ((this._QueryParams != value))
				{
					this.SendPropertyChanging();
					this._QueryParams = value;
					this.SendPropertyChanged("QueryParams");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ExternalAccessKey", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				// The second test lets the first assignment through even when it repeats the
				// current null value, which marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the Remove, so the access key no longer points at the old
						// user while that user's collection drops it.
						this._RevitUser.Entity = null;
						previousValue.ExternalAccessKeys.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.ExternalAccessKeys.Add(this);
						// Written to the field, not the property, whose check would throw. A user
						// with Id 9 gives RevitUserId 9, and null gives 0.
						this._RevitUserId = value.Id;
					}
					else
					{
						this._RevitUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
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
