#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ServerPropertiesResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ServerPropertiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServerProperties ServerPropertiesResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ServerPropertiesResponse() {
        }
        
        public ServerPropertiesResponse(ServerProperties ServerPropertiesResult, AdminFault adminFault) {
            this.ServerPropertiesResult = ServerPropertiesResult;
            this.adminFault = adminFault;
        }
    }
}
#pragma warning restore 1591
