namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2021 {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Lock state values
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LockState", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterp" +
        "rise.Admin.Service")]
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
    
    /// <summary>
    /// Paste event values
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PasteEvent", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterp" +
        "rise.Admin.Service")]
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
    
    /// <summary>
    /// Product versions
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersion", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterp" +
        "rise.Admin.Service")]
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
    }
    
    /// <summary>
    /// Denotes whether a revit server is a host, an accelerator, admin, or not a revit server.  Defaults to NotARevitServer.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerRole", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterp" +
        "rise.Admin.Service")]
    public enum ServerRole : int {
        
        /// <summary>
        /// The server is a host.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Host = 0,
        
        /// <summary>
        /// The server is an accelerator.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Accelerator = 1,
        
        /// <summary>
        /// The server is an admin.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Admin = 2,
        
        /// <summary>
        /// The server is a cloud.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cloud = 3,
        
        /// <summary>
        /// The server is not a Revit Server of any role.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotARevitServer = 4,
    }
}
