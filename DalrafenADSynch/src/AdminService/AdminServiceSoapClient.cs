/*
 * WCF client for the administration SOAP service. The data classes and enums are serialized with
 * XmlSerializer, and the interface maps each operation to a SOAP action under Namespace.
 * AdminServiceSoapClient wraps every operation so it runs through DalrafenServiceHeader.Call,
 * which attaches the caller's header inside an operation scope on the client's channel. The client
 * does not implement AdminServiceSoap itself, so no call can be made without a header.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DalrafenADSynch.AdminService {
    /// <summary>
    /// XmlSerializer writes enum values by name, so these names must match the service's; renaming
    /// one changes what is sent.
    /// </summary>
    public enum WebUserRole {
        Administrator,
        ProjectCoordinator,
        ChangeRequestEditor,
        WebEditor,
    }

    /// <summary>
    /// Controller.ToProjectRole maps configured access types onto these roles, with Standard as the
    /// fallback.
    /// </summary>
    public enum ProjectUserRole {
        Standard,
        TaskCoordinator,
        Coordinator,
        Viewer,
    }

    public class WebUser {
        public int Id { get; set; }
        public string InternalId { get; set; }
        public string ExternalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string RevitUserName { get; set; }
        public bool IsActiveDirectoryUser { get; set; }
        public string ActiveDirectoryUserId { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// Starts as an empty list so a WebUser built locally, as Controller does for a newly
        /// created user, can take roles without a null check.
        /// </summary>
        public List<WebUserRole> GlobalRoles { get; set; } = new List<WebUserRole>();
    }

    public class WebProject {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProjectDatabase { get; set; }
    }

    public class ProjectAssignment {
        public string ProjectId { get; set; }
        public ProjectUserRole ProjectRole { get; set; }
    }

    /// <summary>
    /// Client of CentralServerWebServices/AdminService.asmx (the members this tool calls); every
    /// call carries the DalrafenServiceHeader.
    /// </summary>
    [ServiceContract(Namespace = AdminServiceSoapClient.Namespace)]
    public interface AdminServiceSoap {
        /// <summary>
        /// The Action must equal the service's SOAP action for the operation; ReplyAction "*"
        /// accepts any reply action.
        /// </summary>
        [OperationContract(Action = AdminServiceSoapClient.Namespace + "/GetAllUsers", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        WebUser[] GetAllUsers();

        [OperationContract(Action = AdminServiceSoapClient.Namespace + "/GetAllProjects", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        WebProject[] GetAllProjects();

        [OperationContract(Action = AdminServiceSoapClient.Namespace + "/CreateUser", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        string CreateUser(string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password);

        [OperationContract(Action = AdminServiceSoapClient.Namespace + "/UpdateUser", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        bool UpdateUser(WebUser user);

        [OperationContract(Action = AdminServiceSoapClient.Namespace + "/SetProjectAssignments", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        bool SetProjectAssignments(string userId, ProjectAssignment[] assignments);
    }

    public class AdminServiceSoapClient : ClientBase<AdminServiceSoap> {
        /// <summary>
        /// A constant because attribute arguments need compile-time values; it is also passed to
        /// Call as the header's namespace.
        /// </summary>
        public const string Namespace = "http://www.serviceshost.example/AdminService";

        public AdminServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        /// <summary>
        /// Call needs the channel as an IContextChannel to open an OperationContextScope; the
        /// lambda then makes the request inside that scope, so the header applies to this call
        /// only.
        /// </summary>
        public WebUser[] GetAllUsers(DalrafenServiceHeader header) {
            return header.Call(InnerChannel, Namespace, () => Channel.GetAllUsers());
        }

        public WebProject[] GetAllProjects(DalrafenServiceHeader header) {
            return header.Call(InnerChannel, Namespace, () => Channel.GetAllProjects());
        }

        /// <summary>
        /// The password is passed as given; Controller sends a random GUID string for new directory
        /// users.
        /// </summary>
        public string CreateUser(DalrafenServiceHeader header, string firstName, string lastName, string email, string revitUserName, bool isActiveDirectoryUser, string activeDirectoryUserId, string password) {
            return header.Call(InnerChannel, Namespace, () => Channel.CreateUser(firstName, lastName, email, revitUserName, isActiveDirectoryUser, activeDirectoryUserId, password));
        }

        public bool UpdateUser(DalrafenServiceHeader header, WebUser user) {
            return header.Call(InnerChannel, Namespace, () => Channel.UpdateUser(user));
        }

        public bool SetProjectAssignments(DalrafenServiceHeader header, string userId, ProjectAssignment[] assignments) {
            return header.Call(InnerChannel, Namespace, () => Channel.SetProjectAssignments(userId, assignments));
        }
    }
}
