namespace Telsavia.Tasks.AdminService {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class AdminServiceSoapClient : System.ServiceModel.ClientBase<Telsavia.Tasks.AdminService.AdminServiceSoap>, Telsavia.Tasks.AdminService.AdminServiceSoap {
        
        public AdminServiceSoapClient() {
        }
        
        public AdminServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AdminServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AdminServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AdminServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetCentralServerManifestResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetCentralServerManifest(Telsavia.Tasks.AdminService.GetCentralServerManifestRequest request) {
            return base.Channel.GetCentralServerManifest(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.CentralServerManifest GetCentralServerManifest(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader) {
            Telsavia.Tasks.AdminService.GetCentralServerManifestRequest inValue = new Telsavia.Tasks.AdminService.GetCentralServerManifestRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            Telsavia.Tasks.AdminService.GetCentralServerManifestResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetCentralServerManifest(inValue);
            return retVal.GetCentralServerManifestResult;
        }
        
        /// <remarks/>
        public bool IsMaster() {
            return base.Channel.IsMaster();
        }
        
        /// <remarks/>
        public string GetMasterServer() {
            return base.Channel.GetMasterServer();
        }
        
        /// <remarks/>
        public string GetLicenseType() {
            return base.Channel.GetLicenseType();
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetSettingResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetSetting(Telsavia.Tasks.AdminService.GetSettingRequest request) {
            return base.Channel.GetSetting(request);
        }
        
        /// <remarks/>
        public string GetSetting(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string settingName) {
            Telsavia.Tasks.AdminService.GetSettingRequest inValue = new Telsavia.Tasks.AdminService.GetSettingRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingName = settingName;
            Telsavia.Tasks.AdminService.GetSettingResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetSetting(inValue);
            return retVal.GetSettingResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetSettingsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetSettings(Telsavia.Tasks.AdminService.GetSettingsRequest request) {
            return base.Channel.GetSettings(request);
        }
        
        /// <remarks/>
        public string[] GetSettings(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string[] settingNames) {
            Telsavia.Tasks.AdminService.GetSettingsRequest inValue = new Telsavia.Tasks.AdminService.GetSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingNames = settingNames;
            Telsavia.Tasks.AdminService.GetSettingsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetSettings(inValue);
            return retVal.GetSettingsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetProjectSettingsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetProjectSettings(Telsavia.Tasks.AdminService.GetProjectSettingsRequest request) {
            return base.Channel.GetProjectSettings(request);
        }
        
        /// <remarks/>
        public string[] GetProjectSettings(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string projectId, string category, string[] settingNames) {
            Telsavia.Tasks.AdminService.GetProjectSettingsRequest inValue = new Telsavia.Tasks.AdminService.GetProjectSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            inValue.category = category;
            inValue.settingNames = settingNames;
            Telsavia.Tasks.AdminService.GetProjectSettingsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetProjectSettings(inValue);
            return retVal.GetProjectSettingsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetAllUsersResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetAllUsers(Telsavia.Tasks.AdminService.GetAllUsersRequest request) {
            return base.Channel.GetAllUsers(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.WebUser[] GetAllUsers(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader) {
            Telsavia.Tasks.AdminService.GetAllUsersRequest inValue = new Telsavia.Tasks.AdminService.GetAllUsersRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            Telsavia.Tasks.AdminService.GetAllUsersResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetAllUsers(inValue);
            return retVal.GetAllUsersResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetUserByIdResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetUserById(Telsavia.Tasks.AdminService.GetUserByIdRequest request) {
            return base.Channel.GetUserById(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.WebUser GetUserById(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string id) {
            Telsavia.Tasks.AdminService.GetUserByIdRequest inValue = new Telsavia.Tasks.AdminService.GetUserByIdRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.id = id;
            Telsavia.Tasks.AdminService.GetUserByIdResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetUserById(inValue);
            return retVal.GetUserByIdResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetAllProjectsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetAllProjects(Telsavia.Tasks.AdminService.GetAllProjectsRequest request) {
            return base.Channel.GetAllProjects(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.WebProject[] GetAllProjects(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader) {
            Telsavia.Tasks.AdminService.GetAllProjectsRequest inValue = new Telsavia.Tasks.AdminService.GetAllProjectsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            Telsavia.Tasks.AdminService.GetAllProjectsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetAllProjects(inValue);
            return retVal.GetAllProjectsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.DoIHaveAccessToProjectResponse Telsavia.Tasks.AdminService.AdminServiceSoap.DoIHaveAccessToProject(Telsavia.Tasks.AdminService.DoIHaveAccessToProjectRequest request) {
            return base.Channel.DoIHaveAccessToProject(request);
        }
        
        /// <remarks/>
        public bool DoIHaveAccessToProject(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            Telsavia.Tasks.AdminService.DoIHaveAccessToProjectRequest inValue = new Telsavia.Tasks.AdminService.DoIHaveAccessToProjectRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            Telsavia.Tasks.AdminService.DoIHaveAccessToProjectResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).DoIHaveAccessToProject(inValue);
            return retVal.DoIHaveAccessToProjectResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetUserAssignmentsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetUserAssignments(Telsavia.Tasks.AdminService.GetUserAssignmentsRequest request) {
            return base.Channel.GetUserAssignments(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.ProjectAssignment[] GetUserAssignments(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            Telsavia.Tasks.AdminService.GetUserAssignmentsRequest inValue = new Telsavia.Tasks.AdminService.GetUserAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            Telsavia.Tasks.AdminService.GetUserAssignmentsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetUserAssignments(inValue);
            return retVal.GetUserAssignmentsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.GetProjectAssignmentsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.GetProjectAssignments(Telsavia.Tasks.AdminService.GetProjectAssignmentsRequest request) {
            return base.Channel.GetProjectAssignments(request);
        }
        
        /// <remarks/>
        public Telsavia.Tasks.AdminService.ProjectAssignment[] GetProjectAssignments(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            Telsavia.Tasks.AdminService.GetProjectAssignmentsRequest inValue = new Telsavia.Tasks.AdminService.GetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            Telsavia.Tasks.AdminService.GetProjectAssignmentsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).GetProjectAssignments(inValue);
            return retVal.GetProjectAssignmentsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.CreateUserResponse Telsavia.Tasks.AdminService.AdminServiceSoap.CreateUser(Telsavia.Tasks.AdminService.CreateUserRequest request) {
            return base.Channel.CreateUser(request);
        }
        
        /// <remarks/>
        public string CreateUser(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            Telsavia.Tasks.AdminService.CreateUserRequest inValue = new Telsavia.Tasks.AdminService.CreateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.firstName = firstName;
            inValue.lastName = lastName;
            inValue.email = email;
            inValue.revitUserName = revitUserName;
            inValue.isActiveDirectoryUser = isActiveDirectoryUser;
            inValue.activeDirectoryUserId = activeDirectoryUserId;
            inValue.password = password;
            Telsavia.Tasks.AdminService.CreateUserResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).CreateUser(inValue);
            return retVal.CreateUserResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.CreateUserWithIdResponse Telsavia.Tasks.AdminService.AdminServiceSoap.CreateUserWithId(Telsavia.Tasks.AdminService.CreateUserWithIdRequest request) {
            return base.Channel.CreateUserWithId(request);
        }
        
        /// <remarks/>
        public string CreateUserWithId(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string internalId, string externalId, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            Telsavia.Tasks.AdminService.CreateUserWithIdRequest inValue = new Telsavia.Tasks.AdminService.CreateUserWithIdRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.internalId = internalId;
            inValue.externalId = externalId;
            inValue.firstName = firstName;
            inValue.lastName = lastName;
            inValue.email = email;
            inValue.revitUserName = revitUserName;
            inValue.isActiveDirectoryUser = isActiveDirectoryUser;
            inValue.activeDirectoryUserId = activeDirectoryUserId;
            inValue.password = password;
            Telsavia.Tasks.AdminService.CreateUserWithIdResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).CreateUserWithId(inValue);
            return retVal.CreateUserWithIdResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.UpdateUserResponse Telsavia.Tasks.AdminService.AdminServiceSoap.UpdateUser(Telsavia.Tasks.AdminService.UpdateUserRequest request) {
            return base.Channel.UpdateUser(request);
        }
        
        /// <remarks/>
        public bool UpdateUser(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, Telsavia.Tasks.AdminService.WebUser user) {
            Telsavia.Tasks.AdminService.UpdateUserRequest inValue = new Telsavia.Tasks.AdminService.UpdateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.user = user;
            Telsavia.Tasks.AdminService.UpdateUserResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).UpdateUser(inValue);
            return retVal.UpdateUserResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.SetProjectAssignmentsResponse Telsavia.Tasks.AdminService.AdminServiceSoap.SetProjectAssignments(Telsavia.Tasks.AdminService.SetProjectAssignmentsRequest request) {
            return base.Channel.SetProjectAssignments(request);
        }
        
        /// <remarks/>
        public bool SetProjectAssignments(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string userId, Telsavia.Tasks.AdminService.ProjectAssignment[] assignments) {
            Telsavia.Tasks.AdminService.SetProjectAssignmentsRequest inValue = new Telsavia.Tasks.AdminService.SetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            inValue.assignments = assignments;
            Telsavia.Tasks.AdminService.SetProjectAssignmentsResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).SetProjectAssignments(inValue);
            return retVal.SetProjectAssignmentsResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Telsavia.Tasks.AdminService.RemoveUserResponse Telsavia.Tasks.AdminService.AdminServiceSoap.RemoveUser(Telsavia.Tasks.AdminService.RemoveUserRequest request) {
            return base.Channel.RemoveUser(request);
        }
        
        /// <remarks/>
        public bool RemoveUser(Telsavia.Tasks.AdminService.DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            Telsavia.Tasks.AdminService.RemoveUserRequest inValue = new Telsavia.Tasks.AdminService.RemoveUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            Telsavia.Tasks.AdminService.RemoveUserResponse retVal = ((Telsavia.Tasks.AdminService.AdminServiceSoap)(this)).RemoveUser(inValue);
            return retVal.RemoveUserResult;
        }
    }
}
