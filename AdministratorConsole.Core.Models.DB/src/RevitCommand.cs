/*
 * Maps a row of dbo.RevitCommand for LINQ to SQL: a database-generated Id, the owning session's
 * key and an optional logged time. Each setter ignores an equal value; otherwise it raises
 * PropertyChanging, writes the field, then raises PropertyChanged. RevitSessionId and the
 * RevitSession reference share one key, and once the reference is loaded or assigned the key can
 * only change through RevitSession, whose setter copies the session's Id into it.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitCommand")]
	public partial class RevitCommand : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is raised for every change, so
		/// PropertyChanging handlers learn that the entity is about to change but not which member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _RevitSessionId;

		private System.Nullable<System.DateTime> _DateTimeLogged;

		private EntityRef<RevitSession> _RevitSession;

		public RevitCommand()
		{
			this._RevitSession = default(EntityRef<RevitSession>);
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitSessionId", DbType="Int NOT NULL")]
		public int RevitSessionId
		{
			get
			{
				return this._RevitSessionId;
			}
			set
			{
				if ((this._RevitSessionId != value))
				{
					// Changing the key while the session reference is loaded or assigned would
					// make the two disagree, so it throws; assign RevitSession instead.
					if (this._RevitSession.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitSessionId = value;
					this.SendPropertyChanged("RevitSessionId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateTimeLogged", DbType="DateTime")]
		public System.Nullable<System.DateTime> DateTimeLogged
		{
			get
			{
				return this._DateTimeLogged;
			}
			set
			{
				if ((this._DateTimeLogged != value))
				{
					this.SendPropertyChanging();
					this._DateTimeLogged = value;
					this.SendPropertyChanged("DateTimeLogged");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitSession_RevitCommand", Storage="_RevitSession", ThisKey="RevitSessionId", OtherKey="Id", IsForeignKey=true)]
		public RevitSession RevitSession
		{
			get
			{
				return this._RevitSession.Entity;
			}
			set
			{
				RevitSession previousValue = this._RevitSession.Entity;
				// Also entered when the reference was never loaded or assigned, so a first
				// assignment, even of null, marks it as assigned. Only this side is updated;
				// nothing on RevitSession is changed.
				if (((previousValue != value) 
							|| (this._RevitSession.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._RevitSession.Entity = value;
					if ((value != null))
					{
						this._RevitSessionId = value.Id;
					}
					else
					{
						// Clearing the session writes 0 into the key, since the int column cannot
						// hold null.
						this._RevitSessionId = default(int);
					}
					this.SendPropertyChanged("RevitSession");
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
