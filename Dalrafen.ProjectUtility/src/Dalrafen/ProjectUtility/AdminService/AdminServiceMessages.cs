/*
 * Each request type pairs with a response type whose single body member is named after the
 * operation with "Result" appended. Requests carry the header as a field marked MessageHeader, so
 * WCF writes it into the SOAP header; the parameters go inside the wrapper element. Responses
 * carry no header. Body members set no Name, so the field names, including their lowercase
 * spelling, become the element names the service matches on. Ids travel as strings in the
 * requests.
 */
namespace Dalrafen.ProjectUtility.AdminService
{
    // The SOAP message contracts of AdminService.asmx (CentralServerWebServices): each request
    // carries the DalrafenServiceHeader in the SOAP header and the parameters in a wrapper named
    // after the operation.
    public static class Message
    {
        /// <summary>
        /// Shared by every wrapper, header and body member here and by the XmlType of the data
        /// types; all of them must use the same value as the service, or elements will not match.
        /// </summary>
        public const string Ns = "http://www.serviceshost.example/AdminService";
    }

    /// <summary>
    /// Sends an empty wrapper: the header is the only data in the request.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetCentralServerManifest", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetCentralServerManifestRequest
    {
        /// <summary>
        /// Left null in a new instance; the caller fills it in before sending.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;
    }

