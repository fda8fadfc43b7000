/*
 * Builds the client side of a SOAP admin service for server folders and models: message-contract
 * classes shape request and reply bodies, and AdminServiceClient sends them through a WCF
 * ClientBase channel. Each operation gets three client members. An explicit IAdminService member
 * forwards the whole request message to the channel. A public overload packs loose arguments into
 * a request, calls that explicit member, and splits the reply into a return value and an out
 * adminFault. A Task variant passes request and reply through unchanged. Replies carry the
 * service's fault as an ordinary body member beside the result, so callers check adminFault as
 * well as the result.
 */
namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022 {
    #pragma warning disable 1591
    
    /// <summary>
    /// Reply body for CurrentLockState. IsWrapped=true puts both members inside one
    /// CurrentLockStateResponse element in the tempuri.org namespace. The wrapper name, namespace
    /// and member names must match what the service sends, or WCF cannot bind the reply to these
    /// fields. DebuggerStepThrough makes the debugger step over the members instead of into them.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="CurrentLockStateResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class CurrentLockStateResponse {
        
        /// <summary>
        /// Order=0 makes the lock-state result the first element inside the wrapper.
        /// AdminServiceClient.CurrentLockState returns this field to its caller.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockStateData CurrentLockStateResult;
        
        /// <summary>
        /// Fault reported by the service for this call, read second (Order=1). The client's
        /// CurrentLockState overload copies it into its out parameter, so it arrives as data next
        /// to the result rather than as an exception.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault;
        
        /// <summary>
        /// Leaves both fields null until they are assigned or filled from a reply.
        /// </summary>
        public CurrentLockStateResponse() {
        }
        
        /// <summary>
        /// Sets both body members in one step, in the same result-then-fault pairing the wrapper
        /// carries.
        /// </summary>
        public CurrentLockStateResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockStateData CurrentLockStateResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            this.CurrentLockStateResult = CurrentLockStateResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <summary>
    /// Request body for LockedDescendents. Its wrapper element takes the operation name itself,
    /// while the reply's wrapper adds a Response suffix. Both spellings are matched against the
    /// service contract on the wire and must be kept exactly as written.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="LockedDescendents", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LockedDescendentsRequest {
        
        /// <summary>
        /// As in every request class in this file, the session token travels first (Order=0). The
        /// client passes the caller's token through without reading it.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken;
        
        /// <summary>
        /// Sent second (Order=1). It is copied unchanged from the caller's argument in the client's
        /// LockedDescendents overload.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        /// <summary>
        /// Folder path, sent third. The client adds no check or normalising, so an empty or null
        /// value goes to the service as given.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        /// <summary>
        /// Leaves all three members null. The client's LockedDescendents overload uses this form
        /// and then assigns the fields one by one.
        /// </summary>
        public LockedDescendentsRequest() {
        }
        
        /// <summary>
        /// Sets all three members in one step; the argument order follows the body order.
        /// </summary>
        public LockedDescendentsRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
        }
    }
    
    /// <summary>
    /// Reply body for LockedDescendents: a LockedDescendentsData result followed by the adminFault,
    /// both inside a LockedDescendentsResponse wrapper.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="LockedDescendentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LockedDescendentsResponse {
        
        /// <summary>
        /// Result element, read first. LockedDescendents on the client returns it.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsData LockedDescendentsResult;
        
        /// <summary>
        /// Second element; the client copies it to the caller's out parameter.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault;
        
        /// <summary>
        /// Both members stay null until set or filled from a reply.
        /// </summary>
        public LockedDescendentsResponse() {
        }
        
        /// <summary>
        /// Pairs a result with its fault, matching the two body members.
        /// </summary>
        public LockedDescendentsResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsData LockedDescendentsResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            this.LockedDescendentsResult = LockedDescendentsResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <summary>
    /// Request body for UnlockDescendents. It has the same three members in the same order as
    /// LockedDescendentsRequest and differs only in its wrapper name, which must match this
    /// operation.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="UnlockDescendents", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class UnlockDescendentsRequest {
        
        /// <summary>
        /// Session token, first in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken;
        
        /// <summary>
        /// Server name, second in the body, taken straight from the caller.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        /// <summary>
        /// Folder path, third in the body. As with the locked-descendents query, the path is passed
        /// without any client-side check.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeFolderPath;
        
        /// <summary>
        /// All members null until assigned; UnlockDescendents on the client fills them one by one.
        /// </summary>
        public UnlockDescendentsRequest() {
        }
        
        /// <summary>
        /// Sets token, server name and folder path together.
        /// </summary>
        public UnlockDescendentsRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeFolderPath = relativeFolderPath;
        }
    }
    
    /// <summary>
    /// Reply body for UnlockDescendents, holding an UnlockDescendentsData result and the adminFault
    /// in that order.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="UnlockDescendentsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class UnlockDescendentsResponse {
        
        /// <summary>
        /// First element; UnlockDescendents on the client returns it.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsData UnlockDescendentsResult;
        
        /// <summary>
        /// Second element, handed back through the client's out parameter.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault;
        
        /// <summary>
        /// Both members null until set.
        /// </summary>
        public UnlockDescendentsResponse() {
        }
        
        /// <summary>
        /// Sets result and fault together.
        /// </summary>
        public UnlockDescendentsResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsData UnlockDescendentsResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            this.UnlockDescendentsResult = UnlockDescendentsResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <summary>
    /// Request body for ModelHistory. It targets a model rather than a folder, so its third member
    /// is relativeModelPath instead of relativeFolderPath.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="ModelHistory", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ModelHistoryRequest {
        
        /// <summary>
        /// Session token, first in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken;
        
        /// <summary>
        /// Server name, second in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        /// <summary>
        /// Model path, third in the body. The member name is part of the wire format, so renaming
        /// it would stop the service from finding the value.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeModelPath;
        
        /// <summary>
        /// All members null until assigned by the client's ModelHistory overload.
        /// </summary>
        public ModelHistoryRequest() {
        }
        
        /// <summary>
        /// Sets all three members in body order.
        /// </summary>
        public ModelHistoryRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeModelPath = relativeModelPath;
        }
    }
    
    /// <summary>
    /// Reply body for ModelHistory: a ModelHistoryData result followed by the adminFault.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="ModelHistoryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ModelHistoryResponse {
        
        /// <summary>
        /// First element; ModelHistory on the client returns it.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryData ModelHistoryResult;
        
        /// <summary>
        /// Second element, copied to the client's out parameter.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault;
        
        /// <summary>
        /// Both members null until set.
        /// </summary>
        public ModelHistoryResponse() {
        }
        
        /// <summary>
        /// Sets result and fault together.
        /// </summary>
        public ModelHistoryResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryData ModelHistoryResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            this.ModelHistoryResult = ModelHistoryResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <summary>
    /// Request body for ModelThumbnail. It is the only request class here with a fourth member: a
    /// preview size placed after the model path.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="ModelThumbnail", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ModelThumbnailRequest {
        
        /// <summary>
        /// Session token, first in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken;
        
        /// <summary>
        /// Server name, second in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string executingServerName;
        
        /// <summary>
        /// Model path, third in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string relativeModelPath;
        
        /// <summary>
        /// Order=3 sends the size last. Its type is this namespace's own Size, not
        /// System.Drawing.Size, so callers build that type.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.Size previewSize;
        
        /// <summary>
        /// All four members null until the client's ModelThumbnail overload assigns them.
        /// </summary>
        public ModelThumbnailRequest() {
        }
        
        /// <summary>
        /// Sets all four members in body order.
        /// </summary>
        public ModelThumbnailRequest(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.Size previewSize) {
            this.sessionToken = sessionToken;
            this.executingServerName = executingServerName;
            this.relativeModelPath = relativeModelPath;
            this.previewSize = previewSize;
        }
    }
    
    /// <summary>
    /// Reply body for ModelThumbnail. The result is an ImageData rather than a name-matched Data
    /// type, followed as usual by the adminFault.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="ModelThumbnailResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ModelThumbnailResponse {
        
        /// <summary>
        /// First element; ModelThumbnail on the client returns it.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ImageData ModelThumbnailResult;
        
        /// <summary>
        /// Second element, copied to the client's out parameter.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault;
        
        /// <summary>
        /// Both members null until set.
        /// </summary>
        public ModelThumbnailResponse() {
        }
        
        /// <summary>
        /// Sets image result and fault together.
        /// </summary>
        public ModelThumbnailResponse(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ImageData ModelThumbnailResult, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            this.ModelThumbnailResult = ModelThumbnailResult;
            this.adminFault = adminFault;
        }
    }
    
    /// <summary>
    /// Client proxy for IAdminService built on ClientBase, which creates a channel from endpoint
    /// settings and exposes it as base.Channel. The class keeps no fields of its own, and every
    /// call runs over that one channel. As with any ClientBase, it should be closed when finished;
    /// once the channel has faulted it should be aborted and replaced with a new client.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AdminServiceClient : System.ServiceModel.ClientBase<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService>, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService {
        
        /// <summary>
        /// Uses the single endpoint for IAdminService from the application configuration.
        /// ClientBase throws if configuration has none or more than one.
        /// </summary>
        public AdminServiceClient() {
        }
        
        /// <summary>
        /// Selects a named endpoint element from configuration, for when several endpoints serve
        /// this contract.
        /// </summary>
        public AdminServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Takes binding and behaviour from the named configuration endpoint but replaces its
        /// address with the given string. This lets the same settings target another server.
        /// </summary>
        public AdminServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Same as the string form, but the address comes as an EndpointAddress object, which can
        /// also carry an identity or headers.
        /// </summary>
        public AdminServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the channel from a binding and address made in code, so no configuration entry is
        /// needed.
        /// </summary>
        public AdminServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit implementation that hands the whole ServerPropertiesRequest to the channel and
        /// returns its reply unchanged. EditorBrowsable Advanced hides it from normal IntelliSense,
        /// and it is reachable only through an IAdminService reference.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.ServerProperties(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesRequest request) {
            return base.Channel.ServerProperties(request);
        }
        
        /// <summary>
        /// Takes token and server name, wraps them in a ServerPropertiesRequest, and sends it
        /// through the explicit member. It returns ServerPropertiesResult and hands the reply's
        /// adminFault back through the out parameter. A transport failure throws from the channel
        /// before adminFault is assigned.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerProperties ServerProperties(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            // The cast is required because the request-taking member is an explicit interface
            // implementation. Without it, no overload would accept a ServerPropertiesRequest and
            // the call would not compile.
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).ServerProperties(inValue);
            // The fault is copied before the result is returned, so the out parameter is set
            // whenever the method returns normally.
            adminFault = retVal.adminFault;
            return retVal.ServerPropertiesResult;
        }
        
        /// <summary>
        /// Takes and returns whole messages without splitting the fault out. After awaiting, read
        /// both ServerPropertiesResult and adminFault from the response.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesResponse> ServerPropertiesAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServerPropertiesRequest request) {
            return base.Channel.ServerPropertiesAsync(request);
        }
        
        /// <summary>
        /// Forwards a complete ContentsRequest to the channel and returns the ContentsResponse as
        /// received.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Contents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsRequest request) {
            return base.Channel.Contents(request);
        }
        
        /// <summary>
        /// Packs token, server name and folder path into a ContentsRequest. It returns the
        /// FolderContents held in ContentsResult, with the reply's fault as the out value.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.FolderContents Contents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            // Every assigned field is copied as given; the request type's own contract, not this
            // assignment order, decides element order in the body.
            inValue.relativeFolderPath = relativeFolderPath;
            // Routes through the explicit member rather than base.Channel directly, so all
            // synchronous calls share one send path.
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Contents(inValue);
            adminFault = retVal.adminFault;
            return retVal.ContentsResult;
        }
        
        /// <summary>
        /// Message-level async form; both fault and DirectoryData-style result stay inside the
        /// returned ContentsResponse.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsResponse> ContentsAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ContentsRequest request) {
            return base.Channel.ContentsAsync(request);
        }
        
        /// <summary>
        /// Sends a DirectoryDataRequest unchanged and returns the raw DirectoryDataResponse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.DirectoryData(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataRequest request) {
            return base.Channel.DirectoryData(request);
        }
        
        /// <summary>
        /// Accepts a path that is not labelled folder or model (relativePath). It fills a
        /// DirectoryDataRequest, returns DirectoryDataResult, and passes adminFault out.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryData DirectoryData(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).DirectoryData(inValue);
            adminFault = retVal.adminFault;
            return retVal.DirectoryDataResult;
        }
        
        /// <summary>
        /// Awaitable form of DirectoryData. The caller unpacks DirectoryDataResult and adminFault
        /// from the response.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataResponse> DirectoryDataAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DirectoryDataRequest request) {
            return base.Channel.DirectoryDataAsync(request);
        }
        
        /// <summary>
        /// Passes a ModelInfoDataRequest through to the channel as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.ModelInfoData(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataRequest request) {
            return base.Channel.ModelInfoData(request);
        }
        
        /// <summary>
        /// Same pattern as DirectoryData, but the third argument is a model path copied into
        /// relativeModelPath, and the return is ModelInfoDataResult.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoData ModelInfoData(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).ModelInfoData(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelInfoDataResult;
        }
        
        /// <summary>
        /// Task form of ModelInfoData, returning the whole response with its fault inside.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataResponse> ModelInfoDataAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelInfoDataRequest request) {
            return base.Channel.ModelInfoDataAsync(request);
        }
        
        /// <summary>
        /// Hands a NewFolderRequest to the channel and returns its reply unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.NewFolder(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderRequest request) {
            return base.Channel.NewFolder(request);
        }
        
        /// <summary>
        /// Parent folder path and new folder name travel as separate strings, and the client never
        /// joins them. For example, NewFolder(token, "S1", "A", "B", out f) sends
        /// relativeFolderPath "A" and newFolderName "B", returns NewFolderResult, and sets f from
        /// adminFault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderData NewFolder(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            inValue.newFolderName = newFolderName;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).NewFolder(inValue);
            adminFault = retVal.adminFault;
            return retVal.NewFolderResult;
        }
        
        /// <summary>
        /// Request-in, response-out async form of NewFolder.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderResponse> NewFolderAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.NewFolderRequest request) {
            return base.Channel.NewFolderAsync(request);
        }
        
        /// <summary>
        /// Forwards a DeleteRequest to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Delete(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteRequest request) {
            return base.Channel.Delete(request);
        }
        
        /// <summary>
        /// Sends token, server name and one relativePath in a DeleteRequest. It returns
        /// DeleteResult and puts the reply's fault in the out parameter; nothing is asked or
        /// checked locally before the request goes out.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteData Delete(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Delete(inValue);
            adminFault = retVal.adminFault;
            return retVal.DeleteResult;
        }
        
        /// <summary>
        /// Async delete over whole messages; read DeleteResult and adminFault from the awaited
        /// response.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteResponse> DeleteAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.DeleteRequest request) {
            return base.Channel.DeleteAsync(request);
        }
        
        /// <summary>
        /// Passes a RenameRequest straight to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Rename(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameRequest request) {
            return base.Channel.Rename(request);
        }
        
        /// <summary>
        /// Sends relativePath, oldName and newName as three separate fields, with no client-side
        /// combining or comparison. Passing identical old and new names still sends a request. It
        /// returns RenameResult and the out fault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameData Rename(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            inValue.oldName = oldName;
            inValue.newName = newName;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Rename(inValue);
            adminFault = retVal.adminFault;
            return retVal.RenameResult;
        }
        
        /// <summary>
        /// Task form of Rename over full messages.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameResponse> RenameAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.RenameRequest request) {
            return base.Channel.RenameAsync(request);
        }
        
        /// <summary>
        /// Forwards a PasteRequest to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Paste(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteRequest request) {
            return base.Channel.Paste(request);
        }
        
        /// <summary>
        /// Copies both paths, the PasteAction value and the replaceExisting flag into a
        /// PasteRequest. The method does not interpret pasteAction or the flag; the service alone
        /// acts on them. It returns PasteResult with adminFault as the out value.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteData Paste(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteAction pasteAction, bool replaceExisting, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.replaceExisting = replaceExisting;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Paste(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteResult;
        }
        
        /// <summary>
        /// Async paste over whole messages; the fault stays in the returned PasteResponse.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteResponse> PasteAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteRequest request) {
            return base.Channel.PasteAsync(request);
        }
        
        /// <summary>
        /// Passes a PasteOnDestinationRequest through to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.PasteOnDestination(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationRequest request) {
            return base.Channel.PasteOnDestination(request);
        }
        
        /// <summary>
        /// Unlike Paste, this call carries an explicit sourceServer and a PasteEvent instead of a
        /// replaceExisting flag. All seven inputs are copied into the request as given, and
        /// PasteOnDestinationResult is returned with the fault as the out value.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationData PasteOnDestination(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteEvent pasteEvent, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.sourceServer = sourceServer;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).PasteOnDestination(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnDestinationResult;
        }

        /// <summary>
        /// Message-level async form of PasteOnDestination.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationResponse> PasteOnDestinationAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationRequest request) {
            return base.Channel.PasteOnDestinationAsync(request);
        }
        
        /// <summary>
        /// Forwards a PasteOnDestinationCancelRequest unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.PasteOnDestinationCancel(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelRequest request) {
            return base.Channel.PasteOnDestinationCancel(request);
        }
        
        /// <summary>
        /// Takes the same arguments as PasteOnDestination and returns the same
        /// PasteOnDestinationData type. The two calls differ only in the request and response
        /// messages they use, so callers can handle both results with one code path.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationData PasteOnDestinationCancel(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteEvent pasteEvent, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.sourceServer = sourceServer;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).PasteOnDestinationCancel(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnDestinationCancelResult;
        }
        
        /// <summary>
        /// Async form of the cancel call; PasteOnDestinationCancelResult and adminFault stay in the
        /// response.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelResponse> PasteOnDestinationCancelAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnDestinationCancelRequest request) {
            return base.Channel.PasteOnDestinationCancelAsync(request);
        }
        
        /// <summary>
        /// Hands a PasteOnSourceRequest to the channel as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.PasteOnSource(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceRequest request) {
            return base.Channel.PasteOnSource(request);
        }
        
        /// <summary>
        /// The counterpart of PasteOnDestination: here the other party is destinationServer, sent
        /// after the source path rather than before it. The request is filled in that argument
        /// order and returns PasteOnSourceResult plus the out fault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceData PasteOnSource(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteAction pasteAction, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteEvent pasteEvent, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeSourcePath = relativeSourcePath;
            inValue.destinationServer = destinationServer;
            inValue.relativeDestinationPath = relativeDestinationPath;
            inValue.pasteAction = pasteAction;
            inValue.pasteEvent = pasteEvent;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).PasteOnSource(inValue);
            adminFault = retVal.adminFault;
            return retVal.PasteOnSourceResult;
        }
        
        /// <summary>
        /// Async form of PasteOnSource over whole messages.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceResponse> PasteOnSourceAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.PasteOnSourceRequest request) {
            return base.Channel.PasteOnSourceAsync(request);
        }
        
        /// <summary>
        /// Forwards a LockRequest to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Lock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockRequest request) {
            return base.Channel.Lock(request);
        }
        
        /// <summary>
        /// Sends token, server name and relativePath in a LockRequest and returns LockResult. The
        /// client keeps no record of locks it has taken, so releasing them needs an explicit Unlock
        /// or CancelLock call.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockData Lock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Lock(inValue);
            adminFault = retVal.adminFault;
            return retVal.LockResult;
        }
        
        /// <summary>
        /// Task form of Lock; the caller reads LockResult and adminFault after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockResponse> LockAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockRequest request) {
            return base.Channel.LockAsync(request);
        }
        
        /// <summary>
        /// Passes an UnlockRequest straight to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.Unlock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockRequest request) {
            return base.Channel.Unlock(request);
        }
        
        /// <summary>
        /// Adds a pathMustExist flag to the usual token, server and path, copying it unchanged into
        /// the request. The service decides what the flag changes; the client returns UnlockResult
        /// and the out fault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockData Unlock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            inValue.pathMustExist = pathMustExist;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).Unlock(inValue);
            adminFault = retVal.adminFault;
            return retVal.UnlockResult;
        }
        
        /// <summary>
        /// Async unlock over whole messages.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockResponse> UnlockAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockRequest request) {
            return base.Channel.UnlockAsync(request);
        }
        
        /// <summary>
        /// Forwards a CancelLockRequest unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.CancelLock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockRequest request) {
            return base.Channel.CancelLock(request);
        }
        
        /// <summary>
        /// Same arguments as Lock, but sent as a CancelLockRequest. It returns CancelLockResult
        /// with adminFault as the out value.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockData CancelLock(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).CancelLock(inValue);
            adminFault = retVal.adminFault;
            return retVal.CancelLockResult;
        }
        
        /// <summary>
        /// Task form of CancelLock.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockResponse> CancelLockAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CancelLockRequest request) {
            return base.Channel.CancelLockAsync(request);
        }
        
        /// <summary>
        /// Passes a CurrentLockStateRequest through to the channel and returns the
        /// CurrentLockStateResponse defined above.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.CurrentLockState(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateRequest request) {
            return base.Channel.CurrentLockState(request);
        }
        
        /// <summary>
        /// Queries lock state for one path. It returns the LockStateData from
        /// CurrentLockStateResult and copies that reply's adminFault to the out parameter, both
        /// fields of the response class at the top of this file.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockStateData CurrentLockState(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativePath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativePath = relativePath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).CurrentLockState(inValue);
            adminFault = retVal.adminFault;
            return retVal.CurrentLockStateResult;
        }
        
        /// <summary>
        /// Async lock-state query; unpack CurrentLockStateResult and adminFault yourself.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateResponse> CurrentLockStateAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.CurrentLockStateRequest request) {
            return base.Channel.CurrentLockStateAsync(request);
        }
        
        /// <summary>
        /// Forwards a LockedDescendentsRequest, the class defined above, unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.LockedDescendents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsRequest request) {
            return base.Channel.LockedDescendents(request);
        }
        
        /// <summary>
        /// Fills the LockedDescendentsRequest field by field and returns LockedDescendentsResult.
        /// The reply's second member becomes the out fault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsData LockedDescendents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).LockedDescendents(inValue);
            adminFault = retVal.adminFault;
            return retVal.LockedDescendentsResult;
        }
        
        /// <summary>
        /// Task form returning the full LockedDescendentsResponse.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsResponse> LockedDescendentsAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.LockedDescendentsRequest request) {
            return base.Channel.LockedDescendentsAsync(request);
        }
        
        /// <summary>
        /// Passes an UnlockDescendentsRequest to the channel as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.UnlockDescendents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsRequest request) {
            return base.Channel.UnlockDescendents(request);
        }
        
        /// <summary>
        /// Same inputs as LockedDescendents, sent in an UnlockDescendentsRequest. It returns
        /// UnlockDescendentsResult, so the two folder-wide calls can be paired by passing the same
        /// folder path.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsData UnlockDescendents(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeFolderPath = relativeFolderPath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).UnlockDescendents(inValue);
            adminFault = retVal.adminFault;
            return retVal.UnlockDescendentsResult;
        }
        
        /// <summary>
        /// Async form of UnlockDescendents over whole messages.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsResponse> UnlockDescendentsAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.UnlockDescendentsRequest request) {
            return base.Channel.UnlockDescendentsAsync(request);
        }
        
        /// <summary>
        /// Forwards a ModelHistoryRequest unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.ModelHistory(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryRequest request) {
            return base.Channel.ModelHistory(request);
        }
        
        /// <summary>
        /// Copies the model path into relativeModelPath and returns ModelHistoryResult, with
        /// adminFault through the out parameter.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryData ModelHistory(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).ModelHistory(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelHistoryResult;
        }
        
        /// <summary>
        /// Task form of ModelHistory.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryResponse> ModelHistoryAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelHistoryRequest request) {
            return base.Channel.ModelHistoryAsync(request);
        }
        
        /// <summary>
        /// Passes a ModelThumbnailRequest, including its previewSize, through to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailResponse AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService.ModelThumbnail(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailRequest request) {
            return base.Channel.ModelThumbnail(request);
        }
        
        /// <summary>
        /// The one overload taking a size argument. It is copied into previewSize, the fourth body
        /// member, unchanged, and the method returns the ImageData from ModelThumbnailResult plus
        /// the out fault.
        /// </summary>
        public AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ImageData ModelThumbnail(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.Size previewSize, out AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.AdminFault adminFault) {
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailRequest inValue = new AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailRequest();
            inValue.sessionToken = sessionToken;
            inValue.executingServerName = executingServerName;
            inValue.relativeModelPath = relativeModelPath;
            inValue.previewSize = previewSize;
            AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailResponse retVal = ((AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.IAdminService)(this)).ModelThumbnail(inValue);
            adminFault = retVal.adminFault;
            return retVal.ModelThumbnailResult;
        }
        
        /// <summary>
        /// Async thumbnail call; read ModelThumbnailResult and adminFault from the awaited
        /// response.
        /// </summary>
        public System.Threading.Tasks.Task<AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailResponse> ModelThumbnailAsync(AdministratorConsole.ProjectType.RevitServer.RevitWebServices2022.ModelThumbnailRequest request) {
            return base.Channel.ModelThumbnailAsync(request);
        }
    }
}
#pragma warning restore 1591
