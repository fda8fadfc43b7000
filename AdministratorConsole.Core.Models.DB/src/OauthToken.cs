/*
 * Maps each row of dbo.OauthToken, holding token strings, an expiry, flags and key material for
 * one OauthIdentifier. Plain setters store a value only when it differs, raising PropertyChanging
 * before and PropertyChanged after so a LINQ to SQL DataContext can track the edit. The link to
 * the identifier is kept twice, as the OauthIdentifierId column and the _OauthIdentifier
 * reference; once the reference is loaded or assigned, the id can only change through the
 * OauthIdentifier property, which keeps the id, the reference and the identifier's OauthTokens
 * collection in step. DisplayName reads that reference and falls back to the id when it is null.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.OauthToken")]
	public partial class OauthToken : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by all instances, so PropertyChanging events carry an empty property name.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _OauthIdentifierId;

		private string _TokenType;

		private string _AuthToken;

		private string _RefreshToken;

		private string _Alias;

		private System.Nullable<System.DateTime> _Expires;

		private string _AuthenticatedBy;

		private bool _IsPrimary;

		private bool _InvalidToken;

		private string _KeyId;

		private string _PrivateKey;

		private string _AutodeskOxygenId;

		private string _SSAEmailAddress;

		private string _SSAFirstName;

		private string _SSALastName;

		private string _AdditionalInformation;

		/// <summary>
		/// Starts unloaded; HasLoadedOrAssignedValue turns true once LINQ to SQL loads the related
		/// row or the OauthIdentifier setter runs, and from then on OauthIdentifierId is locked
		/// against direct writes.
		/// </summary>
		private EntityRef<OauthIdentifier> _OauthIdentifier;

		public OauthToken()
		{
			this._OauthIdentifier = default(EntityRef<OauthIdentifier>);
		}

		/// <summary>
		/// Database-generated identity; AutoSync copies the new key into _Id after the insert is
		/// submitted.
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OauthIdentifierId", DbType="Int NOT NULL")]
		public int OauthIdentifierId
		{
			get
			{
				return this._OauthIdentifierId;
			}
			set
			{
				if ((this._OauthIdentifierId != value))
				{
					// Writing the key directly while the reference holds an entity would leave the
					// two disagreeing, so this throws ForeignKeyReferenceAlreadyHasValueException;
					// set OauthIdentifier instead, or set this id before the reference is touched.
					if (this._OauthIdentifier.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OauthIdentifierId = value;
					this.SendPropertyChanged("OauthIdentifierId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TokenType", DbType="NVarChar(50)")]
		public string TokenType
		{
			get
			{
				return this._TokenType;
			}
			set
			{
				if ((this._TokenType != value))
				{
					this.SendPropertyChanging();
					this._TokenType = value;
					this.SendPropertyChanged("TokenType");
				}
			}
		}

		/// <summary>
		/// AuthToken, RefreshToken, PrivateKey and AdditionalInformation are nvarchar(MAX) columns
		/// with no length limit in the mapping.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AuthToken", DbType="NVarChar(MAX)")]
		public string AuthToken
		{
			get
			{
				return this._AuthToken;
			}
			set
			{
				if ((this._AuthToken != value))
				{
					this.SendPropertyChanging();
					this._AuthToken = value;
					this.SendPropertyChanged("AuthToken");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RefreshToken", DbType="NVarChar(MAX)")]
		public string RefreshToken
		{
			get
			{
				return this._RefreshToken;
			}
			set
			{
				if ((this._RefreshToken != value))
				{
					this.SendPropertyChanging();
					this._RefreshToken = value;
					this.SendPropertyChanged("RefreshToken");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Alias", DbType="NVarChar(MAX)")]
		public string Alias
		{
			get
			{
				return this._Alias;
			}
			set
			{
				if ((this._Alias != value))
				{
					this.SendPropertyChanging();
					this._Alias = value;
					this.SendPropertyChanged("Alias");
				}
			}
		}

		/// <summary>
		/// Nullable; null to a date, or a date to null, counts as a change, and DateTime equality
		/// ignores Kind.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Expires", DbType="DateTime")]
		public System.Nullable<System.DateTime> Expires
		{
			get
			{
				return this._Expires;
			}
			set
			{
				if ((this._Expires != value))
				{
					this.SendPropertyChanging();
					this._Expires = value;
					this.SendPropertyChanged("Expires");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AuthenticatedBy", DbType="NVarChar(250)")]
		public string AuthenticatedBy
		{
			get
			{
				return this._AuthenticatedBy;
			}
			set
			{
				if ((this._AuthenticatedBy != value))
				{
					this.SendPropertyChanging();
					this._AuthenticatedBy = value;
					this.SendPropertyChanged("AuthenticatedBy");
				}
			}
		}

		/// <summary>
		/// Bit NOT NULL: both flags start false on a new object and cannot be stored as null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsPrimary", DbType="Bit NOT NULL")]
		public bool IsPrimary
		{
			get
			{
				return this._IsPrimary;
			}
			set
			{
				if ((this._IsPrimary != value))
				{
					this.SendPropertyChanging();
					this._IsPrimary = value;
					this.SendPropertyChanged("IsPrimary");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvalidToken", DbType="Bit NOT NULL")]
		public bool InvalidToken
		{
			get
			{
				return this._InvalidToken;
			}
			set
			{
				if ((this._InvalidToken != value))
				{
					this.SendPropertyChanging();
					this._InvalidToken = value;
					this.SendPropertyChanged("InvalidToken");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyId", DbType="NVarChar(250)")]
		public string KeyId
		{
			get
			{
				return this._KeyId;
			}
			set
			{
				if ((this._KeyId != value))
				{
					this.SendPropertyChanging();
					this._KeyId = value;
					this.SendPropertyChanged("KeyId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrivateKey", DbType="NVarChar(MAX)")]
		public string PrivateKey
		{
			get
			{
				return this._PrivateKey;
			}
			set
			{
				if ((this._PrivateKey != value))
				{
					this.SendPropertyChanging();
					this._PrivateKey = value;
					this.SendPropertyChanged("PrivateKey");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AutodeskOxygenId", DbType="NVarChar(250)")]
		public string AutodeskOxygenId
		{
			get
			{
				return this._AutodeskOxygenId;
			}
			set
			{
				if ((this._AutodeskOxygenId != value))
				{
					this.SendPropertyChanging();
					this._AutodeskOxygenId = value;
					this.SendPropertyChanged("AutodeskOxygenId");
				}
			}
		}

		/// <summary>
		/// The three SSA columns are each optional and limited to 250 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SSAEmailAddress", DbType="NVarChar(250)")]
		public string SSAEmailAddress
		{
			get
			{
				return this._SSAEmailAddress;
			}
			set
			{
				if ((this._SSAEmailAddress != value))
				{
					this.SendPropertyChanging();
					this._SSAEmailAddress = value;
					this.SendPropertyChanged("SSAEmailAddress");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SSAFirstName", DbType="NVarChar(250)")]
		public string SSAFirstName
		{
			get
			{
				return this._SSAFirstName;
			}
			set
			{
				if ((this._SSAFirstName != value))
				{
					this.SendPropertyChanging();
					this._SSAFirstName = value;
					this.SendPropertyChanged("SSAFirstName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SSALastName", DbType="NVarChar(250)")]
		public string SSALastName
		{
			get
			{
				return this._SSALastName;
			}
			set
			{
				if ((this._SSALastName != value))
				{
					this.SendPropertyChanging();
					this._SSALastName = value;
					this.SendPropertyChanged("SSALastName");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AdditionalInformation", DbType="NVarChar(MAX)")]
		public string AdditionalInformation
		{
			get
			{
				return this._AdditionalInformation;
			}
			set
			{
				if ((this._AdditionalInformation != value))
				{
					this.SendPropertyChanging();
					this._AdditionalInformation = value;
					this.SendPropertyChanged("AdditionalInformation");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OauthIdentifier_OauthToken", Storage="_OauthIdentifier", ThisKey="OauthIdentifierId", OtherKey="Id", IsForeignKey=true)]
		public OauthIdentifier OauthIdentifier
		{
			get
			{
				return this._OauthIdentifier.Entity;
			}
			set
			{
				OauthIdentifier previousValue = this._OauthIdentifier.Entity;
				// Runs on a real change, and also on the first assignment of any value, even null,
				// while the reference has never been loaded or assigned, so that first call marks
				// it assigned.
				if (((previousValue != value) 
							|| (this._OauthIdentifier.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing the reference before removing this token from the old
						// identifier's collection means that if the removal calls back into this
						// setter with null, the check above sees no change and returns.
						this._OauthIdentifier.Entity = null;
						// Removing this token from the previous identifier's OauthTokens
						// collection stops that side from still listing it.
						previousValue.OauthTokens.Remove(this);
					}
					this._OauthIdentifier.Entity = value;
					if ((value != null))
					{
						value.OauthTokens.Add(this);
						// The key is written to the field directly, bypassing the
						// OauthIdentifierId guard and its events; for example, assigning an
						// identifier whose Id is 12 makes OauthIdentifierId read 12.
						this._OauthIdentifierId = value.Id;
					}
					else
					{
						// Detaching sets the key to 0 rather than leaving the old identifier's id
						// behind.
						this._OauthIdentifierId = default(int);
					}
					this.SendPropertyChanged("OauthIdentifier");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			// Checks for subscribers first, as invoking a null event field would throw
			// NullReferenceException.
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
