namespace AdministratorConsole.ProjectType.RevitServer.RevitWebServices2023 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductVersion", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum ProductVersion {
        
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerRole", Namespace="http://schemas.datacontract.org/2004/07/Autodesk.RevitServer.Enterprise.Admin.S" +
        "ervice")]
    public enum ServerRole {
        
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
}
