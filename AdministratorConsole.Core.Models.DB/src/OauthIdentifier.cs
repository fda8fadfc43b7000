/*
 * Maps rows of the dbo.OauthIdentifier table to a LINQ to SQL entity, with a one-to-many link to
 * OauthToken rows joined on Id and OauthIdentifierId. Each mapped setter raises PropertyChanging
 * before a real change and PropertyChanged after it, which lets the data context track edits.
 * Helper members derive display text, authentication status and relative URLs from the column
 * values and the loaded tokens. The URL helpers all start from Route.
 */
namespace AdministratorConsole.Core.Models.DB
{
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.ComponentModel;
    using System.Web;
    using System.Linq;

    [System.Data.Linq.Mapping.TableAttribute(Name = "dbo.OauthIdentifier")]
    public class OauthIdentifier : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// One shared instance with an empty property name is reused for every changing
        /// notification, so listeners cannot tell which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Cache for AuthenticatedBy, where null means not yet computed. Once it is set, later
        /// changes to OauthTokens are not reflected.
        /// </summary>
        private string _authenticatedBy;

        private int _Id;

        private string _ExternalId;

        private string _Name;

        private string _Route;

        private string _HelpLink;

        private string _OauthType;

        private string _DisplayName;

        private EntitySet<OauthToken> _OauthTokens;

        public string VariableName
        {
            get
            {
                // Removes inner spaces, then trims any other whitespace at the ends. For example,
                // a Name of "My Service " becomes "MyService", while a tab inside the name stays.
                return Name.Replace(" ", string.Empty).Trim();
            }
        }

        public string OauthTypeReadable
        {
            get
            {
                // Comparison ignores case, so "threelegged" also gives "Three Legged". Any value
                // outside the three known ones gives "-".
                if (OauthType.Equals("ThreeLegged", StringComparison.OrdinalIgnoreCase))
                {
                    return "Three Legged";
                }
                else if (OauthType.Equals("TwoLegged", StringComparison.OrdinalIgnoreCase))
                {
                    return "Two Legged";
                }
                else if (OauthType.Equals("Token", StringComparison.OrdinalIgnoreCase))
                {
                    return "Token";
                }
                else
                {
                    return "-";
                }
            }
        }

        /// <summary>
        /// Returns false for an empty token set. Otherwise it returns true only when at least one
        /// token's AuthToken is neither null nor empty.
        /// </summary>
        public bool IsAuthenticated()
        {
            bool isAuthenticated = false;

            if (OauthTokens.Count > 0)
            {
                // If any token holds an auth token, consider the identifier authenticated.
                if (OauthTokens.Where(ot => !(string.IsNullOrEmpty(ot.AuthToken))).Count() > 0)
                {
                    isAuthenticated = true;
                }
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Returns who authenticated the token with the latest expiration,
        /// or an empty string when there are no tokens.
        /// </summary>
        public string AuthenticatedBy()
        {
            // The token scan runs only on the first call. An empty set caches an empty string,
            // which is not null, so it is not recomputed either.
            if (_authenticatedBy == null)
            {
                if (OauthTokens.Count > 0)
                {
                    // OrderBy is stable, so when several tokens share the latest Expires value,
                    // the one that comes last in the set wins.
                    _authenticatedBy = OauthTokens.OrderBy(ot => ot.Expires).Last().AuthenticatedBy;
                }
                else
                {
                    _authenticatedBy = string.Empty;
                }
            }

            return _authenticatedBy;
        }

        public string GetAuthenticateURL()
        {
            // Plain concatenation with no separator handling. For example, Route "/svc" and
            // ExternalId "42" give "/svc/Create/42", and a trailing slash on Route would yield a
            // double slash.
            return Route + "/Create/" + ExternalId;
        }

        public string GetAuthenticateToken()
        {
            // Unlike the Create and Get paths, this one carries no ExternalId, e.g.
            // "/svc/GetAuthToken".
            return Route + "/GetAuthToken";
        }

        public string GetCheckURL()
        {
            // Same shape as GetAuthenticateURL with Get in place of Create, e.g. "/svc/Get/42".
            return Route + "/Get/" + ExternalId;
        }

        public string GetAuthenticatedUser()
        {
            return Route + "/GetAuthenticatedUser";
        }

        public OauthIdentifier()
        {
            // Wires the callbacks so that adding a token to the set points its OauthIdentifier
            // back at this instance, and removing it clears that reference.
            this._OauthTokens = new EntitySet<OauthToken>(new Action<OauthToken>(this.attach_OauthTokens), new Action<OauthToken>(this.detach_OauthTokens));
        }

        /// <summary>
        /// The database assigns this identity value, and AutoSync.OnInsert copies it back into the
        /// entity after an insert is submitted.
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
                // Equal values skip both notifications, so assigning the current value does not
                // mark the entity as modified.
                if ((this._Id != value))
                {
                    // Changing fires before the field is overwritten so a change tracker can still
                    // capture the original value.
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ExternalId", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string ExternalId
        {
            get
            {
                return this._ExternalId;
            }
            set
            {
                if ((this._ExternalId != value))
                {
                    this.SendPropertyChanging();
                    this._ExternalId = value;
                    this.SendPropertyChanged("ExternalId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Route", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
        public string Route
        {
            get
            {
                return this._Route;
            }
            set
            {
                if ((this._Route != value))
                {
                    this.SendPropertyChanging();
                    this._Route = value;
                    this.SendPropertyChanged("Route");
                }
            }
        }

        /// <summary>
        /// This is the only mapped string column here without CanBeNull = false.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_HelpLink", DbType = "NVarChar(2000)")]
        public string HelpLink
        {
            get
            {
                return this._HelpLink;
            }
            set
            {
                if ((this._HelpLink != value))
                {
                    this.SendPropertyChanging();
                    this._HelpLink = value;
                    this.SendPropertyChanged("HelpLink");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OauthType", DbType = "NVarChar(200) NOT NULL", CanBeNull = false)]
        public string OauthType
        {
            get
            {
                return this._OauthType;
            }
            set
            {
                if ((this._OauthType != value))
                {
                    this.SendPropertyChanging();
                    this._OauthType = value;
                    this.SendPropertyChanged("OauthType");
                }
            }
        }

        [Column(Storage = "_DisplayName", DbType = "VarChar(100) NULL", CanBeNull = false)]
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

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "OauthIdentifier_OauthToken", Storage = "_OauthTokens", ThisKey = "Id", OtherKey = "OauthIdentifierId")]
        public EntitySet<OauthToken> OauthTokens
        {
            get
            {
                return this._OauthTokens;
            }
            set
            {
                // Assign replaces the contents of the existing set instead of swapping the
                // instance, so the attach and detach callbacks from the constructor run for the
                // tokens involved.
                this._OauthTokens.Assign(value);
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached. The method is virtual, so a subclass can
        /// change how notifications are sent.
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

        /// <summary>
        /// Called by the EntitySet when a token is added. It notifies listeners that this entity is
        /// changing, then points the token at this identifier.
        /// </summary>
        private void attach_OauthTokens(OauthToken entity)
        {
            this.SendPropertyChanging();
            entity.OauthIdentifier = this;
        }

        /// <summary>
        /// Called by the EntitySet when a token is removed, mirroring attach_OauthTokens by
        /// clearing the token's back-reference.
        /// </summary>
        private void detach_OauthTokens(OauthToken entity)
        {
            this.SendPropertyChanging();
            entity.OauthIdentifier = null;
        }
    }
}
