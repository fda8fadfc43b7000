namespace Dalrafen.ProjectUtility.AdminService {
    using System.Threading.Tasks;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.serviceshost.example/AdminService")]
    public enum WebUserRole {
        
        /// <remarks/>
        Administrator,
        
        /// <remarks/>
        ProjectCoordinator,
        
        /// <remarks/>
        ChangeRequestEditor,
        
        /// <remarks/>
        WebEditor,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.serviceshost.example/AdminService")]
    public enum ProjectUserRole {
        
        /// <remarks/>
        Standard,
        
        /// <remarks/>
        TaskCoordinator,
        
        /// <remarks/>
        Coordinator,
        
        /// <remarks/>
        Viewer,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.serviceshost.example/AdminService", ConfigurationName="AdminService.AdminServiceSoap")]
    internal interface AdminServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetCentralServerManifest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCentralServerManifestResponse GetCentralServerManifest(GetCentralServerManifestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetCentralServerManifest", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCentralServerManifestResponse> GetCentralServerManifestAsync(GetCentralServerManifestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/IsMaster", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool IsMaster();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/IsMaster", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> IsMasterAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMasterServer", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMasterServer();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMasterServer", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetMasterServerAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetLicenseType", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetLicenseType();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetLicenseType", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetLicenseTypeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMinimumClientVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMinimumClientVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMinimumClientVersion", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetMinimumClientVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetSetting", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSettingResponse GetSetting(GetSettingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetSetting", ReplyAction="*")]
        System.Threading.Tasks.Task<GetSettingResponse> GetSettingAsync(GetSettingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSettingsResponse GetSettings(GetSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetSettings", ReplyAction="*")]
        System.Threading.Tasks.Task<GetSettingsResponse> GetSettingsAsync(GetSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetCategorySettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCategorySettingsResponse GetCategorySettings(GetCategorySettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetCategorySettings", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCategorySettingsResponse> GetCategorySettingsAsync(GetCategorySettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetProjectSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProjectSettingsResponse GetProjectSettings(GetProjectSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetProjectSettings", ReplyAction="*")]
        System.Threading.Tasks.Task<GetProjectSettingsResponse> GetProjectSettingsAsync(GetProjectSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetAllUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAllUsersResponse GetAllUsers(GetAllUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetAllUsers", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAllUsersResponse> GetAllUsersAsync(GetAllUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetUserById", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetUserByIdResponse GetUserById(GetUserByIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetUserById", ReplyAction="*")]
        System.Threading.Tasks.Task<GetUserByIdResponse> GetUserByIdAsync(GetUserByIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetAllProjects", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAllProjectsResponse GetAllProjects(GetAllProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetAllProjects", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAllProjectsResponse> GetAllProjectsAsync(GetAllProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/DoIHaveAccessToProject", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DoIHaveAccessToProjectResponse DoIHaveAccessToProject(DoIHaveAccessToProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/DoIHaveAccessToProject", ReplyAction="*")]
        System.Threading.Tasks.Task<DoIHaveAccessToProjectResponse> DoIHaveAccessToProjectAsync(DoIHaveAccessToProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetUserAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetUserAssignmentsResponse GetUserAssignments(GetUserAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetUserAssignments", ReplyAction="*")]
        System.Threading.Tasks.Task<GetUserAssignmentsResponse> GetUserAssignmentsAsync(GetUserAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMyProjects", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMyProjectsResponse GetMyProjects(GetMyProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetMyProjects", ReplyAction="*")]
        System.Threading.Tasks.Task<GetMyProjectsResponse> GetMyProjectsAsync(GetMyProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetProjectAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProjectAssignmentsResponse GetProjectAssignments(GetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/GetProjectAssignments", ReplyAction="*")]
        System.Threading.Tasks.Task<GetProjectAssignmentsResponse> GetProjectAssignmentsAsync(GetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/CreateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateUserResponse CreateUser(CreateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/CreateUser", ReplyAction="*")]
        System.Threading.Tasks.Task<CreateUserResponse> CreateUserAsync(CreateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/AddProject", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddProjectResponse AddProject(AddProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/AddProject", ReplyAction="*")]
        System.Threading.Tasks.Task<AddProjectResponse> AddProjectAsync(AddProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/CreateUserWithId", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateUserWithIdResponse CreateUserWithId(CreateUserWithIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/CreateUserWithId", ReplyAction="*")]
        System.Threading.Tasks.Task<CreateUserWithIdResponse> CreateUserWithIdAsync(CreateUserWithIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/UpdateUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UpdateUserResponse UpdateUser(UpdateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/UpdateUser", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateUserResponse> UpdateUserAsync(UpdateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/SetProjectAssignments", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetProjectAssignmentsResponse SetProjectAssignments(SetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/SetProjectAssignments", ReplyAction="*")]
        System.Threading.Tasks.Task<SetProjectAssignmentsResponse> SetProjectAssignmentsAsync(SetProjectAssignmentsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/RemoveUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveUserResponse RemoveUser(RemoveUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/RemoveUser", ReplyAction="*")]
        System.Threading.Tasks.Task<RemoveUserResponse> RemoveUserAsync(RemoveUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/DisableUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DisableUserResponse DisableUser(DisableUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.serviceshost.example/AdminService/DisableUser", ReplyAction="*")]
        System.Threading.Tasks.Task<DisableUserResponse> DisableUserAsync(DisableUserRequest request);
    }
}
