#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="NewFolder", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class NewFolderRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string newFolderName;
        
        public NewFolderRequest() {
        }
        
        public NewFolderRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
            this.newFolderName = newFolderName;
        }
    }
}
#pragma warning restore 1591
