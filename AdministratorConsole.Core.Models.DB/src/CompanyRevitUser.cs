/*
 * Maps one row of dbo.CompanyRevitUser for LINQ to SQL, linking a Company and a RevitUser by their
 * Ids. Each link has a key column and an object reference, which the setters keep in step. A raw
 * key can no longer be changed once its matching reference is loaded or assigned. The two links
 * differ: setting RevitUser also moves this row between the users' CompanyRevitUsers collections.
 * Setting Company changes only the reference and the key, because Company keeps no collection of
 * these rows.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.CompanyRevitUser")]
	public partial class CompanyRevitUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _CompanyId;

		private int _RevitUserId;

		private EntityRef<Company> _Company;

		private EntityRef<RevitUser> _RevitUser;

		public CompanyRevitUser()
		{
			this._Company = default(EntityRef<Company>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompanyId", DbType="Int NOT NULL")]
		public int CompanyId
		{
			get
			{
				return this._CompanyId;
			}
			set
			{
				if ((this._CompanyId != value))
				{
					// Throws once a Company object is attached, so the key cannot drift from the
					// reference; change Company instead.
					if (this._Company.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CompanyId = value;
					this.SendPropertyChanged("CompanyId");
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Company_CompanyRevitUser", Storage="_Company", ThisKey="CompanyId", OtherKey="Id", IsForeignKey=true)]
		public Company Company
		{
			get
			{
				return this._Company.Entity;
			}
			set
			{
				Company previousValue = this._Company.Entity;
				// Enters on a real change, or on the first assignment even when that assignment is
				// null to a fresh object.
				if (((previousValue != value) 
							|| (this._Company.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._Company.Entity = value;
					if ((value != null))
					{
						// The key is copied straight into the field because the CompanyId setter
						// would throw with the reference now set. A Company with Id 5 gives
						// CompanyId 5.
						this._CompanyId = value.Id;
					}
					else
					{
						this._CompanyId = default(int);
					}
					this.SendPropertyChanged("Company");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_CompanyRevitUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the Remove, so this row already stops pointing at the old
						// user while that user's collection is updated.
						this._RevitUser.Entity = null;
						previousValue.CompanyRevitUsers.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.CompanyRevitUsers.Add(this);
						this._RevitUserId = value.Id;
					}
					else
					{
						// Setting RevitUser to null resets the key to 0 rather than keeping the
						// old user's Id.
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
