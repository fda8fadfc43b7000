/*
 * Maps each row of dbo.Notification: a database key, a Guid, an entity name, a creation time and
 * two optional limits. Setters store a value only when it differs from the current one, raising
 * PropertyChanging first and PropertyChanged with the property name after, which lets a LINQ to
 * SQL DataContext track the edit. The constructor fills in no field, so CreatedAt and ExternalId
 * keep their type defaults until assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Notification")]
	public partial class Notification : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by all instances, so PropertyChanging never names the property that is about to
		/// change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private System.Guid _ExternalId;

		private string _EntityName;

		private System.DateTime _CreatedAt;

		private System.Nullable<int> _DaysToNotify;

		private System.Nullable<System.DateTime> _DoNotShowAfter;

		public Notification()
		{
		}

		/// <summary>
		/// Database-generated identity; AutoSync copies the new key into _Id after the insert is
		/// submitted.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExternalId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid ExternalId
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

		/// <summary>
		/// Declared non-null with CanBeNull=false and at most 250 characters; the setter itself
		/// accepts any string.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EntityName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string EntityName
		{
			get
			{
				return this._EntityName;
			}
			set
			{
				if ((this._EntityName != value))
				{
					this.SendPropertyChanging();
					this._EntityName = value;
					this.SendPropertyChanged("EntityName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedAt", DbType="DateTime NOT NULL")]
		public System.DateTime CreatedAt
		{
			get
			{
				return this._CreatedAt;
			}
			set
			{
				// DateTime equality compares ticks only, so a value with the same ticks but a
				// different Kind counts as unchanged and is not stored.
				if ((this._CreatedAt != value))
				{
					this.SendPropertyChanging();
					this._CreatedAt = value;
					this.SendPropertyChanged("CreatedAt");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DaysToNotify", DbType="Int")]
		public System.Nullable<int> DaysToNotify
		{
			get
			{
				return this._DaysToNotify;
			}
			set
			{
				// Lifted comparison on Nullable<int>: null to 5 or 5 to null is a change, null to
				// null is not.
				if ((this._DaysToNotify != value))
				{
					this.SendPropertyChanging();
					this._DaysToNotify = value;
					this.SendPropertyChanged("DaysToNotify");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DoNotShowAfter", DbType="DateTime")]
		public System.Nullable<System.DateTime> DoNotShowAfter
		{
			get
			{
				return this._DoNotShowAfter;
			}
			set
			{
				if ((this._DoNotShowAfter != value))
				{
					this.SendPropertyChanging();
					this._DoNotShowAfter = value;
					this.SendPropertyChanged("DoNotShowAfter");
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
