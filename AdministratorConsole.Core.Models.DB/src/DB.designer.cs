#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Office")]
	public partial class Office : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Name;
		
		private EntitySet<PreferredTaskProcessorOffice> _PreferredTaskProcessorOffices;
		
		private EntitySet<OfficeFallback> _OfficeFallbacks;
		
		private EntitySet<OfficeFallback> _OfficeFallbacks1;
		
		private EntitySet<TaskProcessor> _TaskProcessors;
		
		private EntitySet<Project> _Projects;
		
		private EntitySet<OfficeRevitUser> _OfficeRevitUsers;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIdChanging(int value);
    partial void OnIdChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    #endregion
		
		public Office()
		{
			this._PreferredTaskProcessorOffices = new EntitySet<PreferredTaskProcessorOffice>(new Action<PreferredTaskProcessorOffice>(this.attach_PreferredTaskProcessorOffices), new Action<PreferredTaskProcessorOffice>(this.detach_PreferredTaskProcessorOffices));
			this._OfficeFallbacks = new EntitySet<OfficeFallback>(new Action<OfficeFallback>(this.attach_OfficeFallbacks), new Action<OfficeFallback>(this.detach_OfficeFallbacks));
			this._OfficeFallbacks1 = new EntitySet<OfficeFallback>(new Action<OfficeFallback>(this.attach_OfficeFallbacks1), new Action<OfficeFallback>(this.detach_OfficeFallbacks1));
			this._TaskProcessors = new EntitySet<TaskProcessor>(new Action<TaskProcessor>(this.attach_TaskProcessors), new Action<TaskProcessor>(this.detach_TaskProcessors));
			this._Projects = new EntitySet<Project>(new Action<Project>(this.attach_Projects), new Action<Project>(this.detach_Projects));
			this._OfficeRevitUsers = new EntitySet<OfficeRevitUser>(new Action<OfficeRevitUser>(this.attach_OfficeRevitUsers), new Action<OfficeRevitUser>(this.detach_OfficeRevitUsers));
			OnCreated();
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
					this.OnIdChanging(value);
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
					this.OnIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_PreferredTaskProcessorOffice", Storage="_PreferredTaskProcessorOffices", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices
		{
			get
			{
				return this._PreferredTaskProcessorOffices;
			}
			set
			{
				this._PreferredTaskProcessorOffices.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeFallback", Storage="_OfficeFallbacks", ThisKey="Id", OtherKey="FallbackOfficeId")]
		public EntitySet<OfficeFallback> OfficeFallbacks
		{
			get
			{
				return this._OfficeFallbacks;
			}
			set
			{
				this._OfficeFallbacks.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeFallback1", Storage="_OfficeFallbacks1", ThisKey="Id", OtherKey="MainOfficeId")]
		public EntitySet<OfficeFallback> OfficeFallbacks1
		{
			get
			{
				return this._OfficeFallbacks1;
			}
			set
			{
				this._OfficeFallbacks1.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_TaskProcessor", Storage="_TaskProcessors", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<TaskProcessor> TaskProcessors
		{
			get
			{
				return this._TaskProcessors;
			}
			set
			{
				this._TaskProcessors.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_Project", Storage="_Projects", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<Project> Projects
		{
			get
			{
				return this._Projects;
			}
			set
			{
				this._Projects.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeRevitUser", Storage="_OfficeRevitUsers", ThisKey="Id", OtherKey="OfficeId")]
		public EntitySet<OfficeRevitUser> OfficeRevitUsers
		{
			get
			{
				return this._OfficeRevitUsers;
			}
			set
			{
				this._OfficeRevitUsers.Assign(value);
			}
		}
		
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
		
		private void attach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
		{
			this.SendPropertyChanging();
			entity.Office1 = this;
		}
		
		private void detach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
		{
			this.SendPropertyChanging();
			entity.Office1 = null;
		}
		
		private void attach_OfficeFallbacks(OfficeFallback entity)
		{
			this.SendPropertyChanging();
			entity.Office = this;
		}
		
		private void detach_OfficeFallbacks(OfficeFallback entity)
		{
			this.SendPropertyChanging();
			entity.Office = null;
		}
		
		private void attach_OfficeFallbacks1(OfficeFallback entity)
		{
			this.SendPropertyChanging();
			entity.Office1 = this;
		}
		
		private void detach_OfficeFallbacks1(OfficeFallback entity)
		{
			this.SendPropertyChanging();
			entity.Office1 = null;
		}
		
		private void attach_TaskProcessors(TaskProcessor entity)
		{
			this.SendPropertyChanging();
			entity.Office = this;
		}
		
		private void detach_TaskProcessors(TaskProcessor entity)
		{
			this.SendPropertyChanging();
			entity.Office = null;
		}
		
		private void attach_Projects(Project entity)
		{
			this.SendPropertyChanging();
			entity.Office = this;
		}
		
		private void detach_Projects(Project entity)
		{
			this.SendPropertyChanging();
			entity.Office = null;
		}
		
		private void attach_OfficeRevitUsers(OfficeRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.Office = this;
		}
		
		private void detach_OfficeRevitUsers(OfficeRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.Office = null;
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.OfficeFallback")]
	public partial class OfficeFallback : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private System.Nullable<int> _MainOfficeId;
		
		private System.Nullable<int> _FallbackOfficeId;
		
		private int _MinutesToWait;
		
		private EntityRef<Office> _Office;
		
		private EntityRef<Office> _Office1;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIdChanging(int value);
    partial void OnIdChanged();
    partial void OnMainOfficeIdChanging(System.Nullable<int> value);
    partial void OnMainOfficeIdChanged();
    partial void OnFallbackOfficeIdChanging(System.Nullable<int> value);
    partial void OnFallbackOfficeIdChanged();
    partial void OnMinutesToWaitChanging(int value);
    partial void OnMinutesToWaitChanged();
    #endregion
		
		public OfficeFallback()
		{
			this._Office = default(EntityRef<Office>);
			this._Office1 = default(EntityRef<Office>);
			OnCreated();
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
					this.OnIdChanging(value);
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
					this.OnIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MainOfficeId", DbType="Int")]
		public System.Nullable<int> MainOfficeId
		{
			get
			{
				return this._MainOfficeId;
			}
			set
			{
				if ((this._MainOfficeId != value))
				{
					if (this._Office1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnMainOfficeIdChanging(value);
					this.SendPropertyChanging();
					this._MainOfficeId = value;
					this.SendPropertyChanged("MainOfficeId");
					this.OnMainOfficeIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FallbackOfficeId", DbType="Int")]
		public System.Nullable<int> FallbackOfficeId
		{
			get
			{
				return this._FallbackOfficeId;
			}
			set
			{
				if ((this._FallbackOfficeId != value))
				{
					if (this._Office.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnFallbackOfficeIdChanging(value);
					this.SendPropertyChanging();
					this._FallbackOfficeId = value;
					this.SendPropertyChanged("FallbackOfficeId");
					this.OnFallbackOfficeIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MinutesToWait", DbType="Int NOT NULL")]
		public int MinutesToWait
		{
			get
			{
				return this._MinutesToWait;
			}
			set
			{
				if ((this._MinutesToWait != value))
				{
					this.OnMinutesToWaitChanging(value);
					this.SendPropertyChanging();
					this._MinutesToWait = value;
					this.SendPropertyChanged("MinutesToWait");
					this.OnMinutesToWaitChanged();
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeFallback", Storage="_Office", ThisKey="FallbackOfficeId", OtherKey="Id", IsForeignKey=true)]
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
					if ((previousValue != null))
					{
						this._Office.Entity = null;
						previousValue.OfficeFallbacks.Remove(this);
					}
					this._Office.Entity = value;
					if ((value != null))
					{
						value.OfficeFallbacks.Add(this);
						this._FallbackOfficeId = value.Id;
					}
					else
					{
						this._FallbackOfficeId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Office");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_OfficeFallback1", Storage="_Office1", ThisKey="MainOfficeId", OtherKey="Id", IsForeignKey=true)]
		public Office Office1
		{
			get
			{
				return this._Office1.Entity;
			}
			set
			{
				Office previousValue = this._Office1.Entity;
				if (((previousValue != value) 
							|| (this._Office1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Office1.Entity = null;
						previousValue.OfficeFallbacks1.Remove(this);
					}
					this._Office1.Entity = value;
					if ((value != null))
					{
						value.OfficeFallbacks1.Add(this);
						this._MainOfficeId = value.Id;
					}
					else
					{
						this._MainOfficeId = default(Nullable<int>);
					}
					this.SendPropertyChanged("Office1");
				}
			}
		}
		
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
#pragma warning restore 1591
