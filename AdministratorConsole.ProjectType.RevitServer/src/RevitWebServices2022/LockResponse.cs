#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public LockData LockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public LockResponse() {
        }
        
        public LockResponse(LockData LockResult, AdminFault adminFault) {
            this.LockResult = LockResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
