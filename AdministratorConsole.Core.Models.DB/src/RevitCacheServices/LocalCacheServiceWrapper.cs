namespace AdministratorConsole.Core.Models.DB.RevitCacheServices {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/Cache")]
    public class StartCachingRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string revitServerVersion;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string centralHost;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public AdministratorConsole.Core.Models.DB.RevitCacheServices.ArrayOfString filesToCache;
        
        public StartCachingRequestBody() {
        }
        
        public StartCachingRequestBody(string revitServerVersion, string centralHost, AdministratorConsole.Core.Models.DB.RevitCacheServices.ArrayOfString filesToCache) {
            this.revitServerVersion = revitServerVersion;
            this.centralHost = centralHost;
            this.filesToCache = filesToCache;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/Cache")]
    public class PurgeCacheRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string revitServerVersion;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string centralHost;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public AdministratorConsole.Core.Models.DB.RevitCacheServices.ArrayOfString filesToPurge;
        
        public PurgeCacheRequestBody() {
        }
        
        public PurgeCacheRequestBody(string revitServerVersion, string centralHost, AdministratorConsole.Core.Models.DB.RevitCacheServices.ArrayOfString filesToPurge) {
            this.revitServerVersion = revitServerVersion;
            this.centralHost = centralHost;
            this.filesToPurge = filesToPurge;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/Cache")]
    public class GetCachedFilesRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string revitServerVersion;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string centralHost;
        
        public GetCachedFilesRequestBody() {
        }
        
        public GetCachedFilesRequestBody(string revitServerVersion, string centralHost) {
            this.revitServerVersion = revitServerVersion;
            this.centralHost = centralHost;
        }
    }
}
