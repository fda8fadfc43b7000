/*
 * WCF client for the group service, built like the admin client. The interface maps GetAllGroups,
 * CreateGroup and AddUsersToGroup to SOAP actions under Namespace. GroupsSoapClient runs each one
 * through DalrafenServiceHeader.Call, so the caller's header goes with every request. It reuses
 * the admin service's WebUser as the member type.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using DalrafenADSynch.AdminService;

namespace DalrafenADSynch.GroupService {
    public class WebGroup {
        public string ExternalId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Client of CentralServerWebServices' Groups service (the members this tool calls); every
    /// call carries the DalrafenServiceHeader.
    /// </summary>
    [ServiceContract(Namespace = GroupsSoapClient.Namespace)]
    public interface GroupsSoap {
        [OperationContract(Action = GroupsSoapClient.Namespace + "/GetAllGroups", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        WebGroup[] GetAllGroups();

        [OperationContract(Action = GroupsSoapClient.Namespace + "/CreateGroup", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        bool CreateGroup(string groupId, string groupName);

        [OperationContract(Action = GroupsSoapClient.Namespace + "/AddUsersToGroup", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        bool AddUsersToGroup(string groupId, WebUser[] users);
    }

    public class GroupsSoapClient : ClientBase<GroupsSoap> {
        /// <summary>
        /// Used in the contract, in every action and as the header's namespace, so all of these
        /// change together.
        /// </summary>
        public const string Namespace = "http://services.example/ProjectServices";

        public GroupsSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public WebGroup[] GetAllGroups(DalrafenServiceHeader header) {
            return header.Call(InnerChannel, Namespace, () => Channel.GetAllGroups());
        }

        /// <summary>
        /// The caller supplies the group id; Controller passes a new GUID string and keeps it as
        /// the group's ExternalId.
        /// </summary>
        public bool CreateGroup(DalrafenServiceHeader header, string groupId, string groupName) {
            return header.Call(InnerChannel, Namespace, () => Channel.CreateGroup(groupId, groupName));
        }

        public bool AddUsersToGroup(DalrafenServiceHeader header, string groupId, WebUser[] users) {
            return header.Call(InnerChannel, Namespace, () => Channel.AddUsersToGroup(groupId, users));
        }
    }
}
