namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2016 {
    /// <summary>
    ///Specifies the Revit product version.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersion", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum ProductVersion: int {
        ///<summary>
        ///Not defined.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        ///<summary>
        ///Revit 2011.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2011 = 1,
        
        ///<summary>
        ///Revit 2012.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2012 = 2,
        
        ///<summary>
        ///Revit 2013.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2013 = 3,
        
        ///<summary>
        ///Revit 2014.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2014 = 4,

        /// <summary>
        /// Revit 2015.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2015 = 5,

        /// <summary>
        /// Revit 2016.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version2016 = 6,
    }
    
    /// <summary>
    ///Specifies the role of the RevitServer.
    ///</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerRole", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum ServerRole: int {
        
        /// <summary>
        /// Can access RevitServers operating in Host role. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Host = 0,
        
        /// <summary>
        /// Can access all RevitServers.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Accelerator = 1,
        
        /// <summary>
        /// Can access all RevitServers.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Admin = 2,
        
        /// <summary>
        /// Can access all RevitServers.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cloud = 3,
        
        /// <summary>
        ///Server is not Revit Server.
        ///</summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotARevitServer = 4,
    }
}
