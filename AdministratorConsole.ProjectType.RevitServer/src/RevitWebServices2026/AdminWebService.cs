#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ServerProperties", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ServerPropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        public ServerPropertiesRequest() {
        }
        
        public ServerPropertiesRequest(ServiceSessionToken sessionToken, string executingServerName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ServerPropertiesResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ServerPropertiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServerProperties ServerPropertiesResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ServerPropertiesResponse() {
        }
        
        public ServerPropertiesResponse(ServerProperties ServerPropertiesResult, AdminFault adminFault) {
            this.ServerPropertiesResult = ServerPropertiesResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Contents", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ContentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        public ContentsRequest() {
        }
        
        public ContentsRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ContentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ContentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public FolderContents ContentsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ContentsResponse() {
        }
        
        public ContentsResponse(FolderContents ContentsResult, AdminFault adminFault) {
            this.ContentsResult = ContentsResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DirectoryData", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DirectoryDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public DirectoryDataRequest() {
        }
        
        public DirectoryDataRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DirectoryDataResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DirectoryDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DirectoryData DirectoryDataResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public DirectoryDataResponse() {
        }
        
        public DirectoryDataResponse(DirectoryData DirectoryDataResult, AdminFault adminFault) {
            this.DirectoryDataResult = DirectoryDataResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelInfoData", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelInfoDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeModelPath;
        
        public ModelInfoDataRequest() {
        }
        
        public ModelInfoDataRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeModelPath = relativeModelPath;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelInfoDataResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelInfoDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ModelInfoData ModelInfoDataResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public ModelInfoDataResponse() {
        }
        
        public ModelInfoDataResponse(ModelInfoData ModelInfoDataResult, AdminFault adminFault) {
            this.ModelInfoDataResult = ModelInfoDataResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="NewFolder", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class NewFolderRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string newFolderName;
        
        public NewFolderRequest() {
        }
        
        public NewFolderRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
            this.newFolderName = newFolderName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="NewFolderResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class NewFolderResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public NewFolderData NewFolderResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public NewFolderResponse() {
        }
        
        public NewFolderResponse(NewFolderData NewFolderResult, AdminFault adminFault) {
            this.NewFolderResult = NewFolderResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Delete", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DeleteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public DeleteRequest() {
        }
        
        public DeleteRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DeleteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DeleteData DeleteResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public DeleteResponse() {
        }
        
        public DeleteResponse(DeleteData DeleteResult, AdminFault adminFault) {
            this.DeleteResult = DeleteResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Rename", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RenameRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string oldName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string newName;
        
        public RenameRequest() {
        }
        
        public RenameRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
            this.oldName = oldName;
            this.newName = newName;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RenameResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RenameResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public RenameData RenameResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public RenameResponse() {
        }
        
        public RenameResponse(RenameData RenameResult, AdminFault adminFault) {
            this.RenameResult = RenameResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Paste", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public bool replaceExisting;
        
        public PasteRequest() {
        }
        
        public PasteRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, bool replaceExisting) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.replaceExisting = replaceExisting;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteData PasteResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteResponse() {
        }
        
        public PasteResponse(PasteData PasteResult, AdminFault adminFault) {
            this.PasteResult = PasteResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestination", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string sourceServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public PasteEvent pasteEvent;
        
        public PasteOnDestinationRequest() {
        }
        
        public PasteOnDestinationRequest(ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.sourceServer = sourceServer;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnDestinationData PasteOnDestinationResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnDestinationResponse() {
        }
        
        public PasteOnDestinationResponse(PasteOnDestinationData PasteOnDestinationResult, AdminFault adminFault) {
            this.PasteOnDestinationResult = PasteOnDestinationResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string sourceServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public PasteEvent pasteEvent;
        
        public PasteOnDestinationCancelRequest() {
        }
        
        public PasteOnDestinationCancelRequest(ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.sourceServer = sourceServer;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnDestinationData PasteOnDestinationCancelResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnDestinationCancelResponse() {
        }
        
        public PasteOnDestinationCancelResponse(PasteOnDestinationData PasteOnDestinationCancelResult, AdminFault adminFault) {
            this.PasteOnDestinationCancelResult = PasteOnDestinationCancelResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnSource", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnSourceRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string destinationServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public PasteEvent pasteEvent;
        
        public PasteOnSourceRequest() {
        }
        
        public PasteOnSourceRequest(ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeSourcePath = relativeSourcePath;
            this.destinationServer = destinationServer;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnSourceResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnSourceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public PasteOnSourceData PasteOnSourceResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public PasteOnSourceResponse() {
        }
        
        public PasteOnSourceResponse(PasteOnSourceData PasteOnSourceResult, AdminFault adminFault) {
            this.PasteOnSourceResult = PasteOnSourceResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Lock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public LockRequest() {
        }
        
        public LockRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public LockData LockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdminFault adminFault;
        
        public LockResponse() {
        }
        
        public LockResponse(LockData LockResult, AdminFault adminFault) {
            this.LockResult = LockResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Unlock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public bool pathMustExist;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
            this.pathMustExist = pathMustExist;
        }
    }
}

#pragma warning restore 1591
