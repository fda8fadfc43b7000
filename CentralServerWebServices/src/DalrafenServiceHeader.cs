/*
 * Carries the user name, token and machine name sent in SOAP request headers.
 */
namespace CentralServerWebServices
{
    public class DalrafenServiceHeader : System.Web.Services.Protocols.SoapHeader
    {
        public string UserName;
        public string Token;
        public string MachineName;
    }
}
