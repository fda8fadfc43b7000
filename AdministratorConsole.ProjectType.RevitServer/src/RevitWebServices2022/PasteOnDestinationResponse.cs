#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnDestinationData PasteOnDestinationResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnDestinationResponse() {
        }
        
        public PasteOnDestinationResponse(PasteOnDestinationData PasteOnDestinationResult, AdminFault adminFault) {
            this.PasteOnDestinationResult = PasteOnDestinationResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
