/*
 * Publishes a SOAP file service whose only method accepts a Revit Server version, a certificate
 * string and file names, and always answers false without reading them. The connection string is
 * copied into a static field when the type is initialized.
 */
using CentralServerWebServices.Models;
using System.Web;
using System.Web.Services;
using log4net;
using System.Reflection;
using System.Web.Services.Protocols;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using System.Data.SqlClient;
using TaskActionAPI;
using AdministratorConsole.Core.Services;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for FileService
    /// </summary>
    [WebService(Namespace = "http://www.services.example/FileService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class FileService : WebService
    {
        /// <summary>
        /// Copied once when the type initializes, so it keeps the value DatabaseConnectionStrings
        /// held at that moment and does not see later changes.
        /// </summary>
        static string CONNECTIONSTRING = DatabaseConnectionStrings.DatabaseConnectionString;
        
        private static readonly log4net.ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        ///  Revit Server Versions
        /// </summary>
        public enum RevitServerVersion
        {
            /// <summary>
            ///  Revit Server 2015
            /// </summary>
            RS2015,
            /// <summary>
            ///  Revit Server 2016
            /// </summary>
            RS2016,

            /// <summary>
            /// Members are numbered from zero in declaration order, so RS2015 is 0 and RS2020 is 5.
            /// </summary>
            RS2017,
            RS2018,
            RS2019,
            RS2020
        }

        [WebMethod]
        public bool PostCachedFiles(RevitServerVersion version, string serverCertificate, string[] filenames)
        {
            // Returns false for every input; none of the arguments is read.
            return false;
        }
    }
}
