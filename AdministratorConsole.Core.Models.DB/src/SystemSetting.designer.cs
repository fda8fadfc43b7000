#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SystemSettings")]
	public class SystemSetting : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Name;
		
		private string _Value;
		
		private string _DataType;
		
		private string _Description;
		
		private System.Nullable<byte> _SortOrder;

		private System.Nullable<int> _CategoryId;

		private string _Range;
		
		private EntityRef<SettingCategory> _SettingCategory;

		public SystemSetting()
		{
            this._SettingCategory = default(EntityRef<SettingCategory>);
		}

        #region Value Helper Methods

        public bool GetBool()
        {
            return Value.ToUpper() == true.ToString().ToUpper() || Value.ToUpper() == "YES";
        }

        public int GetInt()
        {
            return Convert.ToInt32(Value);
        }

        public string[] GetRangeValues()
        {
            if (!string.IsNullOrEmpty(Range))
            {
                var lst = new List<string>();

                if (Range.Contains("-"))
                {
                    var ary = Range.Trim().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    if (ary.Length == 2)
                    {
                        try
                        {
                            var rangeStart = int.Parse(ary[0]);
                            var rangeEnd = int.Parse(ary[1]);

                            for (int i = rangeStart; i <= rangeEnd; ++i)
                            {
                                lst.Add(i.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            _Log.Error("Error parsing range value: " + Range, ex);
                        }
                    }
                    else
                    {
                        _Log.Error("Invalid range value: " + Range);
                    }
                }
                else
                {
                    foreach (var item in Range.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        lst.Add(item.Trim());
                    }
                }

                return lst.ToArray();
            }

            return new string[0];
        } 

        #endregion
		#region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;
		
		protected virtual void SendPropertyChanging()
		{
            if ((this.PropertyChanging != null))
			{
                this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string DataType
		{
			get
			{
				return this._DataType;
			}
			set
			{
				if ((this._DataType != value))
				{
					this.SendPropertyChanging();
					this._DataType = value;
					this.SendPropertyChanged("DataType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(500)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SortOrder", DbType="TinyInt")]
		public System.Nullable<byte> SortOrder
		{
			get
			{
				return this._SortOrder;
			}
			set
			{
				if ((this._SortOrder != value))
				{
					this.SendPropertyChanging();
					this._SortOrder = value;
					this.SendPropertyChanged("SortOrder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryId", DbType="Int")]
		public System.Nullable<int> CategoryId
		{
			get
			{
				return this._CategoryId;
			}
			set
			{
				if ((this._CategoryId != value))
				{
					if (this._SettingCategory.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CategoryId = value;
					this.SendPropertyChanged("CategoryId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Range", DbType="NVarChar(MAX)")]
		public string Range
		{
			get
			{
				return this._Range;
			}
			set
			{
				if ((this._Range != value))
				{
					this.SendPropertyChanging();
					this._Range = value;
					this.SendPropertyChanged("Range");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SettingCategory_SystemSetting", Storage="_SettingCategory", ThisKey="CategoryId", OtherKey="Id", IsForeignKey=true)]
		public SettingCategory SettingCategory
		{
			get
			{
				return this._SettingCategory.Entity;
			}
			set
			{
				SettingCategory previousValue = this._SettingCategory.Entity;
				if (((previousValue != value) 
							|| (this._SettingCategory.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._SettingCategory.Entity = null;
						previousValue.SystemSettings.Remove(this);
					}
					this._SettingCategory.Entity = value;
					if ((value != null))
					{
						value.SystemSettings.Add(this);
						this._CategoryId = value.Id;
					}
					else
					{
						this._CategoryId = default(Nullable<int>);
					}
					this.SendPropertyChanged("SettingCategory");
				}
			}
		}
	}
}
#pragma warning restore 1591
