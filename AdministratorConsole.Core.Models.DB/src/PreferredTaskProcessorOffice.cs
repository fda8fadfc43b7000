/*
 * Maps each row of dbo.PreferredTaskProcessorOffice, pairing a Project with an Office through
 * ProjectId and OfficeId. Each key has an EntityRef twin, and after that reference is loaded or
 * assigned, the key may only be changed through Project or Office1, whose setters move this row
 * between the old and new owner's PreferredTaskProcessorOffices collections and copy the owner's
 * Id into the key. Every setter raises PropertyChanging before and PropertyChanged after a real
 * change for LINQ to SQL change tracking.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PreferredTaskProcessorOffice")]
	public partial class PreferredTaskProcessorOffice : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private int _OfficeId;

		/// <summary>
		/// Holds the Office side; its property is named Office1 and raises PropertyChanged with
		/// "Office1", not "Office".
		/// </summary>
		private EntityRef<Office> _Office1;

		private EntityRef<Project> _Project;

		/// <summary>
		/// Both references start unloaded, so OfficeId and ProjectId accept direct writes until a
		/// related row is loaded or assigned.
		/// </summary>
		public PreferredTaskProcessorOffice()
		{
			this._Office1 = default(EntityRef<Office>);
			this._Project = default(EntityRef<Project>);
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
					// Throws ForeignKeyReferenceAlreadyHasValueException once the Office reference
					// has a value, because a direct write could point the key at a different
					// office than the one held; assign Office1 instead.
					if (this._Office1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OfficeId = value;
					this.SendPropertyChanged("OfficeId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Office_PreferredTaskProcessorOffice", Storage="_Office1", ThisKey="OfficeId", OtherKey="Id", IsForeignKey=true)]
		public Office Office1
		{
			get
			{
				return this._Office1.Entity;
			}
			set
			{
				Office previousValue = this._Office1.Entity;
				// Also enters on the first assignment, even of null, to a never-loaded reference,
				// marking it assigned.
				if (((previousValue != value) 
							|| (this._Office1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Nulling the reference before removing this row from the old office's
						// collection means a callback into this setter with null sees no change
						// and stops.
						this._Office1.Entity = null;
						previousValue.PreferredTaskProcessorOffices.Remove(this);
					}
					this._Office1.Entity = value;
					if ((value != null))
					{
						value.PreferredTaskProcessorOffices.Add(this);
						this._OfficeId = value.Id;
					}
					else
					{
						// Detaching leaves OfficeId at 0; assigning an office with Id 9 instead
						// sets it to 9.
						this._OfficeId = default(int);
					}
					this.SendPropertyChanged("Office1");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_PreferredTaskProcessorOffice", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Project.Entity = null;
						previousValue.PreferredTaskProcessorOffices.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.PreferredTaskProcessorOffices.Add(this);
						this._ProjectId = value.Id;
					}
					else
					{
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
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
