namespace CentralServerWebServices.LocalService2015 {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LocalServiceClient : System.ServiceModel.ClientBase<LocalService>, LocalService {
        
        public LocalServiceClient() {
        }
        
        public LocalServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LocalServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LocalServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LocalServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool IsServiceAlive() {
            return base.Channel.IsServiceAlive();
        }
        
        public ServerVersion GetLocalServerVersion() {
            return base.Channel.GetLocalServerVersion();
        }

        public bool IsAcceleratorNode() {
            return base.Channel.IsAcceleratorNode();
        }
    }
}
