/*
 * Exposes one SOAP web method that accepts a ServerLog entry from a client and passes it, together
 * with the main database connection string, to LogHelper.LogAction. The XmlInclude attribute makes
 * ServerLog known to the serializer. The method returns nothing and performs no checks of its own,
 * so any exception from the helper reaches the client as a SOAP fault.
 */
using System.Security.Principal;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using System.Reflection;
using log4net;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for Logging
    /// </summary>
    [WebService(Namespace = "http://www.vendor.example/Logs")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Logging : System.Web.Services.WebService
    {
        private static ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [WebMethod]
        [XmlInclude(typeof(ServerLog))]
        public void SendLog(ServerLog log)
        {
            LogHelper.LogAction(AdministratorConsole.Core.Globals.DatabaseConnectionStrings.DatabaseConnectionString, log);
        }
        
    }



}
