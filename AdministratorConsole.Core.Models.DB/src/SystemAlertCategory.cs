/*
 * Maps dbo.SystemAlertCategory, a named category that owns a set of SystemAlert rows, and defines
 * the ids of two fixed categories. The SystemAlerts set calls attach_SystemAlerts and
 * detach_SystemAlerts when an alert is added or removed. These callbacks assign or clear the
 * alert's SystemAlertCategory, so both sides of the relationship stay in step.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SystemAlertCategory")]
	public class SystemAlertCategory : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Name;
		
		private EntitySet<SystemAlert> _SystemAlerts;
		
		/// <summary>
		/// Ids of the fixed categories, as the monitoring service numbers them: host server alerts
		/// are general administration, task server alerts belong to the task processors.
		/// </summary>
		public const int GeneralAdministration = 1;
		
		public const int TaskProcessors = 2;
		
		public SystemAlertCategory()
		{
			// Wires the add and remove callbacks into the set. The set exists from construction,
			// so alerts can be added before the category is saved.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SystemAlertCategory_SystemAlert", Storage="_SystemAlerts", ThisKey="Id", OtherKey="SystemAlertCategoryId")]
		public EntitySet<SystemAlert> SystemAlerts
		{
			get
			{
				return this._SystemAlerts;
			}
			set
			{
				// Copies the given alerts into the existing set rather than replacing the set
				// object, so the callbacks stay wired.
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
		
		/// <summary>
		/// Adding an alert directly to SystemAlerts goes through the alert's setter, which also
		/// updates its SystemAlertCategoryId. On the path started by that setter, this assignment
		/// finds the reference already set and does nothing.
		/// </summary>
		private void attach_SystemAlerts(SystemAlert entity)
		{
			this.SendPropertyChanging();
			entity.SystemAlertCategory = this;
		}
		
		/// <summary>
		/// Removing an alert clears its category reference, which also resets SystemAlertCategoryId
		/// to 0.
		/// </summary>
		private void detach_SystemAlerts(SystemAlert entity)
		{
			this.SendPropertyChanging();
			entity.SystemAlertCategory = null;
		}
	}
}
