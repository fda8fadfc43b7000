#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string sourceServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public PasteEvent pasteEvent;
        
        public PasteOnDestinationCancelRequest() {
        }
        
        public PasteOnDestinationCancelRequest(ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.sourceServer = sourceServer;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
}
#pragma warning restore 1591
