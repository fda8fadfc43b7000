/*
 * Maps a dbo.SystemAlertType row that carries only its Id and the set of SystemAlert rows pointing
 * at it. The constructor builds the SystemAlerts collection with attach and detach callbacks.
 * Adding an alert to it sets that alert's SystemAlertType back-reference to this instance, and
 * removing one sets it to null.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SystemAlertType")]
	public partial class SystemAlertType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private EntitySet<SystemAlert> _SystemAlerts;

		public SystemAlertType()
		{
			this._SystemAlerts = new EntitySet<SystemAlert>(new Action<SystemAlert>(this.attach_SystemAlerts), new Action<SystemAlert>(this.detach_SystemAlerts));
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

		/// <summary>
		/// The children are the SystemAlert rows whose SystemAlertTypeId equals this Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SystemAlertType_SystemAlert", Storage="_SystemAlerts", ThisKey="Id", OtherKey="SystemAlertTypeId")]
		public EntitySet<SystemAlert> SystemAlerts
		{
			get
			{
				return this._SystemAlerts;
			}
			set
			{
				// Assign swaps in the given alerts while keeping this set object, and with it the
				// callbacks wired in the constructor.
				this._SystemAlerts.Assign(value);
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

		private void attach_SystemAlerts(SystemAlert entity)
		{
			// Raises changing on this type before the child's back-reference is pointed at it.
			this.SendPropertyChanging();
			entity.SystemAlertType = this;
		}

		private void detach_SystemAlerts(SystemAlert entity)
		{
			this.SendPropertyChanging();
			entity.SystemAlertType = null;
		}
	}
}
