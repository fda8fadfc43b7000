#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RenameResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RenameResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public RenameData RenameResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public RenameResponse() {
        }
        
        public RenameResponse(RenameData RenameResult, AdminFault adminFault) {
            this.RenameResult = RenameResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
