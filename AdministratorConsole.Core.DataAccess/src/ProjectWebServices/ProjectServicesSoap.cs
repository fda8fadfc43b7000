using AdministratorConsole.Core.Helpers;
using System;
using System.ServiceModel;

namespace AdministratorConsole.Core.DataAccess.ProjectWebServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://services.example/ProjectServices", ConfigurationName="ProjectWebServices.ProjectServicesSoap")]
    public interface ProjectServicesSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/GetAllRemoteProjects", ReplyAction="*")]
        GetAllRemoteProjectsResponse GetAllRemoteProjects(GetAllRemoteProjectsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/SyncProjects", ReplyAction="*")]
        SyncProjectsResponse SyncProjects(SyncProjectsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/HasProject", ReplyAction="*")]
        HasProjectResponse HasProject(HasProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/CreateProject", ReplyAction="*")]
        CreateProjectResponse CreateProject(CreateProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/UpdateProject", ReplyAction="*")]
        UpdateProjectResponse UpdateProject(UpdateProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/DeleteProject", ReplyAction="*")]
        DeleteProjectResponse DeleteProject(DeleteProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/LookupProjectFromModel", ReplyAction="*")]
        LookupProjectFromModelResponse LookupProjectFromModel(LookupProjectFromModelRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/ProjectServices/GetAllProjectFileFilters", ReplyAction="*")]
        GetAllProjectFileFiltersResponse GetAllProjectFileFilters(GetAllProjectFileFiltersRequest request);
    }
}
