#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DeleteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DeleteData DeleteResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public DeleteResponse() {
        }
        
        public DeleteResponse(DeleteData DeleteResult, AdminFault adminFault) {
            this.DeleteResult = DeleteResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
