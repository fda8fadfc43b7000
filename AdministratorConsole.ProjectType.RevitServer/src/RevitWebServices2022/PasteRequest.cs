#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Paste", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public bool replaceExisting;
        
        public PasteRequest() {
        }
        
        public PasteRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, bool replaceExisting) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.replaceExisting = replaceExisting;
        }
    }
}
#pragma warning restore 1591
