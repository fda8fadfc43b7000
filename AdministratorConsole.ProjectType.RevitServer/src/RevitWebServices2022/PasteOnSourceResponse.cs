#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnSourceResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnSourceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnSourceData PasteOnSourceResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnSourceResponse() {
        }
        
        public PasteOnSourceResponse(PasteOnSourceData PasteOnSourceResult, AdminFault adminFault) {
            this.PasteOnSourceResult = PasteOnSourceResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
