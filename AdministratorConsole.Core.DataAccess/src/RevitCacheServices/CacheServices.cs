namespace AdministratorConsole.Core.DataAccess.RevitCacheServices {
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
        public ArrayOfString filesToCache;
        
        public StartCachingRequestBody() {
        }
        
        public StartCachingRequestBody(string revitServerVersion, string centralHost, ArrayOfString filesToCache) {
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
        public ArrayOfString filesToPurge;
        
        public PurgeCacheRequestBody() {
        }
        
        public PurgeCacheRequestBody(string revitServerVersion, string centralHost, ArrayOfString filesToPurge) {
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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/Cache")]
    public class GetCachedModelsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)] 
        public string revitServerVersion;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)] 
        public string centralHost;
        
        public GetCachedModelsRequestBody() {
        }
        
        public GetCachedModelsRequestBody(string revitServerVersion, string centralHost) {
            this.revitServerVersion = revitServerVersion;
            this.centralHost = centralHost;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CacheServicesSoapClient : System.ServiceModel.ClientBase<CacheServicesSoap>, CacheServicesSoap {
        
        public CacheServicesSoapClient() {
        }
        
        public CacheServicesSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CacheServicesSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CacheServicesSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CacheServicesSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StartCachingResponse CacheServicesSoap.StartCaching(StartCachingRequest request) {
            return base.Channel.StartCaching(request);
        }
        
        public bool StartCaching(string revitServerVersion, string centralHost, ArrayOfString filesToCache) {
            StartCachingRequest inValue = new StartCachingRequest();
            inValue.Body = new StartCachingRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            inValue.Body.centralHost = centralHost;
            inValue.Body.filesToCache = filesToCache;
            StartCachingResponse retVal = ((CacheServicesSoap)(this)).StartCaching(inValue);
            return retVal.Body.StartCachingResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PurgeCacheResponse CacheServicesSoap.PurgeCache(PurgeCacheRequest request) {
            return base.Channel.PurgeCache(request);
        }
        
        public bool PurgeCache(string revitServerVersion, string centralHost, ArrayOfString filesToPurge) {
            PurgeCacheRequest inValue = new PurgeCacheRequest();
            inValue.Body = new PurgeCacheRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            inValue.Body.centralHost = centralHost;
            inValue.Body.filesToPurge = filesToPurge;
            PurgeCacheResponse retVal = ((CacheServicesSoap)(this)).PurgeCache(inValue);
            return retVal.Body.PurgeCacheResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCachedFilesResponse CacheServicesSoap.GetCachedFiles(GetCachedFilesRequest request) {
            return base.Channel.GetCachedFiles(request);
        }
        
        public ArrayOfString GetCachedFiles(string revitServerVersion, string centralHost) {
            GetCachedFilesRequest inValue = new GetCachedFilesRequest();
            inValue.Body = new GetCachedFilesRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            inValue.Body.centralHost = centralHost;
            GetCachedFilesResponse retVal = ((CacheServicesSoap)(this)).GetCachedFiles(inValue);
            return retVal.Body.GetCachedFilesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCachedModelsResponse CacheServicesSoap.GetCachedModels(GetCachedModelsRequest request) {
            return base.Channel.GetCachedModels(request);
        }
        
        public CachedModel[] GetCachedModels(string revitServerVersion, string centralHost) {
            GetCachedModelsRequest inValue = new GetCachedModelsRequest();
            inValue.Body = new GetCachedModelsRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            inValue.Body.centralHost = centralHost;
            GetCachedModelsResponse retVal = ((CacheServicesSoap)(this)).GetCachedModels(inValue);
            return retVal.Body.GetCachedModelsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSyncServiceStatusResponse CacheServicesSoap.GetSyncServiceStatus(GetSyncServiceStatusRequest request) {
            return base.Channel.GetSyncServiceStatus(request);
        }
        
        public AdministratorConsole.Core.Models.DB.RevitCacheServices.ServiceControllerStatus GetSyncServiceStatus(string revitServerVersion) {
            GetSyncServiceStatusRequest inValue = new GetSyncServiceStatusRequest();
            inValue.Body = new GetSyncServiceStatusRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            GetSyncServiceStatusResponse retVal = ((CacheServicesSoap)(this)).GetSyncServiceStatus(inValue);
            return retVal.Body.GetSyncServiceStatusResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StartSyncServiceResponse CacheServicesSoap.StartSyncService(StartSyncServiceRequest request) {
            return base.Channel.StartSyncService(request);
        }
        
        public void StartSyncService(string revitServerVersion) {
            StartSyncServiceRequest inValue = new StartSyncServiceRequest();
            inValue.Body = new StartSyncServiceRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            ((CacheServicesSoap)(this)).StartSyncService(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StopSyncServiceResponse CacheServicesSoap.StopSyncService(StopSyncServiceRequest request) {
            return base.Channel.StopSyncService(request);
        }
        
        public void StopSyncService(string revitServerVersion) {
            StopSyncServiceRequest inValue = new StopSyncServiceRequest();
            inValue.Body = new StopSyncServiceRequestBody();
            inValue.Body.revitServerVersion = revitServerVersion;
            ((CacheServicesSoap)(this)).StopSyncService(inValue);
        }
    }
}
