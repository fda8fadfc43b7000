/*
 * Maps one row of the UserGroupRevitUser table for LINQ to SQL, linking a UserGroup to a RevitUser
 * through the keys UserGroupId and RevitUserId. Every setter raises PropertyChanging before it
 * stores a value and PropertyChanged after, so a tracking DataContext can record the change. The
 * association setters keep both sides in step: they move this row between the parents'
 * UserGroupRevitUsers collections and copy the new parent's Id into the key field.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UserGroupRevitUser")]
	public partial class UserGroupRevitUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every PropertyChanging raise; its empty property name means the event does not
		/// say which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _UserGroupId;

		private int _RevitUserId;

		private EntityRef<UserGroup> _UserGroup;

		private EntityRef<RevitUser> _RevitUser;

		public UserGroupRevitUser()
		{
			this._UserGroup = default(EntityRef<UserGroup>);
			this._RevitUser = default(EntityRef<RevitUser>);
		}

		/// <summary>
		/// Identity column: the database generates the value, and AutoSync.OnInsert copies it back
		/// into _Id after an insert, so a new row holds 0 here until it is submitted unless Id is
		/// set.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserGroupId", DbType="Int NOT NULL")]
		public int UserGroupId
		{
			get
			{
				return this._UserGroupId;
			}
			set
			{
				if ((this._UserGroupId != value))
				{
					// Once a UserGroup entity is loaded or assigned, changing the key alone would
					// leave the key and the entity naming different rows, so the setter throws;
					// the link then changes only through the UserGroup property.
					if (this._UserGroup.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserGroupId = value;
					this.SendPropertyChanged("UserGroupId");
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_UserGroupRevitUser", Storage="_UserGroup", ThisKey="UserGroupId", OtherKey="Id", IsForeignKey=true)]
		public UserGroup UserGroup
		{
			get
			{
				return this._UserGroup.Entity;
			}
			set
			{
				UserGroup previousValue = this._UserGroup.Entity;
				// The setter also runs when nothing is loaded yet, so the first assignment always
				// links both sides. Example: moving this row from group A to group B removes it
				// from A.UserGroupRevitUsers, adds it to B's, and sets UserGroupId to B.Id;
				// assigning null sets UserGroupId to 0.
				if (((previousValue != value) 
							|| (this._UserGroup.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._UserGroup.Entity = null;
						previousValue.UserGroupRevitUsers.Remove(this);
					}
					this._UserGroup.Entity = value;
					if ((value != null))
					{
						value.UserGroupRevitUsers.Add(this);
						this._UserGroupId = value.Id;
					}
					else
					{
						this._UserGroupId = default(int);
					}
					this.SendPropertyChanged("UserGroup");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_UserGroupRevitUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				// Same pairing as UserGroup: the old RevitUser loses this row, the new one gains
				// it, and RevitUserId takes the new user's Id, or 0 for null.
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RevitUser.Entity = null;
						previousValue.UserGroupRevitUsers.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.UserGroupRevitUsers.Add(this);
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
