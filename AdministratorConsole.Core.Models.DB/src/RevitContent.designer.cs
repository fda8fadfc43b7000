#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitContent")]
	public class RevitContent : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private int _Id;
		private string _ProjectId;
		private string _Filename;
		private int _CategoryId;
		private string _CategoryName;
		private string _CategoryType;
		private string _RevitVersion;
		private string _RevitBuild;
		private System.Nullable<System.DateTime> _LastModifiedDate;
		private string _FullPath;
		private System.Nullable<long> _FileSize;
		private System.Nullable<int> _FileHash;
		private System.Nullable<int> _NumTypes;
		private System.Nullable<int> _Complexity;
		private System.Nullable<int> _NestedComplexity;
		private System.Data.Linq.Binary _Thumbnail;
		private string _ProjectUnit;
		private string _PlacementType;
		private string _HostType;
		private System.Nullable<int> _NumMaterials;
		private System.Nullable<int> _NumImports;
		private System.Nullable<int> _NumInstanceParams;
		private System.Nullable<int> _NumTypeParams;
		private System.Nullable<int> _NumSharedParams;
		private string _DocumentVersion;
		private System.Nullable<int> _NumberOfSaves;
		private string _StructuralMaterialType;
		private string _StructuralSectionShape;
		private System.Nullable<int> _ProjectsUsing;
		private System.Nullable<int> _ModelsUsing;
		private System.Nullable<int> _InstancesUsing;
		private string _Custom;
		#region INotifyPropertyChanging Members

		public event PropertyChangingEventHandler PropertyChanging;
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		public RevitContent()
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectId", DbType="NVarChar(38)")]
		public string ProjectId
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Filename", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string Filename
		{
			get
			{
				return this._Filename;
			}
			set
			{
				if ((this._Filename != value))
				{
					this.SendPropertyChanging();
					this._Filename = value;
					this.SendPropertyChanged("Filename");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryId", DbType="Int NOT NULL")]
		public int CategoryId
		{
			get
			{
				return this._CategoryId;
			}
			set
			{
				if ((this._CategoryId != value))
				{
					this.SendPropertyChanging();
					this._CategoryId = value;
					this.SendPropertyChanged("CategoryId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryName", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string CategoryName
		{
			get
			{
				return this._CategoryName;
			}
			set
			{
				if ((this._CategoryName != value))
				{
					this.SendPropertyChanging();
					this._CategoryName = value;
					this.SendPropertyChanged("CategoryName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string CategoryType
		{
			get
			{
				return this._CategoryType;
			}
			set
			{
				if ((this._CategoryType != value))
				{
					this.SendPropertyChanging();
					this._CategoryType = value;
					this.SendPropertyChanged("CategoryType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitVersion", DbType="NVarChar(10)")]
		public string RevitVersion
		{
			get
			{
				return this._RevitVersion;
			}
			set
			{
				if ((this._RevitVersion != value))
				{
					this.SendPropertyChanging();
					this._RevitVersion = value;
					this.SendPropertyChanged("RevitVersion");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitBuild", DbType="NVarChar(255)")]
		public string RevitBuild
		{
			get
			{
				return this._RevitBuild;
			}
			set
			{
				if ((this._RevitBuild != value))
				{
					this.SendPropertyChanging();
					this._RevitBuild = value;
					this.SendPropertyChanged("RevitBuild");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastModifiedDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastModifiedDate
		{
			get
			{
				return this._LastModifiedDate;
			}
			set
			{
				if ((this._LastModifiedDate != value))
				{
					this.SendPropertyChanging();
					this._LastModifiedDate = value;
					this.SendPropertyChanged("LastModifiedDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FullPath", DbType="NVarChar(512)")]
		public string FullPath
		{
			get
			{
				return this._FullPath;
			}
			set
			{
				if ((this._FullPath != value))
				{
					this.SendPropertyChanging();
					this._FullPath = value;
					this.SendPropertyChanged("FullPath");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileSize", DbType="BigInt")]
		public System.Nullable<long> FileSize
		{
			get
			{
				return this._FileSize;
			}
			set
			{
				if ((this._FileSize != value))
				{
					this.SendPropertyChanging();
					this._FileSize = value;
					this.SendPropertyChanged("FileSize");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileHash", DbType="Int")]
		public System.Nullable<int> FileHash
		{
			get
			{
				return this._FileHash;
			}
			set
			{
				if ((this._FileHash != value))
				{
					this.SendPropertyChanging();
					this._FileHash = value;
					this.SendPropertyChanged("FileHash");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumTypes", DbType="Int")]
		public System.Nullable<int> NumTypes
		{
			get
			{
				return this._NumTypes;
			}
			set
			{
				if ((this._NumTypes != value))
				{
					this.SendPropertyChanging();
					this._NumTypes = value;
					this.SendPropertyChanged("NumTypes");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Complexity", DbType="Int")]
		public System.Nullable<int> Complexity
		{
			get
			{
				return this._Complexity;
			}
			set
			{
				if ((this._Complexity != value))
				{
					this.SendPropertyChanging();
					this._Complexity = value;
					this.SendPropertyChanged("Complexity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NestedComplexity", DbType="Int")]
		public System.Nullable<int> NestedComplexity
		{
			get
			{
				return this._NestedComplexity;
			}
			set
			{
				if ((this._NestedComplexity != value))
				{
					this.SendPropertyChanging();
					this._NestedComplexity = value;
					this.SendPropertyChanged("NestedComplexity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Thumbnail", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary Thumbnail
		{
			get
			{
				return this._Thumbnail;
			}
			set
			{
				if ((this._Thumbnail != value))
				{
					this.SendPropertyChanging();
					this._Thumbnail = value;
					this.SendPropertyChanged("Thumbnail");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectUnit", DbType="NVarChar(20)")]
		public string ProjectUnit
		{
			get
			{
				return this._ProjectUnit;
			}
			set
			{
				if ((this._ProjectUnit != value))
				{
					this.SendPropertyChanging();
					this._ProjectUnit = value;
					this.SendPropertyChanged("ProjectUnit");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlacementType", DbType="NVarChar(50)")]
		public string PlacementType
		{
			get
			{
				return this._PlacementType;
			}
			set
			{
				if ((this._PlacementType != value))
				{
					this.SendPropertyChanging();
					this._PlacementType = value;
					this.SendPropertyChanged("PlacementType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HostType", DbType="NVarChar(20)")]
		public string HostType
		{
			get
			{
				return this._HostType;
			}
			set
			{
				if ((this._HostType != value))
				{
					this.SendPropertyChanging();
					this._HostType = value;
					this.SendPropertyChanged("HostType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumMaterials", DbType="Int")]
		public System.Nullable<int> NumMaterials
		{
			get
			{
				return this._NumMaterials;
			}
			set
			{
				if ((this._NumMaterials != value))
				{
					this.SendPropertyChanging();
					this._NumMaterials = value;
					this.SendPropertyChanged("NumMaterials");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumImports", DbType="Int")]
		public System.Nullable<int> NumImports
		{
			get
			{
				return this._NumImports;
			}
			set
			{
				if ((this._NumImports != value))
				{
					this.SendPropertyChanging();
					this._NumImports = value;
					this.SendPropertyChanged("NumImports");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumInstanceParams", DbType="Int")]
		public System.Nullable<int> NumInstanceParams
		{
			get
			{
				return this._NumInstanceParams;
			}
			set
			{
				if ((this._NumInstanceParams != value))
				{
					this.SendPropertyChanging();
					this._NumInstanceParams = value;
					this.SendPropertyChanged("NumInstanceParams");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumTypeParams", DbType="Int")]
		public System.Nullable<int> NumTypeParams
		{
			get
			{
				return this._NumTypeParams;
			}
			set
			{
				if ((this._NumTypeParams != value))
				{
					this.SendPropertyChanging();
					this._NumTypeParams = value;
					this.SendPropertyChanged("NumTypeParams");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumSharedParams", DbType="Int")]
		public System.Nullable<int> NumSharedParams
		{
			get
			{
				return this._NumSharedParams;
			}
			set
			{
				if ((this._NumSharedParams != value))
				{
					this.SendPropertyChanging();
					this._NumSharedParams = value;
					this.SendPropertyChanged("NumSharedParams");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocumentVersion", DbType="NVarChar(38)")]
		public string DocumentVersion
		{
			get
			{
				return this._DocumentVersion;
			}
			set
			{
				if ((this._DocumentVersion != value))
				{
					this.SendPropertyChanging();
					this._DocumentVersion = value;
					this.SendPropertyChanged("DocumentVersion");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberOfSaves", DbType="Int")]
		public System.Nullable<int> NumberOfSaves
		{
			get
			{
				return this._NumberOfSaves;
			}
			set
			{
				if ((this._NumberOfSaves != value))
				{
					this.SendPropertyChanging();
					this._NumberOfSaves = value;
					this.SendPropertyChanged("NumberOfSaves");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StructuralMaterialType", DbType="NVarChar(50)")]
		public string StructuralMaterialType
		{
			get
			{
				return this._StructuralMaterialType;
			}
			set
			{
				if ((this._StructuralMaterialType != value))
				{
					this.SendPropertyChanging();
					this._StructuralMaterialType = value;
					this.SendPropertyChanged("StructuralMaterialType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StructuralSectionShape", DbType="NVarChar(50)")]
		public string StructuralSectionShape
		{
			get
			{
				return this._StructuralSectionShape;
			}
			set
			{
				if ((this._StructuralSectionShape != value))
				{
					this.SendPropertyChanging();
					this._StructuralSectionShape = value;
					this.SendPropertyChanged("StructuralSectionShape");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProjectsUsing", DbType="Int")]
		public System.Nullable<int> ProjectsUsing
		{
			get
			{
				return this._ProjectsUsing;
			}
			set
			{
				if ((this._ProjectsUsing != value))
				{
					this.SendPropertyChanging();
					this._ProjectsUsing = value;
					this.SendPropertyChanged("ProjectsUsing");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelsUsing", DbType="Int")]
		public System.Nullable<int> ModelsUsing
		{
			get
			{
				return this._ModelsUsing;
			}
			set
			{
				if ((this._ModelsUsing != value))
				{
					this.SendPropertyChanging();
					this._ModelsUsing = value;
					this.SendPropertyChanged("ModelsUsing");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InstancesUsing", DbType="Int")]
		public System.Nullable<int> InstancesUsing
		{
			get
			{
				return this._InstancesUsing;
			}
			set
			{
				if ((this._InstancesUsing != value))
				{
					this.SendPropertyChanging();
					this._InstancesUsing = value;
					this.SendPropertyChanged("InstancesUsing");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Custom", DbType="NVarChar(255)")]
		public string Custom
		{
			get
			{
				return this._Custom;
			}
			set
			{
				if ((this._Custom != value))
				{
					this.SendPropertyChanging();
					this._Custom = value;
					this.SendPropertyChanged("Custom");
				}
			}
		}
	}
}
#pragma warning restore 1591
