/*
 * Serves corporate content listings and content re-indexing over SOAP, each call first checking
 * the user, machine and token carried in a SOAP header. GetAllCorpContent reads every corporate
 * record from the content repository and copies it into WebContent objects for the caller.
 * ReIndexContent asks the same repository to rebuild its index and reports success as a bool. Any
 * exception in GetAllCorpContent, including an invalid token, is logged and surfaced as a single
 * CorpContentError fault, while ReIndexContent answers false on any failure.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using CentralServerWebServices.Models.SOAP;
using log4net;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for ContentService.
    /// </summary>
    [WebService(Namespace = "http://www.services.example/ContentService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class ContentService : WebService
    {
        /// <summary>
        /// Filled by ASP.NET from the incoming SOAP header on each request; both methods read its
        /// UserName, MachineName and Token.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;
        private static ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static Object _LockObject = new object();

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        [System.Xml.Serialization.XmlInclude(typeof(WebContent))]
        public List<WebContent> GetAllCorpContent()
        {
            try
            {
                _Log.Info("Retrieving all Corporate Content...");
                // DalrafenServiceHeader is filled from the SOAP header; a request sent without that
                // header leaves it null, and the NullReferenceException turns into the generic
                // fault.
                var tokenValid = SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token);
                if (!tokenValid)
                {
                    _Log.Info("Invalid security token received: GetAllCorpContent");
                    // Thrown inside the try, so the catch below logs it and the caller receives
                    // the CorpContentError fault rather than InvalidToken.
                    throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                }
                var returnList = new List<WebContent>();
                using (var repo = new RevitContentDataRepository(DatabaseConnectionStrings.DatabaseConnectionString))
                {
                    // The repository is disposed when the using block ends, after every row has
                    // been copied into the list.
                    var extantContent = repo.GetAllCorporate();

                    foreach (var ex in extantContent)
                    {
                        // FileSize, FileHash and NumberOfSaves are read with .Value, so a record
                        // with any of them null throws InvalidOperationException and the whole
                        // call ends in the CorpContentError fault.
                        var wc = new WebContent()
                        {
                            Category = ex.CategoryName,
                            CategoryId = ex.CategoryId,
                            Name = ex.Filename,
                            FileSize = ex.FileSize.Value,
                            FileChecksum = ex.FileHash.Value,
                            FullPath = ex.FullPath,
                            DocumentVersion = ex.DocumentVersion,
                            NumSaves = ex.NumberOfSaves.Value
                        };
                        returnList.Add(wc);
                    }
                }
                _Log.Debug("Retrieved " + returnList.Count + " pieces, corporate content");
                return returnList;
            }
            catch (Exception ex)
            {
                _Log.Error("ContentService: GetAllCorpContent:Error", ex);
                throw new SoapException("Error in retrieving corporate content", new XmlQualifiedName("CorpContentError"));
            }

        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool ReIndexContent()
        {
            
            try
            {
                // The header is read before the token check, so a request without the header
                // throws here, is caught below and returns false.
                _Log.Info("Content Re-Index requested by " + DalrafenServiceHeader.UserName + " on " + DalrafenServiceHeader.MachineName);
                var tokenValid = SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token);
                if (!tokenValid)
                {
                    _Log.Info("Invalid security token received: ReIndexContent");
                    throw new SoapException("Invalid security token", new XmlQualifiedName("InvalidToken"));
                }
                using (var repo = new RevitContentDataRepository(DatabaseConnectionStrings.DatabaseConnectionString))
                {
                    // Returning from inside using still disposes the repository before the value
                    // reaches the caller.
                    return  repo.ReIndex();
                }
            }
            catch(Exception ex)
            {
                _Log.Error("Exception during Content ReIndex: ", ex);

                // Every failure, including an invalid token, is reported only as false; the
                // exception is kept in the log.
                return false;

            }

        }
    }
}