    /// <summary>
    /// The manifest comes back as the one body member, serialized by the CentralServerManifest
    /// layout.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetCentralServerManifestResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetCentralServerManifestResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public CentralServerManifest GetCentralServerManifestResult;
    }

    /// <summary>
    /// Asks for one setting by name and gets back one string.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetSetting", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetSettingRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        /// <summary>
        /// The element is named settingName, exactly as the field is spelled.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string settingName;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetSettingResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetSettingResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string GetSettingResult;
    }

    /// <summary>
    /// Takes an array of names and returns an array of strings; the contract itself does not tie
    /// results to names by position.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetSettings", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetSettingsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string[] settingNames;
    }

    /// <summary>
    /// Values come back as a bare string array, without the setting names, unlike
    /// GetCategorySettingsResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetSettingsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetSettingsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string[] GetSettingsResult;
    }

    /// <summary>
    /// Selects settings by category alone, without naming any setting.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetCategorySettings", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetCategorySettingsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string category;
    }

    /// <summary>
    /// Returns name/value pairs, so callers need not match values to requested names.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetCategorySettingsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetCategorySettingsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebSystemSetting[] GetCategorySettingsResult;
    }

    /// <summary>
    /// Of all the requests here, this one carries the most parameters after CreateUserWithId and
    /// CreateUser; Order fixes them as projectId, category, settingNames inside the wrapper.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProjectSettings", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetProjectSettingsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        /// <summary>
        /// The project id is sent as a string, matching WebProject.Id.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string projectId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 1)]
        public string category;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 2)]
        public string[] settingNames;
    }

    /// <summary>
    /// Values come back as a bare string array, as in GetSettingsResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProjectSettingsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetProjectSettingsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string[] GetProjectSettingsResult;
    }

    /// <summary>
    /// Has no body members; the wrapper element is sent empty.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetAllUsers", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetAllUsersRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;
    }

    /// <summary>
    /// Each WebUser carries both the integer Id and the string InternalId and ExternalId.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetAllUsersResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetAllUsersResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebUser[] GetAllUsersResult;
    }

    /// <summary>
    /// Looks up one user by a string id.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetUserById", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetUserByIdRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string id;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetUserByIdResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetUserByIdResponse
    {
        /// <summary>
        /// A single WebUser, not an array.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebUser GetUserByIdResult;
    }

    /// <summary>
    /// Has no body members, like GetAllUsersRequest.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetAllProjects", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetAllProjectsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;
    }

    /// <summary>
    /// Carries the same WebProject array type as GetMyProjectsResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetAllProjectsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetAllProjectsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebProject[] GetAllProjectsResult;
    }

    /// <summary>
    /// The body holds only projectId; whatever user the check concerns can reach the service only
    /// through the header.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DoIHaveAccessToProject", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DoIHaveAccessToProjectRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string projectId;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "DoIHaveAccessToProjectResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DoIHaveAccessToProjectResponse
    {
        /// <summary>
        /// A bool member, so it always has a value; a missing element deserializes as false.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool DoIHaveAccessToProjectResult;
    }

    /// <summary>
    /// Asks for one user's assignments by the user's string id.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetUserAssignments", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetUserAssignmentsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string userId;
    }

    /// <summary>
    /// Each ProjectAssignment pairs a project id string with a role.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetUserAssignmentsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetUserAssignmentsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public ProjectAssignment[] GetUserAssignmentsResult;
    }

    /// <summary>
    /// No body members; apart from the operation name, only the header sets it apart from
    /// GetAllProjects.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetMyProjects", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetMyProjectsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetMyProjectsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetMyProjectsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebProject[] GetMyProjectsResult;
    }

    /// <summary>
    /// The counterpart of GetUserAssignments, keyed by project instead of user.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProjectAssignments", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetProjectAssignmentsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string projectId;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetProjectAssignmentsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class GetProjectAssignmentsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public ProjectAssignment[] GetProjectAssignmentsResult;
    }

    /// <summary>
    /// Seven parameters in the order Order gives; the password travels as a plain string body
    /// member.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CreateUser", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class CreateUserRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string firstName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 1)]
        public string lastName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 2)]
        public string email;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 3)]
        public string revitUserName;
        /// <summary>
        /// Sent even when false, since a bool member always has a value.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 4)]
        public bool isActiveDirectoryUser;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 5)]
        public string activeDirectoryUserId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 6)]
        public string password;
    }

    /// <summary>
    /// The result is a string.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CreateUserResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class CreateUserResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string CreateUserResult;
    }

    /// <summary>
    /// Wraps all project details in one AddProject object instead of separate parameters.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "AddProject", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class AddProjectRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public AddProject addProjectDetails;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "AddProjectResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class AddProjectResponse
    {
        /// <summary>
        /// A bool result, so false cannot be told apart from a response whose element is missing.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool AddProjectResult;
    }

    /// <summary>
    /// The same parameters as CreateUser with internalId and externalId placed first, so every
    /// later member's Order is two higher than in CreateUserRequest.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CreateUserWithId", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class CreateUserWithIdRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string internalId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 1)]
        public string externalId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 2)]
        public string firstName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 3)]
        public string lastName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 4)]
        public string email;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 5)]
        public string revitUserName;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 6)]
        public bool isActiveDirectoryUser;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 7)]
        public string activeDirectoryUserId;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 8)]
        public string password;
    }

    /// <summary>
    /// Returns a string, like CreateUserResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "CreateUserWithIdResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class CreateUserWithIdResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string CreateUserWithIdResult;
    }

    /// <summary>
    /// Sends a whole WebUser rather than separate fields.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "UpdateUser", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class UpdateUserRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        /// <summary>
        /// The user to update; which fields the service applies is not set by this contract.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public WebUser user;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "UpdateUserResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class UpdateUserResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool UpdateUserResult;
    }

    /// <summary>
    /// The body holds the user's string id, then the full assignment array.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "SetProjectAssignments", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class SetProjectAssignmentsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string userId;
        /// <summary>
        /// An array member; an empty array and null serialize differently.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 1)]
        public ProjectAssignment[] assignments;
    }

    /// <summary>
    /// A bool result, like the other update operations.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "SetProjectAssignmentsResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class SetProjectAssignmentsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool SetProjectAssignmentsResult;
    }

    /// <summary>
    /// Same body as DisableUser: just the string user id.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "RemoveUser", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class RemoveUserRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string userId;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "RemoveUserResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class RemoveUserResponse
    {
        /// <summary>
        /// A bool result.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool RemoveUserResult;
    }

    /// <summary>
    /// Same body shape as RemoveUser but a different wrapper name, which alone selects the
    /// operation.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "DisableUser", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DisableUserRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = Message.Ns)]
        public DalrafenServiceHeader DalrafenServiceHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public string userId;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName = "DisableUserResponse", WrapperNamespace = Message.Ns, IsWrapped = true)]
    public class DisableUserResponse
    {
        /// <summary>
        /// A bool result, like RemoveUserResponse.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = Message.Ns, Order = 0)]
        public bool DisableUserResult;
    }

}
