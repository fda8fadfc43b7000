/*
 * Maps a dbo.SkyscraperProjectOAuthToken row that pairs a project Id with an OauthToken. The token
 * link is held both as the OauthTokenId key and as the _OauthToken reference, and the OauthToken
 * setter writes both. SkyscraperProjectId is a plain integer column with no reference object
 * behind it.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AdministratorConsole.Core.Models.DB
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SkyscraperProjectOAuthToken")]
	public partial class SkyscraperProjectOAuthToken : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _SkyscraperProjectId;

		private int _OauthTokenId;

		/// <summary>
		/// Stays a default EntityRef until a token is loaded or assigned; after that, OauthTokenId
		/// can no longer be changed directly.
		/// </summary>
		private EntityRef<OauthToken> _OauthToken;

		public SkyscraperProjectOAuthToken()
		{
			this._OauthToken = default(EntityRef<OauthToken>);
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
		/// A plain column with no reference guard, so any int can be written and nothing in this
		/// class checks it against a project.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SkyscraperProjectId", DbType="Int NOT NULL")]
		public int SkyscraperProjectId
		{
			get
			{
				return this._SkyscraperProjectId;
			}
			set
			{
				if ((this._SkyscraperProjectId != value))
				{
					this.SendPropertyChanging();
					this._SkyscraperProjectId = value;
					this.SendPropertyChanged("SkyscraperProjectId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OauthTokenId", DbType="Int NOT NULL")]
		public int OauthTokenId
		{
			get
			{
				return this._OauthTokenId;
			}
			set
			{
				if ((this._OauthTokenId != value))
				{
					// Throws when the token reference is already loaded or assigned and the key
					// would change, which keeps key and reference consistent; change OauthToken
					// instead.
					if (this._OauthToken.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OauthTokenId = value;
					this.SendPropertyChanged("OauthTokenId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="OauthToken_SkyscraperProjectOAuthToken", Storage="_OauthToken", ThisKey="OauthTokenId", OtherKey="Id", IsForeignKey=true)]
		public OauthToken OauthToken
		{
			get
			{
				return this._OauthToken.Entity;
			}
			set
			{
				OauthToken previousValue = this._OauthToken.Entity;
				if (((previousValue != value) 
							|| (this._OauthToken.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					this._OauthToken.Entity = value;
					if ((value != null))
					{
						// Copies the token's current Id into the field, bypassing the guard. For
						// example, a token with Id 12 sets OauthTokenId to 12, while assigning
						// null resets the key to 0.
						this._OauthTokenId = value.Id;
					}
					else
					{
						this._OauthTokenId = default(int);
					}
					this.SendPropertyChanged("OauthToken");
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
}
