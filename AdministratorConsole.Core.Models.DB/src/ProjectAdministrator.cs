/*
 * Maps each row of dbo.ProjectAdministrator, linking one Project to one RevitUser by ProjectId and
 * RevitUserId. Each key is paired with an EntityRef, and once that reference is loaded or assigned
 * the key is locked against direct writes; the Project and RevitUser setters then change the key,
 * the reference and the ProjectAdministrators collection on both the old and new owner in one
 * step. Setters fire PropertyChanging before and PropertyChanged after a real change so a LINQ to
 * SQL DataContext can track it.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectAdministrator")]
	public partial class ProjectAdministrator : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private int _RevitUserId;

		private EntityRef<Project> _Project;

		private EntityRef<RevitUser> _RevitUser;

		/// <summary>
		/// Unloaded references leave ProjectId and RevitUserId writable until a related row is
		/// loaded or a reference setter runs.
		/// </summary>
		public ProjectAdministrator()
		{
			this._Project = default(EntityRef<Project>);
			this._RevitUser = default(EntityRef<RevitUser>);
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
					// Throws ForeignKeyReferenceAlreadyHasValueException when the Project
					// reference already holds a value, keeping key and reference from disagreeing;
					// assign Project instead.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int RevitUserId
		{
			get
			{
				return this._RevitUserId;
			}
			set
			{
				if ((this._RevitUserId != value))
				{
					if (this._RevitUser.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("RevitUserId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectAdministrator", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// Enters on a real change, or on the first assignment even of null, which marks
				// the reference as assigned.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared first so that, if removing this row from the old project's
						// ProjectAdministrators calls back here with null, the check above finds
						// nothing to change.
						this._Project.Entity = null;
						previousValue.ProjectAdministrators.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.ProjectAdministrators.Add(this);
						// For example, assigning a Project with Id 3 makes ProjectId read 3
						// without raising ProjectId events; null makes it 0.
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_ProjectAdministrator", Storage="_RevitUser", ThisKey="RevitUserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RevitUser.Entity = null;
						previousValue.ProjectAdministrators.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						// Adding this row to the new user's ProjectAdministrators collection keeps
						// that side listing it, matching the key set just below.
						value.ProjectAdministrators.Add(this);
						this._RevitUserId = value.Id;
					}
					else
					{
						this._RevitUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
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
