namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2023 {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Fault enum
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Fault", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterp" +
        "rise.Admin.Service")]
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
}
