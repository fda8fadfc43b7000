/*
 * Maps rows of the dbo.ProjectMetric table for LINQ to SQL and raises change events so the
 * context's change tracker can see edits. Each mapped setter fires PropertyChanging, stores the
 * new value, then fires PropertyChanged, but only when the value really differs. The Project
 * reference and the raw ProjectId key share state: assigning Project rewrites ProjectId and keeps
 * the project's ProjectMetrics collection in step, while ProjectId can no longer be set directly
 * once a Project is loaded or assigned. CurrentMetric and PreviousMetric are unmapped values
 * filled in by callers and compared by IsIncrease.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ProjectMetric")]
	public class ProjectMetric : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// event, so the event says that something is about to change but not which property.
		/// </summary>
		private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ProjectId;

		private string _Metric;

		private string _ModelPath;

		private int _Position;

		/// <summary>
		/// Holds the related Project, loaded on demand or assigned in code; the default value has
		/// HasLoadedOrAssignedValue false, which the ProjectId and Project setters both test.
		/// </summary>
		private EntityRef<Project> _Project;

		public ProjectMetric()
		{
			this._Project = default(EntityRef<Project>);
		}

		/// <summary>
		/// The database generates the value on insert, and AutoSync.OnInsert makes LINQ to SQL read
		/// it back into _Id after SubmitChanges inserts the row.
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
				// Writing the value it already holds raises no events, so the tracker does not
				// treat the entity as modified.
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
					// Once the Project reference is loaded or assigned, changing the raw key would
					// leave it pointing at a different row than Project, so this throws; change
					// the association through the Project property instead.
					if (this._Project.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ProjectId = value;
					this.SendPropertyChanged("ProjectId");
				}
			}
		}

		/// <summary>
		/// CanBeNull=false matches the NOT NULL column, and the database caps the text at 250
		/// characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Metric", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string Metric
		{
			get
			{
				return this._Metric;
			}
			set
			{
				if ((this._Metric != value))
				{
					this.SendPropertyChanging();
					this._Metric = value;
					this.SendPropertyChanged("Metric");
				}
			}
		}

		/// <summary>
		/// Non-null text of up to 1025 characters, checked by the database rather than here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ModelPath", DbType="NVarChar(1025) NOT NULL", CanBeNull=false)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Position", DbType="Int NOT NULL")]
		public int Position
		{
			get
			{
				return this._Position;
			}
			set
			{
				if ((this._Position != value))
				{
					this.SendPropertyChanging();
					this._Position = value;
					this.SendPropertyChanged("Position");
				}
			}
		}

		/// <summary>
		/// Joins this row's ProjectId to Project.Id; DeleteOnNull means setting Project to null
		/// marks this metric for deletion at the next SubmitChanges, and the database cascades
		/// deletes from the parent project.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Project_ProjectMetric", Storage="_Project", ThisKey="ProjectId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Project Project
		{
			get
			{
				return this._Project.Entity;
			}
			set
			{
				Project previousValue = this._Project.Entity;
				// The second test lets the first assignment run even when the value matches, for
				// example null on a new object, so the reference becomes marked as assigned.
				if (((previousValue != value) 
							|| (this._Project.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The old project's ProjectMetrics loses this metric before the new
						// reference is stored, so the metric is never listed under two projects.
						this._Project.Entity = null;
						previousValue.ProjectMetrics.Remove(this);
					}
					this._Project.Entity = value;
					if ((value != null))
					{
						value.ProjectMetrics.Add(this);
						// The key is written to the field directly because the ProjectId setter
						// would throw now that the reference is assigned; a project with Id 7
						// leaves ProjectId at 7.
						this._ProjectId = value.Id;
					}
					else
					{
						// A null project resets ProjectId to 0, and with DeleteOnNull the row is
						// deleted on submit instead of being saved with that key.
						this._ProjectId = default(int);
					}
					this.SendPropertyChanged("Project");
				}
			}
		}

		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			// Handlers are optional, so with no subscriber nothing is raised.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// No ColumnAttribute, so LINQ to SQL neither loads nor saves these; they stay null until a
		/// caller sets them.
		/// </summary>
		public double? CurrentMetric { get; set; }
		public double? PreviousMetric { get; set; }
		/// <summary>
		/// A lifted comparison is already false when either side is null, and the HasValue checks
		/// state that rule outright; current 5 and previous 3 gives true, 5 against null gives
		/// false, and equal values give false.
		/// </summary>
		public bool IsIncrease => CurrentMetric > PreviousMetric && CurrentMetric.HasValue && PreviousMetric.HasValue;
	}
}
