namespace AdministratorConsole.Core.Models.DB.RevitCacheServices
{
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    using System.ServiceModel;


    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name = "ServiceControllerStatus", Namespace = "http://tempuri.org/Cache")]
    public enum ServiceControllerStatus
    {

        [EnumMemberAttribute()]
        ContinuePending = 0,

        [EnumMemberAttribute()]
        Paused = 1,

        [EnumMemberAttribute()]
        PausePending = 2,

        [EnumMemberAttribute()]
        Running = 3,

        [EnumMemberAttribute()]
        StartPending = 4,

        [EnumMemberAttribute()]
        Stopped = 5,

        [EnumMemberAttribute()]
        StopPending = 6,
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://tempuri.org/Cache", ConfigurationName = "RevitCacheServices.CacheServicesSoap")]
    public interface CacheServicesSoap
    {
        [OperationContractAttribute(Action = "http://tempuri.org/Cache/StartCaching", ReplyAction = "*")]
        StartCachingResponse StartCaching(StartCachingRequest request);

        [OperationContractAttribute(Action = "http://tempuri.org/Cache/PurgeCache", ReplyAction = "*")]
        PurgeCacheResponse PurgeCache(PurgeCacheRequest request);

        [OperationContractAttribute(Action = "http://tempuri.org/Cache/GetCachedFiles", ReplyAction = "*")]
        GetCachedFilesResponse GetCachedFiles(GetCachedFilesRequest request);

        [OperationContractAttribute(Action = "http://tempuri.org/Cache/GetSyncServiceStatus", ReplyAction = "*")]
        GetSyncServiceStatusResponse GetSyncServiceStatus(GetSyncServiceStatusRequest request);

        [OperationContractAttribute(Action = "http://tempuri.org/Cache/StartSyncService", ReplyAction = "*")]
        StartSyncServiceResponse StartSyncService(StartSyncServiceRequest request);

        [OperationContractAttribute(Action = "http://tempuri.org/Cache/StopSyncService", ReplyAction = "*")]
        StopSyncServiceResponse StopSyncService(StopSyncServiceRequest request);
    }
}
