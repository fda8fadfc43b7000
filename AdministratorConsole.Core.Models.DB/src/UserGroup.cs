/*
 * Maps a dbo.UserGroup row for LINQ to SQL and exposes six one-to-many associations, each an
 * EntitySet keyed from this group's Id to a group-id column on the child type. The constructor
 * wires every set to a pair of private attach and detach callbacks. Adding a child to a set points
 * that child's UserGroup reference at this group, and removing it clears that reference. Scalar
 * columns report edits through PropertyChanging and PropertyChanged. The callbacks also raise
 * PropertyChanging on the group, so an attached change tracker notices the group whenever its
 * child sets change.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UserGroup")]
	public partial class UserGroup : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _ExternalId;

		private string _Name;

		/// <summary>
		/// Each set is created once in the constructor and is never replaced; the setters below
		/// feed new contents into the same instance.
		/// </summary>
		private EntitySet<FolderPermission> _FolderPermissions;

		private EntitySet<ProjectAdministratorGroup> _ProjectAdministratorGroups;

		private EntitySet<ProjectTaskCoordinatorGroup> _ProjectTaskCoordinatorGroups;

		private EntitySet<ReadOnlyUserGroup> _ReadOnlyUserGroups;

		private EntitySet<UserGroupProject> _UserGroupProjects;

		private EntitySet<UserGroupRevitUser> _UserGroupRevitUsers;

		public UserGroup()
		{
			// The callbacks must be passed here because EntitySet runs them on every add and
			// remove. Without them, a child added to a set would keep its old UserGroup reference.
			this._FolderPermissions = new EntitySet<FolderPermission>(new Action<FolderPermission>(this.attach_FolderPermissions), new Action<FolderPermission>(this.detach_FolderPermissions));
			this._ProjectAdministratorGroups = new EntitySet<ProjectAdministratorGroup>(new Action<ProjectAdministratorGroup>(this.attach_ProjectAdministratorGroups), new Action<ProjectAdministratorGroup>(this.detach_ProjectAdministratorGroups));
			this._ProjectTaskCoordinatorGroups = new EntitySet<ProjectTaskCoordinatorGroup>(new Action<ProjectTaskCoordinatorGroup>(this.attach_ProjectTaskCoordinatorGroups), new Action<ProjectTaskCoordinatorGroup>(this.detach_ProjectTaskCoordinatorGroups));
			this._ReadOnlyUserGroups = new EntitySet<ReadOnlyUserGroup>(new Action<ReadOnlyUserGroup>(this.attach_ReadOnlyUserGroups), new Action<ReadOnlyUserGroup>(this.detach_ReadOnlyUserGroups));
			this._UserGroupProjects = new EntitySet<UserGroupProject>(new Action<UserGroupProject>(this.attach_UserGroupProjects), new Action<UserGroupProject>(this.detach_UserGroupProjects));
			this._UserGroupRevitUsers = new EntitySet<UserGroupRevitUser>(new Action<UserGroupRevitUser>(this.attach_UserGroupRevitUsers), new Action<UserGroupRevitUser>(this.detach_UserGroupRevitUsers));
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
		/// ExternalId is a required string of at most 38 characters, but the setter itself does not
		/// enforce either rule.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="NVarChar(38) NOT NULL", CanBeNull=false)]
		public string ExternalId
		{
			get
			{
				return this._ExternalId;
			}
			set
			{
				if ((this._ExternalId != value))
				{
					this.SendPropertyChanging();
					this._ExternalId = value;
					this.SendPropertyChanged("ExternalId");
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

		/// <summary>
		/// Only FolderPermission joins on a column named GroupId; the other five associations join
		/// on UserGroupId.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_FolderPermission", Storage="_FolderPermissions", ThisKey="Id", OtherKey="GroupId")]
		public EntitySet<FolderPermission> FolderPermissions
		{
			get
			{
				return this._FolderPermissions;
			}
			set
			{
				// Assign loads the given items into the existing set instead of swapping the
				// field, so the attach and detach callbacks stay in force for whatever goes in and
				// out.
				this._FolderPermissions.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_ProjectAdministratorGroup", Storage="_ProjectAdministratorGroups", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<ProjectAdministratorGroup> ProjectAdministratorGroups
		{
			get
			{
				return this._ProjectAdministratorGroups;
			}
			set
			{
				this._ProjectAdministratorGroups.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_ProjectTaskCoordinatorGroup", Storage="_ProjectTaskCoordinatorGroups", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<ProjectTaskCoordinatorGroup> ProjectTaskCoordinatorGroups
		{
			get
			{
				return this._ProjectTaskCoordinatorGroups;
			}
			set
			{
				this._ProjectTaskCoordinatorGroups.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_ReadOnlyUserGroup", Storage="_ReadOnlyUserGroups", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<ReadOnlyUserGroup> ReadOnlyUserGroups
		{
			get
			{
				return this._ReadOnlyUserGroups;
			}
			set
			{
				this._ReadOnlyUserGroups.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_UserGroupProject", Storage="_UserGroupProjects", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<UserGroupProject> UserGroupProjects
		{
			get
			{
				return this._UserGroupProjects;
			}
			set
			{
				this._UserGroupProjects.Assign(value);
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="UserGroup_UserGroupRevitUser", Storage="_UserGroupRevitUsers", ThisKey="Id", OtherKey="UserGroupId")]
		public EntitySet<UserGroupRevitUser> UserGroupRevitUsers
		{
			get
			{
				return this._UserGroupRevitUsers;
			}
			set
			{
				this._UserGroupRevitUsers.Assign(value);
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The attach and detach callbacks call this without a matching SendPropertyChanged, so for
		/// set edits listeners receive only the before-change event.
		/// </summary>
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
		/// Raises the group's own PropertyChanging first, then hands the link to the child's
		/// UserGroup property, which is where the child records its new parent.
		/// </summary>
		private void attach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		/// <summary>
		/// Removal only clears the child's UserGroup reference; nothing here deletes the child.
		/// </summary>
		private void detach_FolderPermissions(FolderPermission entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}

		private void attach_ProjectAdministratorGroups(ProjectAdministratorGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		private void detach_ProjectAdministratorGroups(ProjectAdministratorGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}

		private void attach_ProjectTaskCoordinatorGroups(ProjectTaskCoordinatorGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		private void detach_ProjectTaskCoordinatorGroups(ProjectTaskCoordinatorGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}

		private void attach_ReadOnlyUserGroups(ReadOnlyUserGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		private void detach_ReadOnlyUserGroups(ReadOnlyUserGroup entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}

		/// <summary>
		/// For UserGroupProject, this assignment runs its UserGroup setter, which stores this
		/// group, adds the child to this set and copies this group's Id into UserGroupId. For
		/// example, adding a new link to a group whose Id is 7 leaves link.UserGroupId equal to 7.
		/// </summary>
		private void attach_UserGroupProjects(UserGroupProject entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		/// <summary>
		/// For UserGroupProject, the null assignment goes through its UserGroup setter, which
		/// resets UserGroupId to 0.
		/// </summary>
		private void detach_UserGroupProjects(UserGroupProject entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}

		private void attach_UserGroupRevitUsers(UserGroupRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = this;
		}

		private void detach_UserGroupRevitUsers(UserGroupRevitUser entity)
		{
			this.SendPropertyChanging();
			entity.UserGroup = null;
		}
	}
}
