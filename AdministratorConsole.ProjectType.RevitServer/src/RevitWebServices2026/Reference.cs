namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PasteEvent", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Adm" +
        "in.Service")]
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
    [System.Runtime.Serialization.DataContractAttribute(Name="LockState", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Adm" +
        "in.Service")]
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersion", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Adm" +
        "in.Service")]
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
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2021 = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2022 = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2023 = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2024 = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2025 = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2026 = 16,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerRole", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Adm" +
        "in.Service")]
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RevitWebServices2026.IAdminService")]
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
