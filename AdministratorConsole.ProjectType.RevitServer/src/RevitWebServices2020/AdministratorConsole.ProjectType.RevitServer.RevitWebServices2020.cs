namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2020 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RevitWebServices2020.IAdminService")]
    public interface IAdminService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ServerProperties", ReplyAction="http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        ServerPropertiesResponse ServerProperties(ServerPropertiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ServerProperties", ReplyAction="http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        System.Threading.Tasks.Task<ServerPropertiesResponse> ServerPropertiesAsync(ServerPropertiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Contents", ReplyAction="http://tempuri.org/IAdminService/ContentsResponse")]
        ContentsResponse Contents(ContentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Contents", ReplyAction="http://tempuri.org/IAdminService/ContentsResponse")]
        System.Threading.Tasks.Task<ContentsResponse> ContentsAsync(ContentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/DirectoryData", ReplyAction="http://tempuri.org/IAdminService/DirectoryDataResponse")]
        DirectoryDataResponse DirectoryData(DirectoryDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/DirectoryData", ReplyAction="http://tempuri.org/IAdminService/DirectoryDataResponse")]
        System.Threading.Tasks.Task<DirectoryDataResponse> DirectoryDataAsync(DirectoryDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelInfoData", ReplyAction="http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        ModelInfoDataResponse ModelInfoData(ModelInfoDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelInfoData", ReplyAction="http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        System.Threading.Tasks.Task<ModelInfoDataResponse> ModelInfoDataAsync(ModelInfoDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/NewFolder", ReplyAction="http://tempuri.org/IAdminService/NewFolderResponse")]
        NewFolderResponse NewFolder(NewFolderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/NewFolder", ReplyAction="http://tempuri.org/IAdminService/NewFolderResponse")]
        System.Threading.Tasks.Task<NewFolderResponse> NewFolderAsync(NewFolderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Delete", ReplyAction="http://tempuri.org/IAdminService/DeleteResponse")]
        DeleteResponse Delete(DeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Delete", ReplyAction="http://tempuri.org/IAdminService/DeleteResponse")]
        System.Threading.Tasks.Task<DeleteResponse> DeleteAsync(DeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Rename", ReplyAction="http://tempuri.org/IAdminService/RenameResponse")]
        RenameResponse Rename(RenameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Rename", ReplyAction="http://tempuri.org/IAdminService/RenameResponse")]
        System.Threading.Tasks.Task<RenameResponse> RenameAsync(RenameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Paste", ReplyAction="http://tempuri.org/IAdminService/PasteResponse")]
        PasteResponse Paste(PasteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Paste", ReplyAction="http://tempuri.org/IAdminService/PasteResponse")]
        System.Threading.Tasks.Task<PasteResponse> PasteAsync(PasteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        PasteOnDestinationResponse PasteOnDestination(PasteOnDestinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        System.Threading.Tasks.Task<PasteOnDestinationResponse> PasteOnDestinationAsync(PasteOnDestinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        PasteOnDestinationCancelResponse PasteOnDestinationCancel(PasteOnDestinationCancelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        System.Threading.Tasks.Task<PasteOnDestinationCancelResponse> PasteOnDestinationCancelAsync(PasteOnDestinationCancelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnSource", ReplyAction="http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        PasteOnSourceResponse PasteOnSource(PasteOnSourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnSource", ReplyAction="http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        System.Threading.Tasks.Task<PasteOnSourceResponse> PasteOnSourceAsync(PasteOnSourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Lock", ReplyAction="http://tempuri.org/IAdminService/LockResponse")]
        LockResponse Lock(LockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Lock", ReplyAction="http://tempuri.org/IAdminService/LockResponse")]
        System.Threading.Tasks.Task<LockResponse> LockAsync(LockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Unlock", ReplyAction="http://tempuri.org/IAdminService/UnlockResponse")]
        UnlockResponse Unlock(UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Unlock", ReplyAction="http://tempuri.org/IAdminService/UnlockResponse")]
        System.Threading.Tasks.Task<UnlockResponse> UnlockAsync(UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CancelLock", ReplyAction="http://tempuri.org/IAdminService/CancelLockResponse")]
        CancelLockResponse CancelLock(CancelLockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CancelLock", ReplyAction="http://tempuri.org/IAdminService/CancelLockResponse")]
        System.Threading.Tasks.Task<CancelLockResponse> CancelLockAsync(CancelLockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CurrentLockState", ReplyAction="http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        CurrentLockStateResponse CurrentLockState(CurrentLockStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CurrentLockState", ReplyAction="http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        System.Threading.Tasks.Task<CurrentLockStateResponse> CurrentLockStateAsync(CurrentLockStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/LockedDescendents", ReplyAction="http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        LockedDescendentsResponse LockedDescendents(LockedDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/LockedDescendents", ReplyAction="http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        System.Threading.Tasks.Task<LockedDescendentsResponse> LockedDescendentsAsync(LockedDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction="http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        UnlockDescendentsResponse UnlockDescendents(UnlockDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction="http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        System.Threading.Tasks.Task<UnlockDescendentsResponse> UnlockDescendentsAsync(UnlockDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelHistory", ReplyAction="http://tempuri.org/IAdminService/ModelHistoryResponse")]
        ModelHistoryResponse ModelHistory(ModelHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelHistory", ReplyAction="http://tempuri.org/IAdminService/ModelHistoryResponse")]
        System.Threading.Tasks.Task<ModelHistoryResponse> ModelHistoryAsync(ModelHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction="http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        ModelThumbnailResponse ModelThumbnail(ModelThumbnailRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction="http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        System.Threading.Tasks.Task<ModelThumbnailResponse> ModelThumbnailAsync(ModelThumbnailRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LockState", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum LockState : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unlocked = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Locked = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HasLockedAncestor = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HasLockedDescendent = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unlocking = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Locking = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModelLockOptions", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum ModelLockOptions : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Read = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Write = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModelLockType", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum ModelLockType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Data = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Permissions = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PasteAction", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum PasteAction : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Copy = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Move = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PasteEvent", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum PasteEvent : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Start = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cancel = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Clear = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndWithSuccess = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndWithCancel = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndWithFailure = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersion", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum ProductVersion : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2011 = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2012 = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2013 = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2014 = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2015 = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2016 = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2017 = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2018 = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2019 = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2020 = 10,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerRole", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum ServerRole : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Host = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Accelerator = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Admin = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cloud = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotARevitServer = 4,
    }
}
namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2021 {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Fault", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.Servi" +
        "ce")]
    public enum Fault : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        System = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotAvailable = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotHost = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ListFailed = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsEmpty = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathDoesNotExist = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathAlreadyExists = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsTooLong = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsAModel = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsNotAModel = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DestinationIsSource = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DestinationIsUnderSource = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidName = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidCharacters = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadFailed = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockAlreadyLocked = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockFailed = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockHasLockedAncestor = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockHasLockedDescendent = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockLockInProgress = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockPathDoesNotExist = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockUnlockInProgress = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockAlreadyUnlocked = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockFailed = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockHasLockedAncestor = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockHasLockedDescendent = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockLockInProgress = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockPathDoesNotExist = 27,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockUnlockInProgress = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockAlreadyLocked = 29,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockAlreadyUnlocked = 30,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockHasLockedAncestor = 31,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockHasLockedDescendent = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockUnlockInProgress = 33,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockFailed = 34,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unsupported = 35,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModelCorrupted = 36,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PasteOnDestinationOperationCanceled = 37,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PasteOnDestinationOperationFailed = 38,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidLockContext = 39,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateLockContextNotLocked = 40,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteInProgress = 41,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteNotInProgress = 42,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteAlreadyFailed = 43,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteAlreadySucceeded = 44,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExtractModelThumbnailFailed = 45,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        InUse = 46,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        EntitlementsFailed = 47,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RevitWebServices2021.IAdminService")]
    public interface IAdminService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ServerProperties", ReplyAction="http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        ServerPropertiesResponse ServerProperties(ServerPropertiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ServerProperties", ReplyAction="http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        System.Threading.Tasks.Task<ServerPropertiesResponse> ServerPropertiesAsync(ServerPropertiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Contents", ReplyAction="http://tempuri.org/IAdminService/ContentsResponse")]
        ContentsResponse Contents(ContentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Contents", ReplyAction="http://tempuri.org/IAdminService/ContentsResponse")]
        System.Threading.Tasks.Task<ContentsResponse> ContentsAsync(ContentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/DirectoryData", ReplyAction="http://tempuri.org/IAdminService/DirectoryDataResponse")]
        DirectoryDataResponse DirectoryData(DirectoryDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/DirectoryData", ReplyAction="http://tempuri.org/IAdminService/DirectoryDataResponse")]
        System.Threading.Tasks.Task<DirectoryDataResponse> DirectoryDataAsync(DirectoryDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelInfoData", ReplyAction="http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        ModelInfoDataResponse ModelInfoData(ModelInfoDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelInfoData", ReplyAction="http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        System.Threading.Tasks.Task<ModelInfoDataResponse> ModelInfoDataAsync(ModelInfoDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/NewFolder", ReplyAction="http://tempuri.org/IAdminService/NewFolderResponse")]
        NewFolderResponse NewFolder(NewFolderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/NewFolder", ReplyAction="http://tempuri.org/IAdminService/NewFolderResponse")]
        System.Threading.Tasks.Task<NewFolderResponse> NewFolderAsync(NewFolderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Delete", ReplyAction="http://tempuri.org/IAdminService/DeleteResponse")]
        DeleteResponse Delete(DeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Delete", ReplyAction="http://tempuri.org/IAdminService/DeleteResponse")]
        System.Threading.Tasks.Task<DeleteResponse> DeleteAsync(DeleteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Rename", ReplyAction="http://tempuri.org/IAdminService/RenameResponse")]
        RenameResponse Rename(RenameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Rename", ReplyAction="http://tempuri.org/IAdminService/RenameResponse")]
        System.Threading.Tasks.Task<RenameResponse> RenameAsync(RenameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Paste", ReplyAction="http://tempuri.org/IAdminService/PasteResponse")]
        PasteResponse Paste(PasteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Paste", ReplyAction="http://tempuri.org/IAdminService/PasteResponse")]
        System.Threading.Tasks.Task<PasteResponse> PasteAsync(PasteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        PasteOnDestinationResponse PasteOnDestination(PasteOnDestinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        System.Threading.Tasks.Task<PasteOnDestinationResponse> PasteOnDestinationAsync(PasteOnDestinationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        PasteOnDestinationCancelResponse PasteOnDestinationCancel(PasteOnDestinationCancelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        System.Threading.Tasks.Task<PasteOnDestinationCancelResponse> PasteOnDestinationCancelAsync(PasteOnDestinationCancelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnSource", ReplyAction="http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        PasteOnSourceResponse PasteOnSource(PasteOnSourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnSource", ReplyAction="http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        System.Threading.Tasks.Task<PasteOnSourceResponse> PasteOnSourceAsync(PasteOnSourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Lock", ReplyAction="http://tempuri.org/IAdminService/LockResponse")]
        LockResponse Lock(LockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Lock", ReplyAction="http://tempuri.org/IAdminService/LockResponse")]
        System.Threading.Tasks.Task<LockResponse> LockAsync(LockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Unlock", ReplyAction="http://tempuri.org/IAdminService/UnlockResponse")]
        UnlockResponse Unlock(UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Unlock", ReplyAction="http://tempuri.org/IAdminService/UnlockResponse")]
        System.Threading.Tasks.Task<UnlockResponse> UnlockAsync(UnlockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CancelLock", ReplyAction="http://tempuri.org/IAdminService/CancelLockResponse")]
        CancelLockResponse CancelLock(CancelLockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CancelLock", ReplyAction="http://tempuri.org/IAdminService/CancelLockResponse")]
        System.Threading.Tasks.Task<CancelLockResponse> CancelLockAsync(CancelLockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CurrentLockState", ReplyAction="http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        CurrentLockStateResponse CurrentLockState(CurrentLockStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CurrentLockState", ReplyAction="http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        System.Threading.Tasks.Task<CurrentLockStateResponse> CurrentLockStateAsync(CurrentLockStateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/LockedDescendents", ReplyAction="http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        LockedDescendentsResponse LockedDescendents(LockedDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/LockedDescendents", ReplyAction="http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        System.Threading.Tasks.Task<LockedDescendentsResponse> LockedDescendentsAsync(LockedDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction="http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        UnlockDescendentsResponse UnlockDescendents(UnlockDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction="http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        System.Threading.Tasks.Task<UnlockDescendentsResponse> UnlockDescendentsAsync(UnlockDescendentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelHistory", ReplyAction="http://tempuri.org/IAdminService/ModelHistoryResponse")]
        ModelHistoryResponse ModelHistory(ModelHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelHistory", ReplyAction="http://tempuri.org/IAdminService/ModelHistoryResponse")]
        System.Threading.Tasks.Task<ModelHistoryResponse> ModelHistoryAsync(ModelHistoryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction="http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        ModelThumbnailResponse ModelThumbnail(ModelThumbnailRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction="http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        System.Threading.Tasks.Task<ModelThumbnailResponse> ModelThumbnailAsync(ModelThumbnailRequest request);
    }
}
