/*
 * Maps a row of dbo.Tag to an object the LINQ to SQL DataContext can track: an identity Id, a
 * category id, a required text Value, and the ProjectTag rows whose TagId equals this Id. A column
 * setter does nothing when the value is unchanged. Otherwise it raises PropertyChanging, writes
 * the field, then raises PropertyChanged, so a change tracker can copy the old values before the
 * write. Adding to or removing from ProjectTags runs the attach and detach callbacks, which point
 * each child's Tag at this tag or clear it.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Tag")]
	public partial class Tag : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance serves every PropertyChanging event; its empty name says only that
		/// some property of this entity is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _TagCategoryId;

		private string _Value;

		private EntitySet<ProjectTag> _ProjectTags;

		public Tag()
		{
			// Handing both callbacks to the set here makes them run on every Add and Remove, so
			// the child side of the link follows the set.
			this._ProjectTags = new EntitySet<ProjectTag>(new Action<ProjectTag>(this.attach_ProjectTags), new Action<ProjectTag>(this.detach_ProjectTags));
		}

		/// <summary>
		/// The database fills this identity on insert and it is read back into the property
		/// afterwards; a new Tag holds 0 until then.
		/// </summary>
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TagCategoryId", DbType="Int NOT NULL")]
		public int TagCategoryId
		{
			get
			{
				return this._TagCategoryId;
			}
			set
			{
				if ((this._TagCategoryId != value))
				{
					this.SendPropertyChanging();
					this._TagCategoryId = value;
					this.SendPropertyChanged("TagCategoryId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Value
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Tag_ProjectTag", Storage="_ProjectTags", ThisKey="Id", OtherKey="TagId")]
		public EntitySet<ProjectTag> ProjectTags
		{
			get
			{
				return this._ProjectTags;
			}
			set
			{
				// Assign moves the given items into the existing set rather than replacing the set
				// object, so the attach and detach callbacks still run for entries that enter or
				// leave.
				this._ProjectTags.Assign(value);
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

		private void attach_ProjectTags(ProjectTag entity)
		{
			this.SendPropertyChanging();
			// PropertyChanging has already fired, so the tracker records this tag before the
			// child's link changes.
			entity.Tag = this;
		}

		private void detach_ProjectTags(ProjectTag entity)
		{
			this.SendPropertyChanging();
			entity.Tag = null;
		}
	}
}
