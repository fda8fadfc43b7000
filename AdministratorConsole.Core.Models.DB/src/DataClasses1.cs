/*
 * Maps four SQL Server tables onto LINQ to SQL entity classes: TaskPlugin, UserSetting,
 * RevitUserSession and TaskError. Every column setter compares the new value with the stored one
 * and, only when they differ, raises PropertyChanging before the write and PropertyChanged after
 * it, which is how a DataContext notices edits. TaskPlugin and UserSetting each hold a foreign-key
 * reference whose setter keeps the key column, the referenced entity and that entity's child
 * collection in step. TaskPlugin also turns its XML text columns, PlatformParameters and
 * Configuration, into cached lists of parameter objects on first read, logging and returning an
 * empty list when the XML cannot be loaded.
 */
namespace AdministratorConsole.Core.Models.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// One row of dbo.TaskPlugins, linked to its TaskProcessor through ProcessorId, plus two lazily
	/// parsed views of its XML columns.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskPlugins")]
	public class TaskPlugin : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// A single shared instance with an empty property name is passed on every
		/// PropertyChanging, so that event never says which property is changing; only the
		/// PropertyChanged that follows carries the name.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Logger named after TaskPlugin; only the two parsing properties use it, to record XML
		/// load failures and attribute values that cannot be read.
		/// </summary>
		private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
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
		
		/// <summary>
		/// Holds the TaskProcessor matched by ProcessorId; its HasLoadedOrAssignedValue flag
		/// decides whether ProcessorId may still be written directly.
		/// </summary>
		private EntityRef<TaskProcessor> _TaskProcessor;
		/// <summary>
		/// Cache for ParsedPlatformParameters; null means the XML has not been read yet.
		/// </summary>
		private List<TaskSchedulePlatformParameter> _parsedPlatformParameters;
		/// <summary>
		/// Cache for ParsedPluginParameters; null means not read yet, and ClearPluginParameters
		/// sets it back to null to force a reparse.
		/// </summary>
		private List<TaskScheduleInputParameter> _parsedPluginParameters;
		
    	public TaskPlugin()
		{
			// A default EntityRef is unassigned, so ProcessorId stays writable until TaskProcessor
			// is set or loaded.
			this._TaskProcessor = default(EntityRef<TaskProcessor>);
		}
		
		/// <summary>
		/// Identity column: AutoSync.OnInsert makes LINQ to SQL copy the generated value back into
		/// Id after insert, so a new object reads 0 until it has been submitted.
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
				// Skipping equal values means that assigning the current value raises no events
				// and so does not mark the entity as modified.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessorId", DbType="Int NOT NULL")]
		public int ProcessorId
		{
			get
			{
				return this._ProcessorId;
			}
			set
			{
				if ((this._ProcessorId != value))
				{
					// Once the TaskProcessor reference is loaded or assigned, changing the raw key
					// could make the two disagree, so this throws
					// ForeignKeyReferenceAlreadyHasValueException; change the processor through
					// the TaskProcessor property instead.
					if (this._TaskProcessor.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProcessorId = value;
					this.SendPropertyChanged("ProcessorId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string TaskType
		{
			get
			{
				return this._TaskType;
			}
			set
			{
				if ((this._TaskType != value))
				{
					this.SendPropertyChanging();
					this._TaskType = value;
					this.SendPropertyChanged("TaskType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this.SendPropertyChanging();
					this._Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}
		
		/// <summary>
		/// Holds the XML that ParsedPluginParameters reads; setting it does not reset that cached
		/// list, so call ClearPluginParameters after changing it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Configuration", DbType="NVarChar(MAX)")]
		public string Configuration
		{
			get
			{
				return this._Configuration;
			}
			set
			{
				if ((this._Configuration != value))
				{
					this.SendPropertyChanging();
					this._Configuration = value;
					this.SendPropertyChanged("Configuration");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scopes", DbType="NVarChar(50)")]
		public string Scopes
		{
			get
			{
				return this._Scopes;
			}
			set
			{
				if ((this._Scopes != value))
				{
					this.SendPropertyChanging();
					this._Scopes = value;
					this.SendPropertyChanged("Scopes");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HelpURL", DbType="NVarChar(2000)")]
		public string HelpURL
		{
			get
			{
				return this._HelpURL;
			}
			set
			{
				if ((this._HelpURL != value))
				{
					this.SendPropertyChanging();
					this._HelpURL = value;
					this.SendPropertyChanged("HelpURL");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SupportsPostAction", DbType="Bit NOT NULL")]
		public bool SupportsPostAction
		{
			get
			{
				return this._SupportsPostAction;
			}
			set
			{
				if ((this._SupportsPostAction != value))
				{
					this.SendPropertyChanging();
					this._SupportsPostAction = value;
					this.SendPropertyChanged("SupportsPostAction");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasUserSpecificResources", DbType="NVarChar(250)")]
		public string HasUserSpecificResources
		{
			get
			{
				return this._HasUserSpecificResources;
			}
			set
			{
				if ((this._HasUserSpecificResources != value))
				{
					this.SendPropertyChanging();
					this._HasUserSpecificResources = value;
					this.SendPropertyChanged("HasUserSpecificResources");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConfigHeader", DbType="NVarChar(MAX)")]
		public string ConfigHeader
		{
			get
			{
				return this._ConfigHeader;
			}
			set
			{
				if ((this._ConfigHeader != value))
				{
					this.SendPropertyChanging();
					this._ConfigHeader = value;
					this.SendPropertyChanged("ConfigHeader");
				}
			}
		}
		
		/// <summary>
		/// Holds the XML that ParsedPlatformParameters reads; once that list has been built, later
		/// reads return it even if this column is set again.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PlatformParameters", DbType="NVarChar(MAX)")]
		public string PlatformParameters
		{
			get
			{
				return this._PlatformParameters;
			}
			set
			{
				if ((this._PlatformParameters != value))
				{
					this.SendPropertyChanging();
					this._PlatformParameters = value;
					this.SendPropertyChanged("PlatformParameters");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Platforms", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Platforms
		{
			get
			{
				return this._Platforms;
			}
			set
			{
				if ((this._Platforms != value))
				{
					this.SendPropertyChanging();
					this._Platforms = value;
					this.SendPropertyChanged("Platforms");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVarChar(250)")]
		public string Category
		{
			get
			{
				return this._Category;
			}
			set
			{
				if ((this._Category != value))
				{
					this.SendPropertyChanging();
					this._Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayName", DbType="NVarChar(MAX)")]
		public string DisplayName
		{
			get
			{
				return this._DisplayName;
			}
			set
			{
				if ((this._DisplayName != value))
				{
					this.SendPropertyChanging();
					this._DisplayName = value;
					this.SendPropertyChanged("DisplayName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsSecurityAware", DbType="Bit NOT NULL")]
		public bool IsSecurityAware
		{
			get
			{
				return this._IsSecurityAware;
			}
			set
			{
				if ((this._IsSecurityAware != value))
				{
					this.SendPropertyChanging();
					this._IsSecurityAware = value;
					this.SendPropertyChanged("IsSecurityAware");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Extensions", DbType="NVarChar(MAX)")]
		public string Extensions
		{
			get
			{
				return this._Extensions;
			}
			set
			{
				if ((this._Extensions != value))
				{
					this.SendPropertyChanging();
					this._Extensions = value;
					this.SendPropertyChanged("Extensions");
				}
			}
		}
		
		/// <summary>
		/// ThisKey ProcessorId is matched against TaskProcessor.Id; the setter below updates both
		/// ends of the relationship.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TaskProcessor_TaskPlugin", Storage="_TaskProcessor", ThisKey="ProcessorId", OtherKey="Id", IsForeignKey=true)]
		public TaskProcessor TaskProcessor
		{
			get
			{
				return this._TaskProcessor.Entity;
			}
			set
			{
				TaskProcessor previousValue = this._TaskProcessor.Entity;
				// Runs when a different entity is given, or when the reference has never been
				// loaded or assigned, so even assigning null to an untouched reference goes
				// through and marks it assigned, after which ProcessorId can no longer be set
				// directly.
				if (((previousValue != value) 
							|| (this._TaskProcessor.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// This side is cleared before the plugin is removed from the old
						// processor's TaskPlugins, so this object no longer points at the old
						// processor while that collection is being updated.
						this._TaskProcessor.Entity = null;
						previousValue.TaskPlugins.Remove(this);
					}
					this._TaskProcessor.Entity = value;
					if ((value != null))
					{
						// The plugin joins the new processor's collection and the processor's Id
						// is copied into the field directly, because going through ProcessorId
						// would now throw. A processor with Id 7 leaves ProcessorId at 7; one not
						// yet inserted still has Id 0, so ProcessorId reads 0.
						value.TaskPlugins.Add(this);
						this._ProcessorId = value.Id;
					}
					else
					{
						// Detaching the plugin resets the key to 0.
						this._ProcessorId = default(int);
					}
					this.SendPropertyChanged("TaskProcessor");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a field is written; LINQ to SQL change tracking listens to it to keep the
		/// entity's original values before its first edit.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike PropertyChanging, a new argument object carrying the property name is created for
		/// each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Parses PlatformParameters once and caches the result. Each PlatformParameter element
		/// becomes one TaskSchedulePlatformParameter holding five of its attributes.
		/// </summary>
		public List<TaskSchedulePlatformParameter> ParsedPlatformParameters 
		{
			get 
			{
				// The list is stored before parsing, so later reads return this same instance;
				// callers that modify the returned list also modify the cache.
				if (_parsedPlatformParameters == null)	
				{					
					_parsedPlatformParameters = new List<TaskSchedulePlatformParameter>();
					// Null, empty or whitespace-only text gives an empty list without any parsing.
					if (this.PlatformParameters != null && this.PlatformParameters.Trim().Length > 0)
					{
						System.Xml.XmlDocument taskParameters = new System.Xml.XmlDocument();
						try
						{
							taskParameters.LoadXml(this.PlatformParameters);
						}
						catch (System.Exception ex)
						{
							_Log.Error("GetTaskPluginPlatformParameters(" + this.Id.ToString() + "): An exception occured loading a task plugin's platform XML.", ex);
							// Malformed XML is logged with the plugin Id and an empty list is
							// returned; because the field is already set, later reads return that
							// empty list without trying again.
							return _parsedPlatformParameters;
						}
						// Only PlatformParameter elements directly under a root PlatformParameters
						// element are read, and any other root yields an empty list. For example,
						// <PlatformParameters><PlatformParameter name="a"
						// type="t"/></PlatformParameters> gives one parameter with Name "a", Type
						// "t" and the other three fields empty, since GetAttribute returns an
						// empty string for an absent attribute.
						foreach (System.Xml.XmlNode node in taskParameters.SelectNodes("/PlatformParameters/PlatformParameter"))
						{
							if (node.NodeType == System.Xml.XmlNodeType.Element)
							{
								System.Xml.XmlElement ele = (System.Xml.XmlElement)node;
								TaskSchedulePlatformParameter parameter = new TaskSchedulePlatformParameter();
								parameter.Type = ele.GetAttribute("type");
								parameter.Name = ele.GetAttribute("name");
								parameter.Default = ele.GetAttribute("default");
								parameter.HintTip = ele.GetAttribute("hintTip");
								parameter.Autocomplete = ele.GetAttribute("autocomplete");
								_parsedPlatformParameters.Add(parameter);
							}
						}
					}
				}
				return _parsedPlatformParameters;
			}
		}	
		
		/// <summary>
		/// Same lazy parsing, caching and failure handling as ParsedPlatformParameters, but reads
		/// Configuration. Each TaskParameter element becomes one TaskScheduleInputParameter, with
		/// string attributes copied, two attributes parsed as booleans, the parent dependency set
		/// only as a group, autocomplete filtered, and option items collected for list-style types.
		/// </summary>
		public List<TaskScheduleInputParameter> ParsedPluginParameters 
		{
			get 
			{	
				if (_parsedPluginParameters == null)	
				{					
					_parsedPluginParameters = new List<TaskScheduleInputParameter>();
					if (this.Configuration != null && this.Configuration.Trim().Length > 0)
					{
						System.Xml.XmlDocument taskParameters = new System.Xml.XmlDocument();
						try
						{
							taskParameters.LoadXml(this.Configuration);
						}
						catch (System.Exception ex)
						{
							_Log.Error("GetTaskParameters(" + this.Id.ToString() + "): An exception occured loading a task plugin's XML.", ex);
							return _parsedPluginParameters;
						}
						// Elements are visited in document order, so the list keeps the order of
						// the XML.
						foreach (System.Xml.XmlNode node in taskParameters.SelectNodes("/TaskParameters/TaskParameter"))
						{
							if (node.NodeType == System.Xml.XmlNodeType.Element)
							{
								System.Xml.XmlElement ele = (System.Xml.XmlElement)node;
								TaskScheduleInputParameter parameter = new TaskScheduleInputParameter();
								// Absent attributes come back as empty strings, so Type is never
								// null here, which the option test further down relies on.
								parameter.Name = ele.GetAttribute("name");
								parameter.DisplayName = ele.GetAttribute("displayName");
								parameter.HintTip = ele.GetAttribute("hintTip");
								parameter.ParameterDefault = ele.GetAttribute("default");
								parameter.Type = ele.GetAttribute("type");

								// Each optional string attribute follows this pattern: copy it if
								// it is non-empty, otherwise set an empty string explicitly, so
								// none of these fields is left null.
								if (!String.IsNullOrEmpty(ele.GetAttribute("dialog"))) {
									try {
										parameter.Dialog = ele.GetAttribute("dialog");
									} catch (Exception ex) {
										_Log.Info("Unable to parse task plugin dialog attribute", ex);										
									}
								} else {
									parameter.Dialog = string.Empty;
								}
								
								if (!String.IsNullOrEmpty(ele.GetAttribute("isViewExpressionAvailable"))) {
									try {
										parameter.IsViewExpressionAvailable = ele.GetAttribute("isViewExpressionAvailable");
									} catch (Exception ex) {
										_Log.Info("Unable to parse task plugin isViewExpressionAvailable attribute", ex);										
									}
								} else {
									parameter.IsViewExpressionAvailable = string.Empty;
								}
																
								if (!String.IsNullOrEmpty(ele.GetAttribute("isFilename"))) {
									try {
										parameter.IsFilename = ele.GetAttribute("isFilename");
									} catch (Exception ex) {
										_Log.Info("Unable to parse task plugin isFilename attribute", ex);										
									}
								} else {
									parameter.IsFilename = string.Empty;
								}
								
								if (!String.IsNullOrEmpty(ele.GetAttribute("filenameWholeModel")))
								{
									try
									{
										parameter.FilenameWholeModel = ele.GetAttribute("filenameWholeModel");
									}
									catch (Exception ex)
									{
										_Log.Info("Unable to parse task plugin filenameWholeModel attribute", ex);
									}
								}
								else
								{
									parameter.FilenameWholeModel = string.Empty;
								}
								
								// Boolean.Parse accepts "true" or "false" in any letter case with
								// surrounding whitespace; a value such as "yes" or "1" throws, is
								// logged at Info, and ReadOnly keeps whatever the new parameter
								// already held. An absent attribute gives false.
								if (!String.IsNullOrEmpty(ele.GetAttribute("readOnly")))
								{
									try
									{
										parameter.ReadOnly = Boolean.Parse(ele.GetAttribute("readOnly"));
									}
									catch (Exception ex)
									{
										_Log.Info("Unable to parse task plugin readOnly attribute", ex);
									}
								}
								else
								{
									parameter.ReadOnly = false;
								}

								// Parsed like readOnly, but with no else branch, so an absent
								// attribute leaves Required at the new object's starting value.
								if (!String.IsNullOrEmpty(ele.GetAttribute("required")))
								{
									try
									{
										parameter.Required = Boolean.Parse(ele.GetAttribute("required"));
									} 
									catch (Exception ex) {
										_Log.Info("Unable to parse task plugin required attribute", ex);										
									}
								}


								if (!String.IsNullOrEmpty(ele.GetAttribute("projectType"))) {
									try {
										parameter.ProjectType = ele.GetAttribute("projectType");
									} catch (Exception ex) {
										_Log.Info("Unable to parse task plugin projectType attribute", ex);										
									}
								} else {
									parameter.ProjectType = string.Empty;
								}						
								
								if (!String.IsNullOrEmpty(ele.GetAttribute("scope"))) {
									try {
										parameter.Scope = ele.GetAttribute("scope");
									} catch (Exception ex) {
										_Log.Info("Unable to parse task plugin scope attribute", ex);										
									}
								} else {
									parameter.Scope = string.Empty;
								}
								
								// The dependency on another parameter is recorded only when all
								// four of parent, action, condition and value are non-empty; if
								// any one is absent, none of the four fields is set. For example,
								// parent="A" action="show" condition="equals" with no value sets
								// no dependency.
								if (!String.IsNullOrEmpty(ele.GetAttribute("parent")) && 
								    !String.IsNullOrEmpty(ele.GetAttribute("action")) && 
								    !String.IsNullOrEmpty(ele.GetAttribute("condition")) && 
								    !String.IsNullOrEmpty(ele.GetAttribute("value"))) {
									parameter.Parent = ele.GetAttribute("parent");
									parameter.ChildAction= ele.GetAttribute("action");
									parameter.ParentCondition = ele.GetAttribute("condition");
									parameter.ParentValue = ele.GetAttribute("value");
								}
								
								if (!String.IsNullOrEmpty(ele.GetAttribute("autocomplete")))
								{
									parameter.Autocomplete = ele.GetAttribute("autocomplete");
									var isNotSelectQuery = !parameter.Autocomplete.Trim().ToLower().StartsWith("select") ||
									                       parameter.Autocomplete.ToLower().Contains("selvatia");
									if ((!parameter.Autocomplete.StartsWith("{") || !parameter.Autocomplete.EndsWith("}")) & isNotSelectQuery)
									{
										parameter.Autocomplete = String.Empty;
									}
								}

								// This block decides the final Autocomplete value. The attribute
								// is kept only if it is wrapped in braces, or if it starts with
								// "select" and does not contain "selvatia". Otherwise it is
								// cleared. The select test trims and ignores case, but the brace
								// test does neither, so " {x}" with a leading space is cleared.
								// For example, "{x}" and "SELECT Name FROM T" are kept, while
								// "abc" becomes empty.
								if (!String.IsNullOrEmpty(ele.GetAttribute("autocomplete")))
								{
									parameter.Autocomplete = ele.GetAttribute("autocomplete");
									var isNotAutoCompleteCode = !parameter.Autocomplete.StartsWith("{") ||
									                            !parameter.Autocomplete.EndsWith("}");
									var isNotAutoCompleteSql = !(parameter.Autocomplete.Trim().ToLower().StartsWith("select")) ||
									                           parameter.Autocomplete.ToLower().Contains("selvatia");

									if (isNotAutoCompleteCode & isNotAutoCompleteSql)
									{
										parameter.Autocomplete = String.Empty;
									}
								}
								else
								{
									// An absent autocomplete attribute gives an empty string, so
									// Autocomplete is never null after parsing.
									parameter.Autocomplete = string.Empty;
								}

								// if the TaskPlugin information contains any values for this specific parameter, then we need to include them in the list
								if (parameter.Type.Trim().ToLower() == "combobox" || parameter.Type.Trim().ToLower() == "multiselect")
								{
									// The type test trims and ignores case, so " MultiSelect "
									// qualifies. Each child whose name is item in any case and
									// which has a name attribute adds that value in document
									// order; text, comments and unnamed items are skipped. For
									// example, <item name="A"/><Item name="B"/><item/> adds "A"
									// and "B".
									foreach (System.Xml.XmlNode n in node.ChildNodes)
									{
										if (n.Name.Trim().ToLower() == "item" && n.Attributes["name"] != null)
										{
											parameter.Options.Add(n.Attributes["name"].Value);
										}
									}
								}
								// The element is added even when some of its attributes could not
								// be parsed; those failures are only logged.
								_parsedPluginParameters.Add(parameter);
							}
						}
					}	
				}
				return _parsedPluginParameters;
			}
		}
		
		/// <summary>
		/// Drops the cached plugin parameters so the next read of ParsedPluginParameters parses
		/// Configuration again; lists returned earlier keep their contents. The platform-parameter
		/// cache is not touched here.
		/// </summary>
		public void ClearPluginParameters()
		{		
			_parsedPluginParameters = null;
		}
	}
	
	/// <summary>
	/// One row of dbo.UserSetting: a required Name with an optional Value, tied to a RevitUser
	/// through UserId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.UserSetting")]
	public class UserSetting : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private int _RevitUserId;
		
		private string _Name;
		
		private string _Value;
		
		private EntityRef<RevitUser> _RevitUser;
		
    	public UserSetting()
		{
			this._RevitUser = default(EntityRef<RevitUser>);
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
		
		/// <summary>
		/// The property is named UserId while its storage is _RevitUserId; the association's
		/// ThisKey refers to the property name, so renaming it requires updating that attribute
		/// too.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RevitUserId", DbType="Int NOT NULL")]
		public int UserId
		{
			get
			{
				return this._RevitUserId;
			}
			set
			{
				if ((this._RevitUserId != value))
				{
					// Same rule as TaskPlugin.ProcessorId: once RevitUser is loaded or assigned,
					// the key can only change through the RevitUser property.
					if (this._RevitUser.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RevitUserId = value;
					this.SendPropertyChanged("UserId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="nvarchar(MAX)")]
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
		
		/// <summary>
		/// Follows the same sequence as TaskPlugin.TaskProcessor: leave the old user's
		/// UserSettings, join the new one's, then copy its Id, or reset the key to 0 when null is
		/// assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="RevitUser_UserSetting", Storage="_RevitUser", ThisKey="UserId", OtherKey="Id", IsForeignKey=true)]
		public RevitUser RevitUser
		{
			get
			{
				return this._RevitUser.Entity;
			}
			set
			{
				RevitUser previousValue = this._RevitUser.Entity;
				if (((previousValue != value) 
							|| (this._RevitUser.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RevitUser.Entity = null;
						previousValue.UserSettings.Remove(this);
					}
					this._RevitUser.Entity = value;
					if ((value != null))
					{
						value.UserSettings.Add(this);
						// Written to the field directly, because the UserId setter would throw now
						// that the reference is assigned.
						this._RevitUserId = value.Id;
					}
					else
					{
						this._RevitUserId = default(int);
					}
					this.SendPropertyChanged("RevitUser");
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

	
	/// <summary>
	/// One row of dbo.RevitUserSession; it has no associations, so there is no EntityRef and the
	/// constructor has nothing to set up.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RevitUserSession")]
	public class RevitUserSession : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _CADBuild;
		
		private string _User;
		
		private string _Machine;
		
		private System.DateTime _SessionStartDate;
		
		private System.DateTime _SessionEndDate;
		
		private bool _IsBIM360Session;
		
    	public RevitUserSession()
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CADBuild", DbType="NVarChar(50)")]
		public string CADBuild
		{
			get
			{
				return this._CADBuild;
			}
			set
			{
				if ((this._CADBuild != value))
				{
					this.SendPropertyChanging();
					this._CADBuild = value;
					this.SendPropertyChanged("CADBuild");
				}
			}
		}
		
		/// <summary>
		/// The brackets quote the column name because USER is a reserved word in SQL Server; the
		/// property itself is still called User.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[User]", Storage="_User", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string User
		{
			get
			{
				return this._User;
			}
			set
			{
				if ((this._User != value))
				{
					this.SendPropertyChanging();
					this._User = value;
					this.SendPropertyChanged("User");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Machine", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Machine
		{
			get
			{
				return this._Machine;
			}
			set
			{
				if ((this._Machine != value))
				{
					this.SendPropertyChanging();
					this._Machine = value;
					this.SendPropertyChanged("Machine");
				}
			}
		}
		
		/// <summary>
		/// Both session dates are non-nullable; default(DateTime) falls below the earliest value
		/// the SQL Server datetime type accepts, so both must be given real values before the row
		/// is submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SessionStartDate", DbType="DateTime NOT NULL")]
		public System.DateTime SessionStartDate
		{
			get
			{
				return this._SessionStartDate;
			}
			set
			{
				if ((this._SessionStartDate != value))
				{
					this.SendPropertyChanging();
					this._SessionStartDate = value;
					this.SendPropertyChanged("SessionStartDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SessionEndDate", DbType="DateTime NOT NULL")]
		public System.DateTime SessionEndDate
		{
			get
			{
				return this._SessionEndDate;
			}
			set
			{
				if ((this._SessionEndDate != value))
				{
					this.SendPropertyChanging();
					this._SessionEndDate = value;
					this.SendPropertyChanged("SessionEndDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsBIM360Session", DbType="Bit NOT NULL")]
		public bool IsBIM360Session
		{
			get
			{
				return this._IsBIM360Session;
			}
			set
			{
				if ((this._IsBIM360Session != value))
				{
					this.SendPropertyChanging();
					this._IsBIM360Session = value;
					this.SendPropertyChanged("IsBIM360Session");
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
	
	/// <summary>
	/// One row of dbo.TaskError, with no associations.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TaskError")]
	public class TaskError : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private string _Category;
		
		private string _Description;
		
    	public TaskError()
    	{
    	}
		
		/// <summary>
		/// Unlike the other tables, this key is not generated by the database, so each new
		/// TaskError needs a unique Id assigned before it is inserted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVARCHAR(MAX)")]
		public string Category
		{
			get
			{
				return this._Category;
			}
			set
			{
				if ((this._Category != value))
				{
					this.SendPropertyChanging();
					this._Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVARCHAR(MAX)")]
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
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The same notification pattern as the other entities, with the shared empty-name
		/// arguments passed before each change.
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
#pragma warning restore 1591
