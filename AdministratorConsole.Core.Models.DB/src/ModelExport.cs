/*
 * Maps a row of dbo.ModelExport for LINQ to SQL with change notification on each column. Unlike
 * the other links in these classes, RevitServerModel is matched on DalrafenModelId, a Guid,
 * against the same-named column of RevitServerModel rather than an Id, and the association is not
 * marked as a foreign key. Its setter only copies that Guid and adds to or removes from no
 * collection on the model side. ProjectId is a plain column with no reference and no guard.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelExport")]
	public partial class ModelExport : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		/// <summary>
		/// Key matched against RevitServerModel.DalrafenModelId; locked once that reference is
		/// loaded or assigned.
		/// </summary>
		private System.Guid _DalrafenModelId;

		private string _ModelIdType;

		private System.DateTime _LastExportDateTime;

		private EntityRef<RevitServerModel> _RevitServerModel;

		public ModelExport()
		{
			this._RevitServerModel = default(EntityRef<RevitServerModel>);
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
				// No reference guards this key, so it can change at any time, unlike ProjectId in
				// the classes that link a Project.
				if ((this._ProjectId != value))
				{
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DalrafenModelId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid DalrafenModelId
		{
			get
			{
				return this._DalrafenModelId;
			}
			set
			{
				if ((this._DalrafenModelId != value))
				{
					// Throws once RevitServerModel is loaded or assigned; change the link through
					// RevitServerModel instead. Guid != compares the full value, so an equal Guid
					// raises nothing.
					if (this._RevitServerModel.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._DalrafenModelId = value;
					this.SendPropertyChanged("DalrafenModelId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelIdType", DbType="NVarChar(50)")]
		public string ModelIdType
		{
			get
			{
				return this._ModelIdType;
			}
			set
			{
				if ((this._ModelIdType != value))
				{
					this.SendPropertyChanging();
					this._ModelIdType = value;
					this.SendPropertyChanged("ModelIdType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastExportDateTime", DbType="DateTime NOT NULL")]
		public System.DateTime LastExportDateTime
		{
			get
			{
				return this._LastExportDateTime;
			}
			set
			{
				if ((this._LastExportDateTime != value))
				{
					this.SendPropertyChanging();
					this._LastExportDateTime = value;
					this.SendPropertyChanged("LastExportDateTime");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitServerModel_ModelExport", Storage="_RevitServerModel", ThisKey="DalrafenModelId", OtherKey="DalrafenModelId")]
		public RevitServerModel RevitServerModel
		{
			get
			{
				return this._RevitServerModel.Entity;
			}
			set
			{
				RevitServerModel previousValue = this._RevitServerModel.Entity;
				// Runs when the model differs or the reference was never loaded or assigned, so a
				// first assignment of null still marks the reference assigned and resets the key.
				if (((previousValue != value) 
							|| (this._RevitServerModel.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Only this side is updated; no collection on the RevitServerModel object
					// gains or loses this export here.
					this._RevitServerModel.Entity = value;
					if ((value != null))
					{
						// Written to the field directly, bypassing the DalrafenModelId setter that
						// would now throw.
						this._DalrafenModelId = value.DalrafenModelId;
					}
					else
					{
						// Without a model the key becomes default(Guid) rather than null, as the
						// column is declared NOT NULL.
						this._DalrafenModelId = default(System.Guid);
					}
					this.SendPropertyChanged("RevitServerModel");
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
