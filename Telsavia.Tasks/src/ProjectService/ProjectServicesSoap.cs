namespace Telsavia.Tasks.ProjectService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.com/ProjectServices", ConfigurationName="ProjectService.ProjectServicesSoap")]
    public interface ProjectServicesSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/GetAllRemoteProjects", ReplyAction="*")]
        GetAllRemoteProjectsResponse GetAllRemoteProjects(GetAllRemoteProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/SyncProjects", ReplyAction="*")]
        SyncProjectsResponse SyncProjects(SyncProjectsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/HasProject", ReplyAction="*")]
        HasProjectResponse HasProject(HasProjectRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/CreateProject", ReplyAction="*")]
        CreateProjectResponse CreateProject(CreateProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/UpdateProject", ReplyAction="*")]
        UpdateProjectResponse UpdateProject(UpdateProjectRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/DeleteProject", ReplyAction="*")]
        DeleteProjectResponse DeleteProject(DeleteProjectRequest request);
    }}
