#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Unlock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public bool pathMustExist;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
            this.pathMustExist = pathMustExist;
        }
    }
}
#pragma warning restore 1591
