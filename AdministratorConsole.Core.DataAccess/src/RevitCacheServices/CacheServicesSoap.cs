using System;
using System.ServiceModel;

namespace AdministratorConsole.Core.DataAccess.RevitCacheServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/Cache", ConfigurationName="RevitCacheServices.CacheServicesSoap")]
    public interface CacheServicesSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/StartCaching", ReplyAction="*")]
        StartCachingResponse StartCaching(StartCachingRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/PurgeCache", ReplyAction="*")]
        PurgeCacheResponse PurgeCache(PurgeCacheRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/GetCachedFiles", ReplyAction="*")]
        GetCachedFilesResponse GetCachedFiles(GetCachedFilesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/GetCachedModels", ReplyAction="*")]
        GetCachedModelsResponse GetCachedModels(GetCachedModelsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/GetSyncServiceStatus", ReplyAction="*")]
        GetSyncServiceStatusResponse GetSyncServiceStatus(GetSyncServiceStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/StartSyncService", ReplyAction="*")]
        StartSyncServiceResponse StartSyncService(StartSyncServiceRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Cache/StopSyncService", ReplyAction="*")]
        StopSyncServiceResponse StopSyncService(StopSyncServiceRequest request);
    }
}
