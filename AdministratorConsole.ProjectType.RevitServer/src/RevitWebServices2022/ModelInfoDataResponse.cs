#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelInfoDataResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelInfoDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ModelInfoData ModelInfoDataResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ModelInfoDataResponse() {
        }
        
        public ModelInfoDataResponse(ModelInfoData ModelInfoDataResult, AdminFault adminFault) {
            this.ModelInfoDataResult = ModelInfoDataResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
