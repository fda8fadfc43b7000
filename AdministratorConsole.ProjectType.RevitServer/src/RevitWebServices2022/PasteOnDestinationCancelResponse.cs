#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnDestinationData PasteOnDestinationCancelResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnDestinationCancelResponse() {
        }
        
        public PasteOnDestinationCancelResponse(PasteOnDestinationData PasteOnDestinationCancelResult, AdminFault adminFault) {
            this.PasteOnDestinationCancelResult = PasteOnDestinationCancelResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
