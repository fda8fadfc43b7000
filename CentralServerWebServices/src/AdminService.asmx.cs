/*
 * Serves a SOAP web service through which client programs read server identity and system or
 * project settings, and manage users, project assignments and project creation in a shared
 * database. Most web methods open with the same gate: a license check through LicensingHelper,
 * then a token check on the user name, machine name and token from the DalrafenServiceHeader SOAP
 * header, then a permission check through UserService. Each refusal is thrown as a SoapException
 * whose qualified name is the fault code. Services and repositories are built per call from
 * DatabaseConnectionStrings, and their records are mapped to SOAP types. The only instance state
 * is the header and a cached server location.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;
using CentralServerWebServices.Helpers;
using CentralServerWebServices.Models.SOAP;
using CentralServerWebServices.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using AdministratorConsole.Core.DataAccess;

using System.Xml.Serialization;
using System.Globalization;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for AdminService
    /// </summary>
    [WebService(Namespace = "http://www.serviceshost.example/AdminService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class AdminService : System.Web.Services.WebService
    {
        /// <summary>
        /// One static log4net logger, named after this class, serves every request. Failures are
        /// written here with their full exception, while callers only get a short fault message
        /// that points them at the server log.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// ASMX fills this from the incoming DalrafenServiceHeader. It stays null when a request
        /// sends no header.
        /// </summary>
        public DalrafenServiceHeader DalrafenServiceHeader;
        /// <summary>
        /// Backing field for MasterServerLocation. Null means the setting has not been read yet, or
        /// the last read found nothing.
        /// </summary>
        private string _masterServerLocation;

        /// <summary>
        /// Empty constructor. ASMX creates the instance and fills DalrafenServiceHeader from the
        /// request before the web method body runs.
        /// </summary>
        public AdminService()
        {
        }

        /// <summary>
        /// Reads the "Main Server Location" system setting on first access and keeps it for the
        /// rest of this instance's life. ASMX builds a new service instance for each request, so
        /// this cache lasts for one call, not for the whole server.
        /// </summary>
        public string MasterServerLocation
        {
            get
            {
                // A null result from the settings lookup is not kept as a cached value, so an
                // absent setting is queried again on every access within the same instance.
                if (_masterServerLocation == null)
                {
                    _masterServerLocation = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Main Server Location");
                }

                return _masterServerLocation;
            }
        }

        /// <summary>
        /// Intended to help external programs determine which type of server 
        /// they are connected to and whether it is a Child or Master Server.
        /// </summary>
        /// <returns>The xmlResult object containing the server types' information.</returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
		[System.Xml.Serialization.XmlInclude(typeof(WebProject))]
        [System.Xml.Serialization.XmlInclude(typeof(WebUser))]
        [System.Xml.Serialization.XmlInclude(typeof(WebUserRole))]
        [System.Xml.Serialization.XmlInclude(typeof(ProjectAssignment))]
        [System.Xml.Serialization.XmlInclude(typeof(ProjectUserRole))]
        [System.Xml.Serialization.XmlInclude(typeof(AddProject))]
        [System.Xml.Serialization.XmlInclude(typeof(WebSystemSetting))]
        public CentralServerManifest GetCentralServerManifest()
        {
            // get our current assemmbly version and split it into tokens
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            //Check to see if this is a fips type of server
            bool isFIPS = RegistryHelper.GetFIPSEnabled();
            // The manifest combines three sources: the executing assembly version cut to
            // Major.Minor.Build (an assembly at 4.2.1234.0 reports 4.2.1234), the LicenseType
            // application setting with a -FIPS suffix when the registry reports FIPS mode, and the
            // machine name. For example, a LicenseType of Central on a FIPS machine reports
            // Central-FIPS. No license, token or header check runs here. The XmlInclude attributes
            // above only list extra types for the XML serializer to include in the service
            // description.
            string s = string.Empty;
            if (isFIPS) s = "-FIPS";

            // create our xmlResult object which is used to store our data
            // while the actual response is being generated
            CentralServerManifest result = new CentralServerManifest();

            // set our license type so that we can be sure what kind of server
            // we are currently connected to
            result.LicenseType = Settings.Default.LicenseType + s;

            // set our server's version parts into the xmlResult object
            result.DalrafenVersion = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();

            // set our server machine name
            result.ServerName = Environment.MachineName;

            // AuthorizationCode is only assigned when a license is available; otherwise the field
            // keeps whatever default CentralServerManifest gives it.
            if (LicensingHelper.LicenseAvailable)
                  result.AuthorizationCode = LicensingHelper.AuthCode;

            return result;
        }

        /// <summary>
        /// Intended to help external programs determine if they are connected to a server or not.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public Boolean IsMaster()
        {
			// This is a constant answer. The service reports itself as the master to every caller,
			// and it checks no header or license first.
			return true;
        }

        /// <summary>
        /// Intended to help determine what the main server location is.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public String GetMasterServer()
        {
            // Returns the setting cached by MasterServerLocation. The result can be null when the
            // settings lookup returned null.
            return MasterServerLocation;
        }

        /// <summary>
        /// Intended to help external programs determine which type of server they are connected to
        /// </summary>
        /// <returns>A string of the license type Central or Parent</returns>
        [WebMethod]
        public String GetLicenseType()
        {
            // Unlike GetCentralServerManifest, this strips line breaks from the configured license
            // type and never adds the -FIPS suffix. On a FIPS machine the two methods therefore
            // report different strings for the same setting.
            return Settings.Default.LicenseType.Replace(Environment.NewLine, "");
        }

        /// <summary>
        /// Reads the "Minimum Client Version" system setting straight from the database on each
        /// call. It runs no license, token or administrator check and returns the value unchanged,
        /// including a null from the lookup.
        /// </summary>
        [WebMethod]
        public string GetMinimumClientVersion()
        {
            return SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Minimum Client Version");
        }

        /// <summary>
        /// Retrieves a system setting from the current system settings set.
        /// </summary>
        /// <param name="settingName"></param>
        /// <returns></returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public String GetSetting(String settingName)
        {
            // The gate runs in a fixed order: license, then token, then administrator role. These
            // checks sit outside the try below, so their SoapExceptions reach the caller with
            // their own fault codes instead of being turned into SettingsError.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                // Clients tell refusals apart by the fault code (InvalidLicense, InvalidToken,
                // NoneAdministrator). The same codes and texts are used throughout this service.
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            // The token is validated together with the user name and machine name. All three
            // values come from the client-supplied SOAP header.
            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            // Only administrators may read settings through this method. The rejected user name is
            // written into both the log line and the fault text returned to the client.
            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")");
                throw new SoapException("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            try
            {
                // Name matching is left to SystemSettingsHelper.Get. This differs from
                // GetSettings, which loads everything and matches names itself, ignoring case.
                SystemSetting systemSetting = SystemSettingsHelper.Get(DatabaseConnectionStrings.DatabaseConnectionString, settingName, true);

                // A missing setting is turned into an exception on purpose. The catch below then
                // logs the requested name, and the caller receives a SettingsError fault instead
                // of a null string.
                if (systemSetting == null)
                {
                    throw new ApplicationException("The System Setting is not found: " + settingName);
                }

                return systemSetting.Value;
            }
            catch (Exception ex)
            {
                // Any failure, whether a database error or the not-found case above, is logged
                // with its exception and replaced by a generic fault. Clients never see the
                // underlying exception message.
                _Log.Error("Exception attempting to retrieve setting: " + settingName, ex);
                throw new SoapException("Error attempting to get setting. See log for further details.", new System.Xml.XmlQualifiedName("SettingsError"));
            }
        }

        /// <summary>
        /// Retrieves a collection of system settings from the current system settings set.
        /// SETTINGS RETURNED ARE IN THE SAME ORDER THAT THEY WERE REQUESTED!
        /// </summary>
        /// <param name="settingNames"></param>
        /// <returns></returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public string[] GetSettings(string[] settingNames)
        {
            // This is the same three-step gate as GetSetting. It sits outside the try so its fault
            // codes pass through unchanged.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")");
                throw new SoapException("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            try
            {
                // All settings are loaded in one read and matched in memory, so asking for many
                // names costs a single database query.
                List<SystemSetting> settings = SystemSettingsHelper.GetAll(DatabaseConnectionStrings.DatabaseConnectionString);

                List<String> values = new List<string>();

                // The result is positional: entry i answers settingNames[i]. For example, ["Main
                // Server Location", "NoSuch"] yields [that setting's value, null], and a name
                // asked for twice appears twice. If settingNames itself is null, the loop throws,
                // the catch logs "(null)", and the caller receives SettingsError.
                foreach (string name in settingNames)
                {
                    // Both sides are upper-cased before comparing, so "main server location"
                    // matches "Main Server Location". When several stored settings match, the
                    // first one in the loaded list wins.
                    SystemSetting setting = settings.FirstOrDefault(s => s.Name.ToUpper() == name.ToUpper());
                    
                    if (setting == null)
                    {
                        _Log.Error("Requested setting: " + name + " was not found!");
                        // Adding null keeps the slot, so later values stay aligned with their
                        // names. Callers should read null as "not found", since an empty string
                        // could be a real stored value.
                        values.Add(null);
                    }
                    else
                    {
                        values.Add(setting.Value);
                    }
                }

                return values.ToArray();
            }
            catch (Exception ex)
            {
                // The requested names are joined with commas (for example "a,b,c") so the failing
                // request can be reconstructed from the log.
                _Log.Error("Exception attempting to retrieve settings: " + (settingNames != null ? String.Join(",", settingNames) : "(null)"), ex);
                throw new SoapException("Error attempting to get setting. See log for further details.", new System.Xml.XmlQualifiedName("SettingsError"));
            }
        }

        

        /// <summary>
        /// Retrieves a collection of system settings from the category specified.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebSystemSetting[] GetCategorySettings(String category)
        {
            // This is the same license, token and administrator gate as the other settings
            // readers, outside the try.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")");
                throw new SoapException("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            try
            {
                IList<SystemSetting> settings = null;
                settings = SystemSettingsHelper.GetCategorySystemSettings(DatabaseConnectionStrings.DatabaseConnectionString, category);
                
                // An unknown category and a category with no settings both return null, not an
                // empty array. The case is logged at Info level only, so callers must check for
                // null before iterating.
                if (settings == null || settings.Count == 0)
                {
                    _Log.Info("requested setting category: " + category + " does not exist or has no settings.");
                    return null;
                }


                // Only Name and Value are copied into the SOAP type. The order follows whatever
                // the helper returned.
                List<WebSystemSetting> webSettings = new List<WebSystemSetting>();

                foreach (SystemSetting setting in settings)
                {
                    WebSystemSetting webSetting = new WebSystemSetting()
                    {
                        Name = setting.Name,
                        Value = setting.Value
                    };

                    webSettings.Add(webSetting);
                }

                return webSettings.ToArray();
            }
            catch (Exception ex)
            {
                // The category name is logged with the exception. The client gets the same
                // SettingsError code that the single-setting readers use.
                _Log.Error("Exception attempting to retrieve category settings: " + category, ex);
                throw new SoapException("Error attempting to get category settings. See log for further details.", new System.Xml.XmlQualifiedName("SettingsError"));
            }
        }

        /// <summary>
        /// Retrieves the given setting for the given project.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="category"></param>
        /// <param name="settingNames"></param>
        /// <returns></returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public string[] GetProjectSettings(string projectId, string category, string[] settingNames)
        {
            // The gate runs outside the try. In this method the administrator fault text does not
            // include the user name, unlike GetSetting and GetSettings.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            try
            {
                // The project service needs both the main and the project connection strings,
                // while the settings service uses only the main one.
                ProjectService projService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                ProjectSettingsService projSettings = new ProjectSettingsService(DatabaseConnectionStrings.DatabaseConnectionString);

                // projectId is the project's external id. The internal Id found here is what the
                // settings query below uses.
                Project proj = projService.GetProjectByExternalId(projectId);
                if (proj != null)
                {
                    // One call fetches the settings filtered by category and by the requested
                    // names. The loop below then lines them up with settingNames.
                    IList<ProjectSetting> projectSettings = projSettings.GetProjectSettings(proj.Id, category, settingNames);

                    List<string> retVal = new List<string>();

                    // The output is positional like GetSettings, but a name with no stored setting
                    // yields an empty string rather than null. For example, ["UseAutodeskViewer",
                    // "Missing"] on a project whose ViewerVersion is "Autodesk" yields ["True",
                    // ""].
                    foreach (string setting in settingNames)
                    {
                        //This is an override to a project setting
                        //The value is stored on the project record itself
                        //It isn't under the Parameters category
                        if (setting.ToUpper() == "USEAUTODESKVIEWER")
                        {
                            // A null ViewerVersion gives false, and so does any value other than
                            // AUTODESK. The comparison upper-cases first, so "autodesk" also gives
                            // true.
                            bool rt = (proj.ViewerVersion != null && proj.ViewerVersion.ToUpper() == "AUTODESK");
                            // With InvariantCulture, bool.ToString gives "True" or "False", so
                            // clients see the same text whatever the server culture is.
                            retVal.Add(rt.ToString(CultureInfo.InvariantCulture));
                            continue;
                        }

                        // Names are matched after trimming and lower-casing both sides, so " Foo "
                        // matches "foo". SingleOrDefault throws if two stored settings match the
                        // same name, and the catch turns that into SettingsError.
                        ProjectSetting projSetting = projectSettings.SingleOrDefault(s => s.Name.Trim().ToLower() == setting.Trim().ToLower());

                        if (projSetting != null)
                        {
                            retVal.Add(projSetting.Value);
                        }
                        else
                        {
                            retVal.Add(string.Empty);
                        }
                    }

                    return retVal.ToArray();
                }
                else
                {
                    // This throw sits inside the try, so the catch below logs it, and the caller
                    // receives the SettingsError fault rather than InvalidProjectID.
                    throw new SoapException("Invalid project ID: " + projectId, new System.Xml.XmlQualifiedName("InvalidProjectID"));
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception attempting to retrieve settings: " + (settingNames != null ? String.Join(",", settingNames) : "(null)"), ex);
                throw new SoapException("Error attempting to get setting. See log for further details.", new System.Xml.XmlQualifiedName("SettingsError"));
            }
        }

        /// <summary>
        /// Returns every setting in the fixed "Project Parameters" category as name/value pairs,
        /// for the project with the given external id. It uses the same gate as the other settings
        /// readers. As in GetProjectSettings, any error inside the try, an unknown project id
        /// included, reaches the caller as a SettingsError fault.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebSystemSetting[] GetDalrafenProjectSettings(string projectId)
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            List<WebSystemSetting> webSettings = new List<WebSystemSetting>();

            try
            {
                ProjectService projService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                ProjectSettingsService projSettings = new ProjectSettingsService(DatabaseConnectionStrings.DatabaseConnectionString);

                Project proj = projService.GetProjectByExternalId(projectId);
                if (proj != null)
                {
                    string categoryName = "Project Parameters";

                    IList<ProjectSetting> projectSettings = projSettings.GetProjectSettings(proj.Id, categoryName);

                    List<string> retVal = new List<string>();
                    foreach (ProjectSetting setting in projectSettings)
                    {
                        // Settings with a null or empty Name are dropped, so the result can be
                        // shorter than the stored list.
                        if (!string.IsNullOrEmpty(setting.Name))
                        {
                            WebSystemSetting webSetting = new WebSystemSetting()
                            { Name = setting.Name, Value = setting.Value };

                            webSettings.Add(webSetting);
                           
                        }
                    }

                    return webSettings.ToArray();
                }
                else
                {
                    throw new SoapException("Invalid project ID: " + projectId, new System.Xml.XmlQualifiedName("InvalidProjectID"));
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception attempting to retrieve Dalrafen Project settings for " + projectId, ex);
                throw new SoapException("Error attempting to get Dalrafen Project settings. See log for further details.", new System.Xml.XmlQualifiedName("SettingsError"));
            }


        }

        /// <summary>
        /// Lists every user with profile fields and global roles, for administrators only. This
        /// method has no try, so a repository exception is not logged here. ASMX returns it to the
        /// client as a generic SOAP fault.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public List<WebUser> GetAllUsers()
        {
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")");
                throw new SoapException("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            List<WebUser> webUsers = new List<WebUser>();
            foreach (RevitUser revitUser in revitUserDataRepository.GetUsers())
            {
                WebUser webUser = new WebUser();
                webUser.InternalId = revitUser.InternalId;
                webUser.ExternalId = revitUser.ExternalId;
                webUser.FirstName = revitUser.Firstname;
                webUser.LastName = revitUser.Lastname;
                webUser.Email = revitUser.Email;
                webUser.RevitUserName = revitUser.RevitUsername;
                webUser.IsActiveDirectoryUser = revitUser.ActiveDirectoryEnabled;
                webUser.ActiveDirectoryUserId = revitUser.ActiveDirectoryUserId;
                webUser.IsDisabled = revitUser.Disabled;

				// Each RevitUserRole link is followed to its UserRole. The Type text is trimmed
				// and lower-cased before the switch, so " Project Coordinator" maps to
				// ProjectCoordinator.
				foreach (UserRole role in ((IEnumerable<RevitUserRole>)revitUser.RevitUserRoles).Select(rur => rur.UserRole))
				{
					// Role types other than these four are skipped silently here. GetUserById
					// handles the same case by logging an error.
					switch (role.Type.Trim().ToLower())
					{
						case "administrator":
							webUser.GlobalRoles.Add(WebUserRole.Administrator);
							break;
						case "project coordinator":
							webUser.GlobalRoles.Add(WebUserRole.ProjectCoordinator);
							break;
						case "change request editor":
							webUser.GlobalRoles.Add(WebUserRole.ChangeRequestEditor);
							break;
                        case "web editor":
                            webUser.GlobalRoles.Add(WebUserRole.WebEditor);
                            break;
					}
				}

                webUsers.Add(webUser);
            }

            return webUsers;
        }

        /// <summary>
        /// Retrieves a user's info based on their external Id from Dalrafen
        /// If no user has that id, it returns null instead. Read carefully if 
        /// using this to determine if a user has been employee validated.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public WebUser GetUserById(string id)
        {
            // Maps one user, looked up by external id, exactly as GetAllUsers maps each user,
            // behind the license, token and administrator gate.
            UserService svc = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserDataRepository repRevitUser = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!svc.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")");
                throw new SoapException("Administrator credentials not provided (" + DalrafenServiceHeader.UserName + ")", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUser revitUser = repRevitUser.GetUser(id);
            // An unknown id is logged at Info level, not Error, and is answered with null rather
            // than a fault.
            if (revitUser == null)
            {
                _Log.Info("Requested user id: " + id + " was not found...");
                return null;
            }

            WebUser webUser = new WebUser();

            webUser.ExternalId = revitUser.ExternalId;
            webUser.InternalId = revitUser.InternalId;
            webUser.FirstName = revitUser.Firstname;
            webUser.LastName = revitUser.Lastname;
            webUser.Email = revitUser.Email;
            webUser.RevitUserName = revitUser.RevitUsername;
            webUser.IsActiveDirectoryUser = revitUser.ActiveDirectoryEnabled;
            webUser.ActiveDirectoryUserId = revitUser.ActiveDirectoryUserId;
            webUser.IsDisabled = revitUser.Disabled;

            foreach (UserRole role in ((IEnumerable<RevitUserRole>)revitUser.RevitUserRoles).Select(rur => rur.UserRole))
            {
                switch (role.Type.Trim().ToLower())
                {
                    case "administrator":
                        webUser.GlobalRoles.Add(WebUserRole.Administrator);
                        break;
                    case "project coordinator":
                        webUser.GlobalRoles.Add(WebUserRole.ProjectCoordinator);
                        break;
                    case "change request editor":
                        webUser.GlobalRoles.Add(WebUserRole.ChangeRequestEditor);
                        break;
                    case "web editor":
                        webUser.GlobalRoles.Add(WebUserRole.WebEditor);
                        break;
                    // An unknown role type is logged with the user's email and left out of
                    // GlobalRoles. The user is still returned with the roles that did map.
                    default:
                        _Log.Error("Unexpected role for user: " + revitUser.Email + ": " + role.Type);
                        break;
                }
            }

            return webUser;
        }

		/// <summary>
		/// Lists projects for administrators, with external id, name and project database. Unlike
		/// most methods here, it rejects a missing header up front with a NoHeader fault and runs
		/// the rest of the gate inside the try. The catch rethrows with throw;, so the gate's
		/// SoapExceptions and any other exception reach the caller unchanged after being logged.
		/// </summary>
		[WebMethod]
		[SoapHeader("DalrafenServiceHeader")]
		public List<WebProject> GetAllProjects()
		{
			_Log.Debug("Retrieving all project(s)...");

			// The repository is built before the header check. It takes both the main and the
			// project connection strings.
			ProjectDataRepository projRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

			if (this.DalrafenServiceHeader == null)
			{
				throw new SoapException("No Header Information Specified!", new System.Xml.XmlQualifiedName("NoHeader"));
			}

			try
			{
				if (!LicensingHelper.LicenseAvailable)
				{
					_Log.Info("A valid Dalrafen license is unavailable");
					throw new SoapException(
												"A valid Dalrafen license is unavailable",
												new System.Xml.XmlQualifiedName("InvalidLicense"));
				}

				if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
				{
					_Log.Info("Invalid security token received");
					throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
				}

				UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
				if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
				{
					_Log.Info("Administrator credentials not provided");
					throw new SoapException(
												"Administrator credentials not provided",
												new System.Xml.XmlQualifiedName("NoneAdministrator"));
				}

				_Log.Debug("Retrieving all project(s) - " + DalrafenServiceHeader.UserName + " has valid role/credentials.");

				List<WebProject> webProjects = new List<WebProject>();
				// Project.ExternalId becomes WebProject.Id, so the ids returned here are external
				// ids. The false argument is passed to the repository unchanged.
				foreach (Project project in projRepo.GetAllProjects(false))
				{
					WebProject webProject = new WebProject();
					webProject.Id = project.ExternalId;
					webProject.Name = project.Name;
					webProject.ProjectDatabase = project.ProjectDatabase;

					webProjects.Add(webProject);
				}

				return webProjects;
			}
			catch (Exception ex)
			{
				_Log.Error("Error in GetAllProjects()", ex);
				throw;
			}
		}

        /// <summary>
        /// Answers whether the header's user may use a project, without requiring administrator
        /// rights. After the license and token checks, the caller is resolved to a user record,
        /// then checked for global administrator status, then for membership of the project.
        /// projectId is compared with Project.ExternalId.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean DoIHaveAccessToProject(string projectId)
        {
            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserDataRepository revitUserRepo = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }
            
            RevitUser user = null;

			try
			{
				// A user name without @ is treated as a directory account name and mapped to a
				// user through that account's email. A name containing @ is used as the email
				// itself. For example, "jdoe" goes through GetActiveDirectoryUser, while a name
				// with @ goes straight to GetUserByEmail.
				if (!DalrafenServiceHeader.UserName.Contains("@"))
				{
                    //Okay, so this username is not an email address..
                    //but these are revit users or autodesk users.

                    //So...have to get he underlying active directory user account first
                    ActiveDirectoryUser activeDirectoryUser = userService.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);

                    if (activeDirectoryUser != null)
                    {
                        user = revitUserRepo.GetUserByEmail(activeDirectoryUser.Email);
                    }
				}
				else
				{
					user = revitUserRepo.GetUserByEmail(DalrafenServiceHeader.UserName);
				}

                // An unknown caller gets false rather than a fault. This includes a directory
                // account that has no matching user record.
                if (user == null)
                {
                    return false;
                }

				// Global administrators get true for any projectId, even one they are not assigned
				// to.
				if (user.IsAdministrator)
				{
					return true;
				}

                // Membership means a ProjectRevitUser link whose project's ExternalId equals
                // projectId under ordinary string equality, which is case-sensitive.
                if (user.ProjectRevitUsers != null && user.ProjectRevitUsers.FirstOrDefault(p => p.Project.ExternalId == projectId) != null)
                {
                    return true;
                }

                return false;
            } catch (Exception ex)
            {
				// Lookup failures are logged with the user and project and surfaced as
				// DoIHaveAccessError. The license and token faults above sit outside the try and
				// keep their own codes.
				_Log.Error("Error on DoIHaveAccessToProject for user: " + DalrafenServiceHeader.UserName + " Project: " + projectId, ex);
				throw new SoapException("Internal error on DoIHaveAccessToProject", new System.Xml.XmlQualifiedName("DoIHaveAccessError"));
			}
        }
        
        /// <summary>
        /// For administrators, lists the projects assigned to the user with the given external id,
        /// giving one role per project. This method has no try, so repository exceptions reach ASMX
        /// unlogged.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public List<ProjectAssignment> GetUserAssignments(string userId)
        {
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            List<ProjectAssignment> webProjectAssignments = new List<ProjectAssignment>();

            RevitUser user = revitUserDataRepository.GetUser(userId);
            if (user != null)
            {
                // Roles are checked in a fixed precedence: project administrator maps to
                // Coordinator, then task coordinator, then read-only user to Viewer, and anything
                // else to Standard. A user who holds two of these flags is reported with the first
                // one only.
                foreach (Project project in user.ProjectRevitUsers.Select(pru => pru.Project))
                {
                    ProjectAssignment webProjectAssignment = new ProjectAssignment();
                    webProjectAssignment.ProjectId = project.ExternalId;
                    webProjectAssignment.UserId = user.ExternalId;
                    if(user.IsProjectAdministrator(project.Id))
                    {
                          webProjectAssignment.ProjectRole = ProjectUserRole.Coordinator;
                    }
                    else if(user.isProjectTaskCoordinator(project.Id))
                    {
                          webProjectAssignment.ProjectRole = ProjectUserRole.TaskCoordinator;
                    }
                    else if (user.isProjectReadOnlyUser(project.Id))
                    {
                        webProjectAssignment.ProjectRole = ProjectUserRole.Viewer;
                    }
                    else
                    {
                          webProjectAssignment.ProjectRole = ProjectUserRole.Standard;

                    }
                 webProjectAssignments.Add(webProjectAssignment);
                }

                return webProjectAssignments;
            }
            else
            {
                // An unknown user id yields an empty list, which has the same shape as a user with
                // no assignments.
                return new List<ProjectAssignment>();
            }
        }

        /// <summary>
        /// Returns the projects of the header's own user, with no administrator check. The whole
        /// body, gate included, is one try. Every failure, InvalidLicense and InvalidToken
        /// included, is logged and replaced by a single fault whose code is GetMyProjects.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public List<WebProject> GetMyProjects()
        {
            try
            {
                ProjectDataRepository projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                if (!LicensingHelper.LicenseAvailable)
                {
                    _Log.Info("A valid Dalrafen license is unavailable");
                    throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
                }

                if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
                {
                    _Log.Info("Invalid security token received");
                    throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
                }

              

                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

                // -1 only marks "not yet resolved". Both branches below either overwrite it or
                // throw, so it never reaches the repository.
                int userId = -1;
                // User resolution follows DoIHaveAccessToProject: a name with @ is an email, and
                // otherwise it is a directory account whose email leads to the user. Here an
                // unknown user, at either step, is an exception rather than an empty result.
                if(DalrafenServiceHeader.UserName.Contains("@"))
                {
                      RevitUser revitUser = userService.GetUserByEmail(DalrafenServiceHeader.UserName);
                      if(revitUser == null)
                      {
                            throw new Exception("Unrecognized User: " + DalrafenServiceHeader.UserName);
                      }
                      userId = revitUser.Id;
                }
                else
                {
                      ActiveDirectoryUser activeDirectoryUser = userService.GetActiveDirectoryUser(DalrafenServiceHeader.UserName);
                      if(activeDirectoryUser == null)
                      {
                          throw new Exception("Unrecognized AD User: " + DalrafenServiceHeader.UserName);
                      }

                      RevitUser revitUser = userService.GetUserByEmail(activeDirectoryUser.Email);
                      if(revitUser == null)
                      {
                            throw new Exception("AD User found but regular user not? " + DalrafenServiceHeader.UserName + " / " + activeDirectoryUser.Email);
                      }

                      userId = revitUser.Id;
                }

				// Projects are selected by the internal user id, not the external one. The false
				// flag is passed through unchanged.
				List<Project> projects = projectRepo.GetAllProjects(userId, false);

				var webProjects = new List<WebProject>();
				foreach (Project project in projects)
				{
					webProjects.Add(new WebProject()
					{
						Id = project.ExternalId,
						Name = project.Name,
						ProjectDatabase = project.ProjectDatabase
					});
				}

				return webProjects;

            }
            catch (Exception ex)
            {
                 _Log.Error("Error during GetMyProjects()", ex);
                 throw new SoapException("Unable to retrieve the current user's projects. See server logs for more information.", new System.Xml.XmlQualifiedName("GetMyProjects"));
            } 

          
        }

        /// <summary>
        /// This is the project-side counterpart of GetUserAssignments. For a project found by
        /// external id, it lists each linked user with one role, using the same precedence of
        /// Coordinator, TaskCoordinator, Viewer, then Standard, but asks the Project object rather
        /// than the user. An unknown project id returns an empty list, and there is no try.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public List<ProjectAssignment> GetProjectAssignments(string projectId)
        {
            ProjectDataRepository projectDataRepository = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            List<ProjectAssignment> webProjectAssignments = new List<ProjectAssignment>();

            Project project = projectDataRepository.GetProject(projectId);
            if (project != null)
            {
                foreach (RevitUser user in project.ProjectRevitUsers.Select(pru => pru.RevitUser))
                {
                    ProjectAssignment webProjectAssignment = new ProjectAssignment();
                    webProjectAssignment.ProjectId = project.ExternalId;
                    webProjectAssignment.UserId = user.ExternalId;
                    if(project.IsProjectAdministrator(user.Id))
                    {
                          webProjectAssignment.ProjectRole = ProjectUserRole.Coordinator;
                    }
                    else if (project.IsTaskCoordinator(user.Id))
                    {
                        webProjectAssignment.ProjectRole = ProjectUserRole.TaskCoordinator;
                    }
                    else if(project.HasReadOnlyUserAssigned(user.Id))
                    {
                        webProjectAssignment.ProjectRole = ProjectUserRole.Viewer;
                    }
                    else
                    {
                          webProjectAssignment.ProjectRole = ProjectUserRole.Standard;
                    }
                    
                    webProjectAssignments.Add(webProjectAssignment);
                }

                return webProjectAssignments;
            }
            else
            {
                return new List<ProjectAssignment>();
            }
        }

        /// <summary>
        /// Creates a user with newly generated GUID strings for both InternalId and ExternalId and
        /// returns the ExternalId. It returns an empty string when the repository reports a failed
        /// insert. The email is also stored as AutodeskId, the password is passed through
        /// RevitUserHelper.GeneratePassword before storage, and DateCreated uses local server time.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public String CreateUser(string firstName, string lastName, string email, string revitUserName, Boolean isActiveDirectoryUser, string activeDirectoryUserId, string password)
        {
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUser revitUser = new RevitUser();
            revitUser.InternalId = Guid.NewGuid().ToString();
            revitUser.ExternalId = Guid.NewGuid().ToString();
            revitUser.Email = email;
            revitUser.Firstname = firstName;
            revitUser.Lastname = lastName;
            revitUser.AutodeskId = email;
            revitUser.RevitUsername = revitUserName;
            revitUser.Password = RevitUserHelper.GeneratePassword(password);
            revitUser.ActiveDirectoryEnabled = isActiveDirectoryUser;
            revitUser.ActiveDirectoryUserId = activeDirectoryUserId;
            revitUser.DateCreated = DateTime.Now;
            revitUser.ReceivesEmails = false;
            revitUser.ReceivesITEmails = false;

            // The "Default User Receives Email" setting decides the mail flags, compared after
            // upper-casing. ALL sets both flags, EMAIL sets only ReceivesEmails, and IT EMAIL sets
            // only ReceivesITEmails. Any other value, or a null result, leaves both false. For
            // example, "it email" gives ReceivesEmails false and ReceivesITEmails true.
            string defaultUserReceivesEmail = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Default User Receives Email");
            if (defaultUserReceivesEmail != null)
            {
                revitUser.ReceivesEmails = (defaultUserReceivesEmail.ToUpper() == "ALL" || defaultUserReceivesEmail.ToUpper() == "EMAIL");
                revitUser.ReceivesITEmails = (defaultUserReceivesEmail.ToUpper() == "ALL" || defaultUserReceivesEmail.ToUpper() == "IT EMAIL");
            }


            // Success is judged only by Insert's return value. An empty string back tells the
            // caller that no user id was issued.
            if (revitUserDataRepository.Insert(revitUser))
            {
                return revitUser.ExternalId;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Creates a project through ProjectAddHelper after checks that differ from the rest of
        /// this service. The caller needs create-project permission rather than administrator
        /// rights, and the static working and image directories on ProjectService must be
        /// non-empty.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean AddProject(AddProject addProjectDetails)
        {
            // The header check comes before the try, so a NoHeader fault is returned without being
            // logged.
            if (this.DalrafenServiceHeader == null)
            {
                throw new SoapException("No Header Information Specified!", new System.Xml.XmlQualifiedName("NoHeader"));
            }

            try
            {
                RevitUserDataRepository userRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
                ProjectService projectService = new ProjectService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);                
                OAuthService authService = new OAuthService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                //Just in case...these should already be checked by this point...but since
                //it uses delegates and other static refs...this is just in case.
                if(string.IsNullOrEmpty(ProjectService.CommandWorkingDirectory) || string.IsNullOrEmpty(ProjectService.ProjectImagesRootDirectory))
                {
                        throw new SoapException("Invalid static settings directories.", new System.Xml.XmlQualifiedName("InitializationErrror"));
                }

                if (userRepository == null || projectService == null || userService == null)
                {
                    throw new SoapException("Initialization error", new System.Xml.XmlQualifiedName("InitializationErrror"));
                }

                // In this method, license and token refusals are thrown without their own Info
                // lines. The SoapException catch below logs their message instead.
                if (!LicensingHelper.LicenseAvailable)
                {
                    throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
                }

                if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
                {
                    throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
                }

                // CanCreateProjects takes the place of IsUserAdministrator here, so a user with
                // that permission can add projects without being an administrator.
                if (!userService.CanCreateProjects(DalrafenServiceHeader.UserName))
                {
                    throw new SoapException("Current User Not Allowed to Create Projects", new System.Xml.XmlQualifiedName("NoCreatePermission"));
                }

                // The helper receives the caller's user name and the services built above. Its
                // boolean result is returned as it is.
                return ProjectAddHelper.CreateProject(addProjectDetails, DalrafenServiceHeader.UserName, userService, projectService, authService);
            }
              catch (SoapException sex)
            {
                // SoapExceptions from the checks above or from the helper are logged by message
                // only and rethrown with throw;, which keeps their fault codes.
                _Log.Error("Error in AddProject: " + sex.Message);
                throw;

			  }
            catch (Exception ex)
            {
                _Log.Error("Error in AddProject: " + ex.ToString());
                // Any other exception becomes a fault whose code is the exception's type name and
                // whose text is its message. For example, an InvalidOperationException yields the
                // code InvalidOperationException. The full exception text goes to the log.
                throw new SoapException(ex.Message, new System.Xml.XmlQualifiedName(ex.GetType().Name));
            }
        }

   


        /// <summary>
        /// Works like CreateUser, except that the caller supplies InternalId and ExternalId. The
        /// returned value is the ExternalId that was passed in, or an empty string when Insert
        /// reports failure.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public String CreateUserWithId(string internalId, string externalId, string firstName, string lastName, string email, string revitUserName, Boolean isActiveDirectoryUser, string activeDirectoryUserId, string password)
        {
            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUser revitUser = new RevitUser();
            revitUser.InternalId = internalId;
            revitUser.ExternalId = externalId;
            revitUser.Email = email;
            revitUser.Firstname = firstName;
            revitUser.Lastname = lastName;

            revitUser.AutodeskId = email;
            revitUser.RevitUsername = revitUserName;

            revitUser.Password = RevitUserHelper.GeneratePassword(password);
            revitUser.ActiveDirectoryEnabled = isActiveDirectoryUser;
            revitUser.ActiveDirectoryUserId = activeDirectoryUserId;
            revitUser.DateCreated = DateTime.Now;

            revitUser.ReceivesEmails = false;
            revitUser.ReceivesITEmails = false;
            // The mail flag defaults use the same mapping as CreateUser. ALL sets both, EMAIL or
            // IT EMAIL sets one each, and anything else or null sets neither.
            string defaultUserReceivesEmail = SystemSettingsHelper.GetSystemSetting(DatabaseConnectionStrings.DatabaseConnectionString, "Default User Receives Email");
            if (defaultUserReceivesEmail != null)
            {
                revitUser.ReceivesEmails = (defaultUserReceivesEmail.ToUpper() == "ALL" || defaultUserReceivesEmail.ToUpper() == "EMAIL");
                revitUser.ReceivesITEmails = (defaultUserReceivesEmail.ToUpper() == "ALL" || defaultUserReceivesEmail.ToUpper() == "IT EMAIL");
            }

            if (revitUserDataRepository.Insert(revitUser))
            {
                return revitUser.ExternalId;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Updates a user in one of two modes, chosen by the shape of the WebUser sent. A full
        /// object, one with an ExternalId or a positive Id, lets an administrator overwrite profile
        /// fields and global roles. A thin object, with neither, changes only the caller's own
        /// login name field, as configured by ClientUpdateRevitUser. Non-administrators may only
        /// send thin objects.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean UpdateUser(WebUser user)
        {
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserRolesDataRepository revitUserRolesDataRepository = new RevitUserRolesDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            // A null user returns false without changing anything, but only after the license and
            // token checks have passed.
            if (user == null)
            {
                return false;
            }

            //If an admin is changing a user's info or not
            //1. Admins can change any data for any user
            //2. Non Admins can't change any info for any user.

            //Any requests for a client update of this value by normal users
            //will always come in as the AD Thinclient Struct without any of the
            //extra members set (like id or the IsADUser bool not set)

            Boolean isAdmin = userService.IsUserAdministrator(DalrafenServiceHeader.UserName);
            // For example, a WebUser with ExternalId set, or with Id 12 and no ExternalId, counts
            // as full. One with an empty ExternalId and Id 0 is thin, even when an administrator
            // sends it.
            Boolean fullUserObject = (!string.IsNullOrEmpty(user.ExternalId) || user.Id > 0);
            _Log.Debug("Admin:UpdateUser requested by " + DalrafenServiceHeader.UserName + ((isAdmin) ? "(Admin)" : "" )
                + ": Full User Object: " + fullUserObject.ToString());

            // Only a non-administrator sending a full object is refused. Administrators may use
            // either mode.
            if (!isAdmin && fullUserObject)
            {
				_Log.Info("Administrator credentials not provided");
				throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            if (!fullUserObject)
            {
                //here we need only to determine what is trying to be changed by the thin client header
                //and save the user in question

                RevitUser revitUser = userService.GetUserByUserName(DalrafenServiceHeader.UserName);
                // The target is the caller's own account, found from the header user name and then
                // reloaded through revitUserDataRepository, whose Save below stores the change.
                // From the argument, only RevitUserName is used.
                RevitUser retUser = revitUserDataRepository.GetUser(revitUser.ExternalId);
                // ClientUpdateRevitUser is upper-cased, so the setting is case-insensitive. REVIT
                // compares and changes RevitUsername, and AUTODESK does the same for AutodeskId.
                // BOTH compares against AutodeskId but writes both fields. Any other value makes
                // the method return true with no change.
                string update = CentralServerWebServices.Properties.Settings.Default.ClientUpdateRevitUser.ToUpper();
                string oldID = "";
                switch (update)
                {
                    case "REVIT":
                        oldID = retUser.RevitUsername;
                        break;
                    case "AUTODESK":
                    case "BOTH":
                        oldID = retUser.AutodeskId;
                        break;
                    default:
                        return true;
                }

                // The comparison ignores case, so a request that only changes letter case is
                // skipped. For example, with setting BOTH and a stored AutodeskId of jdoe, a
                // request for JDOE returns true without saving, while a request for jsmith sets
                // both AutodeskId and RevitUsername to jsmith.
                if (oldID.ToUpper() == user.RevitUserName.ToUpper())
                {
                    _Log.Debug("UserName already set properly to " + oldID.ToUpper() + " skipping.");
                  return true;
                }
                // The same text goes to log4net now and, only after a successful save, to the
                // database action log as a RevitUserIdChange entry.
                string log = "Changing " + DalrafenServiceHeader.UserName + "'s " + update + " UserId by request from " + retUser.AutodeskId + " to " + user.RevitUserName;
                _Log.Info(log);
				//Revit Id change: log it
                if (update == "AUTODESK" || update == "BOTH")
                {
                    retUser.AutodeskId = user.RevitUserName;
                }
                if (update == "REVIT" || update == "BOTH")
                {
                    retUser.RevitUsername = user.RevitUserName;
                }

                // The method returns Save's result. In thin mode, true therefore means either that
                // the change was stored or, from the early returns above, that no change was
                // needed.
                bool isOk = revitUserDataRepository.Save();
                if (isOk)
                {
                    LogHelper.LogAction(DatabaseConnectionStrings.DatabaseConnectionString, retUser.Id, retUser.Email, LogType.RevitUserIdChange, log, null);
                }
                else
                {
                    _Log.Info("Unable to save changes to user Revit/Autodesk Id?");
                }
                return isOk;
            }
            else
            {
				//Admin only - change any attribute on the user.
                RevitUser retUser = revitUserDataRepository.GetUser(user.ExternalId);
                // In this mode the target is found by ExternalId. When no user matches, the method
                // returns false and nothing is changed.
                if (retUser != null)
                {
                    // Every listed field is overwritten from the request, so a client must send
                    // current values for any field it does not mean to change. AutodeskId is not
                    // among these fields.
                    retUser.Email = user.Email;
                    retUser.Firstname = user.FirstName;
                    retUser.Lastname = user.LastName;
                    retUser.RevitUsername = user.RevitUserName;
                    retUser.ActiveDirectoryEnabled = user.IsActiveDirectoryUser;
                    retUser.ActiveDirectoryUserId = user.ActiveDirectoryUserId;
                    retUser.Disabled = user.IsDisabled;

                    revitUserDataRepository.Save();

                    // Roles are replaced, not merged. All existing global roles are cleared first,
                    // and if the clear reports false the method returns false after the profile
                    // fields above have already been saved.
                    if (!revitUserRolesDataRepository.ClearUserRoles(user.ExternalId))
                    {
                        return false;
                    }

                    // A null GlobalRoles leaves the user with no global roles after the clear. An
                    // empty list has the same effect.
                    if (user.GlobalRoles != null)
                    {
                        // Role records are found by their exact Type text. Single throws if a type
                        // is missing from the table or stored twice, and since this method has no
                        // try, that exception ends the call as a SOAP fault.
                        List<UserRole> universalRoles = revitUserRolesDataRepository.GetAllRoles();
                        List<UserRole> universalRolesToAdd = new List<UserRole>();

                        foreach (var role in user.GlobalRoles)
                        {
                            switch (role)
                            {
                                case WebUserRole.ProjectCoordinator:
                                    UserRole project_coordRole = universalRoles.Single(r => r.Type == "Project Coordinator");
                                    universalRolesToAdd.Add(project_coordRole);
                                    break;

                                case WebUserRole.Administrator:
                                    UserRole adminRole = universalRoles.Single(r => r.Type == "Administrator");
                                    universalRolesToAdd.Add(adminRole);
                                    break;

                                case WebUserRole.ChangeRequestEditor:
                                    UserRole change_requestRole = universalRoles.Single(r => r.Type == "Change Request Editor");
                                    universalRolesToAdd.Add(change_requestRole);
                                    break;

                                case WebUserRole.WebEditor:
                                    UserRole web_request_editor = universalRoles.Single(r => r.Type == "Web Editor");
                                    universalRolesToAdd.Add(web_request_editor);
                                    break;

                                default:
                                    _Log.Error("Unexpected role: " + role.ToString());
                                    break;
                            }
                        }

                        // AddUserRoles is skipped when nothing mapped. The final Save's result is
                        // returned either way.
                        if (universalRolesToAdd.Count > 0)
                        {
                            revitUserRolesDataRepository.AddUserRoles(user.ExternalId, universalRolesToAdd);
                        }
                    }

                    return revitUserRolesDataRepository.Save();
                }

                return false;
            }
        }

        /// <summary>
        /// Makes a user's project assignments match the given list. Each listed project is added or
        /// has its role reset, and any existing assignment whose project is not listed is deleted.
        /// Users and projects are named by external id. For example, a user on projects A and B who
        /// is sent [A as Viewer, C as Coordinator] ends on A as Viewer and on C as project
        /// administrator, and loses B.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean SetProjectAssignments(string userId, ProjectAssignment[] assignments)
        {
            RevitUserDataRepository revitUserRepo = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            ProjectDataRepository projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
            ProjectRevitUserDataRepository projectrevituserRepo = new ProjectRevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            _Log.Debug("Setting Project Assignments");

            RevitUser revitUser = revitUserRepo.GetUser(userId);            
            if (revitUser != null)
            {
                _Log.Debug("For user: " + revitUser.Email + " assignments: " + assignments.Length);
                bool successful = true;

                foreach (ProjectAssignment projectAssignment in assignments)
                {
                    // An unknown project id is logged and skipped. It makes the result false, but
                    // the remaining assignments are still processed.
                    Project project = projectRepo.GetProject(projectAssignment.ProjectId);
                    if (project == null)
                    {
                        _Log.Info("   Project not found: " + projectAssignment.ProjectId);
                        successful = false;
                        continue;
                    }

                    // Existing membership is detected from the links loaded with the user before
                    // this loop began.
                    if (revitUser.ProjectRevitUsers.Where(pru => pru.ProjectId == project.Id).Count() == 0)
                    {
                        _Log.Debug("   Assigning " + revitUser.Email + " to project: " + project.Name + " (insert)");
                        //we assume new assignments are just project user
                        ProjectRevitUser projectRevitUser = new ProjectRevitUser();
                        projectRevitUser.ProjectId = project.Id;
                        projectRevitUser.RevitUserId = revitUser.Id;
                        // A new link starts with no role. A Standard assignment leaves it that
                        // way, while each of the three other roles is set by one repository call.
                        projectrevituserRepo.Insert(projectRevitUser);
                        if (projectAssignment.ProjectRole == ProjectUserRole.Coordinator)
                              if (!projectrevituserRepo.SetProjectAdministrator(projectRevitUser)) successful = false;
                        if (projectAssignment.ProjectRole == ProjectUserRole.TaskCoordinator)
                              if (!projectrevituserRepo.SetProjectTaskCoordinator(projectRevitUser)) successful = false;
                        if (projectAssignment.ProjectRole == ProjectUserRole.Viewer)
                              if (!projectrevituserRepo.SetProjectReadOnlyUser(projectRevitUser)) successful = false;
                    }
                    else
                    {
                        _Log.Debug("   Assigning to project: " + project.Name + " (update)");
                        //okay...this could get convoluted...not only are we updating Assignments...but also
                        //roles...(since currently they can only have one or the other)

                        //Not the best approach, but we'll do a set none on the projects current
                        //roles (if any) and set to the new type (if any)
                        bool projAdmin = project.IsProjectAdministrator(revitUser.Id);
                        bool taskCoord = project.IsTaskCoordinator(revitUser.Id);
                        bool read      = project.HasReadOnlyUserAssigned(revitUser.Id);

                        // For an existing link, every role flag the user currently holds on the
                        // project is removed before the requested one is set, so the user ends
                        // with at most the new role. For example, a task coordinator reassigned as
                        // Viewer loses the task coordinator flag and gains the read-only one.
                        // Reassigned as Standard, the user only loses it.
                        if(projAdmin)
                        {
                           if (!projectrevituserRepo.RemoveProjectAdministrator(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                               successful = false;
                        }

                        if (taskCoord)
                        {
                            if (!projectrevituserRepo.RemoveProjectTaskCoordinator(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                                successful = false;
                        }

                        if(read)
                        {
                              if (!projectrevituserRepo.RemoveProjectReadOnly(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                                  successful = false;
                        }


                        if (projectAssignment.ProjectRole == ProjectUserRole.Coordinator)
                        {
                            if(!projectrevituserRepo.SetProjectAdministrator(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                                successful = false;
                        }
                        if (projectAssignment.ProjectRole == ProjectUserRole.TaskCoordinator)
                        {
                            if (!projectrevituserRepo.SetProjectTaskCoordinator(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                                successful = false;

                        }
                        if (projectAssignment.ProjectRole == ProjectUserRole.Viewer)
                        {
                            if (!projectrevituserRepo.SetProjectReadOnlyUser(new ProjectRevitUser() { ProjectId = project.Id, RevitUserId = revitUser.Id }))
                                successful = false;
                        }
                    }                                     
                }

                //remove any assignments that do not belong
                foreach (ProjectRevitUser projectRevitUser in revitUser.ProjectRevitUsers)
                {
                    // A link is kept only when some assignment names its project's ExternalId,
                    // compared with case-sensitive string equality. Sending an empty array
                    // therefore deletes every assignment the user had.
                    if (assignments.Where(ass => ass.ProjectId == projectRevitUser.Project.ExternalId).Count() == 0)
                    {
                        projectrevituserRepo.Delete(projectRevitUser.Id);
                    }
                }

                // This is false when any project id was not found or any role set or remove call failed. The inserts and deletes
                // above do not change it.
                return successful;
            }

            // An unknown user id returns false and changes nothing.
            return false;
        }

        /// <summary>
        /// Deletes a user found by external id, passing the internal Id to the repository. It
        /// returns true once Delete has been called, and false only when the id is unknown.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean RemoveUser(string userId)
        {
            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUser revitUser = revitUserDataRepository.GetUser(userId);            
            if (revitUser != null)
            {
                revitUserDataRepository.Delete(revitUser.Id);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the Disabled flag rather than deleting the record, so the user and its links stay
        /// in place. GetAllUsers and GetUserById report the flag as IsDisabled. True means the user
        /// was found and Save was called.
        /// </summary>
        [WebMethod]
        [SoapHeader("DalrafenServiceHeader")]
        public Boolean DisableUser(string userId)
        {
            UserService userService = new UserService(DatabaseConnectionStrings.DatabaseConnectionString);
            RevitUserDataRepository revitUserDataRepository = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.SecurityTokenValid(DalrafenServiceHeader.UserName, DalrafenServiceHeader.MachineName, DalrafenServiceHeader.Token))
            {
                _Log.Info("Invalid security token received");
                throw new SoapException("Invalid security token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            if (!userService.IsUserAdministrator(DalrafenServiceHeader.UserName))
            {
                _Log.Info("Administrator credentials not provided");
                throw new SoapException("Administrator credentials not provided", new System.Xml.XmlQualifiedName("NoneAdministrator"));
            }

            RevitUser revitUser = revitUserDataRepository.GetUser(userId);
            if (revitUser != null)
            {
                revitUser.Disabled = true;
                revitUserDataRepository.Save();

                // The disabled user's email is logged at Info level. An unknown id returns false
                // with nothing logged.
                _Log.Info("Disabled user: " + revitUser.Email);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
