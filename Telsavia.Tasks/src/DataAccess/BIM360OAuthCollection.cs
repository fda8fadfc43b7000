/*
 * Loads the BIM360 OAuth tokens from the database and picks out the single primary token among
 * them. GetAllOAuths finds the identifier row named "BIM360" (case is ignored) and wraps each of
 * its token rows in an OAuthTokenDataAccess. It then checks the collection: more than one primary,
 * or none, gives null, while repeated AuthenticatedBy names only log a warning. GetPrimary applies
 * the same primary checks to a list that is already loaded. When ProjectScanManager.DebugTest is
 * set, each check throws DebugTestingException instead of logging.
 */
using Telsavia.Tasks.Debug;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;



namespace Telsavia.Tasks.DataAccess
{
    
    internal class BIM360OAuthCollection
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the one token flagged primary, or null when there are none or two or more; for
        /// example, a list with two primaries gives null after an error log. allOAuths must not be
        /// null, because Where is called on it directly.
        /// </summary>
        internal static OAuthTokenDataAccess GetPrimary(List<OAuthTokenDataAccess> allOAuths)
        {
            
            var primaryTokens = allOAuths.Where(x => x.IsPrimary == true).ToList();
            if (primaryTokens.Count > 1 )
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("Too many Primary Dalrafen tokens in database!  Count: " + primaryTokens.Count);
                }
                log.Error("Too many Primary Dalrafen tokens in database!  Count: " + primaryTokens.Count);
                return null;
            }

            // The count check above leaves at most one primary, so this finds it or returns null.
            var primaryToken = allOAuths.FirstOrDefault(x => x.IsPrimary == true);
            if (primaryToken == null)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("No PRIMARY Dalrafen token in database!");
                }
                // A missing primary is logged at Info here, but at Error in GetAllOAuths.
                log.Info("No PRIMARY Dalrafen token in database!");
                return null; 
            }

            return primaryToken; 
        }


        /// <summary>
        /// This will return one or more tokens.  They may be tied to different users, on different BIM360 instances, etc!
        /// </summary>
        internal static List<OAuthTokenDataAccess> GetAllOAuths(string connectionString, string oAuthHttpAddress,  Settings settings, bool onStartup)
        {

            // Null is returned both for bad arguments and for load failures, so callers can't tell
            // them apart from the result.
            if (string.IsNullOrEmpty(connectionString))
            {
                log.Error("No connection string in GetAllOAuths!");
                return null;
            }
            if (string.IsNullOrEmpty(oAuthHttpAddress))
            {
                log.Error("No oAuth Urls in GetAllOAuths!");
                return null;
            }

            List<OAuthTokenDataAccess> resultCollection = new List<OAuthTokenDataAccess>();

            // Open a connection to job tracker
            using (TaskDataClassesDataContext context = new TaskDataClassesDataContext(connectionString))
            {
                // Pull oauth token collection for BIM360
                try
                {
                    // Because case is ignored, a row named "bim360" also matches; with no such row
                    // the method returns null, not an empty list.
                    OauthIdentifier oAuthIdent = context.OauthIdentifiers.Where(o => string.Compare(o.Name, "BIM360", true) == 0).FirstOrDefault();
                    if (oAuthIdent == null)
                    {
                        return null;
                    }

                    // ToList runs the query before the loop, so all token rows are read while the
                    // context is still open.
                    foreach (var incomingItem in context.OauthTokens.Where(i => i.OauthIdentifierId == oAuthIdent.Id).ToList())
                    {
                        // Every wrapper gets the same connection string, settings and address, and
                        // onStartup is passed through unchanged.
                        resultCollection.Add(new OAuthTokenDataAccess(connectionString, settings, oAuthHttpAddress, incomingItem.Id, incomingItem.IsPrimary, incomingItem.AuthenticatedBy, incomingItem.Alias, onStartup));
                    }
                    
                    if (ProjectScanManager.DebugTest)
                    {
                        //Check every search index id
                        foreach (OAuthTokenDataAccess oAuth in resultCollection)
                        {
                            if (oAuth.TokenIdentifier <= 0)
                            { 
                                throw new DebugTestingException("NO token identifier! " + oAuth.PrintableInfo);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Debug exceptions are rethrown so test runs fail; any other failure is logged
                    // as a warning and turns into null.
                    if (ex is DebugTestingException)
                    {
                        throw;
                    }
                    log.Warn("GetAllOAuths(): Unable to get all BIM360 tokens from database!", ex);
                    return null;
                }
            }

            // Verify there is a primary token
            var primaryTokens = resultCollection.Where(x => x.IsPrimary == true).ToList();
            // Same primary rule as GetPrimary, applied to the freshly loaded list.
            if (primaryTokens.Count > 1)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("Too many Primary Dalrafen tokens in database!  Count: " + primaryTokens.Count);
                }
                log.Error("Too many Primary Dalrafen tokens in database!  Count: " + primaryTokens.Count);
                return null;
            }

            // Counts distinct AuthenticatedBy names; for example, three tokens with two distinct
            // names gives 2 != 3 and a warning, but loading goes on.
            var allPrimaryAreDistinct = resultCollection.Select(o => o.AuthenticatedBy).Distinct(); 
            if (allPrimaryAreDistinct.ToList().Count != resultCollection.Count())
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("There are " + resultCollection.Count + " tokens but only " + allPrimaryAreDistinct.ToList().Count + " are distinct authenticated user names.  Verify that a user is only used once per the authorization token");
                }
                log.Warn("There are " + resultCollection.Count + " tokens but only " + allPrimaryAreDistinct.ToList().Count + " are distinct authenticated user names.  Verify that a user is only used once per the authorization token");
            }

            // Reached with at most one primary, so null here means no token was flagged.
            var primaryToken = resultCollection.FirstOrDefault(x => x.IsPrimary == true);
            if (primaryToken == null)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("No PRIMARY Dalrafen token in database!");
                }
                log.Error("No PRIMARY Dalrafen token in database!");
                return null;
            }

            // On success the list holds every BIM360 token, with exactly one primary.
            return resultCollection;
        }
    }
}
