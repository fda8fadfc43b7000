/*
 * Maps one dbo.ServerHealthPackage row, a creation time for a LocalServer, together with its
 * ServerDiagnostics. The EntitySet is built with attach and detach handlers that set each
 * diagnostic's ServerHealthPackage. The LocalServer property adds this package to, and removes it
 * from, the server's ServerHealthPackages. Either way the link can be changed from whichever side.
 * The LocalServerId setter throws once the LocalServer reference is in use.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerHealthPackage")]
	public partial class ServerHealthPackage : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _LocalServerId;

		private System.DateTime _DateCreated;

		private EntityRef<LocalServer> _LocalServer;

		private EntitySet<ServerDiagnostic> _ServerDiagnostics;

		public ServerHealthPackage()
		{
			// The two handlers run on each Add and Remove of the set, which is what points a
			// diagnostic's reference back at this package or clears it.
			this._ServerDiagnostics = new EntitySet<ServerDiagnostic>(new Action<ServerDiagnostic>(this.attach_ServerDiagnostics), new Action<ServerDiagnostic>(this.detach_ServerDiagnostics));
			this._LocalServer = default(EntityRef<LocalServer>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LocalServerId", DbType="Int NOT NULL")]
		public int LocalServerId
		{
			get
			{
				return this._LocalServerId;
			}
			set
			{
				if ((this._LocalServerId != value))
				{
					if (this._LocalServer.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._LocalServerId = value;
					this.SendPropertyChanged("LocalServerId");
				}
			}
		}

		/// <summary>
		/// The column is SQL DateTime, which starts in 1753, so this must be set before insert;
		/// default(DateTime) is year 1.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateCreated", DbType="DateTime NOT NULL")]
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ServerHealthPackage_ServerDiagnostic", Storage="_ServerDiagnostics", ThisKey="Id", OtherKey="ServerHealthPackageId")]
		public EntitySet<ServerDiagnostic> ServerDiagnostics
		{
			get
			{
				return this._ServerDiagnostics;
			}
			set
			{
				// Assign replaces the set's contents with the given items, so each item passes
				// through the attach and detach handlers rather than the set object being swapped.
				this._ServerDiagnostics.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="LocalServer_ServerHealthPackage", Storage="_LocalServer", ThisKey="LocalServerId", OtherKey="Id", IsForeignKey=true)]
		public LocalServer LocalServer
		{
			get
			{
				return this._LocalServer.Entity;
			}
			set
			{
				LocalServer previousValue = this._LocalServer.Entity;
				if (((previousValue != value) 
							|| (this._LocalServer.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Nulled before Remove so that a nested call back into this setter, if the
						// server's set makes one, sees no change and stops.
						this._LocalServer.Entity = null;
						previousValue.ServerHealthPackages.Remove(this);
					}
					// Set before Add so a callback that assigns this same server back finds
					// nothing to change; the Id is then copied from the server as it is now.
					this._LocalServer.Entity = value;
					if ((value != null))
					{
						value.ServerHealthPackages.Add(this);
						this._LocalServerId = value.Id;
					}
					else
					{
						this._LocalServerId = default(int);
					}
					this.SendPropertyChanged("LocalServer");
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

		private void attach_ServerDiagnostics(ServerDiagnostic entity)
		{
			// Raised on the package because adding a diagnostic changes its set; assigning the
			// reference then runs the ServerDiagnostic setter, which copies this package's Id into
			// the diagnostic's key.
			this.SendPropertyChanging();
			entity.ServerHealthPackage = this;
		}

		private void detach_ServerDiagnostics(ServerDiagnostic entity)
		{
			this.SendPropertyChanging();
			// Clearing the reference makes the ServerDiagnostic setter reset the diagnostic's
			// ServerHealthPackageId to 0.
			entity.ServerHealthPackage = null;
		}
	}
}
