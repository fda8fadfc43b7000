/*
 * Maps one row of dbo.OfficeRevitUser for LINQ to SQL, linking one Office to one RevitUser through
 * the OfficeId and RevitUserId foreign keys. Each setter raises PropertyChanging before and
 * PropertyChanged after a real change, so the data context can track edits. The two reference
 * setters keep the id columns and the other side's OfficeRevitUsers collection in step. Once a
 * reference has been loaded or assigned, its id property refuses direct changes, so switch the
 * reference instead.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.OfficeRevitUser")]
	public class OfficeRevitUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is sent for every changing event, so
		/// handlers cannot tell from it which property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private int _OfficeId;
		
		private int _RevitUserId;
		
		private EntityRef<Office> _Office;
		
		private EntityRef<RevitUser> _RevitUser;
		
		public OfficeRevitUser()
		{
			// Both references start unloaded, so the first assignment to Office or RevitUser
			// passes the setter's guard even when the value is null.
			this._Office = default(EntityRef<Office>);
			this._RevitUser = default(EntityRef<RevitUser>);
		}
		
		/// <summary>
		/// The database generates the id on insert and LINQ to SQL copies it back into _Id
		/// afterwards, so a new row reads 0 until changes are submitted.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OfficeId", DbType="Int NOT NULL")]
		public int OfficeId
		{
			get
			{
				return this._OfficeId;
			}
			set
			{
				if ((this._OfficeId != value))
				{
					// Throws once Office is loaded or assigned, so the raw id cannot disagree with
					// the reference: after assigning an office with Id 5, setting OfficeId to 7
					// fails.
					if (this._Office.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OfficeId = value;
					this.SendPropertyChanged("OfficeId");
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
		
		/// <summary>
		/// Because of DeleteOnNull, assigning null here marks this row for deletion when changes
		/// are submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeRevitUser", Storage="_Office", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Office Office
		{
			get
			{
				return this._Office.Entity;
			}
			set
			{
				Office previousValue = this._Office.Entity;
				if (((previousValue != value) 
							|| (this._Office.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The old entity is cleared before the collection removal, so if that removal
					// assigns Office back to null, the guard above sees nothing to change and
					// stops the re-entry.
					if ((previousValue != null))
					{
						this._Office.Entity = null;
						previousValue.OfficeRevitUsers.Remove(this);
					}
					// The new entity is stored before the collection add for the same reason. The
					// id then follows the reference: the office's Id, or 0 when null.
					this._Office.Entity = value;
					if ((value != null))
					{
						value.OfficeRevitUsers.Add(this);
						this._OfficeId = value.Id;
					}
					else
					{
						this._OfficeId = default(int);
					}
					this.SendPropertyChanged("Office");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_OfficeRevitUser", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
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
					// Same order as the Office setter: clear, remove, store, add, then copy the id
					// or reset it to 0.
					if ((previousValue != null))
					{
						this._RevitUser.Entity = null;
						previousValue.OfficeRevitUsers.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.OfficeRevitUsers.Add(this);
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
