/*
 * Maps one dbo.SecurityRule row as a LINQ to SQL entity: a required name and priority, two
 * required flags, and an optional user name and password. Each setter raises PropertyChanging
 * before and PropertyChanged after a value that differs from the current one. Nothing in this
 * class reads the flags or the priority; it only carries them and reports their changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SecurityRule")]
	public partial class SecurityRule : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared, empty-named arguments for every changing event, so a listener cannot tell which
		/// property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private string _Name;

		private int _Priority;

		private bool _RequiresTrustedPaths;

		private bool _RequiresSecurityContext;

		private string _Username;

		private string _Password;

		public SecurityRule()
		{
		}

		/// <summary>
		/// Generated by the database on insert and written back by AutoSync.OnInsert; an unsaved
		/// rule reads 0 unless set.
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
		/// Non-nullable int column; a rule whose priority is never assigned is stored with 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Priority", DbType="Int NOT NULL")]
		public int Priority
		{
			get
			{
				return this._Priority;
			}
			set
			{
				if ((this._Priority != value))
				{
					this.SendPropertyChanging();
					this._Priority = value;
					this.SendPropertyChanged("Priority");
				}
			}
		}

		/// <summary>
		/// Bit NOT NULL maps to bool, with false stored as 0 and true as 1; a new rule starts with
		/// both flags false.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequiresTrustedPaths", DbType="Bit NOT NULL")]
		public bool RequiresTrustedPaths
		{
			get
			{
				return this._RequiresTrustedPaths;
			}
			set
			{
				if ((this._RequiresTrustedPaths != value))
				{
					this.SendPropertyChanging();
					this._RequiresTrustedPaths = value;
					this.SendPropertyChanged("RequiresTrustedPaths");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RequiresSecurityContext", DbType="Bit NOT NULL")]
		public bool RequiresSecurityContext
		{
			get
			{
				return this._RequiresSecurityContext;
			}
			set
			{
				if ((this._RequiresSecurityContext != value))
				{
					this.SendPropertyChanging();
					this._RequiresSecurityContext = value;
					this.SendPropertyChanged("RequiresSecurityContext");
				}
			}
		}

		/// <summary>
		/// Optional column; a null user name is written as SQL NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="NVarChar(250)")]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		/// <summary>
		/// Unbounded text column; the setter stores the text exactly as given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Password", DbType="NVarChar(MAX)")]
		public string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				// As in every setter here, the string comparison is by content, so the same text
				// assigned again raises no events.
				if ((this._Password != value))
				{
					this.SendPropertyChanging();
					this._Password = value;
					this.SendPropertyChanged("Password");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Skips raising when no handler is attached, so an untracked rule pays only the null
		/// check.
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
	}
}
