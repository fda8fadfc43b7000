#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CancelLockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CancelLockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public CancelLockData CancelLockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public CancelLockResponse() {
        }
        
        public CancelLockResponse(CancelLockData CancelLockResult, AdminFault adminFault) {
            this.CancelLockResult = CancelLockResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
