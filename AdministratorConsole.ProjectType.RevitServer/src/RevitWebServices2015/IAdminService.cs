namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015
{
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "RevitWebServices2015.IAdminService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IAdminService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/ServerProperties", ReplyAction = "http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServerProperties ServerProperties(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Contents", ReplyAction = "http://tempuri.org/IAdminService/ContentsResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.FolderContents Contents(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/DirectoryData", ReplyAction = "http://tempuri.org/IAdminService/DirectoryDataResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.DirectoryData DirectoryData(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/ModelInfoData", ReplyAction = "http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ModelInfoData ModelInfoData(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/NewFolder", ReplyAction = "http://tempuri.org/IAdminService/NewFolderResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.NewFolderData NewFolder(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Delete", ReplyAction = "http://tempuri.org/IAdminService/DeleteResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.DeleteData Delete(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Rename", ReplyAction = "http://tempuri.org/IAdminService/RenameResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.RenameData Rename(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Paste", ReplyAction = "http://tempuri.org/IAdminService/PasteResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteData Paste(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteAction pasteAction, bool replaceExisting);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction = "http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteOnDestinationData PasteOnDestination(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteEvent pasteEvent);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction = "http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteOnDestinationData PasteOnDestinationCancel(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteEvent pasteEvent);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/PasteOnSource", ReplyAction = "http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteOnSourceData PasteOnSource(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.PasteEvent pasteEvent);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Lock", ReplyAction = "http://tempuri.org/IAdminService/LockResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.LockData Lock(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/Unlock", ReplyAction = "http://tempuri.org/IAdminService/UnlockResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.UnlockData Unlock(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/CancelLock", ReplyAction = "http://tempuri.org/IAdminService/CancelLockResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.CancelLockData CancelLock(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/CurrentLockState", ReplyAction = "http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.LockStateData CurrentLockState(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/LockedDescendents", ReplyAction = "http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.LockedDescendentsData LockedDescendents(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction = "http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.UnlockDescendentsData UnlockDescendents(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/ModelHistory", ReplyAction = "http://tempuri.org/IAdminService/ModelHistoryResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ModelHistoryData ModelHistory(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath);
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction = "http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ImageData ModelThumbnail(out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.AdminFault adminFault, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2015.Size previewSize);
    }
}
