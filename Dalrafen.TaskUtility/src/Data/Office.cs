/*
 * Maps the dbo.Office table for LINQ to SQL as an office row with a database-generated Id and a
 * required Name. It also holds three child collections, linked to it through each child's
 * OfficeId. Each collection is an EntitySet that gets attach and detach callbacks at construction.
 * Adding a child to a collection points that child's Office reference at this office, and removing
 * it clears the reference, so both sides stay in step. Setters raise PropertyChanging before a
 * real change and PropertyChanged after it, which is what change tracking listens to.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;


namespace Dalrafen.TaskUtility.Data
{
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.Office")]
    public class Office : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        private int _Id;
        
        private string _Name;
        
        private EntitySet<TaskProcessor> _TaskProcessors;
        
        private EntitySet<PreferredTaskProcessorOffice> _PreferredTaskProcessorOffices;

        private EntitySet<Project> _Projects;

        public Office()
        {
            // The callbacks are bound here, once per instance, before any child can be added. The
            // collection fields are never reassigned after this, which is why the property setters
            // use Assign instead of replacing them.
            this._TaskProcessors = new EntitySet<TaskProcessor>(new Action<TaskProcessor>(this.attach_TaskProcessors), new Action<TaskProcessor>(this.detach_TaskProcessors));
            this._PreferredTaskProcessorOffices = new EntitySet<PreferredTaskProcessorOffice>(new Action<PreferredTaskProcessorOffice>(this.attach_PreferredTaskProcessorOffices), new Action<PreferredTaskProcessorOffice>(this.detach_PreferredTaskProcessorOffices));
            this._Projects = new EntitySet<Project>(new Action<Project>(this.attach_Projects), new Action<Project>(this.detach_Projects));
        }
        
        /// <summary>
        /// The IDENTITY value comes from the database, and AutoSync.OnInsert reads it back into _Id
        /// after the insert. Until then a new Office holds the default 0.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Events fire only for a differing value, so assigning the current Id again raises
                // nothing.
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String != compares contents, so assigning an equal string held in a different
                // instance raises no events.
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }
        
        /// <summary>
        /// A TaskProcessor row belongs to this office when its OfficeId equals this Id.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Office_TaskProcessor", Storage = "_TaskProcessors", ThisKey = "Id", OtherKey = "OfficeId")]
        public EntitySet<TaskProcessor> TaskProcessors
        {
            get
            {
                return this._TaskProcessors;
            }
            set
            {
                // Assign loads the given items into the existing set rather than swapping in a new
                // instance, so the attach and detach callbacks stay wired.
                this._TaskProcessors.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Office_PreferredTaskProcessorOffice", Storage = "_PreferredTaskProcessorOffices", ThisKey = "Id", OtherKey = "OfficeId")]
        public EntitySet<PreferredTaskProcessorOffice> PreferredTaskProcessorOffices
        {
            get
            {
                return this._PreferredTaskProcessorOffices;
            }
            set
            {
                this._PreferredTaskProcessorOffices.Assign(value);
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Office_Project", Storage = "_Projects", ThisKey = "Id", OtherKey = "OfficeId")]
        public EntitySet<Project> Projects
        {
            get
            {
                return this._Projects;
            }
            set
            {
                this._Projects.Assign(value);
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every call reuses one shared args object with an empty property name. It fires before
        /// the field is written, so listeners can still read the old value.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        private void attach_TaskProcessors(TaskProcessor entity)
        {
            // Changing is raised on the office because its collection membership is changing, and
            // then the child's back reference is pointed here.
            this.SendPropertyChanging();
            entity.Office = this;
        }
        
        private void detach_TaskProcessors(TaskProcessor entity)
        {
            this.SendPropertyChanging();
            // Removing the child from the collection clears its Office reference, which keeps the
            // two sides consistent.
            entity.Office = null;
        }
        
        private void attach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
        {
            this.SendPropertyChanging();
            entity.Office = this;
        }
        
        private void detach_PreferredTaskProcessorOffices(PreferredTaskProcessorOffice entity)
        {
            this.SendPropertyChanging();
            entity.Office = null;
        }

        private void attach_Projects(Project entity)
        {
            this.SendPropertyChanging();
            // The Project.Office setter then moves the project out of any earlier office's
            // Projects and copies this Id into its OfficeId.
            entity.Office = this;
        }

        private void detach_Projects(Project entity)
        {
            this.SendPropertyChanging();
            entity.Office = null;
        }

        /// <summary>
        /// This static is created once for the type and shared by every Office instance.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
    }
}
