/*
 * Maps a row of dbo.ModelModelTag for LINQ to SQL, linking a ModelTag by ModelTagId to project and
 * model numbers and a model path held as plain columns. Only ModelTagId is tied to a reference:
 * the ModelTag setter copies the tag's Id into it, and once that reference is loaded or assigned
 * the key can no longer be set on its own. The setter updates no collection on the tag side.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelModelTag")]
	public partial class ModelModelTag : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		/// <summary>
		/// ProjectId and ModelId have no reference here, so their setters accept any value at any
		/// time.
		/// </summary>
		private int _ProjectId;

		private int _ModelId;

		private string _ModelPath;

		private int _ModelTagId;

		private EntityRef<ModelTag> _ModelTag;

		public ModelModelTag()
		{
			this._ModelTag = default(EntityRef<ModelTag>);
		}

		/// <summary>
		/// Assigned by the database on insert and read back after submission.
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
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelId", DbType="Int NOT NULL")]
		public int ModelId
		{
			get
			{
				return this._ModelId;
			}
			set
			{
				if ((this._ModelId != value))
				{
					this.SendPropertyChanging();
					this._ModelId = value;
					this.SendPropertyChanged("ModelId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelPath", DbType="NVarChar(1024)")]
		public string ModelPath
		{
			get
			{
				return this._ModelPath;
			}
			set
			{
				if ((this._ModelPath != value))
				{
					this.SendPropertyChanging();
					this._ModelPath = value;
					this.SendPropertyChanged("ModelPath");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelTagId", DbType="Int NOT NULL")]
		public int ModelTagId
		{
			get
			{
				return this._ModelTagId;
			}
			set
			{
				if ((this._ModelTagId != value))
				{
					// Throws once ModelTag is loaded or assigned; setting ModelTagId to 4 while
					// ModelTag holds a tag with Id 2 fails, so the link must change through
					// ModelTag.
					if (this._ModelTag.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ModelTagId = value;
					this.SendPropertyChanged("ModelTagId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ModelTag_ModelModelTag", Storage="_ModelTag", ThisKey="ModelTagId", OtherKey="Id", IsForeignKey=true)]
		public ModelTag ModelTag
		{
			get
			{
				return this._ModelTag.Entity;
			}
			set
			{
				ModelTag previousValue = this._ModelTag.Entity;
				// Also runs when the reference was never loaded or assigned, so a first assignment
				// of null marks it assigned and resets ModelTagId to 0.
				if (((previousValue != value) 
							|| (this._ModelTag.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Only this side changes; the ModelTag object gains no collection entry from
					// this setter.
					this._ModelTag.Entity = value;
					if ((value != null))
					{
						// Written to the field directly, bypassing the ModelTagId setter that
						// would now throw; a tag still at Id 0 gives ModelTagId 0.
						this._ModelTagId = value.Id;
					}
					else
					{
						this._ModelTagId = default(int);
					}
					this.SendPropertyChanged("ModelTag");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// Handlers receive the shared empty-named arguments, not the property name.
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
