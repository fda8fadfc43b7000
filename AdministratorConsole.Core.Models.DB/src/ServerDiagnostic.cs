/*
 * Maps one dbo.ServerDiagnostic row, a named numeric value belonging to a ServerHealthPackage. The
 * ServerHealthPackage property keeps both sides of the link in step. It removes this diagnostic
 * from the old package's ServerDiagnostics, adds it to the new one and copies the package's Id
 * into ServerHealthPackageId. The key setter refuses direct changes once the reference is in use.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerDiagnostic")]
	public partial class ServerDiagnostic : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ServerHealthPackageId;

		private string _Name;

		/// <summary>
		/// Stored in a Float NOT NULL column; holds 0 until assigned.
		/// </summary>
		private double _Value;

		private EntityRef<ServerHealthPackage> _ServerHealthPackage;

		public ServerDiagnostic()
		{
			this._ServerHealthPackage = default(EntityRef<ServerHealthPackage>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerHealthPackageId", DbType="Int NOT NULL")]
		public int ServerHealthPackageId
		{
			get
			{
				return this._ServerHealthPackageId;
			}
			set
			{
				if ((this._ServerHealthPackageId != value))
				{
					// After the reference has been loaded or assigned, changing the key alone
					// would contradict it, so this path throws and the reference must be changed
					// instead.
					if (this._ServerHealthPackage.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ServerHealthPackageId = value;
					this.SendPropertyChanged("ServerHealthPackageId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="Float NOT NULL")]
		public double Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this.SendPropertyChanging();
					this._Value = value;
					this.SendPropertyChanged("Value");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ServerHealthPackage_ServerDiagnostic", Storage="_ServerHealthPackage", ThisKey="ServerHealthPackageId", OtherKey="Id", IsForeignKey=true)]
		public ServerHealthPackage ServerHealthPackage
		{
			get
			{
				return this._ServerHealthPackage.Entity;
			}
			set
			{
				ServerHealthPackage previousValue = this._ServerHealthPackage.Entity;
				if (((previousValue != value) 
							|| (this._ServerHealthPackage.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove because Remove calls back into
						// this setter through the package's detach handler; with the reference
						// already null, that nested call sees no change and returns.
						this._ServerHealthPackage.Entity = null;
						previousValue.ServerDiagnostics.Remove(this);
					}
					// Stored before Add for the same reason: the package's attach handler sets
					// this property back to the same package, which the check then treats as
					// unchanged.
					this._ServerHealthPackage.Entity = value;
					if ((value != null))
					{
						value.ServerDiagnostics.Add(this);
						// Taken from the package at this moment, so a package not yet inserted
						// gives 0 here and a package with Id 12 gives 12.
						this._ServerHealthPackageId = value.Id;
					}
					else
					{
						// Clearing the package also resets the key to 0.
						this._ServerHealthPackageId = default(int);
					}
					this.SendPropertyChanged("ServerHealthPackage");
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
