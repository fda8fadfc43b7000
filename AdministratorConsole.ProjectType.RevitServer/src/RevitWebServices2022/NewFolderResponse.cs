#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="NewFolderResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class NewFolderResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public NewFolderData NewFolderResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public NewFolderResponse() {
        }
        
        public NewFolderResponse(NewFolderData NewFolderResult, AdminFault adminFault) {
            this.NewFolderResult = NewFolderResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
