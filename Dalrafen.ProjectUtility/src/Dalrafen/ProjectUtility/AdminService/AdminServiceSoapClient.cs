namespace Dalrafen.ProjectUtility.AdminService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class AdminServiceSoapClient : System.ServiceModel.ClientBase<AdminServiceSoap>, AdminServiceSoap {
        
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
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCentralServerManifestResponse AdminServiceSoap.GetCentralServerManifest(GetCentralServerManifestRequest request) {
            return this.Channel.GetCentralServerManifest(request);
        }
        
        public CentralServerManifest GetCentralServerManifest(DalrafenServiceHeader DalrafenServiceHeader) {
            GetCentralServerManifestRequest inValue = new GetCentralServerManifestRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            GetCentralServerManifestResponse retVal = ((AdminServiceSoap)(this)).GetCentralServerManifest(inValue);
            return retVal.GetCentralServerManifestResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCentralServerManifestResponse> AdminServiceSoap.GetCentralServerManifestAsync(GetCentralServerManifestRequest request) {
            return this.Channel.GetCentralServerManifestAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetCentralServerManifestResponse> GetCentralServerManifestAsync(DalrafenServiceHeader DalrafenServiceHeader) {
            GetCentralServerManifestRequest inValue = new GetCentralServerManifestRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            return ((AdminServiceSoap)(this)).GetCentralServerManifestAsync(inValue);
        }
        
        public bool IsMaster() {
            return this.Channel.IsMaster();
        }
        
        public System.Threading.Tasks.Task<bool> IsMasterAsync() {
            return this.Channel.IsMasterAsync();
        }
        
        public string GetMasterServer() {
            return this.Channel.GetMasterServer();
        }
        
        public System.Threading.Tasks.Task<string> GetMasterServerAsync() {
            return this.Channel.GetMasterServerAsync();
        }
        
        public string GetLicenseType() {
            return this.Channel.GetLicenseType();
        }
        
        public System.Threading.Tasks.Task<string> GetLicenseTypeAsync() {
            return this.Channel.GetLicenseTypeAsync();
        }
        
        public string GetMinimumClientVersion() {
            return this.Channel.GetMinimumClientVersion();
        }
        
        public System.Threading.Tasks.Task<string> GetMinimumClientVersionAsync() {
            return this.Channel.GetMinimumClientVersionAsync();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSettingResponse AdminServiceSoap.GetSetting(GetSettingRequest request) {
            return this.Channel.GetSetting(request);
        }
        
        public string GetSetting(DalrafenServiceHeader DalrafenServiceHeader, string settingName) {
            GetSettingRequest inValue = new GetSettingRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingName = settingName;
            GetSettingResponse retVal = ((AdminServiceSoap)(this)).GetSetting(inValue);
            return retVal.GetSettingResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetSettingResponse> AdminServiceSoap.GetSettingAsync(GetSettingRequest request) {
            return this.Channel.GetSettingAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetSettingResponse> GetSettingAsync(DalrafenServiceHeader DalrafenServiceHeader, string settingName) {
            GetSettingRequest inValue = new GetSettingRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingName = settingName;
            return ((AdminServiceSoap)(this)).GetSettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSettingsResponse AdminServiceSoap.GetSettings(GetSettingsRequest request) {
            return this.Channel.GetSettings(request);
        }
        
        public string[] GetSettings(DalrafenServiceHeader DalrafenServiceHeader, string[] settingNames) {
            GetSettingsRequest inValue = new GetSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingNames = settingNames;
            GetSettingsResponse retVal = ((AdminServiceSoap)(this)).GetSettings(inValue);
            return retVal.GetSettingsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetSettingsResponse> AdminServiceSoap.GetSettingsAsync(GetSettingsRequest request) {
            return this.Channel.GetSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetSettingsResponse> GetSettingsAsync(DalrafenServiceHeader DalrafenServiceHeader, string[] settingNames) {
            GetSettingsRequest inValue = new GetSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.settingNames = settingNames;
            return ((AdminServiceSoap)(this)).GetSettingsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCategorySettingsResponse AdminServiceSoap.GetCategorySettings(GetCategorySettingsRequest request) {
            return this.Channel.GetCategorySettings(request);
        }
        
        public WebSystemSetting[] GetCategorySettings(DalrafenServiceHeader DalrafenServiceHeader, string category) {
            GetCategorySettingsRequest inValue = new GetCategorySettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.category = category;
            GetCategorySettingsResponse retVal = ((AdminServiceSoap)(this)).GetCategorySettings(inValue);
            return retVal.GetCategorySettingsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCategorySettingsResponse> AdminServiceSoap.GetCategorySettingsAsync(GetCategorySettingsRequest request) {
            return this.Channel.GetCategorySettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetCategorySettingsResponse> GetCategorySettingsAsync(DalrafenServiceHeader DalrafenServiceHeader, string category) {
            GetCategorySettingsRequest inValue = new GetCategorySettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.category = category;
            return ((AdminServiceSoap)(this)).GetCategorySettingsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProjectSettingsResponse AdminServiceSoap.GetProjectSettings(GetProjectSettingsRequest request) {
            return this.Channel.GetProjectSettings(request);
        }
        
        public string[] GetProjectSettings(DalrafenServiceHeader DalrafenServiceHeader, string projectId, string category, string[] settingNames) {
            GetProjectSettingsRequest inValue = new GetProjectSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            inValue.category = category;
            inValue.settingNames = settingNames;
            GetProjectSettingsResponse retVal = ((AdminServiceSoap)(this)).GetProjectSettings(inValue);
            return retVal.GetProjectSettingsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProjectSettingsResponse> AdminServiceSoap.GetProjectSettingsAsync(GetProjectSettingsRequest request) {
            return this.Channel.GetProjectSettingsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProjectSettingsResponse> GetProjectSettingsAsync(DalrafenServiceHeader DalrafenServiceHeader, string projectId, string category, string[] settingNames) {
            GetProjectSettingsRequest inValue = new GetProjectSettingsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            inValue.category = category;
            inValue.settingNames = settingNames;
            return ((AdminServiceSoap)(this)).GetProjectSettingsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAllUsersResponse AdminServiceSoap.GetAllUsers(GetAllUsersRequest request) {
            return this.Channel.GetAllUsers(request);
        }
        
        public WebUser[] GetAllUsers(DalrafenServiceHeader DalrafenServiceHeader) {
            GetAllUsersRequest inValue = new GetAllUsersRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            GetAllUsersResponse retVal = ((AdminServiceSoap)(this)).GetAllUsers(inValue);
            return retVal.GetAllUsersResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAllUsersResponse> AdminServiceSoap.GetAllUsersAsync(GetAllUsersRequest request) {
            return this.Channel.GetAllUsersAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAllUsersResponse> GetAllUsersAsync(DalrafenServiceHeader DalrafenServiceHeader) {
            GetAllUsersRequest inValue = new GetAllUsersRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            return ((AdminServiceSoap)(this)).GetAllUsersAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserByIdResponse AdminServiceSoap.GetUserById(GetUserByIdRequest request) {
            return this.Channel.GetUserById(request);
        }
        
        public WebUser GetUserById(DalrafenServiceHeader DalrafenServiceHeader, string id) {
            GetUserByIdRequest inValue = new GetUserByIdRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.id = id;
            GetUserByIdResponse retVal = ((AdminServiceSoap)(this)).GetUserById(inValue);
            return retVal.GetUserByIdResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetUserByIdResponse> AdminServiceSoap.GetUserByIdAsync(GetUserByIdRequest request) {
            return this.Channel.GetUserByIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetUserByIdResponse> GetUserByIdAsync(DalrafenServiceHeader DalrafenServiceHeader, string id) {
            GetUserByIdRequest inValue = new GetUserByIdRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.id = id;
            return ((AdminServiceSoap)(this)).GetUserByIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAllProjectsResponse AdminServiceSoap.GetAllProjects(GetAllProjectsRequest request) {
            return this.Channel.GetAllProjects(request);
        }
        
        public WebProject[] GetAllProjects(DalrafenServiceHeader DalrafenServiceHeader) {
            GetAllProjectsRequest inValue = new GetAllProjectsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            GetAllProjectsResponse retVal = ((AdminServiceSoap)(this)).GetAllProjects(inValue);
            return retVal.GetAllProjectsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetAllProjectsResponse> AdminServiceSoap.GetAllProjectsAsync(GetAllProjectsRequest request) {
            return this.Channel.GetAllProjectsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetAllProjectsResponse> GetAllProjectsAsync(DalrafenServiceHeader DalrafenServiceHeader) {
            GetAllProjectsRequest inValue = new GetAllProjectsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            return ((AdminServiceSoap)(this)).GetAllProjectsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DoIHaveAccessToProjectResponse AdminServiceSoap.DoIHaveAccessToProject(DoIHaveAccessToProjectRequest request) {
            return this.Channel.DoIHaveAccessToProject(request);
        }
        
        public bool DoIHaveAccessToProject(DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            DoIHaveAccessToProjectRequest inValue = new DoIHaveAccessToProjectRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            DoIHaveAccessToProjectResponse retVal = ((AdminServiceSoap)(this)).DoIHaveAccessToProject(inValue);
            return retVal.DoIHaveAccessToProjectResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DoIHaveAccessToProjectResponse> AdminServiceSoap.DoIHaveAccessToProjectAsync(DoIHaveAccessToProjectRequest request) {
            return this.Channel.DoIHaveAccessToProjectAsync(request);
        }
        
        public System.Threading.Tasks.Task<DoIHaveAccessToProjectResponse> DoIHaveAccessToProjectAsync(DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            DoIHaveAccessToProjectRequest inValue = new DoIHaveAccessToProjectRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            return ((AdminServiceSoap)(this)).DoIHaveAccessToProjectAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUserAssignmentsResponse AdminServiceSoap.GetUserAssignments(GetUserAssignmentsRequest request) {
            return this.Channel.GetUserAssignments(request);
        }
        
        public ProjectAssignment[] GetUserAssignments(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            GetUserAssignmentsRequest inValue = new GetUserAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            GetUserAssignmentsResponse retVal = ((AdminServiceSoap)(this)).GetUserAssignments(inValue);
            return retVal.GetUserAssignmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetUserAssignmentsResponse> AdminServiceSoap.GetUserAssignmentsAsync(GetUserAssignmentsRequest request) {
            return this.Channel.GetUserAssignmentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetUserAssignmentsResponse> GetUserAssignmentsAsync(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            GetUserAssignmentsRequest inValue = new GetUserAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            return ((AdminServiceSoap)(this)).GetUserAssignmentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMyProjectsResponse AdminServiceSoap.GetMyProjects(GetMyProjectsRequest request) {
            return this.Channel.GetMyProjects(request);
        }
        
        public WebProject[] GetMyProjects(DalrafenServiceHeader DalrafenServiceHeader) {
            GetMyProjectsRequest inValue = new GetMyProjectsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            GetMyProjectsResponse retVal = ((AdminServiceSoap)(this)).GetMyProjects(inValue);
            return retVal.GetMyProjectsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetMyProjectsResponse> AdminServiceSoap.GetMyProjectsAsync(GetMyProjectsRequest request) {
            return this.Channel.GetMyProjectsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetMyProjectsResponse> GetMyProjectsAsync(DalrafenServiceHeader DalrafenServiceHeader) {
            GetMyProjectsRequest inValue = new GetMyProjectsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            return ((AdminServiceSoap)(this)).GetMyProjectsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetProjectAssignmentsResponse AdminServiceSoap.GetProjectAssignments(GetProjectAssignmentsRequest request) {
            return this.Channel.GetProjectAssignments(request);
        }
        
        public ProjectAssignment[] GetProjectAssignments(DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            GetProjectAssignmentsRequest inValue = new GetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            GetProjectAssignmentsResponse retVal = ((AdminServiceSoap)(this)).GetProjectAssignments(inValue);
            return retVal.GetProjectAssignmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetProjectAssignmentsResponse> AdminServiceSoap.GetProjectAssignmentsAsync(GetProjectAssignmentsRequest request) {
            return this.Channel.GetProjectAssignmentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetProjectAssignmentsResponse> GetProjectAssignmentsAsync(DalrafenServiceHeader DalrafenServiceHeader, string projectId) {
            GetProjectAssignmentsRequest inValue = new GetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.projectId = projectId;
            return ((AdminServiceSoap)(this)).GetProjectAssignmentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateUserResponse AdminServiceSoap.CreateUser(CreateUserRequest request) {
            return this.Channel.CreateUser(request);
        }
        
        public string CreateUser(DalrafenServiceHeader DalrafenServiceHeader, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            CreateUserRequest inValue = new CreateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.firstName = firstName;
            inValue.lastName = lastName;
            inValue.email = email;
            inValue.revitUserName = revitUserName;
            inValue.isActiveDirectoryUser = isActiveDirectoryUser;
            inValue.activeDirectoryUserId = activeDirectoryUserId;
            inValue.password = password;
            CreateUserResponse retVal = ((AdminServiceSoap)(this)).CreateUser(inValue);
            return retVal.CreateUserResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CreateUserResponse> AdminServiceSoap.CreateUserAsync(CreateUserRequest request) {
            return this.Channel.CreateUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<CreateUserResponse> CreateUserAsync(DalrafenServiceHeader DalrafenServiceHeader, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            CreateUserRequest inValue = new CreateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.firstName = firstName;
            inValue.lastName = lastName;
            inValue.email = email;
            inValue.revitUserName = revitUserName;
            inValue.isActiveDirectoryUser = isActiveDirectoryUser;
            inValue.activeDirectoryUserId = activeDirectoryUserId;
            inValue.password = password;
            return ((AdminServiceSoap)(this)).CreateUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddProjectResponse AdminServiceSoap.AddProject(AddProjectRequest request) {
            return this.Channel.AddProject(request);
        }
        
        public bool AddProject(DalrafenServiceHeader DalrafenServiceHeader, AddProject addProjectDetails) {
            AddProjectRequest inValue = new AddProjectRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.addProjectDetails = addProjectDetails;
            AddProjectResponse retVal = ((AdminServiceSoap)(this)).AddProject(inValue);
            return retVal.AddProjectResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AddProjectResponse> AdminServiceSoap.AddProjectAsync(AddProjectRequest request) {
            return this.Channel.AddProjectAsync(request);
        }
        
        public System.Threading.Tasks.Task<AddProjectResponse> AddProjectAsync(DalrafenServiceHeader DalrafenServiceHeader, AddProject addProjectDetails) {
            AddProjectRequest inValue = new AddProjectRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.addProjectDetails = addProjectDetails;
            return ((AdminServiceSoap)(this)).AddProjectAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateUserWithIdResponse AdminServiceSoap.CreateUserWithId(CreateUserWithIdRequest request) {
            return this.Channel.CreateUserWithId(request);
        }
        
        public string CreateUserWithId(DalrafenServiceHeader DalrafenServiceHeader, string internalId, string externalId, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            CreateUserWithIdRequest inValue = new CreateUserWithIdRequest();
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
            CreateUserWithIdResponse retVal = ((AdminServiceSoap)(this)).CreateUserWithId(inValue);
            return retVal.CreateUserWithIdResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CreateUserWithIdResponse> AdminServiceSoap.CreateUserWithIdAsync(CreateUserWithIdRequest request) {
            return this.Channel.CreateUserWithIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<CreateUserWithIdResponse> CreateUserWithIdAsync(DalrafenServiceHeader DalrafenServiceHeader, string internalId, string externalId, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            CreateUserWithIdRequest inValue = new CreateUserWithIdRequest();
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
            return ((AdminServiceSoap)(this)).CreateUserWithIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateUserResponse AdminServiceSoap.UpdateUser(UpdateUserRequest request) {
            return this.Channel.UpdateUser(request);
        }
        
        public bool UpdateUser(DalrafenServiceHeader DalrafenServiceHeader, WebUser user) {
            UpdateUserRequest inValue = new UpdateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.user = user;
            UpdateUserResponse retVal = ((AdminServiceSoap)(this)).UpdateUser(inValue);
            return retVal.UpdateUserResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateUserResponse> AdminServiceSoap.UpdateUserAsync(UpdateUserRequest request) {
            return this.Channel.UpdateUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateUserResponse> UpdateUserAsync(DalrafenServiceHeader DalrafenServiceHeader, WebUser user) {
            UpdateUserRequest inValue = new UpdateUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.user = user;
            return ((AdminServiceSoap)(this)).UpdateUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetProjectAssignmentsResponse AdminServiceSoap.SetProjectAssignments(SetProjectAssignmentsRequest request) {
            return this.Channel.SetProjectAssignments(request);
        }
        
        public bool SetProjectAssignments(DalrafenServiceHeader DalrafenServiceHeader, string userId, ProjectAssignment[] assignments) {
            SetProjectAssignmentsRequest inValue = new SetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            inValue.assignments = assignments;
            SetProjectAssignmentsResponse retVal = ((AdminServiceSoap)(this)).SetProjectAssignments(inValue);
            return retVal.SetProjectAssignmentsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SetProjectAssignmentsResponse> AdminServiceSoap.SetProjectAssignmentsAsync(SetProjectAssignmentsRequest request) {
            return this.Channel.SetProjectAssignmentsAsync(request);
        }
        
        public System.Threading.Tasks.Task<SetProjectAssignmentsResponse> SetProjectAssignmentsAsync(DalrafenServiceHeader DalrafenServiceHeader, string userId, ProjectAssignment[] assignments) {
            SetProjectAssignmentsRequest inValue = new SetProjectAssignmentsRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            inValue.assignments = assignments;
            return ((AdminServiceSoap)(this)).SetProjectAssignmentsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUserResponse AdminServiceSoap.RemoveUser(RemoveUserRequest request) {
            return this.Channel.RemoveUser(request);
        }
        
        public bool RemoveUser(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            RemoveUserRequest inValue = new RemoveUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            RemoveUserResponse retVal = ((AdminServiceSoap)(this)).RemoveUser(inValue);
            return retVal.RemoveUserResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RemoveUserResponse> AdminServiceSoap.RemoveUserAsync(RemoveUserRequest request) {
            return this.Channel.RemoveUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<RemoveUserResponse> RemoveUserAsync(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            RemoveUserRequest inValue = new RemoveUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            return ((AdminServiceSoap)(this)).RemoveUserAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DisableUserResponse AdminServiceSoap.DisableUser(DisableUserRequest request) {
            return this.Channel.DisableUser(request);
        }
        
        public bool DisableUser(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            DisableUserRequest inValue = new DisableUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            DisableUserResponse retVal = ((AdminServiceSoap)(this)).DisableUser(inValue);
            return retVal.DisableUserResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DisableUserResponse> AdminServiceSoap.DisableUserAsync(DisableUserRequest request) {
            return this.Channel.DisableUserAsync(request);
        }
        
        public System.Threading.Tasks.Task<DisableUserResponse> DisableUserAsync(DalrafenServiceHeader DalrafenServiceHeader, string userId) {
            DisableUserRequest inValue = new DisableUserRequest();
            inValue.DalrafenServiceHeader = DalrafenServiceHeader;
            inValue.userId = userId;
            return ((AdminServiceSoap)(this)).DisableUserAsync(inValue);
        }
    }
}
