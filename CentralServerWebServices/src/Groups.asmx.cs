/*
 * Exposes user-group administration as ASMX SOAP web methods: listing groups, listing a group's
 * members, creating and deleting groups, and adding or removing members. Every web method follows
 * the same order: confirm a license through CheckValidDalrafenLicense, confirm that the user named
 * in the incoming SOAP header is an administrator, then call UserGroupService and map its results
 * into the SOAP model types WebGroup and WebUser. A failed check is logged and then reaches the
 * client as a SoapException with the fault code InvalidLicense or NoneAdministrator. The services
 * are built fresh on each call from the configured connection strings, so nothing is kept between
 * requests.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Models.SOAP;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Web.Services.Protocols;
using AdministratorConsole.Core.Models.DB;
using CentralServerWebServices.Properties;

namespace CentralServerWebServices
{
    [WebService(Namespace = "http://services.example/ProjectServices")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class Groups : System.Web.Services.WebService
    {
        /// <summary>
        /// The ASMX runtime fills this field from the incoming SOAP header because each method's
        /// SoapHeader attribute names it; that attribute string must match the field name exactly,
        /// and UserName is what the administrator check reads.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader; 

        /// <summary>
        /// The XmlInclude attributes register WebGroup and WebUser with the XML serializer for this
        /// method's contract.
        /// </summary>
        [XmlInclude(typeof(WebGroup))]
        [XmlInclude(typeof(WebUser))]
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebGroup[] GetAllGroups()
        {
            List<WebGroup> webGroups = new List<WebGroup>();
            // The license check runs before UserService is built, so a request fails the license
            // check without ever reaching the administrator lookup.
            if (CheckValidDalrafenLicense())
            {
                // UserGroupService takes both the main and the project connection strings, while
                // UserService needs only the main one.
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
			    if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
		        {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    // The XmlQualifiedName becomes the SOAP fault code, which lets clients tell
                    // this rejection apart from an InvalidLicense fault.
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
		        }
                List<AdministratorConsole.Core.Models.DB.UserGroup> userGroups = userGroupService.GetUserGroups();
			
			    // Only ExternalId and Name are copied into each WebGroup; no other field of the
			    // database group is exposed.
			    foreach (AdministratorConsole.Core.Models.DB.UserGroup userGroup in userGroups)
			    {
                    WebGroup webGroup = new WebGroup();
                    webGroup.ExternalId = userGroup.ExternalId;
                    webGroup.Name = userGroup.Name;
                    webGroups.Add(webGroup);
			    }
            }
            return webGroups.ToArray();
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebUser[] GetGroupMembers(string groupId)
        {
            List<WebUser> webUsers = new List<WebUser>();
            if (CheckValidDalrafenLicense())
            {
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
			    if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
		        {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
		        }

                // groupId is passed to the service unchanged, and the members come back as
                // RevitUser records.
                List<RevitUser> userGroups = userGroupService.GetAssignedRevitUsers(groupId);

                foreach (RevitUser user in userGroups)
                {
                    // Each RevitUser is copied field by field, with Firstname and Lastname mapped
                    // to the differently cased FirstName and LastName.
                    WebUser resUser = new WebUser();
                    resUser.Id = user.Id;
                    resUser.ExternalId = user.ExternalId;
                    resUser.FirstName = user.Firstname;
                    resUser.LastName = user.Lastname;
                    resUser.Email = user.Email;
                    webUsers.Add(resUser);
                }
            }
            return webUsers.ToArray();
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool CreateGroup(string groupId, string groupName)
        {
            if (CheckValidDalrafenLicense())
            {
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
                {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
                }

                // True is returned once CreateUserGroup returns; any exception from the service
                // reaches the client as a SOAP fault instead.
                userGroupService.CreateUserGroup(groupId, groupName);
                return true;
            }
            return false;
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool AddUsersToGroup(string groupId, WebUser[] users)
        {
            if (CheckValidDalrafenLicense())
            {
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
                {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
                }

                // Only each user's ExternalId is used, and the other WebUser fields are ignored.
                // There is one service call per user, so an empty array returns true with no
                // changes, and a null array throws in the foreach before any call.
                foreach (WebUser user in users)
                {
                    userGroupService.AddUserByExternalIdToUserGroup(groupId, user.ExternalId);
                }

                return true;
            }
            return false;
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool RemoveUsersFromGroup(string groupId, WebUser[] users)
        {
            if (CheckValidDalrafenLicense())
            {
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
                {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
                }

                foreach (WebUser user in users)
                {
                    // Removal also keys on ExternalId, the same way AddUsersToGroup identifies
                    // users.
                    userGroupService.RemoveUserFromUserGroup(groupId, user.ExternalId);
                }
                return true;
            }
            return false;
        }

        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public bool DeleteGroup(string groupId)
        {
            if (CheckValidDalrafenLicense())
            {
                UserGroupService userGroupService = new UserGroupService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
                if (!userService.IsUserAdministrator(this.DalrafenServiceHeader.UserName))
                {
                    _Log.Info("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")");
                    throw new SoapException("Administrator credentials not provided (" + this.DalrafenServiceHeader.UserName + ")", new XmlQualifiedName("NoneAdministrator"));
                }

                // Deletion is passed entirely to the service, which decides what happens to the
                // group's member assignments.
                userGroupService.DeleteUserGroup(groupId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true or throws a SoapException with fault code InvalidLicense, so callers only
        /// continue when a license is available; the license type checked comes from the
        /// application settings.
        /// </summary>
        private bool CheckValidDalrafenLicense()
        {
            if (!LicensingHelper.UserLicenseAvailable(Settings.Default.LicenseType))
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }
            return true;
        }

        /// <summary>
        /// A static logger named after the declaring type, which is found through reflection;
        /// static initialization runs before any method uses it, even though it is declared last.
        /// </summary>
        private static log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
