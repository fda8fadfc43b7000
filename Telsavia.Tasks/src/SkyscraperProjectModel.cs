/*
 * LINQ to SQL entity for a row of dbo.SkyscraperProjectModel, holding a model's ids, name, size,
 * version, dates, guids, folder and path, type, publish details and an OAuth token id, and
 * belonging to one SkyscraperProject. Setters raise PropertyChanging and PropertyChanged only when
 * the value differs, so the DataContext sees each edit. GetModelBuilder turns the stored fields
 * into an IBIM360ModelBuilder, and the SkyscraperProject setter keeps this model in its parent's
 * SkyscraperProjectModels collection with the foreign key in step.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Dalrafen.SkyScraperApiProxy;

namespace Telsavia.Tasks
{
	[Table(Name = "dbo.SkyscraperProjectModel")]
	public class SkyscraperProjectModel : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every PropertyChanging call, so the event carries an empty property name
		/// instead of the one being changed.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		private int _Id;
		private int _SkyscraperProjectId;
		private string _ModelId;
		private string _Name;
		private long _Size;
		private int _Version;
		private DateTime _Created;
		private DateTime? _LastUpdated;
		private string _Guid;
		private string _ProjectGuid;
		private string _FullPath;
		private string _ModelType;
		private string _FolderId;
		private DateTime? _LastPublished;
		private int? _LastPublishedVersion;
		private int? _OauthTokenId;
		private EntityRef<SkyscraperProject> _SkyscraperProject;

		/// <summary>
		/// This currently calls BIM360ModelBuilder.GetBuilder(), but if we are using
		/// SkyscraperProjectModel to map or track properties, having this method to convert
		/// it to an actual builder may be useful.
		/// </summary>
		/// <returns></returns>
		public IBIM360ModelBuilder GetModelBuilder()
		{
			// The project id goes in as text and ModelId fills two arguments; the builder then
			// gets folder, MIME type, guids, size and version dates copied from this row.
			IBIM360ModelBuilder builder = BIM360ModelBuilder.GetBuilder(SkyscraperProjectId.ToString(),
				ModelId, ModelId, Name, "");
			builder.SetFolderDetails(FolderId, FullPath);
			builder.SetMimeType(ModelType);
			builder.SetGuids(Guid, ProjectGuid);
			// Size and Version are passed as strings; below, a null LastUpdated becomes
			// DateTimeUtils.MinDateTime() before reaching SetVersionDates.
			builder.SetSize(Size.ToString());

			// Versions are stored as Int32.
			builder.SetVersionDates(Version.ToString(), Created, (LastUpdated.HasValue) ? LastUpdated.Value : DateTimeUtils.MinDateTime());
			// LastPublished, LastPublishedVersion, OauthTokenId and the SkyscraperProject
			// reference are not passed to the builder.
			return builder;
		}

		public SkyscraperProjectModel()
		{
			// The reference starts neither loaded nor assigned, which lets SkyscraperProjectId be
			// set freely and makes the first SkyscraperProject assignment run even with null.
			_SkyscraperProject = default(EntityRef<SkyscraperProject>);
		}

		/// <summary>
		/// Generated by the database on insert; AutoSync.OnInsert copies the new value back into
		/// this object.
		/// </summary>
		[Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					SendPropertyChanging();
					_Id = value;
					SendPropertyChanged("Id");
				}
			}
		}

		[Column(Storage = "_SkyscraperProjectId", DbType = "Int NOT NULL")]
		public int SkyscraperProjectId
		{
			get { return _SkyscraperProjectId; }
			set
			{
				if (_SkyscraperProjectId != value)
				{
					// After the parent is loaded or assigned, the key may change only by assigning
					// SkyscraperProject, which keeps key and entity consistent.
					if (_SkyscraperProject.HasLoadedOrAssignedValue)
						throw new ForeignKeyReferenceAlreadyHasValueException();
					SendPropertyChanging();
					_SkyscraperProjectId = value;
					SendPropertyChanged("SkyscraperProjectId");
				}
			}
		}

		/// <summary>
		/// CanBeNull = false marks ModelId and Name as required; the other string columns here are
		/// left nullable.
		/// </summary>
		[Column(Storage = "_ModelId", DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
		public string ModelId
		{
			get { return _ModelId; }
			set
			{
				if (_ModelId != value)
				{
					SendPropertyChanging();
					_ModelId = value;
					SendPropertyChanged("ModelId");
				}
			}
		}

		[Column(Storage = "_Name", DbType = "NVarChar(MAX) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name != value)
				{
					SendPropertyChanging();
					_Name = value;
					SendPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Size is a BigInt mapped to long, while Version stays an Int.
		/// </summary>
		[Column(Storage = "_Size", DbType = "BigInt NOT NULL")]
		public long Size
		{
			get { return _Size; }
			set
			{
				if (_Size != value)
				{
					SendPropertyChanging();
					_Size = value;
					SendPropertyChanged("Size");
				}
			}
		}

		[Column(Storage = "_Version", DbType = "Int NOT NULL")]
		public int Version
		{
			get { return _Version; }
			set
			{
				if (_Version != value)
				{
					SendPropertyChanging();
					_Version = value;
					SendPropertyChanged("Version");
				}
			}
		}

		[Column(Storage = "_Created", DbType = "DateTime NOT NULL")]
		public DateTime Created
		{
			get { return _Created; }
			set
			{
				if (_Created != value)
				{
					SendPropertyChanging();
					_Created = value;
					SendPropertyChanged("Created");
				}
			}
		}

		/// <summary>
		/// Nullable columns map to nullable types; a null here is what GetModelBuilder replaces
		/// with DateTimeUtils.MinDateTime().
		/// </summary>
		[Column(Storage = "_LastUpdated", DbType = "DateTime")]
		public DateTime? LastUpdated
		{
			get { return _LastUpdated; }
			set
			{
				if (_LastUpdated != value)
				{
					SendPropertyChanging();
					_LastUpdated = value;
					SendPropertyChanged("LastUpdated");
				}
			}
		}

		[Column(Storage = "_Guid", DbType = "NVarChar(100)")]
		public string Guid
		{
			get { return _Guid; }
			set
			{
				if (_Guid != value)
				{
					SendPropertyChanging();
					_Guid = value;
					SendPropertyChanged("Guid");
				}
			}
		}

		[Column(Storage = "_ProjectGuid", DbType = "NVarChar(100)")]
		public string ProjectGuid
		{
			get { return _ProjectGuid; }
			set
			{
				if (_ProjectGuid != value)
				{
					SendPropertyChanging();
					_ProjectGuid = value;
					SendPropertyChanged("ProjectGuid");
				}
			}
		}

		[Column(Storage = "_FullPath", DbType = "NVarChar(MAX)")]
		public string FullPath
		{
			get { return _FullPath; }
			set
			{
				if (_FullPath != value)
				{
					SendPropertyChanging();
					_FullPath = value;
					SendPropertyChanged("FullPath");
				}
			}
		}

		[Column(Storage = "_ModelType", DbType = "NVarChar(100)")]
		public string ModelType
		{
			get { return _ModelType; }
			set
			{
				if (_ModelType != value)
				{
					SendPropertyChanging();
					_ModelType = value;
					SendPropertyChanged("ModelType");
				}
			}
		}

		[Column(Storage = "_FolderId", DbType = "NVarChar(250)")]
		public string FolderId
		{
			get { return _FolderId; }
			set
			{
				if (_FolderId != value)
				{
					SendPropertyChanging();
					_FolderId = value;
					SendPropertyChanged("FolderId");
				}
			}
		}

		[Column(Storage = "_LastPublished", DbType = "DateTime")]
		public DateTime? LastPublished
		{
			get { return _LastPublished; }
			set
			{
				if (_LastPublished != value)
				{
					SendPropertyChanging();
					_LastPublished = value;
					SendPropertyChanged("LastPublished");
				}
			}
		}

		[Column(Storage = "_LastPublishedVersion", DbType = "Int")]
		public int? LastPublishedVersion
		{
			get { return _LastPublishedVersion; }
			set
			{
				if (_LastPublishedVersion != value)
				{
					SendPropertyChanging();
					_LastPublishedVersion = value;
					SendPropertyChanged("LastPublishedVersion");
				}
			}
		}

		[Column(Storage = "_OauthTokenId", DbType = "Int")]
		public int? OauthTokenId
		{
			get { return _OauthTokenId; }
			set
			{
				if (_OauthTokenId != value)
				{
					SendPropertyChanging();
					_OauthTokenId = value;
					SendPropertyChanged("OauthTokenId");
				}
			}
		}

		/// <summary>
		/// DeleteOnNull makes the DataContext delete this row when its SkyscraperProject is set to
		/// null and changes are submitted, and DeleteRule records a cascading delete on the foreign
		/// key.
		/// </summary>
		[Association(Name = "SkyscraperProject_SkyscraperProjectModel", Storage = "_SkyscraperProject", ThisKey = "SkyscraperProjectId", OtherKey = "Id", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
		public SkyscraperProject SkyscraperProject
		{
			get { return _SkyscraperProject.Entity; }
			set
			{
				SkyscraperProject previousValue = _SkyscraperProject.Entity;
				// Also runs when the reference was never loaded or assigned, so the first
				// assignment takes effect even if it is null.
				if (previousValue != value || !_SkyscraperProject.HasLoadedOrAssignedValue)
				{
					SendPropertyChanging();
					if (previousValue != null)
					{
						// The old reference is cleared before the removal so that, if removing
						// from the old parent's collection calls back into this setter, it sees
						// null on both sides and returns.
						_SkyscraperProject.Entity = null;
						previousValue.SkyscraperProjectModels.Remove(this);
					}
					_SkyscraperProject.Entity = value;
					if (value != null)
					{
						value.SkyscraperProjectModels.Add(this);
						// The key field is written directly, bypassing the check in
						// SkyscraperProjectId; assigning null resets it to 0.
						_SkyscraperProjectId = value.Id;
					}
					else
					{
						_SkyscraperProjectId = default(int);
					}
					SendPropertyChanged("SkyscraperProject");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Events are raised only when a handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if (PropertyChanging != null)
				PropertyChanging(this, emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
