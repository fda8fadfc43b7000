#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Lock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public LockRequest() {
        }
        
        public LockRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
}
#pragma warning restore 1591
