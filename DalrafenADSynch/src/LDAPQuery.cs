/*
 * Builds the directory connection and runs searches against it. MakeDirEntry turns a server and a
 * base query into a bound DirectoryEntry, and reads its Name so that a bad address or bad
 * credentials fail here rather than at the first search. Query runs a paged DirectorySearcher
 * under that entry and returns the results for the caller to dispose. EscapeLdapSearchFilter makes
 * free text safe to place inside a filter, as GetSampleAttributes does with the name it matches.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using log4net;

namespace DalrafenADSynch {
    internal static class LDAPQuery {
        internal static DirectoryEntry MakeDirEntry(string server, string query, bool isAnon, string user, string pass, AuthenticationTypes aType) {
            DirectoryEntry dir;
            var ldapServer = "LDAP://" + server + "/" + query;
            bool isGlobalCatalogue = false;

            // The match ignores case, so "gc:" also selects the global catalogue, and in that case
            // the query argument is not used.
            if ( server.ToUpper() == "GC:" ) {
                ldapServer = "GC:";
                isGlobalCatalogue = true;
            }
            if ( isAnon ) {
                dir = new DirectoryEntry(ldapServer);
            } else {
                dir = new DirectoryEntry(ldapServer, user, pass, aType);
            }
            // this will fail if the connection does not work, which is what we are testing
            var ignore = dir.Name;

            if ( isGlobalCatalogue ) {
                DirectoryEntry dirRoot = null;

                // Each child is visited and the last non-null one becomes the returned root; if
                // there are no children, null is returned.
                foreach ( DirectoryEntry de in dir.Children ) {
                    if ( de != null ) {
                        dirRoot = de;
                    }
                }
                dir = dirRoot;
            }
            return dir;
        }

        internal static SearchResultCollection Query(DirectoryEntry dir, string filter, string[] attributes) {
            var searcher = new DirectorySearcher(dir) {
                Filter = filter,
            };
            // With null attributes nothing is added to PropertiesToLoad.
            if ( attributes != null ) { searcher.PropertiesToLoad.AddRange(attributes); }
            searcher.PageSize = 250; //HACK: This appears to be required for more than 1,000 users
            // The returned SearchResultCollection holds unmanaged resources, which is why every
            // caller wraps it in a using block.
            return searcher.FindAll();
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter
        /// </summary>
        internal static string EscapeLdapSearchFilter(string searchFilter) {
            StringBuilder escapedSearchFilter = new StringBuilder();
            // Each character is copied through one at a time, so "a*(b)" becomes "a\2a\28b\29"; a
            // null argument throws on Length.
            for ( int i = 0; i < searchFilter.Length; i++ ) {
                char escapedCharacter = searchFilter[i];
                switch ( escapedCharacter ) {
                    case '\\':
                        escapedSearchFilter.Append(@"\5c");
                        break;
                    case '*':
                        escapedSearchFilter.Append(@"\2a");
                        break;
                    case '(':
                        escapedSearchFilter.Append(@"\28");
                        break;
                    case ')':
                        escapedSearchFilter.Append(@"\29");
                        break;
                    case '\0':
                        escapedSearchFilter.Append(@"\00");
                        break;
                    case '/':
                        escapedSearchFilter.Append(@"\2f");
                        break;
                    default:
                        escapedSearchFilter.Append(escapedCharacter);
                        break;
                }
            }
            return escapedSearchFilter.ToString();
        }
    }
}
