#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ContentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ContentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public FolderContents ContentsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ContentsResponse() {
        }
        
        public ContentsResponse(FolderContents ContentsResult, AdminFault adminFault) {
            this.ContentsResult = ContentsResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
