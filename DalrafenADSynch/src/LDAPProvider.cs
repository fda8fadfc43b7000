using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using log4net;
using System.Reflection;
using System.Text;

namespace DalrafenADSynch {
    /// <summary>
    /// Implements the IDirectoryProvider interface to expose methods specific to the LDAP Provider
    /// </summary>
    public class LDAPProvider : IDirectoryProvider, IDisposable {
        /// <summary>
        /// Logger shared by all instances and named after this class.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DirectoryEntry _dirEntry;
        private string _server;
        /// <summary>
        /// These defaults are common Active Directory attribute names. Only the config constructor
        /// replaces all four at once.
        /// </summary>
        private string _userIdAttribute = "samAccountName";
        private string _firstNameAttribute = "givenname";
        private string _lastNameAttribute = "sn";
        private string _emailAttribute = "mail";

        #region c'tor

        /// <summary>
        /// Creat a new LDAP provider with an anon connection
        /// </summary>
        /// <param name="server">Server address to connect to (IP:port)</param>
        /// <param name="rootQuery">Initial query (usually based on server structure)</param>
        public LDAPProvider(string server, string rootQuery) {
            _server = server;
            // The connection is opened and probed here, so a bad server or query throws from the
            // constructor rather than on the first search.
            _dirEntry = LDAPQuery.MakeDirEntry(server, rootQuery, true, string.Empty, string.Empty, AuthenticationTypes.Anonymous);
        }

        /// <summary>
        /// Create a new LDAP provider with user/pass authentication
        /// </summary>
        /// <param name="server">Server address to connect to (IP:port)</param>
        /// <param name="rootQuery">Initial query (usually based on server structure)</param>
        /// <param name="user">Username to authenticate with</param>
        /// <param name="pass">Password associated with the Username</param>
        /// <param name="authType">Type of authentication to use (Example: AuthenticationTypes.None)</param>
        public LDAPProvider(string server, string rootQuery, string user, string pass, AuthenticationTypes authType) {
            _server = server;
            _dirEntry = LDAPQuery.MakeDirEntry(server, rootQuery, false, user, pass, authType);
        }

        /// <summary>
        /// Creates a new LDAPProvider from the configuration file
        /// </summary>
        /// <param name="config">Configuration file to read default values from</param>
        public LDAPProvider(SynchConfigModel config) {
            _server = config.ADServer;
            // Attribute names are taken from config as they are. A null or misspelled name makes
            // every result fail validateAttributes.
            _dirEntry = LDAPQuery.MakeDirEntry(_server, config.Query, config.IsAnonymous, config.ADUser, config.ADPassword, config.AuthType);
            _userIdAttribute = config.UserIdAttribute;
            _firstNameAttribute = config.FirstNameAttribute;
            _lastNameAttribute = config.LastNameAttribute;
            _emailAttribute = config.EmailAttribute;
        }
        #endregion c'tor

        #region Properties

        /// <summary>
        /// Gets/Sets the name of the Attribute that contains the unique identifier of the user on the source system
        /// </summary>
        /// <remarks>NOTE: This must be an accurate attribute name, and there are no safety checks to ensure it's returned, etc.</remarks>
        public string UserIdAttribute {
            get { return _userIdAttribute; }
            set { _userIdAttribute = value; }
        }
        /// <summary>
        /// Gets/Sets the name of the Attribute that contains the user's first name on the source system
        /// </summary>
        /// <remarks>NOTE: This must be an accurate attribute name, and there are no safety checks to ensure it's returned, etc.</remarks>
        public string FirstNameAttribute {
            get { return _firstNameAttribute; }
            set { _firstNameAttribute = value; }
        }
        /// <summary>
        /// Gets/Sets the name of the Attribute that contains the user's last name on the source system
        /// </summary>
        /// <remarks>NOTE: This must be an accurate attribute name, and there are no safety checks to ensure it's returned, etc.</remarks>
        public string LastNameAttribute {
            get { return _lastNameAttribute; }
            set { _lastNameAttribute = value; }
        }
        /// <summary>
        /// Gets/Sets the name of the Attribute that contains the user's email address on the source system
        /// </summary>
        /// <remarks>NOTE: This must be an accurate attribute name, and there are no safety checks to ensure it's returned, etc.</remarks>
        public string EmailAttribute {
            get { return _emailAttribute; }
            set { _emailAttribute = value; }
        }

