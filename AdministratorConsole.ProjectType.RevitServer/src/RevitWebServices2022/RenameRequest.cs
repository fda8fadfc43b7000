#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Rename", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RenameRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string oldName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string newName;
        
        public RenameRequest() {
        }
        
        public RenameRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
            this.oldName = oldName;
            this.newName = newName;
        }
    }
}
#pragma warning restore 1591
