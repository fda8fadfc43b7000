namespace CentralServerWebServices.LocalService2018 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LocalServiceClient : System.ServiceModel.ClientBase<CentralServerWebServices.LocalService2018.LocalService>, CentralServerWebServices.LocalService2018.LocalService {
        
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
        
        public System.Threading.Tasks.Task<bool> IsServiceAliveAsync() {
            return base.Channel.IsServiceAliveAsync();
        }
        
        public CentralServerWebServices.LocalService2018.ServerVersion GetLocalServerVersion() {
            return base.Channel.GetLocalServerVersion();
        }
        
        public System.Threading.Tasks.Task<CentralServerWebServices.LocalService2018.ServerVersion> GetLocalServerVersionAsync() {
            return base.Channel.GetLocalServerVersionAsync();
        }
        
        public bool IsAcceleratorNode() {
            return base.Channel.IsAcceleratorNode();
        }
        
        public System.Threading.Tasks.Task<bool> IsAcceleratorNodeAsync() {
            return base.Channel.IsAcceleratorNodeAsync();
        }
    }
}
