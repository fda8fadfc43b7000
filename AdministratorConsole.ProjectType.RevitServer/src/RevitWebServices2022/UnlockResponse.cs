#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnlockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public UnlockData UnlockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public UnlockResponse() {
        }
        
        public UnlockResponse(UnlockData UnlockResult, AdminFault adminFault) {
            this.UnlockResult = UnlockResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
