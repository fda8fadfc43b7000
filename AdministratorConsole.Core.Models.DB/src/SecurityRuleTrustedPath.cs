/*
 * Maps one dbo.SecurityRuleTrustedPath row, a path of up to 2000 characters attached to a rule by
 * the plain integer SecurityRuleId, as a change-tracked LINQ to SQL entity.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SecurityRuleTrustedPath")]
	public partial class SecurityRuleTrustedPath : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		/// <summary>
		/// A bare foreign-key value: its setter has no reference guard, and its default of 0 stays
		/// until assigned.
		/// </summary>
		private int _SecurityRuleId;

		private string _Path;

		public SecurityRuleTrustedPath()
		{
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SecurityRuleId", DbType="Int NOT NULL")]
		public int SecurityRuleId
		{
			get
			{
				return this._SecurityRuleId;
			}
			set
			{
				if ((this._SecurityRuleId != value))
				{
					this.SendPropertyChanging();
					this._SecurityRuleId = value;
					this.SendPropertyChanged("SecurityRuleId");
				}
			}
		}

		/// <summary>
		/// Required and limited to 2000 characters by the column; this setter does not check the
		/// length, so a longer path fails only when saved.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Path", DbType="NVarChar(2000) NOT NULL", CanBeNull=false)]
		public string Path
		{
			get
			{
				return this._Path;
			}
			set
			{
				// Compares paths by exact content, so the same path with different letter case
				// counts as a change.
				if ((this._Path != value))
				{
					this.SendPropertyChanging();
					this._Path = value;
					this.SendPropertyChanged("Path");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing without subscribers; otherwise passes the shared empty-named arguments.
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
