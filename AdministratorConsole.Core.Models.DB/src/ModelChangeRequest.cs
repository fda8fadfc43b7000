/*
 * Maps one row of the dbo.ModelChangeRequest table for LINQ to SQL and reports every property edit
 * through INotifyPropertyChanging and INotifyPropertyChanged, so a tracking context can record
 * what changed. Each column setter compares the new value with the stored one, raises
 * PropertyChanging, stores the value, then raises PropertyChanged with the property name;
 * assigning an equal value raises neither event. Three keys, ProjectId, LastUpdateUserId and
 * RequestingUserId, are each paired with a reference property (Project, RevitUser, RevitUser1)
 * whose setter keeps the key and the other side's collection in step. Once a reference is loaded
 * or assigned, its key can only change through that reference.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelChangeRequest")]
	public partial class ModelChangeRequest : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every instance and passed on every PropertyChanging raise; its property name
		/// is empty, so listeners learn that this object is about to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _ExternalId;

		private string _GroupId;

		private int _ProjectId;

		private int _ModelRefId;

		private string _ModelName;

		private string _RoomUniqueId;

		private string _UniqueId;

		private string _ElementName;

		private string _TableName;

		private string _Category;

		private string _ChangeType;

		private string _ParameterName;

		private string _FromValue;

		private string _ToValue;

		private string _DerivedFromValue;

		private string _DerivedToValue;

		private string _Comment;

		private string _Status;

		private int _RequestingUserId;

		private System.DateTime _RequestDate;

		private int _LastUpdateUserId;

		private System.DateTime _LastUpdateDate;

		/// <summary>
		/// Holds the linked Project, if any; ProjectId is the key it must agree with.
		/// </summary>
		private EntityRef<Project> _Project;

		/// <summary>
		/// Linked user keyed by LastUpdateUserId, not by RequestingUserId; the pairing with
		/// RevitUser1 below is crossed relative to field order.
		/// </summary>
		private EntityRef<RevitUser> _RevitUser;

		/// <summary>
		/// Linked user keyed by RequestingUserId and listed in that user's ModelChangeRequests1
		/// collection.
		/// </summary>
		private EntityRef<RevitUser> _RevitUser1;

		public ModelChangeRequest()
		{
			// A default EntityRef holds no entity and reports HasLoadedOrAssignedValue as false,
			// so the three key setters accept values until a reference is loaded or assigned.
			this._Project = default(EntityRef<Project>);
			this._RevitUser = default(EntityRef<RevitUser>);
			this._RevitUser1 = default(EntityRef<RevitUser>);
		}

		/// <summary>
		/// The database assigns this identity value on insert and AutoSync.OnInsert reads it back
		/// into _Id, so a new object holds 0 until it is submitted.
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
					// The equality guard above skips both events when nothing changes, so
					// reassigning the current value does not mark the row modified;
					// PropertyChanging fires before the store so a listener can still read the old
					// value.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		/// <summary>
		/// The mapping declares this column non-null, as it does for UniqueId, ChangeType and
		/// Status, but the setter stores null like any other value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ExternalId
		{
			get
			{
				return this._ExternalId;
			}
			set
			{
				// String != compares contents, so a different string instance with the same
				// characters counts as no change and raises no events.
				if ((this._ExternalId != value))
				{
					this.SendPropertyChanging();
					this._ExternalId = value;
					this.SendPropertyChanged("ExternalId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GroupId", DbType="NVarChar(50)")]
		public string GroupId
		{
			get
			{
				return this._GroupId;
			}
			set
			{
				if ((this._GroupId != value))
				{
					this.SendPropertyChanging();
					this._GroupId = value;
					this.SendPropertyChanged("GroupId");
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
					// Once Project is loaded or assigned, a new raw key would disagree with the
					// referenced entity, so the setter throws instead. Example: after Project is
					// set to a project with Id 7, setting ProjectId to 9 throws, while setting it
					// to 7 fails the equality check and does nothing.
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelRefId", DbType="Int NOT NULL")]
		public int ModelRefId
		{
			get
			{
				return this._ModelRefId;
			}
			set
			{
				if ((this._ModelRefId != value))
				{
					this.SendPropertyChanging();
					this._ModelRefId = value;
					this.SendPropertyChanged("ModelRefId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelName", DbType="NVarChar(MAX)")]
		public string ModelName
		{
			get
			{
				return this._ModelName;
			}
			set
			{
				if ((this._ModelName != value))
				{
					this.SendPropertyChanging();
					this._ModelName = value;
					this.SendPropertyChanged("ModelName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RoomUniqueId", DbType="NVarChar(250)")]
		public string RoomUniqueId
		{
			get
			{
				return this._RoomUniqueId;
			}
			set
			{
				if ((this._RoomUniqueId != value))
				{
					this.SendPropertyChanging();
					this._RoomUniqueId = value;
					this.SendPropertyChanged("RoomUniqueId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UniqueId", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string UniqueId
		{
			get
			{
				return this._UniqueId;
			}
			set
			{
				if ((this._UniqueId != value))
				{
					this.SendPropertyChanging();
					this._UniqueId = value;
					this.SendPropertyChanged("UniqueId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ElementName", DbType="NVarChar(MAX)")]
		public string ElementName
		{
			get
			{
				return this._ElementName;
			}
			set
			{
				if ((this._ElementName != value))
				{
					this.SendPropertyChanging();
					this._ElementName = value;
					this.SendPropertyChanged("ElementName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableName", DbType="NVarChar(250)")]
		public string TableName
		{
			get
			{
				return this._TableName;
			}
			set
			{
				if ((this._TableName != value))
				{
					this.SendPropertyChanging();
					this._TableName = value;
					this.SendPropertyChanged("TableName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVarChar(250)")]
		public string Category
		{
			get
			{
				return this._Category;
			}
			set
			{
				if ((this._Category != value))
				{
					this.SendPropertyChanging();
					this._Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ChangeType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ChangeType
		{
			get
			{
				return this._ChangeType;
			}
			set
			{
				if ((this._ChangeType != value))
				{
					this.SendPropertyChanging();
					this._ChangeType = value;
					this.SendPropertyChanged("ChangeType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterName", DbType="NVarChar(MAX)")]
		public string ParameterName
		{
			get
			{
				return this._ParameterName;
			}
			set
			{
				if ((this._ParameterName != value))
				{
					this.SendPropertyChanging();
					this._ParameterName = value;
					this.SendPropertyChanged("ParameterName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FromValue", DbType="NVarChar(MAX)")]
		public string FromValue
		{
			get
			{
				return this._FromValue;
			}
			set
			{
				if ((this._FromValue != value))
				{
					this.SendPropertyChanging();
					this._FromValue = value;
					this.SendPropertyChanged("FromValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ToValue", DbType="NVarChar(MAX)")]
		public string ToValue
		{
			get
			{
				return this._ToValue;
			}
			set
			{
				if ((this._ToValue != value))
				{
					this.SendPropertyChanging();
					this._ToValue = value;
					this.SendPropertyChanged("ToValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DerivedFromValue", DbType="NVarChar(MAX)")]
		public string DerivedFromValue
		{
			get
			{
				return this._DerivedFromValue;
			}
			set
			{
				if ((this._DerivedFromValue != value))
				{
					this.SendPropertyChanging();
					this._DerivedFromValue = value;
					this.SendPropertyChanged("DerivedFromValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DerivedToValue", DbType="NVarChar(MAX)")]
		public string DerivedToValue
		{
			get
			{
				return this._DerivedToValue;
			}
			set
			{
				if ((this._DerivedToValue != value))
				{
					this.SendPropertyChanging();
					this._DerivedToValue = value;
					this.SendPropertyChanged("DerivedToValue");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(MAX)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestingUserId", DbType="Int NOT NULL")]
		public int RequestingUserId
		{
			get
			{
				return this._RequestingUserId;
			}
			set
			{
				if ((this._RequestingUserId != value))
				{
					// Guarded by RevitUser1, the reference keyed by this column, not by RevitUser.
					if (this._RevitUser1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RequestingUserId = value;
					this.SendPropertyChanged("RequestingUserId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequestDate", DbType="DateTime NOT NULL")]
		public System.DateTime RequestDate
		{
			get
			{
				return this._RequestDate;
			}
			set
			{
				// DateTime != compares ticks only, so two values with equal ticks but a different
				// Kind count as equal and raise no events.
				if ((this._RequestDate != value))
				{
					this.SendPropertyChanging();
					this._RequestDate = value;
					this.SendPropertyChanged("RequestDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpdateUserId", DbType="Int NOT NULL")]
		public int LastUpdateUserId
		{
			get
			{
				return this._LastUpdateUserId;
			}
			set
			{
				if ((this._LastUpdateUserId != value))
				{
					// Guarded by RevitUser, the reference keyed by this column.
					if (this._RevitUser.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._LastUpdateUserId = value;
					this.SendPropertyChanged("LastUpdateUserId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpdateDate", DbType="DateTime NOT NULL")]
		public System.DateTime LastUpdateDate
		{
			get
			{
				return this._LastUpdateDate;
			}
			set
			{
				if ((this._LastUpdateDate != value))
				{
					this.SendPropertyChanging();
					this._LastUpdateDate = value;
					this.SendPropertyChanged("LastUpdateDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ModelChangeRequest", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// The second test lets the body run even when value equals the current entity if
				// the reference was never loaded or assigned; assigning null to a fresh request
				// still marks the reference assigned and sets ProjectId to 0.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before this object is removed from the old
						// project's collection, so if that removal calls back into this setter it
						// finds no previous value and the guard stops it.
						this._Project.Entity = null;
						previousValue.ModelChangeRequests.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						// The new project's collection gains this object, and the key is copied
						// from value.Id by writing the field directly, bypassing the ProjectId
						// setter, which would now throw; an unsaved project with Id 0 gives
						// ProjectId 0.
						value.ModelChangeRequests.Add(this);
						this._ProjectId = value.Id;
					}
					else
					{
						// With no project the key falls back to 0; the column is NOT NULL, so 0
						// rather than null is the value held.
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ModelChangeRequest", Storage="_RevitUser", ThisKey="LastUpdateUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				// Same detach and attach steps as Project, applied to the user's
				// ModelChangeRequests collection and to LastUpdateUserId.
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RevitUser.Entity = null;
						previousValue.ModelChangeRequests.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.ModelChangeRequests.Add(this);
						this._LastUpdateUserId = value.Id;
					}
					else
					{
						this._LastUpdateUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ModelChangeRequest1", Storage="_RevitUser1", ThisKey="RequestingUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser1
		{
			get
			{
				return this._RevitUser1.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser1.Entity;
				// Uses ModelChangeRequests1 and RequestingUserId, so a user who both requested and
				// last updated a row appears once in each of the user's two collections.
				if (((previousValue != value) 
							|| (this._RevitUser1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RevitUser1.Entity = null;
						previousValue.ModelChangeRequests1.Remove(this);
					}
					this._RevitUser1.Entity = value;
					if ((value != null))
					{
						value.ModelChangeRequests1.Add(this);
						this._RequestingUserId = value.Id;
					}
					else
					{
						this._RequestingUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser1");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised before each store with the shared empty-named arguments; a handler that needs the
		/// property name must wait for PropertyChanged.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Allocates new arguments per call carrying the name; when a reference changes, the name
		/// is the reference's, such as "Project" or "RevitUser1", and the key field written
		/// alongside it raises no event of its own.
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
