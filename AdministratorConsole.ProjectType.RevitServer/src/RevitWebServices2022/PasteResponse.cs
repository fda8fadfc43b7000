#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteData PasteResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteResponse() {
        }
        
        public PasteResponse(PasteData PasteResult, AdminFault adminFault) {
            this.PasteResult = PasteResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
