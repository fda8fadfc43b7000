#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DirectoryDataResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DirectoryDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DirectoryData DirectoryDataResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public DirectoryDataResponse() {
        }
        
        public DirectoryDataResponse(DirectoryData DirectoryDataResult, AdminFault adminFault) {
            this.DirectoryDataResult = DirectoryDataResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
