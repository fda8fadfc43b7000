namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AdminServiceClient : System.ServiceModel.ClientBase<IAdminService>, IAdminService {

        public AdminServiceClient() {
        }

        public AdminServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public AdminServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public AdminServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public AdminServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ServerPropertiesResponse IAdminService.ServerProperties(ServerPropertiesRequest request) {
            return base.Channel.ServerProperties(request);
        }

        public ServerProperties ServerProperties(ServiceSessionToken sessionToken, string executingServerName, out AdminFault adminFault) {
            ServerPropertiesRequest inValue = new ServerPropertiesRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            ServerPropertiesResponse retVal = ((IAdminService)(this)).ServerProperties(inValue);
            adminFault = retVal.adminFault;
            return retVal.ServerPropertiesResult;
        }
        
        public System.Threading.Tasks.Task<ServerPropertiesResponse> ServerPropertiesAsync(ServerPropertiesRequest request) {
            return base.Channel.ServerPropertiesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ContentsResponse IAdminService.Contents(ContentsRequest request) {
            return base.Channel.Contents(request);
        }
        
        public FolderContents Contents(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdminFault adminFault) {
            ContentsRequest inValue = new ContentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            ContentsResponse retVal = ((IAdminService)(this)).Contents(inValue);
            adminFault = retVal.adminFault;
            return retVal.ContentsResult;
        }
        
        public System.Threading.Tasks.Task<ContentsResponse> ContentsAsync(ContentsRequest request) {
            return base.Channel.ContentsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DirectoryDataResponse IAdminService.DirectoryData(DirectoryDataRequest request) {
            return base.Channel.DirectoryData(request);
        }
        
        public DirectoryData DirectoryData(ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdminFault adminFault) {
            DirectoryDataRequest inValue = new DirectoryDataRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            DirectoryDataResponse retVal = ((IAdminService)(this)).DirectoryData(inValue);
            adminFault = retVal.adminFault;
            return retVal.DirectoryDataResult;
        }
        
        public System.Threading.Tasks.Task<DirectoryDataResponse> DirectoryDataAsync(DirectoryDataRequest request) {
            return base.Channel.DirectoryDataAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ModelInfoDataResponse IAdminService.ModelInfoData(ModelInfoDataRequest request) {
            return base.Channel.ModelInfoData(request);
        }
        
        public ModelInfoData ModelInfoData(ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, out AdminFault adminFault) {
            ModelInfoDataRequest inValue = new ModelInfoDataRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            ModelInfoDataResponse retVal = ((IAdminService)(this)).ModelInfoData(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelInfoDataResult;
        }
        
        public System.Threading.Tasks.Task<ModelInfoDataResponse> ModelInfoDataAsync(ModelInfoDataRequest request) {
            return base.Channel.ModelInfoDataAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NewFolderResponse IAdminService.NewFolder(NewFolderRequest request) {
            return base.Channel.NewFolder(request);
        }
        
        public NewFolderData NewFolder(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName, out AdminFault adminFault) {
            NewFolderRequest inValue = new NewFolderRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            inValue.newFolderName = newFolderName;
            NewFolderResponse retVal = ((IAdminService)(this)).NewFolder(inValue);
            adminFault = retVal.adminFault;
            return retVal.NewFolderResult;
        }
        
        public System.Threading.Tasks.Task<NewFolderResponse> NewFolderAsync(NewFolderRequest request) {
            return base.Channel.NewFolderAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteResponse IAdminService.Delete(DeleteRequest request) {
            return base.Channel.Delete(request);
        }
        
        public DeleteData Delete(ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdminFault adminFault) {
            DeleteRequest inValue = new DeleteRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            DeleteResponse retVal = ((IAdminService)(this)).Delete(inValue);
            adminFault = retVal.adminFault;
            return retVal.DeleteResult;
        }
        
        public System.Threading.Tasks.Task<DeleteResponse> DeleteAsync(DeleteRequest request) {
            return base.Channel.DeleteAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RenameResponse IAdminService.Rename(RenameRequest request) {
            return base.Channel.Rename(request);
        }
        
        public RenameData Rename(ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName, out AdminFault adminFault) {
            RenameRequest inValue = new RenameRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            inValue.oldName = oldName;
            inValue.newName = newName;
            RenameResponse retVal = ((IAdminService)(this)).Rename(inValue);
            adminFault = retVal.adminFault;
            return retVal.RenameResult;
        }
        
        public System.Threading.Tasks.Task<RenameResponse> RenameAsync(RenameRequest request) {
            return base.Channel.RenameAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PasteResponse IAdminService.Paste(PasteRequest request) {
            return base.Channel.Paste(request);
        }
        
        public PasteData Paste(ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, bool replaceExisting, out AdminFault adminFault) {
            PasteRequest inValue = new PasteRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.replaceExisting = replaceExisting;
            PasteResponse retVal = ((IAdminService)(this)).Paste(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteResult;
        }
        
        public System.Threading.Tasks.Task<PasteResponse> PasteAsync(PasteRequest request) {
            return base.Channel.PasteAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PasteOnDestinationResponse IAdminService.PasteOnDestination(PasteOnDestinationRequest request) {
            return base.Channel.PasteOnDestination(request);
        }
        
        public PasteOnDestinationData PasteOnDestination(ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent, out AdminFault adminFault) {
            PasteOnDestinationRequest inValue = new PasteOnDestinationRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.sourceServer = sourceServer;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            PasteOnDestinationResponse retVal = ((IAdminService)(this)).PasteOnDestination(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnDestinationResult;
        }
        
        public System.Threading.Tasks.Task<PasteOnDestinationResponse> PasteOnDestinationAsync(PasteOnDestinationRequest request) {
            return base.Channel.PasteOnDestinationAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PasteOnDestinationCancelResponse IAdminService.PasteOnDestinationCancel(PasteOnDestinationCancelRequest request) {
            return base.Channel.PasteOnDestinationCancel(request);
        }
        
        public PasteOnDestinationData PasteOnDestinationCancel(ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent, out AdminFault adminFault) {
            PasteOnDestinationCancelRequest inValue = new PasteOnDestinationCancelRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.sourceServer = sourceServer;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            PasteOnDestinationCancelResponse retVal = ((IAdminService)(this)).PasteOnDestinationCancel(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnDestinationCancelResult;
        }
        
        public System.Threading.Tasks.Task<PasteOnDestinationCancelResponse> PasteOnDestinationCancelAsync(PasteOnDestinationCancelRequest request) {
            return base.Channel.PasteOnDestinationCancelAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PasteOnSourceResponse IAdminService.PasteOnSource(PasteOnSourceRequest request) {
            return base.Channel.PasteOnSource(request);
        }
        
        public PasteOnSourceData PasteOnSource(ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent, out AdminFault adminFault) {
            PasteOnSourceRequest inValue = new PasteOnSourceRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.destinationServer = destinationServer;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            PasteOnSourceResponse retVal = ((IAdminService)(this)).PasteOnSource(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnSourceResult;
        }
        
        public System.Threading.Tasks.Task<PasteOnSourceResponse> PasteOnSourceAsync(PasteOnSourceRequest request) {
            return base.Channel.PasteOnSourceAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LockResponse IAdminService.Lock(LockRequest request) {
            return base.Channel.Lock(request);
        }
        
        public LockData Lock(ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdminFault adminFault) {
            LockRequest inValue = new LockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            LockResponse retVal = ((IAdminService)(this)).Lock(inValue);
            adminFault = retVal.adminFault;
            return retVal.LockResult;
        }
        
        public System.Threading.Tasks.Task<LockResponse> LockAsync(LockRequest request) {
            return base.Channel.LockAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UnlockResponse IAdminService.Unlock(UnlockRequest request) {
            return base.Channel.Unlock(request);
        }
        
        public UnlockData Unlock(ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist, out AdminFault adminFault) {
            UnlockRequest inValue = new UnlockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            inValue.pathMustExist = pathMustExist;
            UnlockResponse retVal = ((IAdminService)(this)).Unlock(inValue);
            adminFault = retVal.adminFault;
            return retVal.UnlockResult;
        }
        
        public System.Threading.Tasks.Task<UnlockResponse> UnlockAsync(UnlockRequest request) {
            return base.Channel.UnlockAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelLockResponse IAdminService.CancelLock(CancelLockRequest request) {
            return base.Channel.CancelLock(request);
        }
        
        public CancelLockData CancelLock(ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdminFault adminFault) {
            CancelLockRequest inValue = new CancelLockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            CancelLockResponse retVal = ((IAdminService)(this)).CancelLock(inValue);
            adminFault = retVal.adminFault;
            return retVal.CancelLockResult;
        }
        
        public System.Threading.Tasks.Task<CancelLockResponse> CancelLockAsync(CancelLockRequest request) {
            return base.Channel.CancelLockAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CurrentLockStateResponse IAdminService.CurrentLockState(CurrentLockStateRequest request) {
            return base.Channel.CurrentLockState(request);
        }
        
        public LockStateData CurrentLockState(ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdminFault adminFault) {
            CurrentLockStateRequest inValue = new CurrentLockStateRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            CurrentLockStateResponse retVal = ((IAdminService)(this)).CurrentLockState(inValue);
            adminFault = retVal.adminFault;
            return retVal.CurrentLockStateResult;
        }
        
        public System.Threading.Tasks.Task<CurrentLockStateResponse> CurrentLockStateAsync(CurrentLockStateRequest request) {
            return base.Channel.CurrentLockStateAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LockedDescendentsResponse IAdminService.LockedDescendents(LockedDescendentsRequest request) {
            return base.Channel.LockedDescendents(request);
        }
        
        public LockedDescendentsData LockedDescendents(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdminFault adminFault) {
            LockedDescendentsRequest inValue = new LockedDescendentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            LockedDescendentsResponse retVal = ((IAdminService)(this)).LockedDescendents(inValue);
            adminFault = retVal.adminFault;
            return retVal.LockedDescendentsResult;
        }
        
        public System.Threading.Tasks.Task<LockedDescendentsResponse> LockedDescendentsAsync(LockedDescendentsRequest request) {
            return base.Channel.LockedDescendentsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UnlockDescendentsResponse IAdminService.UnlockDescendents(UnlockDescendentsRequest request) {
            return base.Channel.UnlockDescendents(request);
        }
        
        public UnlockDescendentsData UnlockDescendents(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdminFault adminFault) {
            UnlockDescendentsRequest inValue = new UnlockDescendentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            UnlockDescendentsResponse retVal = ((IAdminService)(this)).UnlockDescendents(inValue);
            adminFault = retVal.adminFault;
            return retVal.UnlockDescendentsResult;
        }
        
        public System.Threading.Tasks.Task<UnlockDescendentsResponse> UnlockDescendentsAsync(UnlockDescendentsRequest request) {
            return base.Channel.UnlockDescendentsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ModelHistoryResponse IAdminService.ModelHistory(ModelHistoryRequest request) {
            return base.Channel.ModelHistory(request);
        }
        
        public ModelHistoryData ModelHistory(ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, out AdminFault adminFault) {
            ModelHistoryRequest inValue = new ModelHistoryRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            ModelHistoryResponse retVal = ((IAdminService)(this)).ModelHistory(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelHistoryResult;
        }
        
        public System.Threading.Tasks.Task<ModelHistoryResponse> ModelHistoryAsync(ModelHistoryRequest request) {
            return base.Channel.ModelHistoryAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ModelThumbnailResponse IAdminService.ModelThumbnail(ModelThumbnailRequest request) {
            return base.Channel.ModelThumbnail(request);
        }
        
        public ImageData ModelThumbnail(ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, Size previewSize, out AdminFault adminFault) {
            ModelThumbnailRequest inValue = new ModelThumbnailRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            inValue.previewSize = previewSize;
            ModelThumbnailResponse retVal = ((IAdminService)(this)).ModelThumbnail(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelThumbnailResult;
        }
        
        public System.Threading.Tasks.Task<ModelThumbnailResponse> ModelThumbnailAsync(ModelThumbnailRequest request) {
            return base.Channel.ModelThumbnailAsync(request);
        }
    }
}
