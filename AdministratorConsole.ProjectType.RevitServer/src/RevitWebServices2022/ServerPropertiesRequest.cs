#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ServerProperties", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ServerPropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        public ServerPropertiesRequest() {
        }
        
        public ServerPropertiesRequest(ServiceSessionToken sessionToken, string executingServerName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
        }
    }
}
#pragma warning restore 1591
