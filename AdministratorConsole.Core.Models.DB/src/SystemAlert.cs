/*
 * Maps one row of dbo.SystemAlert: an alert with a message and context, a category and a type, who
 * created and cleared it and when, and Active and Hide flags. Scalar setters raise
 * PropertyChanging and PropertyChanged only when the value actually changes, for LINQ to SQL
 * change tracking. SystemAlertCategory and SystemAlertType are foreign-key references. Their
 * setters keep the matching id column and the referenced object's SystemAlerts set consistent,
 * working with the attach and detach callbacks in SystemAlertCategory. Once a reference is loaded
 * or assigned, its id property refuses direct changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SystemAlert")]
	public class SystemAlert : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared changing-args instance with an empty name serves every property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private int _SystemAlertCategoryId;
		
		private string _Context;
		
		private int _SystemAlertTypeId;
		
		private string _Message;
		
		private bool _Active;
		
		private System.DateTime _DateCreated;
		
		private string _CreatedBy;
		
		private System.Nullable<System.DateTime> _DateCleared;

		private string _ClearedBy;
		
		private bool _Hide;
		
		private EntityRef<SystemAlertCategory> _SystemAlertCategory;
		
		private EntityRef<SystemAlertType> _SystemAlertType;
		
		public SystemAlert()
		{
			// Both references start unloaded, so the first assignment passes the setter guard even
			// when it is null.
			this._SystemAlertCategory = default(EntityRef<SystemAlertCategory>);
			this._SystemAlertType = default(EntityRef<SystemAlertType>);
		}
		
		/// <summary>
		/// The database generates the id on insert and it is copied back after submit. Until then a
		/// new alert reads 0.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SystemAlertCategoryId", DbType="Int NOT NULL")]
		public int SystemAlertCategoryId
		{
			get
			{
				return this._SystemAlertCategoryId;
			}
			set
			{
				if ((this._SystemAlertCategoryId != value))
				{
					// Throws once SystemAlertCategory has been loaded or assigned, so the id
					// cannot drift from the reference. On a fresh alert with nothing assigned, the
					// id can be set directly, for example to
					// SystemAlertCategory.GeneralAdministration.
					if (this._SystemAlertCategory.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._SystemAlertCategoryId = value;
					this.SendPropertyChanged("SystemAlertCategoryId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Context", DbType="VarChar(100)")]
		public string Context
		{
			get
			{
				return this._Context;
			}
			set
			{
				if ((this._Context != value))
				{
					this.SendPropertyChanging();
					this._Context = value;
					this.SendPropertyChanged("Context");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SystemAlertTypeId", DbType="Int NOT NULL")]
		public int SystemAlertTypeId
		{
			get
			{
				return this._SystemAlertTypeId;
			}
			set
			{
				if ((this._SystemAlertTypeId != value))
				{
					// Same rule for the type: direct id changes are only allowed while no
					// SystemAlertType is loaded or assigned.
					if (this._SystemAlertType.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._SystemAlertTypeId = value;
					this.SendPropertyChanged("SystemAlertTypeId");
				}
			}
		}
		
		/// <summary>
		/// Message, Context and CreatedBy are nullable VarChar(100). The setters do not check that
		/// length.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Message", DbType="VarChar(100)")]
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
		
		/// <summary>
		/// Active and Hide are independent bits. Nothing in this class ties Active to DateCleared
		/// or ClearedBy.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Active", DbType="Bit NOT NULL")]
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				if ((this._Active != value))
				{
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
				}
			}
		}
		
		/// <summary>
		/// DateCreated uses DateTime2, which can hold any DateTime value including
		/// default(DateTime), unlike the datetime Created columns of the performance tables.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime2 NOT NULL")]
		public System.DateTime DateCreated
		{
			get
			{
				return this._DateCreated;
			}
			set
			{
				if ((this._DateCreated != value))
				{
					this.SendPropertyChanging();
					this._DateCreated = value;
					this.SendPropertyChanged("DateCreated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedBy", DbType="VarChar(100)")]
		public string CreatedBy
		{
			get
			{
				return this._CreatedBy;
			}
			set
			{
				if ((this._CreatedBy != value))
				{
					this.SendPropertyChanging();
					this._CreatedBy = value;
					this.SendPropertyChanged("CreatedBy");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCleared", DbType="DateTime2")]
		public System.Nullable<System.DateTime> DateCleared
		{
			get
			{
				return this._DateCleared;
			}
			set
			{
				if ((this._DateCleared != value))
				{
					this.SendPropertyChanging();
					this._DateCleared = value;
					this.SendPropertyChanged("DateCleared");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ClearedBy", DbType="VarChar(100)")]
		public string ClearedBy
		{
			get
			{
				return this._ClearedBy;
			}
			set
			{
				if ((this._ClearedBy != value))
				{
					this.SendPropertyChanging();
					this._ClearedBy = value;
					this.SendPropertyChanged("ClearedBy");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Hide", DbType="Bit NOT NULL")]
		public bool Hide
		{
			get
			{
				return this._Hide;
			}
			set
			{
				if ((this._Hide != value))
				{
					this.SendPropertyChanging();
					this._Hide = value;
					this.SendPropertyChanged("Hide");
				}
			}
		}
		
		/// <summary>
		/// No DeleteOnNull here, so assigning null clears the reference and sets
		/// SystemAlertCategoryId to 0 without marking the alert for deletion.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SystemAlertCategory_SystemAlert", Storage="_SystemAlertCategory", ThisKey="SystemAlertCategoryId", OtherKey="Id", IsForeignKey=true)]
		public SystemAlertCategory SystemAlertCategory
		{
			get
			{
				return this._SystemAlertCategory.Entity;
			}
			set
			{
				SystemAlertCategory previousValue = this._SystemAlertCategory.Entity;
				if (((previousValue != value) 
							|| (this._SystemAlertCategory.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Moving an alert from category A to B works like this. A's entity is cleared
					// first, then A.SystemAlerts.Remove runs detach_SystemAlerts, whose null
					// assignment meets the guard and does nothing. Next B is stored, and
					// B.SystemAlerts.Add runs attach_SystemAlerts, whose assignment of B likewise
					// does nothing.
					if ((previousValue != null))
					{
						this._SystemAlertCategory.Entity = null;
						previousValue.SystemAlerts.Remove(this);
					}
					this._SystemAlertCategory.Entity = value;
					if ((value != null))
					{
						value.SystemAlerts.Add(this);
						// If the category has not been inserted yet, its Id is still 0 at this
						// point.
						this._SystemAlertCategoryId = value.Id;
					}
					else
					{
						this._SystemAlertCategoryId = default(int);
					}
					this.SendPropertyChanged("SystemAlertCategory");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SystemAlertType_SystemAlert", Storage="_SystemAlertType", ThisKey="SystemAlertTypeId", OtherKey="Id", IsForeignKey=true)]
		public SystemAlertType SystemAlertType
		{
			get
			{
				return this._SystemAlertType.Entity;
			}
			set
			{
				SystemAlertType previousValue = this._SystemAlertType.Entity;
				if (((previousValue != value) 
							|| (this._SystemAlertType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Same order as the category setter, applied to the type's SystemAlerts
					// collection.
					if ((previousValue != null))
					{
						this._SystemAlertType.Entity = null;
						previousValue.SystemAlerts.Remove(this);
					}
					this._SystemAlertType.Entity = value;
					if ((value != null))
					{
						value.SystemAlerts.Add(this);
						this._SystemAlertTypeId = value.Id;
					}
					else
					{
						this._SystemAlertTypeId = default(int);
					}
					this.SendPropertyChanged("SystemAlertType");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called before any field is written, so change tracking can capture the old values.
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
