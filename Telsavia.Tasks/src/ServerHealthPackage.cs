/*
 * LINQ to SQL entity for a row of dbo.ServerHealthPackage, holding an identity key, the owning
 * LocalServer's id, a creation date, its ServerDiagnostic children and a reference to the
 * LocalServer. Setters raise PropertyChanging before and PropertyChanged after a write, and only
 * when the value differs, so the DataContext sees each edit. The association setter and the
 * EntitySet callbacks keep both ends of each relationship pointing at each other.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.ComponentModel;
using Telsavia.Tasks.Helpers;
using Telsavia.Tasks.Debug;

namespace Telsavia.Tasks
{
	[Table(Name = "dbo.ServerHealthPackage")]
	public class ServerHealthPackage : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is passed on every PropertyChanging, so
		/// handlers learn that something is changing but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		private int _Id;
		private int _LocalServerId;
		private DateTime _DateCreated;
		private EntitySet<ServerDiagnostic> _ServerDiagnostics;
		private EntityRef<LocalServer> _LocalServer;

		/// <summary>
		/// Checks to see if the diagnostic exists in the list.
		/// </summary>
		/// <param name="diagnosticName"></param>
		/// <returns></returns>
		public bool ContainsDiagnostic(string diagnosticName)
		{
			// Names are matched after trimming and lower-casing both sides, so " CPU " matches
			// "cpu"; diagnosticName and each diagnostic's Name must be non-null.
			return ServerDiagnostics
				.Where(sd => sd.Name.Trim().ToLower() == diagnosticName.Trim().ToLower())
				.Count() > 0;
		}

		public ServerHealthPackage()
		{
			// These callbacks run as diagnostics are added to or removed from the set, setting or
			// clearing each one's back-reference to this package.
			_ServerDiagnostics = new EntitySet<ServerDiagnostic>(new Action<ServerDiagnostic>(attach_ServerDiagnostics), new Action<ServerDiagnostic>(detach_ServerDiagnostics));
			_LocalServer = default(EntityRef<LocalServer>);
		}

		[Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					SendPropertyChanging();
					_Id = value;
					SendPropertyChanged("Id");
				}
			}
		}

		[Column(Storage = "_LocalServerId", DbType = "Int NOT NULL")]
		public int LocalServerId
		{
			get { return _LocalServerId; }
			set
			{
				if (_LocalServerId != value)
				{
					// Once the LocalServer reference is loaded or assigned, the key can only
					// change through the LocalServer property.
					if (_LocalServer.HasLoadedOrAssignedValue)
						throw new ForeignKeyReferenceAlreadyHasValueException();
					SendPropertyChanging();
					_LocalServerId = value;
					SendPropertyChanged("LocalServerId");
				}
			}
		}

		[Column(Storage = "_DateCreated", DbType = "DateTime NOT NULL")]
		public DateTime DateCreated
		{
			get { return _DateCreated; }
			set
			{
				if (_DateCreated != value)
				{
					SendPropertyChanging();
					_DateCreated = value;
					SendPropertyChanged("DateCreated");
				}
			}
		}

		[Association(Name = "ServerHealthPackage_ServerDiagnostic", Storage = "_ServerDiagnostics", ThisKey = "Id", OtherKey = "ServerHealthPackageId")]
		public EntitySet<ServerDiagnostic> ServerDiagnostics
		{
			get { return _ServerDiagnostics; }
			set { _ServerDiagnostics.Assign(value); }
		}

		[Association(Name = "LocalServer_ServerHealthPackage", Storage = "_LocalServer", ThisKey = "LocalServerId", OtherKey = "Id", IsForeignKey = true)]
		public LocalServer LocalServer
		{
			get { return _LocalServer.Entity; }
			set
			{
				LocalServer previousValue = _LocalServer.Entity;
				if (previousValue != value || !_LocalServer.HasLoadedOrAssignedValue)
				{
					SendPropertyChanging();
					if (previousValue != null)
					{
						// The old reference is cleared before removing this package from the old
						// server's collection, so a call back into this setter from that removal
						// finds nothing to do.
						_LocalServer.Entity = null;
						previousValue.ServerHealthPackages.Remove(this);
					}
					_LocalServer.Entity = value;
					if (value != null)
					{
						value.ServerHealthPackages.Add(this);
						// Writing the field directly keeps the key in step without tripping the
						// check in LocalServerId; assigning null resets it to 0.
						_LocalServerId = value.Id;
					}
					else
					{
						_LocalServerId = default(int);
					}
					SendPropertyChanged("LocalServer");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			if (PropertyChanging != null)
				PropertyChanging(this, emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void attach_ServerDiagnostics(ServerDiagnostic entity)
		{
			SendPropertyChanging();
			entity.ServerHealthPackage = this;
		}

		private void detach_ServerDiagnostics(ServerDiagnostic entity)
		{
			SendPropertyChanging();
			entity.ServerHealthPackage = null;
		}
	}
}
