/*
 * Maps one dbo.RevitWorkstationAddin row: a name, company and version text tied to a workstation
 * through RevitWorkstationId. The foreign key and the RevitWorkstation reference are kept in step.
 * Assigning the reference copies the workstation's Id into the key. Once the reference is loaded
 * or assigned, the key can no longer be set directly. The other setters follow the usual order of
 * changing event, field write, changed event.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitWorkstationAddin")]
	public partial class RevitWorkstationAddin : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _RevitWorkstationId;

		private string _Name;

		private string _Company;

		private string _Version;

		/// <summary>
		/// Holds the deferred-loaded or explicitly assigned workstation; its
		/// HasLoadedOrAssignedValue tells the key setter whether the reference is in use.
		/// </summary>
		private EntityRef<RevitWorkstation> _RevitWorkstation;

		public RevitWorkstationAddin()
		{
			// Starts unassigned, so RevitWorkstationId can be set directly until the reference is
			// first loaded from the database or assigned.
			this._RevitWorkstation = default(EntityRef<RevitWorkstation>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitWorkstationId", DbType="Int NOT NULL")]
		public int RevitWorkstationId
		{
			get
			{
				return this._RevitWorkstationId;
			}
			set
			{
				if ((this._RevitWorkstationId != value))
				{
					// Once the reference holds a value, changing only the key would leave the two
					// out of step, so the key must then be changed through the RevitWorkstation
					// property.
					if (this._RevitWorkstation.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitWorkstationId = value;
					this.SendPropertyChanged("RevitWorkstationId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250)")]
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
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Company", DbType="NVarChar(250)")]
		public string Company
		{
			get
			{
				return this._Company;
			}
			set
			{
				if ((this._Company != value))
				{
					this.SendPropertyChanging();
					this._Company = value;
					this.SendPropertyChanged("Company");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="NVarChar(50)")]
		public string Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this.SendPropertyChanging();
					this._Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}

		/// <summary>
		/// Navigates from this add-in's RevitWorkstationId to the workstation whose Id matches.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitWorkstation_RevitWorkstationAddin", Storage="_RevitWorkstation", ThisKey="RevitWorkstationId", OtherKey="Id", IsForeignKey=true)]
		public RevitWorkstation RevitWorkstation
		{
			get
			{
				return this._RevitWorkstation.Entity;
			}
			set
			{
				RevitWorkstation previousValue = this._RevitWorkstation.Entity;
				// Proceeds on a different value, or on any value while nothing has been loaded or
				// assigned yet, so even a first assignment of null marks the reference as
				// assigned.
				if (((previousValue != value) 
							|| (this._RevitWorkstation.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// The reference is stored before the key is updated, so both agree by the time
					// PropertyChanged fires.
					this._RevitWorkstation.Entity = value;
					if ((value != null))
					{
						// Copies the workstation's current Id: a workstation with Id 7 sets
						// RevitWorkstationId to 7, while one not yet inserted still gives 0.
						this._RevitWorkstationId = value.Id;
					}
					else
					{
						// Clearing the reference resets the key to 0.
						this._RevitWorkstationId = default(int);
					}
					this.SendPropertyChanged("RevitWorkstation");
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
