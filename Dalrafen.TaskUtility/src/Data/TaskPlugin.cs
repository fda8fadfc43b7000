/*
 * Maps one row of dbo.TaskPlugins for LINQ to SQL and links it to its owning TaskProcessor through
 * the ProcessorId foreign key. Column setters follow the same pattern: compare, raise changing,
 * write, raise changed. The foreign key has two ways in. ProcessorId may be set directly only
 * while no TaskProcessor has been loaded or assigned. The TaskProcessor property keeps ProcessorId
 * and the processor's TaskPlugins collection in step whenever the reference moves.
 */
using Dalrafen.TaskUtility.CustomControl;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Forms;

namespace Dalrafen.TaskUtility.Data
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskPlugins")]
	public class TaskPlugin : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProcessorId;

		private string _TaskType;

		private string _Version;

		private string _Configuration;

		private string _Scopes;

		private string _HelpURL;

		private bool _SupportsPostAction;

		private string _HasUserSpecificResources;

		private string _ConfigHeader;

		private string _PlatformParameters;

		private string _Platforms;

		private string _Category;

		private string _DisplayName;

		private bool _IsSecurityAware;

		private string _Extensions;

		private EntityRef<TaskProcessor> _TaskProcessor;

		public TaskPlugin()
		{
			// An empty reference with no value, so HasLoadedOrAssignedValue is false and
			// ProcessorId stays writable until TaskProcessor is set.
			_TaskProcessor = default(EntityRef<TaskProcessor>);
		}

		/// <summary>
		/// Database-generated identity key, copied back after insert by AutoSync.OnInsert; a new
		/// plugin reads 0 until then.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				if ((_Id != value))
				{
					this.SendPropertyChanging();
					_Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessorId", DbType="Int NOT NULL")]
		public int ProcessorId
		{
			get
			{
				return _ProcessorId;
			}
			set
			{
				if ((_ProcessorId != value))
				{
					// Once the reference holds a processor, changing the key alone would leave the
					// two disagreeing, so this throws ForeignKeyReferenceAlreadyHasValueException.
					// To move the plugin, assign TaskProcessor instead.
					if (this._TaskProcessor.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					_ProcessorId = value;
					this.SendPropertyChanged("ProcessorId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string TaskType
		{
			get
			{
				return _TaskType;
			}
			set
			{
				if ((_TaskType != value))
				{
					this.SendPropertyChanging();
					_TaskType = value;
					this.SendPropertyChanged("TaskType");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Version
		{
			get
			{
				return _Version;
			}
			set
			{
				if ((_Version != value))
				{
					this.SendPropertyChanging();
					_Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Configuration", DbType="NVarChar(MAX)")]
		public string Configuration
		{
			get
			{
				return _Configuration;
			}
			set
			{
				if ((_Configuration != value))
				{
					this.SendPropertyChanging();
					_Configuration = value;
					this.SendPropertyChanged("Configuration");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scopes", DbType="NVarChar(50)")]
		public string Scopes
		{
			get
			{
				return _Scopes;
			}
			set
			{
				if ((_Scopes != value))
				{
					this.SendPropertyChanging();
					_Scopes = value;
					this.SendPropertyChanged("Scopes");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HelpURL", DbType="NVarChar(2000)")]
		public string HelpURL
		{
			get
			{
				return _HelpURL;
			}
			set
			{
				if ((_HelpURL != value))
				{
					this.SendPropertyChanging();
					_HelpURL = value;
					this.SendPropertyChanged("HelpURL");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SupportsPostAction", DbType="Bit NOT NULL")]
		public bool SupportsPostAction
		{
			get
			{
				return _SupportsPostAction;
			}
			set
			{
				if ((_SupportsPostAction != value))
				{
					this.SendPropertyChanging();
					_SupportsPostAction = value;
					this.SendPropertyChanged("SupportsPostAction");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasUserSpecificResources", DbType="NVarChar(250)")]
		public string HasUserSpecificResources
		{
			get
			{
				return _HasUserSpecificResources;
			}
			set
			{
				if ((_HasUserSpecificResources != value))
				{
					this.SendPropertyChanging();
					_HasUserSpecificResources = value;
					this.SendPropertyChanged("HasUserSpecificResources");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConfigHeader", DbType="NVarChar(MAX)")]
		public string ConfigHeader
		{
			get
			{
				return _ConfigHeader;
			}
			set
			{
				if ((_ConfigHeader != value))
				{
					this.SendPropertyChanging();
					_ConfigHeader = value;
					this.SendPropertyChanged("ConfigHeader");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlatformParameters", DbType="NVarChar(MAX)")]
		public string PlatformParameters
		{
			get
			{
				return _PlatformParameters;
			}
			set
			{
				if ((_PlatformParameters != value))
				{
					this.SendPropertyChanging();
					_PlatformParameters = value;
					this.SendPropertyChanged("PlatformParameters");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Platforms", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Platforms
		{
			get
			{
				return _Platforms;
			}
			set
			{
				if ((_Platforms != value))
				{
					this.SendPropertyChanging();
					_Platforms = value;
					this.SendPropertyChanged("Platforms");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVarChar(250)")]
		public string Category
		{
			get
			{
				return _Category;
			}
			set
			{
				if ((_Category != value))
				{
					this.SendPropertyChanging();
					_Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayName", DbType="NVarChar(MAX)")]
		public string DisplayName
		{
			get
			{
				return _DisplayName;
			}
			set
			{
				if ((_DisplayName != value))
				{
					this.SendPropertyChanging();
					_DisplayName = value;
					this.SendPropertyChanged("DisplayName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsSecurityAware", DbType="Bit NOT NULL")]
		public bool IsSecurityAware
		{
			get
			{
				return _IsSecurityAware;
			}
			set
			{
				if ((_IsSecurityAware != value))
				{
					this.SendPropertyChanging();
					_IsSecurityAware = value;
					this.SendPropertyChanged("IsSecurityAware");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Extensions", DbType="NVarChar(MAX)")]
		public string Extensions
		{
			get
			{
				return _Extensions;
			}
			set
			{
				if ((_Extensions != value))
				{
					this.SendPropertyChanging();
					_Extensions = value;
					this.SendPropertyChanged("Extensions");
				}
			}
		}

		/// <summary>
		/// Child side of the association: ProcessorId on this row matches Id on the TaskProcessor
		/// row. IsForeignKey marks this class as the holder of the key.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskProcessor_TaskPlugin", Storage="_TaskProcessor", ThisKey="ProcessorId", OtherKey="Id", IsForeignKey=true)]
		public TaskProcessor TaskProcessor
		{
			get
			{
				return _TaskProcessor.Entity;
			}
			set
			{
				TaskProcessor previousValue = _TaskProcessor.Entity;
				// The body runs when the processor differs, or when nothing has been loaded or
				// assigned yet. In the second case even an assignment equal to the current value,
				// such as null to null, is recorded as assigned.
				if (((previousValue != value) 
							|| (_TaskProcessor.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Entity is cleared before Remove. If removing from the old collection
						// calls back into this setter, the nested call then finds no previous
						// processor and does not remove again.
						_TaskProcessor.Entity = null;
						previousValue.TaskPlugins.Remove(this);
					}
					_TaskProcessor.Entity = value;
					if ((value != null))
					{
						value.TaskPlugins.Add(this);
						// The key is written to the field directly, because going through the
						// ProcessorId setter would throw now that the reference has an assigned
						// value. Example: moving from a processor with Id 3 to one with Id 7 takes
						// the plugin out of the first one's TaskPlugins and adds it to the
						// second's. ProcessorId becomes 7, and PropertyChanged is raised only for
						// "TaskProcessor", not for "ProcessorId".
						_ProcessorId = value.Id;
					}
					else
					{
						// Detaching from every processor sets the key to 0, the int default.
						_ProcessorId = default(int);
					}
					this.SendPropertyChanged("TaskProcessor");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Uses the shared empty-name args, so the event says only that some property of this
		/// plugin is about to change.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((PropertyChanging != null))
			{
				PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((PropertyChanged != null))
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
