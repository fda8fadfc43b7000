namespace Telsavia.Tasks.GroupService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.Dalrafen.com/ProjectServices")]
    public enum WebUserRole {
        
        Administrator,
        
        ProjectCoordinator,
        
        ChangeRequestEditor,
        
        WebEditor,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.Dalrafen.com/ProjectServices", ConfigurationName="GroupService.GroupsSoap")]
    public interface GroupsSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/GetAllGroups", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAllGroupsResponse GetAllGroups(GetAllGroupsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/GetGroupMembers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetGroupMembersResponse GetGroupMembers(GetGroupMembersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/CreateGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateGroupResponse CreateGroup(CreateGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/AddUsersToGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddUsersToGroupResponse AddUsersToGroup(AddUsersToGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/RemoveUsersFromGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveUsersFromGroupResponse RemoveUsersFromGroup(RemoveUsersFromGroupRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.Dalrafen.com/ProjectServices/DeleteGroup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteGroupResponse DeleteGroup(DeleteGroupRequest request);
    }}
