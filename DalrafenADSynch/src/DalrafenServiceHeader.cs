using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace DalrafenADSynch {
    /// <summary>
    /// The SOAP header Dalrafen's services read the caller from (user, sign-in token, machine).
    /// </summary>
    public class DalrafenServiceHeader : MessageHeader {
        public string UserName;
        public string Token;
        public string MachineName;
        private string _namespace;

        public override string Name { get { return "DalrafenServiceHeader"; } }
        public override string Namespace { get { return _namespace; } }

        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion) {
            writer.WriteElementString("UserName", _namespace, UserName);
            writer.WriteElementString("Token", _namespace, Token);
            writer.WriteElementString("MachineName", _namespace, MachineName);
        }

        /// <summary>
        /// Makes one call on the client's channel with this header (in the service's namespace).
        /// </summary>
        internal T Call<T>(IContextChannel channel, string serviceNamespace, System.Func<T> call) {
            using ( new OperationContextScope(channel) ) {
                OperationContext.Current.OutgoingMessageHeaders.Add(new DalrafenServiceHeader { UserName = UserName, Token = Token, MachineName = MachineName, _namespace = serviceNamespace });
                return call();
            }
        }
    }
}
