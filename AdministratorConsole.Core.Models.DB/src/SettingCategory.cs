/*
 * Maps a dbo.SettingCategories row and owns the one-to-many link to its SystemSetting rows. Scalar
 * properties follow a compare, notify-changing, write, notify-changed pattern, and an equal value
 * raises nothing. The constructor creates the SystemSettings collection with attach and detach
 * callbacks. Adding a setting to it runs attach_SystemSettings and removing one runs
 * detach_SystemSettings, which set the child's SettingCategory back-reference to this category or
 * to null.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SettingCategories")]
	public partial class SettingCategory : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _Name;

		private string _Description;

		private System.Nullable<int> _SortOrder;

		private bool _Visible;

		private bool _IsPluginCategory;

		private EntitySet<SystemSetting> _SystemSettings;

		public SettingCategory()
		{
			// The set must exist before any child is loaded or added, because the callbacks wired
			// here keep each child's back-reference in step with membership in the set.
			this._SystemSettings = new EntitySet<SystemSetting>(new Action<SystemSetting>(this.attach_SystemSettings), new Action<SystemSetting>(this.detach_SystemSettings));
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
		/// CanBeNull=false with NOT NULL means Name must be non-null before insert, and it must fit
		/// in 100 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(MAX)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// Nullable int, so a category can hold no sort position at all, which is distinct from a
		/// position of 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SortOrder", DbType="Int")]
		public System.Nullable<int> SortOrder
		{
			get
			{
				return this._SortOrder;
			}
			set
			{
				if ((this._SortOrder != value))
				{
					this.SendPropertyChanging();
					this._SortOrder = value;
					this.SendPropertyChanged("SortOrder");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Visible", DbType="Bit NOT NULL")]
		public bool Visible
		{
			get
			{
				return this._Visible;
			}
			set
			{
				if ((this._Visible != value))
				{
					this.SendPropertyChanging();
					this._Visible = value;
					this.SendPropertyChanged("Visible");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsPluginCategory", DbType="Bit NOT NULL")]
		public bool IsPluginCategory
		{
			get
			{
				return this._IsPluginCategory;
			}
			set
			{
				if ((this._IsPluginCategory != value))
				{
					this.SendPropertyChanging();
					this._IsPluginCategory = value;
					this.SendPropertyChanged("IsPluginCategory");
				}
			}
		}

		/// <summary>
		/// The children are the SystemSetting rows whose CategoryId equals this category's Id.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SettingCategory_SystemSetting", Storage="_SystemSettings", ThisKey="Id", OtherKey="CategoryId")]
		public EntitySet<SystemSetting> SystemSettings
		{
			get
			{
				return this._SystemSettings;
			}
			set
			{
				// Assign replaces the contents of the existing set rather than the set object
				// itself, so the attach and detach callbacks wired in the constructor stay
				// connected.
				this._SystemSettings.Assign(value);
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

		private void attach_SystemSettings(SystemSetting entity)
		{
			// Signals that this category is about to change before the child's back-reference is
			// pointed at it.
			this.SendPropertyChanging();
			entity.SettingCategory = this;
		}

		private void detach_SystemSettings(SystemSetting entity)
		{
			this.SendPropertyChanging();
			// Runs when a setting leaves the set; clearing the back-reference leaves that setting
			// without a category on its side of the link.
			entity.SettingCategory = null;
		}
	}
}
