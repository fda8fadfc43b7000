/*
 * Maps one row of the dbo.FirmMetricGuidanceSummary table to an object for LINQ to SQL. Each row
 * links one Project and one FirmMetricGuidance, and carries a model path, a status text and a
 * numeric value. Every column setter does nothing when the value is unchanged. Otherwise it runs
 * the partial Changing hook, raises PropertyChanging, stores the value, raises PropertyChanged,
 * and runs the Changed hook, so a change tracker sees each edit before and after it happens. The
 * two association setters keep the foreign-key fields, the related objects and those objects'
 * FirmMetricGuidanceSummaries collections in step. Once a related object is loaded or assigned,
 * its key field can only change through the association property.
 */
#pragma warning disable 1591

namespace AdministratorConsole.Core.Models.DB
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.FirmMetricGuidanceSummary")]
	public partial class FirmMetricGuidanceSummary : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// event, so no arguments object is allocated per change; listeners are not told which
		/// property is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _Id;
		
		private int _ProjectId;
		
		private int _FirmMetricGuidanceId;
		
		private System.Nullable<System.DateTime> _Created;
		
		private string _ModelPath;
		
		private string _Status;
		
		private double _Value;

        private System.Nullable<double> _ModelSize;
		
		/// <summary>
		/// Each EntityRef holds the related row. Its HasLoadedOrAssignedValue flag turns true once
		/// the row is fetched or set, and from then on the matching key setter below refuses
		/// changes.
		/// </summary>
		private EntityRef<Project> _Project;
		
		private EntityRef<FirmMetricGuidance> _FirmMetricGuidance;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// These hooks can be given bodies in another part of the class. A partial method with no body
    /// anywhere is dropped together with its calls, so unimplemented hooks cost nothing.
    /// </summary>
    partial void OnCreated();
    partial void OnIdChanging(int value);
    partial void OnIdChanged();
    partial void OnProjectIdChanging(int value);
    partial void OnProjectIdChanged();
    partial void OnFirmMetricGuidanceIdChanging(int value);
    partial void OnFirmMetricGuidanceIdChanged();
    partial void OnCreatedChanging(System.Nullable<System.DateTime> value);
    partial void OnCreatedChanged();
    partial void OnModelPathChanging(string value);
    partial void OnModelPathChanged();
    partial void OnStatusChanging(string value);
    partial void OnStatusChanged();
    partial void OnValueChanging(double value);
    partial void OnValueChanged();
    partial void OnModelSizeChanging(System.Nullable<double> value);
    partial void OnModelSizeChanged();
    #endregion

		public FirmMetricGuidanceSummary()
		{

            // The default EntityRef holds no entity and has not been loaded or assigned, so the
            // key setters stay usable until Project or FirmMetricGuidance is touched.
            this._Project = default(EntityRef<Project>);
            this._FirmMetricGuidance = default(EntityRef<FirmMetricGuidance>);
			// Runs last, so a hook body sees both references already initialised.
			OnCreated();
		}
		
		/// <summary>
		/// The database assigns this identity key on insert and AutoSync.OnInsert copies it back
		/// into _Id, so a new object reads 0 here until it is submitted.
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
                    // The hook runs before the change notice and the store, so it sees the old _Id
                    // alongside the incoming value.
                    this.OnIdChanging(value);
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                    this.OnIdChanged();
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
					// When a Project object is already attached, changing only the key would leave
					// it pointing at a different project; the exception forces the change to go
					// through the Project property.
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
                    this.OnProjectIdChanging(value);
                    this.SendPropertyChanging();
                    this._ProjectId = value;
                    this.SendPropertyChanged("ProjectId");
                    this.OnProjectIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirmMetricGuidanceId", DbType="Int NOT NULL")]
		public int FirmMetricGuidanceId
		{
			get
			{
                return this._FirmMetricGuidanceId;
			}
			set
			{
                if ((this._FirmMetricGuidanceId != value))
                {
					if (this._FirmMetricGuidance.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
                    this.OnFirmMetricGuidanceIdChanging(value);
                    this.SendPropertyChanging();
                    this._FirmMetricGuidanceId = value;
                    this.SendPropertyChanged("FirmMetricGuidanceId");
                    this.OnFirmMetricGuidanceIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime")]
		public System.Nullable<System.DateTime> Created
		{
			get
			{
                return this._Created;
			}
			set
			{
                // The lifted != on nullable dates treats two nulls as equal, so setting null over
                // null raises no events.
                if ((this._Created != value))
                {
                    this.OnCreatedChanging(value);
                    this.SendPropertyChanging();
                    this._Created = value;
                    this.SendPropertyChanged("Created");
                    this.OnCreatedChanged();
				}
			}
		}
		
		/// <summary>
		/// NOT NULL in the column and CanBeNull=false together mean a null ModelPath is rejected
		/// when saving, although this setter itself accepts it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelPath", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string ModelPath
		{
			get
			{
                return this._ModelPath;
			}
			set
			{
                // String != compares contents, so assigning an equal but separate string raises no
                // events.
                if ((this._ModelPath != value))
                {
                    this.OnModelPathChanging(value);
                    this.SendPropertyChanging();
                    this._ModelPath = value;
                    this.SendPropertyChanged("ModelPath");
                    this.OnModelPathChanged();
				}
			}
		}
		
		/// <summary>
		/// Status is limited to 250 characters by its column type and must not be null when saved.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Status
		{
			get
			{
                return this._Status;
			}
			set
			{
                if ((this._Status != value))
                {
                    this.OnStatusChanging(value);
                    this.SendPropertyChanging();
                    this._Status = value;
                    this.SendPropertyChanged("Status");
                    this.OnStatusChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="Float NOT NULL")]
		public double Value
		{
			get
			{
                return this._Value;
			}
			set
			{
                // For doubles, NaN != NaN is true, so assigning NaN while NaN is already stored
                // still raises both events.
                if ((this._Value != value))
                {
                    this.OnValueChanging(value);
                    this.SendPropertyChanging();
                    this._Value = value;
                    this.SendPropertyChanged("Value");
                    this.OnValueChanged();
				}
			}
		}
		
		/// <summary>
		/// ModelSize is the one numeric column that may be NULL in the table.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelSize", DbType="Float")]
		public System.Nullable<double> ModelSize
		{
			get
			{
				return this._ModelSize;
			}
			set
			{
				if ((this._ModelSize != value))
				{
					this.OnModelSizeChanging(value);
					this.SendPropertyChanging();
					this._ModelSize = value;
					this.SendPropertyChanged("ModelSize");
					this.OnModelSizeChanged();
				}
			}
		}
		
		/// <summary>
		/// The association joins this row's ProjectId to Project.Id; the getter returns whatever
		/// the EntityRef holds, loading it if needed.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_FirmMetricGuidanceSummary", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true)]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
                // The second test lets the first assignment run even when both the old and the new
                // value are null, which marks the reference as assigned.
                if (((previousValue != value) 
                            || (this._Project.HasLoadedOrAssignedValue == false)))
                {
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing from the old project's
						// collection, so a call back into this setter during Remove finds no
						// previous value to detach again.
						this._Project.Entity = null;
						previousValue.FirmMetricGuidanceSummaries.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.FirmMetricGuidanceSummaries.Add(this);
						// The key is written to the field directly, because the ProjectId setter
						// would throw now that _Project has an assigned value.
						this._ProjectId = value.Id;
					}
					else
					{
						// Clearing the project sets the key to 0. The column is NOT NULL, so 0 is
						// what a save would write.
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}
		
		/// <summary>
		/// Same pattern as Project: the key and both sides of the FirmMetricGuidance link change
		/// together, and the old guidance's collection loses this row.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="FirmMetricGuidance_FirmMetricGuidanceSummary", Storage="_FirmMetricGuidance", ThisKey="FirmMetricGuidanceId", OtherKey="Id", IsForeignKey=true)]
		public FirmMetricGuidance FirmMetricGuidance
		{
			get
			{
				return this._FirmMetricGuidance.Entity;
			}
			set
			{
				FirmMetricGuidance previousValue = this._FirmMetricGuidance.Entity;
                if (((previousValue != value) 
                            || (this._FirmMetricGuidance.HasLoadedOrAssignedValue == false)))
                {
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._FirmMetricGuidance.Entity = null;
						previousValue.FirmMetricGuidanceSummaries.Remove(this);
					}
					this._FirmMetricGuidance.Entity = value;
					if ((value != null))
					{
						value.FirmMetricGuidanceSummaries.Add(this);
						// Copied from the new guidance's Id as it stands now, so a guidance not
						// yet inserted gives 0 until the database assigns its key.
						this._FirmMetricGuidanceId = value.Id;
					}
					else
					{
						this._FirmMetricGuidanceId = default(int);
					}
					this.SendPropertyChanged("FirmMetricGuidance");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before each field is overwritten, so listeners can still read the old value.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
            if ((this.PropertyChanging != null))
            {
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// A new arguments object carrying the property name is built each time, unlike the shared
		/// one used for PropertyChanging.
		/// </summary>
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
