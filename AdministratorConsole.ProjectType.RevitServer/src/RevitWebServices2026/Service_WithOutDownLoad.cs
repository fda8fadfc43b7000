#pragma warning disable 1591

namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026 {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestination", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string sourceServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent;
        
        public PasteOnDestinationRequest() {
        }
        
        public PasteOnDestinationRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.sourceServer = sourceServer;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnDestinationData PasteOnDestinationResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public PasteOnDestinationResponse() {
        }
        
        public PasteOnDestinationResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnDestinationData PasteOnDestinationResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.PasteOnDestinationResult = PasteOnDestinationResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string sourceServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent;
        
        public PasteOnDestinationCancelRequest() {
        }
        
        public PasteOnDestinationCancelRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.sourceServer = sourceServer;
            this.relativeSourcePath = relativeSourcePath;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnDestinationCancelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnDestinationCancelResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnDestinationData PasteOnDestinationCancelResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public PasteOnDestinationCancelResponse() {
        }
        
        public PasteOnDestinationCancelResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnDestinationData PasteOnDestinationCancelResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.PasteOnDestinationCancelResult = PasteOnDestinationCancelResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnSource", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnSourceRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeSourcePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string destinationServer;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string relativeDestinationPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent;
        
        public PasteOnSourceRequest() {
        }
        
        public PasteOnSourceRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteEvent pasteEvent) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeSourcePath = relativeSourcePath;
            this.destinationServer = destinationServer;
            this.relativeDestinationPath = relativeDestinationPath;
            this.pasteAction = pasteAction;
            this.pasteEvent = pasteEvent;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PasteOnSourceResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class PasteOnSourceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnSourceData PasteOnSourceResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public PasteOnSourceResponse() {
        }
        
        public PasteOnSourceResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.PasteOnSourceData PasteOnSourceResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.PasteOnSourceResult = PasteOnSourceResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Lock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public LockRequest() {
        }
        
        public LockRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockData LockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public LockResponse() {
        }
        
        public LockResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockData LockResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.LockResult = LockResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Unlock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public bool pathMustExist;
        
        public UnlockRequest() {
        }
        
        public UnlockRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
            this.pathMustExist = pathMustExist;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnlockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockData UnlockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public UnlockResponse() {
        }
        
        public UnlockResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockData UnlockResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.UnlockResult = UnlockResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CancelLock", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CancelLockRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public CancelLockRequest() {
        }
        
        public CancelLockRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CancelLockResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CancelLockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.CancelLockData CancelLockResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public CancelLockResponse() {
        }
        
        public CancelLockResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.CancelLockData CancelLockResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.CancelLockResult = CancelLockResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CurrentLockState", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CurrentLockStateRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativePath;
        
        public CurrentLockStateRequest() {
        }
        
        public CurrentLockStateRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativePath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativePath = relativePath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CurrentLockStateResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CurrentLockStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockStateData CurrentLockStateResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public CurrentLockStateResponse() {
        }
        
        public CurrentLockStateResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockStateData CurrentLockStateResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.CurrentLockStateResult = CurrentLockStateResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LockedDescendents", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockedDescendentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        public LockedDescendentsRequest() {
        }
        
        public LockedDescendentsRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LockedDescendentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LockedDescendentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockedDescendentsData LockedDescendentsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public LockedDescendentsResponse() {
        }
        
        public LockedDescendentsResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.LockedDescendentsData LockedDescendentsResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.LockedDescendentsResult = LockedDescendentsResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnlockDescendents", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockDescendentsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        public UnlockDescendentsRequest() {
        }
        
        public UnlockDescendentsRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnlockDescendentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class UnlockDescendentsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockDescendentsData UnlockDescendentsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public UnlockDescendentsResponse() {
        }
        
        public UnlockDescendentsResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.UnlockDescendentsData UnlockDescendentsResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.UnlockDescendentsResult = UnlockDescendentsResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelHistory", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelHistoryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeModelPath;
        
        public ModelHistoryRequest() {
        }
        
        public ModelHistoryRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeModelPath = relativeModelPath;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelHistoryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelHistoryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelHistoryData ModelHistoryResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public ModelHistoryResponse() {
        }
        
        public ModelHistoryResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ModelHistoryData ModelHistoryResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.ModelHistoryResult = ModelHistoryResult;
            this.adminFault = adminFault;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelThumbnail", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelThumbnailRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeModelPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.Size previewSize;
        
        public ModelThumbnailRequest() {
        }
        
        public ModelThumbnailRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.Size previewSize) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeModelPath = relativeModelPath;
            this.previewSize = previewSize;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ModelThumbnailResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ModelThumbnailResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ImageData ModelThumbnailResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault;
        
        public ModelThumbnailResponse() {
        }
        
        public ModelThumbnailResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.ImageData ModelThumbnailResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026.AdminFault adminFault) {
            this.ModelThumbnailResult = ModelThumbnailResult;
            this.adminFault = adminFault;
        }
    }
}

#pragma warning restore 1591