        /// <summary>
        /// Read-only because the connection is bound at construction; a different server needs a
        /// new provider.
        /// </summary>
        public string Server {
            get { return _server; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Quick test method to see if a connection could be made.
        /// </summary>
        /// <exception cref="DirectoryServicesCOMException">Thrown when a connection cannot be made</exception>
        public void TestConnection() {
            // this will throw an exception when the connection fails
            var ignore = _dirEntry.Name;
        }
        /// <summary>
        /// Gets Users from the LDAP source based on the query.
        /// </summary>
        /// <param name="query">LDAP query to filter users by</param>
        /// <returns>List of users from the LDAP source</returns>
        public IList<DirectoryUser> GetUsers(string query) {
            // Only these four attributes are loaded, so no other attribute can be read from these
            // results.
            var requestedAttributes = new string[] { _userIdAttribute, _firstNameAttribute, _lastNameAttribute, _emailAttribute };

            using ( SearchResultCollection searchResults = LDAPQuery.Query(_dirEntry, query, requestedAttributes) ) {
                // An empty or missing result set returns null, not an empty list, so callers must
                // check for null.
                if ( searchResults == null || searchResults.Count == 0 ) { return null; }

                _Log.Info("There were " + searchResults.Count + " results for query: " + query);
                // Throws when no result carries all four attributes, which ends the whole call
                // instead of skipping people one by one.
                validateAttributes(searchResults);

                var users = new List<DirectoryUser>();
                foreach ( SearchResult sr in searchResults ) {
                    // A failure on one result, such as a missing first or last name throwing on
                    // [0], is logged and that person is skipped. The loop carries on with the
                    // rest.
                    try {
                        // A person whose email attribute is absent or empty is skipped. Contains
                        // is checked before [0] so an absent attribute does not throw here.
                        if ( !sr.Properties.Contains(_emailAttribute) || string.IsNullOrEmpty(sr.Properties[_emailAttribute][0].ToString()) ) {
                            // user does not have an email address -- we don't currently support that, so we remove it from consideration
                            var userId = sr.Properties[_userIdAttribute][0].ToString();
                            _Log.Info("The userId: " + userId + " does not have an email address. Will not be added to Dalrafen!");

                            continue;
                        }
                        // valid user with email address, check attributes
                        var du = new DirectoryUser() {
                            UserId = sr.Properties[_userIdAttribute][0].ToString(),
                            FirstName = sr.Properties[_firstNameAttribute][0].ToString(),
                            LastName = sr.Properties[_lastNameAttribute][0].ToString(),
                            Email = sr.Properties[_emailAttribute][0].ToString()
                        };
                        if ( string.IsNullOrEmpty(du.Email) ) {
                            // user does not have an email address -- we don't currently support that, so we remove it from consideration
                            _Log.Info("User: " + du.UserId + " has no email address, and will not be added to Dalrafen!");

                            continue;
                        }
                        users.Add(du);

                    } catch ( Exception ex ) {
                        // check specifics...
                        _Log.Info("An error occurred reading AD Query Results: " + ex.GetType().Name + ": " + ex.Message);
                        // Each required attribute is dumped separately, so one missing value does
                        // not hide the others.
                        _Log.Info("Search Result in question: " + dumpSearchResultInfo(sr));
                    }
                }
                _Log.Info("Found " + users.Count + " actual user(s)...");
                return users;
            }
        }
        /// <summary>
        /// Tries to produce at least one user and all of their attributes
        /// </summary>
        /// <remarks>This is useful for debugging queries or figuring attributes...</remarks>
        public Dictionary<string, string> GetSampleAttributes() {
            // Defaults to the account running the process, which is normally present in the
            // directory.
            return GetSampleAttributes(System.Environment.UserName);
        }
        /// <summary>
        /// Tries to produce at least one user (matching name) and all of the user's attributes
        /// </summary>
        /// <param name="name">Name of person to attempt to match</param>
        /// <remarks>This is useful for debugging queries or figuring attributes.  This uses a generic matching mechanism (anr) and an objectCategory of "Person" which should ensure that some information is returned.</remarks>
        public Dictionary<string, string> GetSampleAttributes(string name) {
            // "*" requests every attribute so the sample shows everything the connection can read.
            var attribs = new string[] { "*" };
            // The name is escaped so characters like * or ( match literally instead of changing
            // the filter. anr resolves the name ambiguously across name attributes.
            var query = string.Format("(&(objectCategory=Person)(anr={0}))", LDAPQuery.EscapeLdapSearchFilter(name));

            using ( SearchResultCollection searchResults = LDAPQuery.Query(_dirEntry, query, attribs) ) {
                if ( searchResults == null || searchResults.Count == 0 ) { return null; }

                var results = new Dictionary<string, string>();

                foreach ( SearchResult sr in searchResults ) {
                    var enu = sr.Properties.GetEnumerator();
                    while ( enu.MoveNext() ) {
                        var de = (DictionaryEntry)enu.Current;

                        // Only the first value of a multi-valued attribute is kept.
                        results.Add(de.Key.ToString(), sr.Properties[de.Key.ToString()][0].ToString());
                    }
                    // Returns after the first result; any further matches are ignored.
                    return results;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up all AD Groups in the directory available to this user connection (could return more resulst with higher privileges but required Admin CS API permission)
        /// </summary>
        public Dictionary<string, string> LookupGroups() {
            var attribs = new string[] { "cn" };
            using ( SearchResultCollection groupResults = LDAPQuery.Query(_dirEntry, "(&(objectClass=group)(cn=*))", attribs) ) {
                if ( groupResults != null ) {
                    Dictionary<string, string> dictGroups = new Dictionary<string, string>();

                    foreach ( SearchResult sr in groupResults ) {
                        // Groups are keyed by cn, which can repeat across the directory. The first
                        // path wins and later ones are only logged.
                        var cn = sr.Properties["cn"][0].ToString();

                        if ( !dictGroups.ContainsKey(cn) ) {
                            dictGroups.Add(cn, sr.Path);
                        } else {
                            _Log.Info("NOTE: duplicate group name: " + cn + ", Current: " + sr.Path + "  / Previous: " + dictGroups[cn]);
                        }
                    }

                    // Returns an empty dictionary when no groups match; null only when the query
                    // itself returned null.
                    return dictGroups;
                }
            }

            return null;
        }

        private void validateAttributes(SearchResultCollection coll) {
            if ( coll == null || coll.Count == 0 ) { throw new ArgumentNullException("SearchResultCollection", "The SearchResultCollection to validate cannot be null/empty"); }

            foreach ( SearchResult sr in coll ) {
                // One result with all four attributes is enough to pass. This confirms the
                // configured names exist, not that every entry has them.
                if ( sr.Properties.Contains(_userIdAttribute) && sr.Properties.Contains(_firstNameAttribute) && sr.Properties.Contains(_lastNameAttribute) && sr.Properties.Contains(_emailAttribute) ) {
                    // actual results -- move on
                    return;
                }
            }
            throw new ApplicationException("Evaluated " + coll.Count + " results, and none of them had the 4 required attributes!");
        }
        private string dumpSearchResultInfo(SearchResult sr) {
            var sb = new StringBuilder();
            sb.AppendLine("Result Path: " + sr.Path);
            sb.AppendLine("Properties: ");
            foreach ( var attrib in new[] { _userIdAttribute, _firstNameAttribute, _lastNameAttribute, _emailAttribute } ) {
                var line = "[" + attrib + "][0]=";
                try {
                    // Each read is wrapped so a missing attribute is written as its exception text
                    // instead of ending the dump.
                    line += sr.Properties[attrib][0].ToString();
                } catch ( Exception ex ) {
                    line += "Exception:" + ex.GetType().Name + ": " + ex.Message;
                }
                sb.AppendLine(line);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Clears the connection
        /// </summary>
        public void Dispose() {
            // After this, any method that uses the connection throws NullReferenceException.
            if ( _dirEntry != null ) { _dirEntry.Dispose(); }
            _dirEntry = null;
        }
        #endregion Methods
    }
}
