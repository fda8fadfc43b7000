namespace AdministratorConsole.Core.Models.DB.ProjectWebServices
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://www.vendor.example/ProjectServices", ConfigurationName = "ProjectWebServices.ProjectServicesSoap")]
    public interface ProjectServicesSoap
    {
        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/GetAllRemoteProjects", ReplyAction = "*")]
        GetAllRemoteProjectsResponse GetAllRemoteProjects(GetAllRemoteProjectsRequest request);
        
        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/SyncProjects", ReplyAction = "*")]
        SyncProjectsResponse SyncProjects(SyncProjectsRequest request);

        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/HasProject", ReplyAction = "*")]
        HasProjectResponse HasProject(HasProjectRequest request);

        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/CreateProject", ReplyAction = "*")]
        CreateProjectResponse CreateProject(CreateProjectRequest request);

        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/UpdateProject", ReplyAction = "*")]
        UpdateProjectResponse UpdateProject(UpdateProjectRequest request);

        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/DeleteProject", ReplyAction = "*")]
        DeleteProjectResponse DeleteProject(DeleteProjectRequest request);

        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/LookupProjectFromModel", ReplyAction = "*")]
        LookupProjectFromModelResponse LookupProjectFromModel(LookupProjectFromModelRequest request);
        
        [OperationContractAttribute(Action = "http://www.vendor.example/ProjectServices/GetAllProjectFileFilters", ReplyAction = "*")]
        GetAllProjectFileFiltersResponse GetAllProjectFileFilters(GetAllProjectFileFiltersRequest request);
    }
}
