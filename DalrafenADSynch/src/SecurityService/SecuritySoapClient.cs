/*
 * WCF client for the sign-in service. Unlike the other clients it implements the contract directly
 * and sends no DalrafenServiceHeader, since DalrafenSignIn returns the token that header later
 * carries.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DalrafenADSynch.SecurityService {
    /// <summary>
    /// Client of CentralServerWebServices/Security.asmx (the members this tool calls).
    /// </summary>
    [ServiceContract(Namespace = SecuritySoapClient.Namespace)]
    public interface SecuritySoap {
        [OperationContract(Action = SecuritySoapClient.Namespace + "/DalrafenSignIn", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        string DalrafenSignIn(string userId, string password, string machineName);
    }

    public class SecuritySoapClient : ClientBase<SecuritySoap>, SecuritySoap {
        public const string Namespace = "http://www.Dalrafen.example/Security";

        public SecuritySoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        /// <summary>
        /// Controller treats a null or empty token as a failed sign-in.
        /// </summary>
        public string DalrafenSignIn(string userId, string password, string machineName) {
            return Channel.DalrafenSignIn(userId, password, machineName);
        }
    }
}
