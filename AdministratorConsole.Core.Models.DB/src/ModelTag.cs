/*
 * Maps a row of dbo.ModelTag for LINQ to SQL: a non-null InternalName and Value, each up to 250
 * characters in the column, filed under a ModelTagCategory by ModelTagCategoryId. Setting
 * ModelTagCategory copies the category's Id into the key and updates no collection on the category
 * side; once that reference is loaded or assigned, ModelTagCategoryId cannot be set directly. Each
 * setter raises PropertyChanging and PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ModelTag")]
	public partial class ModelTag : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ModelTagCategoryId;

		private string _InternalName;

		private string _Value;

		private EntityRef<ModelTagCategory> _ModelTagCategory;

		public ModelTag()
		{
			this._ModelTagCategory = default(EntityRef<ModelTagCategory>);
		}

		/// <summary>
		/// Assigned by the database on insert and read back into _Id.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelTagCategoryId", DbType="Int NOT NULL")]
		public int ModelTagCategoryId
		{
			get
			{
				return this._ModelTagCategoryId;
			}
			set
			{
				if ((this._ModelTagCategoryId != value))
				{
					// Throws once ModelTagCategory is loaded or assigned, so the key cannot drift
					// from the referenced category; reassign ModelTagCategory instead.
					if (this._ModelTagCategory.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ModelTagCategoryId = value;
					this.SendPropertyChanged("ModelTagCategoryId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InternalName", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string InternalName
		{
			get
			{
				return this._InternalName;
			}
			set
			{
				// Declared non-null in the mapping, as is Value, but the setter stores null
				// without complaint.
				if ((this._InternalName != value))
				{
					this.SendPropertyChanging();
					this._InternalName = value;
					this.SendPropertyChanged("InternalName");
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ModelTagCategory_ModelTag", Storage="_ModelTagCategory", ThisKey="ModelTagCategoryId", OtherKey="Id", IsForeignKey=true)]
		public ModelTagCategory ModelTagCategory
		{
			get
			{
				return this._ModelTagCategory.Entity;
			}
			set
			{
				ModelTagCategory previousValue = this._ModelTagCategory.Entity;
				// Runs when the category differs or the reference was never loaded or assigned, so
				// assigning null to a fresh tag records the assignment and sets the key to 0.
				if (((previousValue != value) 
							|| (this._ModelTagCategory.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					// Only this side is updated; no collection on the category gains or loses this
					// tag here.
					this._ModelTagCategory.Entity = value;
					if ((value != null))
					{
						// Written to the field to bypass the ModelTagCategoryId setter, which
						// would throw now that the reference holds a value.
						this._ModelTagCategoryId = value.Id;
					}
					else
					{
						// Without a category the key becomes 0, not null, since the column is NOT
						// NULL.
						this._ModelTagCategoryId = default(int);
					}
					this.SendPropertyChanged("ModelTagCategory");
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
				// The name passed is the property's, or "ModelTagCategory" when the reference
				// changes; the key written with it raises no separate event.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
