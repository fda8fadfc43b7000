namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2018 {
    /// <summary>
    ///Specifies the faults that can be returned by the Administration Service.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Fault", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum Fault: int {
        
        /// <summary>
        /// An internal server error occurred. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        System = 0,
        
        /// <summary>
        /// The executing server is not operational. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotAvailable = 1,
        
        /// <summary>
        /// The executing server is not a host. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ServerNotHost = 2,
        
        /// <summary>
        /// The list operation failed. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ListFailed = 3,
        
        /// <summary>
        /// The specified path is empty. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsEmpty = 4,
        
        /// <summary>
        /// The specified path does not exist. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathDoesNotExist = 5,
        
        /// <summary>
        /// The specified path already exists. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathAlreadyExists = 6,
        
        /// <summary>
        /// The specified path is too long. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsTooLong = 7,
        
        /// <summary>
        /// The specified path is a model. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsAModel = 8,
        
        /// <summary>
        /// The specified path is not a model. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PathIsNotAModel = 9,
        
        /// <summary>
        /// The specified destination path is the same as the source path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DestinationIsSource = 10,
        
        /// <summary>
        /// The specified destination path is already in the source. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DestinationIsUnderSource = 11,
        
        /// <summary>
        /// The specified path has an invalid name. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidName = 12,
        
        /// <summary>
        /// The specified path contains invalid characters. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidCharacters = 13,
        
        /// <summary>
        /// The download operation is not possible right now. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadFailed = 14,
        
        /// <summary>
        /// The lock operation specified a path that is already locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockAlreadyLocked = 15,
        
        /// <summary>
        /// The lock operation is not possible right now. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockFailed = 16,
        
        /// <summary>
        /// The lock operation is not possible because an ancestor of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockHasLockedAncestor = 17,
        
        /// <summary>
        /// The lock operation is not possible because a descendant of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockHasLockedDescendent = 18,
        
        /// <summary>
        /// A lock or unlock operation is currently in progress for the specified path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockLockInProgress = 19,
        
        /// <summary>
        /// The lock operation specified a path that is not accessible, either because it does not exist or the caller does not have sufficient permissions. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockPathDoesNotExist = 20,
        
        /// <summary>
        /// An unlock operation is currently in progress for the specified path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockUnlockInProgress = 21,
        
        /// <summary>
        /// The unlock operation specified a path that is already unlocked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockAlreadyUnlocked = 22,
        
        /// <summary>
        /// The unlock operation is not possible right now. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockFailed = 23,
        
        /// <summary>
        /// The unlock operation is not possible because an ancestor of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockHasLockedAncestor = 24,
        
        /// <summary>
        /// The unlock operation is not possible because a descendant of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockHasLockedDescendent = 25,
        
        /// <summary>
        /// A lock or unlock operation is currently in progress for the specified path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockLockInProgress = 26,
        
        /// <summary>
        /// The unlock operation specified a path that is not accessible, either because it does not exist or the caller does not have sufficient permissions. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockPathDoesNotExist = 27,
        
        /// <summary>
        /// An unlock operation is currently in progress for the specified path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockUnlockInProgress = 28,
        
        /// <summary>
        /// The cancel lock operation specified a path that is already locked due to a file on the file system. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockAlreadyLocked = 29,
        
        /// <summary>
        /// The cancel lock operation specified a path that is already unlocked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockAlreadyUnlocked = 30,
        
        /// <summary>
        /// The cancel lock operation is not possible because an ancestor of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockHasLockedAncestor = 31,
        
        /// <summary>
        /// The cancel lock operation is not possible because a descendant of the specified path is locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockHasLockedDescendent = 32,
        
        /// <summary>
        /// A lock, unlock, or cancel lock operation is currently in progress for the specified path. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockUnlockInProgress = 33,
        
        /// <summary>
        /// The cancel lock operation is not possible right now. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CancelLockFailed = 34,
        
        /// <summary>
        /// The requested operation is not supported. This can occur if a script or program attempts to cancel the lock on a directory that is not a locked model. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unsupported = 35,
        
        /// <summary>
        /// The model is corrupted. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModelCorrupted = 36,
        
        /// <summary>
        /// The operation has been canceled. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PasteOnDestinationOperationCanceled = 37,
        
        /// <summary>
        /// The operation failed. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PasteOnDestinationOperationFailed = 38,
        
        /// <summary>
        /// LockContext has been initialize improperly. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidLockContext = 39,
        
        /// <summary>
        /// LockContext is not locked. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateLockContextNotLocked = 40,
        
        /// <summary>
        /// Another cross server paste operation is already in progress. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteInProgress = 41,
        
        /// <summary>
        /// No cross server operation is in progress. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteNotInProgress = 42,
        
        /// <summary>
        /// The cross server paste operation has already failed. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteAlreadyFailed = 43,
        
        /// <summary>
        /// The cross server paste operation has already succeeded. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CrossServerPasteAlreadySucceeded = 44,
        
        /// <summary>
        /// Model thumbnail failed to extract. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExtractModelThumbnailFailed = 45,
        
        /// <summary>
        /// The specified path is used by active service session. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InUse = 46,
        
        /// <summary>
        /// Client entitlements failed having the requested operation. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EntitlementsFailed = 47,
    }
    
    ///<summary>
    ///Specifies methods for reading and modifying RevitServer entities.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RevitWebServices2018.IAdminService")]
    public interface IAdminService {
        
        ///<summary>
        ///Gets the server properties.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">Not used.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<returns>Server properties</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ServerProperties", ReplyAction="http://tempuri.org/IAdminService/ServerPropertiesResponse")]
        ServerProperties ServerProperties(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName);
        
        ///<summary>
        ///Gets the normalized absolute folder path and the folder contents for a folder that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeFolderPath">Relative path to a folder to list. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A FolderContents representing an absolute path to the folder relative to the Revit Server's root path, and a collection of relative paths to the folder's subfolders and models.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Contents", ReplyAction="http://tempuri.org/IAdminService/ContentsResponse")]
        FolderContents Contents(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        ///<summary>
        ///Gets the directory data for a specified directory that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Path relative to the Revit server path. Path must not be empty.</param>
        ///<returns>A DirectoryData object containing the LockStateData for the path in question.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/DirectoryData", ReplyAction="http://tempuri.org/IAdminService/DirectoryDataResponse")]
        DirectoryData DirectoryData(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        ///<summary>
        ///Gets the model info data for an existing model path that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeModelPath">Relative path to a model to get model info data for. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A ModelInfoData object containing the last save data for the model in question.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelInfoData", ReplyAction="http://tempuri.org/IAdminService/ModelInfoDataResponse")]
        ModelInfoData ModelInfoData(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath);
        
        ///<summary>
        ///Creates a new folder which will exists relative to a root path using the paths provided.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeFolderPath">Relative path to a folder where to put new folder. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="newFolderName">Relative path to new folder. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>An NewFolderData representing an absolute path to the new folder relative to the Revit Server's root path, and the relative path to the new folder.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/NewFolder", ReplyAction="http://tempuri.org/IAdminService/NewFolderResponse")]
        NewFolderData NewFolder(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath, string newFolderName);
        
        ///<summary>
        ///Deletes specified path that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the folder or file to delete. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A DeleteData representing an absolute path to the specified folder or file relative to the Revit Server's root path, and the deleted object path.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Delete", ReplyAction="http://tempuri.org/IAdminService/DeleteResponse")]
        DeleteData Delete(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        ///<summary>
        ///Renames specified folder or file that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the folder or file to delete. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="oldName">Name of existing object.</param>
        ///<param name="newName">New name of existing object.</param>
        ///<returns>A RenameData representing an absolute path to the new name relative to the Revit Server's root path, and the relative path to the new name.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Rename", ReplyAction="http://tempuri.org/IAdminService/RenameResponse")]
        RenameData Rename(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath, string oldName, string newName);
        
        ///<summary>
        ///Paste models between any servers; pasted models may overwrite existing models in the destination.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeSourcePath">Relative path to the source folder or model. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="relativeDestinationPath">Relative path to the destination folder where used when copying a model. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="pasteAction">How to perform the paste operation. The possible options are:
        ///Copy
        ///Move
        ///Link</param>
        ///<param name="replaceExisting">If set to true, any models at the same absolute path as relativeDestinationPath are overwritten; otherwise, do not overwrite, and fail the operation.</param>
        ///<returns>A PasteData representing an absolute path to models being pasted relative to the Revit Server's root path, and the merged object path.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Paste", ReplyAction="http://tempuri.org/IAdminService/PasteResponse")]
        PasteData Paste(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, bool replaceExisting);
        
        ///<summary>
        ///Paste models asynchronously between remote servers; pasted models may overwrite existing models in the destination.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="sourceServer">Name of the Revit Server to paste from.</param>
        ///<param name="relativeSourcePath">Relative path to the source folder or model on source. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="relativeDestinationPath">Relative path to the destination folder where used when copying a model on destination. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="pasteAction">How to perform the paste operation. The possible options are:
        ///Copy
        ///Move</param>
        ///<param name="pasteEvent">Type of paste event.</param>
        ///<returns>A PasteOnDestinationData representing path for pasting models.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestination", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationResponse")]
        PasteOnDestinationData PasteOnDestination(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent);
        
        ///<summary>
        ///Cancels an asynchronous paste from a remote server to the executing server.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="sourceServer">Name of the Revit Server to paste from.</param>
        ///<param name="relativeSourcePath">Relative path to the source folder or model on source. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="relativeDestinationPath">Relative path to the destination folder where used when copying a model on destination. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="pasteAction">How to perform the paste operation. The possible options are:
        ///Copy
        ///Move</param>
        ///<param name="pasteEvent">Type of paste event.</param>
        ///<returns>A PasteOnDestinationData representing path for pasting models.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnDestinationCancel", ReplyAction="http://tempuri.org/IAdminService/PasteOnDestinationCancelResponse")]
        PasteOnDestinationData PasteOnDestinationCancel(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string sourceServer, string relativeSourcePath, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent);
        
        ///<summary>
        ///Paste models asynchronously between remote servers; pasted models may overwrite existing models in the destination.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeSourcePath">Relative path to the source folder or model on source. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="destinationServer">Name of the Revit Server to paste to.</param>
        ///<param name="relativeDestinationPath">Relative path to the destination folder where used when copying a model on destination. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="pasteAction">How to perform the paste operation. The possible options are:
        ///Copy
        ///Move</param>
        ///<param name="pasteEvent">Type of paste event.</param>
        ///<returns>A PasteOnSourceData representing status of the operation.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/PasteOnSource", ReplyAction="http://tempuri.org/IAdminService/PasteOnSourceResponse")]
        PasteOnSourceData PasteOnSource(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeSourcePath, string destinationServer, string relativeDestinationPath, PasteAction pasteAction, PasteEvent pasteEvent);
        
        ///<summary>
        ///Lock a folder against paste, copy, move, rename, or delete operations. The lock is maintained on the server until either the corresponding unlock operation is called, or, if unlock is not called the lock will time out. To retain a lock for longer than 1 hour use the LockContext class which generates a lock for paths and updates the lock at specified intervals.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the model or folder to be locked.  This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A LockData representing an absolute path to the object relative to the Revit Server's root path, the relative path to the object to be locked and the date and time in utf when the lock will expire.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Lock", ReplyAction="http://tempuri.org/IAdminService/LockResponse")]
        LockData Lock(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        ///<summary>
        ///Unlock a folder.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the model or folder to be unlocked. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="pathMustExist">If once the lock is removed the path no longer exists, fail the operation.</param>
        ///<returns>A UnlockData representing the absolute path to the object relative to the Revit Server's root path, and the relative path to the object that was unlocked.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/Unlock", ReplyAction="http://tempuri.org/IAdminService/UnlockResponse")]
        UnlockData Unlock(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath, bool pathMustExist);
        
        ///<summary>
        ///This is used to restore a locked model from the file system. Cancel a model lock using the relative path to a model on which a server reports that a lock is in progress with HttpStatus.Conflict. Calling this method subsequent to successfully receiving the model back from the Revit application that placed the lock, has no effect. If this method is called prior to receiving the model from a lock where a .dat file was saved to the file system, the lock canceled is then rolled back. See the Revit API for an example of how cancel lock is used by the Revit application. Additionally, folders can not have a lock canceled and so always return the corresponding working directory path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the model to unlock. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A CancelLockData representing NetworkPath to the folder containing the model without the model filename appended.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CancelLock", ReplyAction="http://tempuri.org/IAdminService/CancelLockResponse")]
        CancelLockData CancelLock(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        ///<summary>
        ///Get the current lock state for the object on a remote Revit Server.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativePath">Relative path to the model to get the lock state for. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A LockStateData object containing the LockStateData for the path in question.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/CurrentLockState", ReplyAction="http://tempuri.org/IAdminService/CurrentLockStateResponse")]
        LockStateData CurrentLockState(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativePath);
        
        ///<summary>
        ///Gets all locked objects descendent from relativePath.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeFolderPath">Folder under which to get locked models.</param>
        ///<returns>A LockedDescendentsData object containing the LockState for the current state for paths locked in the the specified path.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/LockedDescendents", ReplyAction="http://tempuri.org/IAdminService/LockedDescendentsResponse")]
        LockedDescendentsData LockedDescendents(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        ///<summary>
        ///Unlocks all locked objects descendent from relativePath. Always unlocks objects regardless of state.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeFolderPath">Folder under which to get unlock models.</param>
        ///<returns>A UnlockDescendentsData object containing the LockStateData and LockStateMessage number. If null paths were by server faulted, the number is ServerNotHost.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UnlockDescendents", ReplyAction="http://tempuri.org/IAdminService/UnlockDescendentsResponse")]
        UnlockDescendentsData UnlockDescendents(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeFolderPath);
        
        ///<summary>
        ///Gets the revit application version and user for each revision in a models lineage.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeModelPath">Relative path to the model to get model lineage for. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<returns>A ModelHistoryData object containing the unique id of the model, its path, and when the model was saved, and the version of revit and user for the save.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelHistory", ReplyAction="http://tempuri.org/IAdminService/ModelHistoryResponse")]
        ModelHistoryData ModelHistory(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath);
        
        ///<summary>
        ///Gets the model thumbnail for an existing model path that exists relative to a root path.
        ///</summary>
        ///<param name="adminFault">An AdminFaultmessage that indicates encountered faults.</param>
        ///<param name="sessionToken">A ticket allowing the caller to use the Administration Service. This does not need to be retrieved prior to calling this method.</param>
        ///<param name="executingServerName">Name of the Revit Server responsible for processing the operation.</param>
        ///<param name="relativeModelPath">Relative path to a model to get model info data for. This path must either be empty, or contain folder names separated by forward slashes with no drive identifiers.</param>
        ///<param name="previewSize">Preview image desired. If width or height is zero or Revit cannot cannot generate preview in desirable size, Revit Server will provide default preview image.</param>
        ///<returns>Model thumbnail image binary data.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/ModelThumbnail", ReplyAction="http://tempuri.org/IAdminService/ModelThumbnailResponse")]
        ImageData ModelThumbnail(out AdminFault adminFault, ServiceSessionToken sessionToken, string executingServerName, string relativeModelPath, Size previewSize);
    }
    
    ///<summary>
    ///Specifies the different states of a remote object lock.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LockState", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum LockState: int {
        
        /// <summary>
        /// The locack has no lock on it and can take a lock request.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unlocked = 0,
        
        /// <summary>
        /// The item has a lock set on it.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Locked = 1,
        
        /// <summary>
        /// An ancestor to the item that is locked.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HasLockedAncestor = 2,
        
        /// <summary>
        /// A descendent in the item that is locked.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HasLockedDescendent = 3,
        
        /// <summary>
        /// An unlock is occuring.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unlocking = 4,
        
        /// <summary>
        /// A lock is occuring.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Locking = 5,
    }
}
