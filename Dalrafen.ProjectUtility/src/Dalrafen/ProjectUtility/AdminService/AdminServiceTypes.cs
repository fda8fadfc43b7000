/*
 * These are the data types the AdminService message contracts carry. Each takes the shared
 * namespace through XmlType. The header also has a DataContract, so either serializer lays it out
 * the same way. The other types have only public properties, so the XmlSerializer writes them as
 * elements in declaration order.
 */
namespace Dalrafen.ProjectUtility.AdminService
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// The caller's identity, sent as the SOAP header of AdminService calls (laid out the same by
    /// the XmlSerializer and the DataContractSerializer, whichever writes the header).
    /// </summary>
    [XmlType(Namespace = Message.Ns)]
    [DataContract(Namespace = Message.Ns)]
    public class DalrafenServiceHeader
    {
        /// <summary>
        /// EmitDefaultValue false makes the DataContractSerializer omit a null member instead of
        /// writing an empty element. Order fixes the sequence UserName, Token, MachineName.
        /// </summary>
        [DataMember(Order = 0, EmitDefaultValue = false)]
        public string UserName { get; set; }
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string Token { get; set; }
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string MachineName { get; set; }
    }

    /// <summary>The details of a project AddProject creates (optionally copying a template project).</summary>
    [XmlType(Namespace = Message.Ns)]
    public class AddProject
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string RevitServerVersion { get; set; }
        public string WorkingFolder { get; set; }
        /// <summary>
        /// A plain string; the project it names is whatever the service takes it to be.
        /// </summary>
        public string SourceProject { get; set; }
        /// <summary>
        /// The Copy flags are bools that default to false, so a new AddProject copies nothing
        /// unless each flag is set.
        /// </summary>
        public bool CopyAssignedUsers { get; set; }
        public bool CopyDatabaseScripts { get; set; }
        public bool CopyDatasheets { get; set; }
        public bool CopyFileFilters { get; set; }
        public bool CopyFolderStructure { get; set; }
        public bool CopyReports { get; set; }
        public bool CopyTaskProcessors { get; set; }
        public bool CopyTasks { get; set; }
        public bool CopyWebEditingAttributes { get; set; }
        public bool CopyGlueSettings { get; set; }
        public bool CopyProjectMessage { get; set; }
        public bool CopyViewerSettings { get; set; }
        public string SkyscraperRevitVersion { get; set; }
        public string SkyscraperProject { get; set; }
        /// <summary>
        /// Declared last, so it is serialized last among the properties.
        /// </summary>
        public bool IsSecure { get; set; }
    }

    [XmlType(Namespace = Message.Ns)]
    public class CentralServerManifest
    {
        /// <summary>
        /// The manifest arrives with every value as a string, version included.
        /// </summary>
        public string LicenseType { get; set; }
        public string DalrafenVersion { get; set; }
        public string ServerName { get; set; }
        public string AuthorizationCode { get; set; }
    }

    [XmlType(Namespace = Message.Ns)]
    public class WebSystemSetting
    {
        /// <summary>
        /// A name/value pair, the item type of GetCategorySettingsResult.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
    }

    [XmlType(Namespace = Message.Ns)]
    public class WebUser
    {
        /// <summary>
        /// Id is an int, while InternalId, ExternalId and the request ids are strings.
        /// </summary>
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
        /// An array; its element type is serialized by its own layout.
        /// </summary>
        public WebUserRole[] GlobalRoles { get; set; }
    }

    [XmlType(Namespace = Message.Ns)]
    public class WebProject
    {
        /// <summary>
        /// A string id, matching the projectId parameters of the requests.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProjectDatabase { get; set; }
    }

    [XmlType(Namespace = Message.Ns)]
    public class ProjectAssignment
    {
        /// <summary>
        /// A string id, sent with SetProjectAssignments and received from both assignment queries.
        /// </summary>
        public string ProjectId { get; set; }
        public ProjectUserRole ProjectRole { get; set; }
    }
}
