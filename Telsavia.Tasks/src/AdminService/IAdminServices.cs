namespace Telsavia.Tasks.AdminService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.Dalrafen.com/AdminService")]
    public enum ProjectUserRole {
        
        Standard,
        
        Coordinator,
        
        Viewer,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.Dalrafen.com/AdminService")]
    public enum WebUserRole {
        
        Administrator,
        
        ProjectCoordinator,
        
        ChangeRequestEditor,
        
        WebEditor,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.com/AdminService", ConfigurationName="AdminService.AdminServiceSoap")]
    internal interface AdminServiceSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetCentralServerManifest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCentralServerManifestResponse GetCentralServerManifest(GetCentralServerManifestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/IsMaster", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool IsMaster();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetMasterServer", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMasterServer();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetLicenseType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetLicenseType();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetSetting", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSettingResponse GetSetting(GetSettingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSettingsResponse GetSettings(GetSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetProjectSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProjectSettingsResponse GetProjectSettings(GetProjectSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetAllUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAllUsersResponse GetAllUsers(GetAllUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetUserById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetUserByIdResponse GetUserById(GetUserByIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetAllProjects", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAllProjectsResponse GetAllProjects(GetAllProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/DoIHaveAccessToProject", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DoIHaveAccessToProjectResponse DoIHaveAccessToProject(DoIHaveAccessToProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetUserAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetUserAssignmentsResponse GetUserAssignments(GetUserAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/GetProjectAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProjectAssignmentsResponse GetProjectAssignments(GetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/CreateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateUserResponse CreateUser(CreateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/CreateUserWithId", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateUserWithIdResponse CreateUserWithId(CreateUserWithIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/UpdateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UpdateUserResponse UpdateUser(UpdateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/SetProjectAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetProjectAssignmentsResponse SetProjectAssignments(SetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/AdminService/RemoveUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveUserResponse RemoveUser(RemoveUserRequest request);
    }
}
