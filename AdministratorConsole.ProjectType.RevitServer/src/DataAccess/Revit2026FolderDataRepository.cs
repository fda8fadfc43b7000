/*
 * Manages folders, model files and locks on a Revit Server through its admin web service, and
 * repeats folder changes in a local artifact directory tree. One of the Initialize overloads must
 * run first. It works out the server name and base URL, builds the WCF binding and client, and
 * fills the session token. Every later call sends that token, plus the server name kept in
 * _executingServer. Read methods call the service, several retrying up to three times on
 * exceptions, and turn the returned contents, history and lock states into RevitFolder, RevitFile
 * and status values. Folder-changing methods check artifact paths with IsWithinArtifactPath,
 * change the server first, then make the same change under the artifact path. They return an error
 * message, or an empty string on success.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026;
using Dalrafen.Tasks.Helpers;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;

namespace AdministratorConsole.ProjectType.RevitServer.DataAccess
{
    /// <summary>
    /// Exported through MEF under the contract name "2026dataaccess" as an IFolderDataRepository,
    /// so hosts can pick this repository by that name.
    /// </summary>
    [Export("2026dataaccess", typeof(IFolderDataRepository))]
    public class Revit2026FolderDataRepository : IFolderDataRepository, IRevitFolderDataRepository
    {
        /// <summary>
        /// One log4net logger, keyed to this class's type, shared by all instances.
        /// </summary>
        private static readonly ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Applied as the binding's MaxReceivedMessageSize: 6,553,600 bytes, which is 100 times the
        /// 65,536-byte default of BasicHttpBinding. Replies larger than this, such as big folder
        /// listings or long histories, fail on receive.
        /// </summary>
        private const int MAX_RECEIVED_MESSAGE_SIZE = 6553600;
        private const string BINDING_NAME = "AdminServerBinding";
        private const string HTTP_PROTOCOL = "http://";
        private const string HTTPS_PROTOCOL = "https://";
        private const string LOCALHOST = "localhost";
        /// <summary>
        /// These two constants are hashed together in BindEndpoint to form the session token's user
        /// name.
        /// </summary>
        private const string PASSWORD = "PASSWORD_PLACEHOLDER";
        private const string PASSWORD_SALT = "SALT_PLACEHOLDER";
        private const string REVIT_FOLDER_REPOSITORY = "Revit2026FolderDataRepository";
        /// <summary>
        /// Compared case-insensitively with Project.RevitServerVersion to choose between the remote
        /// and the localhost location.
        /// </summary>
        private const string REVIT_SERVER_VERSION_REMOTE = "remote";
        /// <summary>
        /// Names of system settings read from the database in BuildLocalhostLocation.
        /// </summary>
        private const string SYSTEM_SETTING_USE_SSL = "Use Secure Requests";
        private const string SYSTEM_SETTING_LOCAL_REVIT_SERVER = "Local Revit Server";
        /// <summary>
        /// Sent with every service call. Its user name is filled in BindEndpoint, so it is
        /// incomplete until one of the Initialize overloads has run.
        /// </summary>
        private ServiceSessionToken _serviceSessionToken = new ServiceSessionToken();
        /// <summary>
        /// Server name passed as the server argument to every service call, and used in RSN paths.
        /// It is set by Initialize, BuildRemoteLocation or BuildLocalhostLocation.
        /// </summary>
        private string _executingServer;
        /// <summary>
        /// Root of the local artifact tree. Callers append relative paths to it after removing line
        /// breaks, mostly without adding a separator.
        /// </summary>
        private string _projectArtifactPath;
        /// <summary>
        /// Created in BindEndpoint. It stays null until one of the Initialize overloads has run, so
        /// every service method depends on that call.
        /// </summary>
        private AdminServiceClient _adminServiceClient;

        /// <summary>
        /// Takes the server from an RSN-style location and always connects over plain http. The
        /// isSecure argument is left at its false default, so the binding uses no transport
        /// security.
        /// </summary>
        public void Initialize(string remoteLocation, IList<ProjectPluginSettingValue> projectTypeSettings, string projectArtifactPath, string databaseConnectionString)
        {
            _Log.Info($"Revit2026FolderDataRepository - Initializing with remote location: {remoteLocation}");
            _executingServer = RevitServerHelper.GetServerFromRSN(remoteLocation);
            string location = $"{HTTP_PROTOCOL}{_executingServer}";
            BindEndpoint(location, projectTypeSettings, projectArtifactPath, databaseConnectionString);
        }

        /// <summary>
        /// Works out the location from the project and database settings, then binds with the
        /// security mode that resolution produced.
        /// </summary>
        public void Initialize(Project project, IList<ProjectPluginSettingValue> projectTypeSettings, string projectArtifactPath, string databaseConnectionString)
        {
            _Log.Info($"Revit2026FolderDataRepository - Initializing for project: {project?.Name ?? "Unknown"}");
            (string location, bool isSecure) = BuildLocation(project, databaseConnectionString);
            _Log.Info($"{REVIT_FOLDER_REPOSITORY} - Initializing for project: {project?.Name ?? "Unknown"} remote location: {location}, and is secure {isSecure}");
            BindEndpoint(location, projectTypeSettings, projectArtifactPath, databaseConnectionString, isSecure);
        }

        /// <summary>
        /// Reads settings that may be absent or free text. Only strings bool.TryParse accepts, such
        /// as "true" or "FALSE", give a parsed value; null, "" or "yes" give defaultValue.
        /// </summary>
        private bool ParseSystemSettingToBool(string settingValue, bool defaultValue = false)
        {
            if (bool.TryParse(settingValue, out bool result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// A project whose RevitServerVersion is "remote" connects to the server named in its
        /// working folder. Any other project, including a null one, connects to the local machine
        /// as configured in the database.
        /// </summary>
        private (string location, bool isSecure) BuildLocation(Project project, string connectionString)
        {
            _Log.Info($"Revit2026FolderDataRepository - Building location for project: {project?.Name ?? "Unknown"}, revit sever version: {project?.RevitServerVersion }, and working folder: {project?.WorkingFolder}");
            if (IsProjectRevitVersionRemote(project))
            {
                return BuildRemoteLocation(project);
            }
            
            return BuildLocalhostLocation(connectionString);
        }

        /// <summary>
        /// A null project or an empty version counts as not remote, so the localhost path is taken.
        /// </summary>
        private bool IsProjectRevitVersionRemote(Project project)
        {
            bool isRemoteVersion = false;
            
            if (!string.IsNullOrEmpty(project?.RevitServerVersion))
            {
                isRemoteVersion = project.RevitServerVersion.Equals(REVIT_SERVER_VERSION_REMOTE, StringComparison.OrdinalIgnoreCase);
            }
            
            return isRemoteVersion;
        }

        /// <summary>
        /// Sets _executingServer as a side effect, so later calls address the server from the
        /// working folder. Remote connections always use http, with isSecure false.
        /// </summary>
        private (string location, bool isSecure) BuildRemoteLocation(Project project)
        {
            _executingServer = RevitServerHelper.GetServerFromRSN(project.WorkingFolder);
            string location = $"{HTTP_PROTOCOL}{_executingServer}";
            _Log.Info($"Revit2026FolderDataRepository - Building remote location for project: {project?.Name ?? "Unknown"}, location: {location}");
            return (location, false);
        }

        private (string location, bool isSecure) BuildLocalhostLocation(string connectionString)
        {
            var locationBuilder = new StringBuilder();
            
            SystemSetting useSecureRequestsSetting = SystemSettingsHelper.Get(connectionString, SYSTEM_SETTING_USE_SSL, true);
            SystemSetting localRevitServerSetting = SystemSettingsHelper.Get(connectionString, SYSTEM_SETTING_LOCAL_REVIT_SERVER, true);

            _Log.Info($"{REVIT_FOLDER_REPOSITORY} - Building localhost location with system setting useSSL: [ {SYSTEM_SETTING_USE_SSL} , {useSecureRequestsSetting}] and localRevitServer [{SYSTEM_SETTING_LOCAL_REVIT_SERVER} , {localRevitServerSetting}]");
            
            // An unparsable or missing "Use Secure Requests" value gives plain http.
            bool isSecure = ParseSystemSettingToBool(useSecureRequestsSetting?.Value, false);
            _executingServer = Environment.MachineName;

            locationBuilder.Append(isSecure ? HTTPS_PROTOCOL : HTTP_PROTOCOL);
            locationBuilder.Append(string.IsNullOrEmpty(localRevitServerSetting?.Value) ? LOCALHOST : localRevitServerSetting.Value);
            
            return (locationBuilder.ToString(), isSecure);
        }

        /// <summary>
        /// Keeps the artifact path, builds a BasicHttpBinding, and points it at remoteLocation plus
        /// the service path from RevitServerSettings. It then creates the client and the session
        /// token's user name. Calling it again replaces the client and token user.
        /// </summary>
        private void BindEndpoint(string remoteLocation, IList<ProjectPluginSettingValue> projectTypeSettings, 
            string projectArtifactPath, string databaseConnectionString, bool isSecure = false)
        {
            _Log.Info($"{REVIT_FOLDER_REPOSITORY} - Binding endpoint for Revit Server at {remoteLocation} with secure mode: {isSecure}");
            
            _projectArtifactPath = projectArtifactPath;
            
            // The database-configured timeout is read as minutes and used for all four binding
            // timeouts.
            int dataAccessTimeout = RevitDataAccessUtils.GetRevitServerDataAccessTimeout(databaseConnectionString);
            
            // Transport security matches the https scheme built by BuildLocalhostLocation. An
            // https URL with SecurityMode.None, or http with Transport, would be rejected when the
            // client is used.
            BasicHttpBinding binding = isSecure ? 
                new BasicHttpBinding(BasicHttpSecurityMode.Transport) : 
                new BasicHttpBinding(BasicHttpSecurityMode.None);

            binding.Name = BINDING_NAME;
            binding.OpenTimeout = TimeSpan.FromMinutes(dataAccessTimeout);
            binding.CloseTimeout = TimeSpan.FromMinutes(dataAccessTimeout);
            binding.SendTimeout = TimeSpan.FromMinutes(dataAccessTimeout);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(dataAccessTimeout);
            binding.AllowCookies = false;
            binding.BypassProxyOnLocal = false;
            binding.MaxReceivedMessageSize = MAX_RECEIVED_MESSAGE_SIZE;

            string endpointUrl = $"{remoteLocation}{RevitServerSettings.RevitWebserviceUrl2026}";
            EndpointAddress endpoint = new EndpointAddress(endpointUrl);

            _serviceSessionToken.UserName = new UserName();
            // When FIPS mode is on, HashToReadable is used instead of Hash. The result becomes the
            // user name on every request.
            string passwordHash = EncryptionHelper.GetIsFipsEnabled() ? EncryptionHelper.HashToReadable(PASSWORD, PASSWORD_SALT) : EncryptionHelper.Hash(PASSWORD, PASSWORD_SALT);
            _serviceSessionToken.UserName.Name = passwordHash;

            _adminServiceClient = new AdminServiceClient(binding, endpoint);
            _Log.Info($"Revit2026FolderDataRepository - AdminServiceClient bound to {endpointUrl}");
        }

        /// <summary>
        /// This repository lists no projects; it always returns an empty array.
        /// </summary>
        public Project[] GetProjectList() => Array.Empty<Project>();

        /// <summary>
        /// Reads the root folder's contents and maps its lock state to RevitLockStatus.
        /// NotAvailable is returned on a service fault, after three attempts that all threw (folder
        /// stays null), or for a lock state without a mapping.
        /// </summary>
        public RevitLockStatus IsServerLocked()
        {
            const int maxRetries = 3;
            const RevitLockStatus defaultStatus = RevitLockStatus.NotAvailable;
            
            AdminFault fault = null;
            FolderContents folder = null;

            // Retries only when the call throws. A returned fault ends the loop at once and is
            // handled below. Only the last failed attempt is logged.
            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                bool retrySuccessful = true;
                try
                {
                    // An empty path asks for the server root.
                    folder = _adminServiceClient.Contents(_serviceSessionToken, _executingServer, "", out fault);
                }
                catch (Exception ex)
                {
                    if (attempt == maxRetries - 1)
                    {
                        _Log.Error("IsServerLocked(): An exception occured checking server locked.", ex);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error("IsServerLocked(): An exception occured checking server locked.", new Exception(fault.Exception));
                return defaultStatus;
            }

            if (folder != null)
            {
                // Each service LockState maps to the RevitLockStatus of the same name, including
                // Unlocked and Unlocking, which map to Locked_Unlocked and Locked_Unlocking.
                return folder.LockState switch
                {
                    LockState.HasLockedDescendent => RevitLockStatus.Locked_HasLockedDescendent,
                    LockState.HasLockedAncestor => RevitLockStatus.Locked_HasLockedAncestor,
                    LockState.Locked => RevitLockStatus.Locked_Locked,
                    LockState.Locking => RevitLockStatus.Locked_Locking,
                    LockState.Unlocked => RevitLockStatus.Locked_Unlocked,
                    LockState.Unlocking => RevitLockStatus.Locked_Unlocking,
                    _ => defaultStatus
                };
            }
            return defaultStatus;
        }

        /// <summary>
        /// Treats the path as a model and asks for its history: any history object means it exists.
        /// A single attempt is made, and an exception or fault both give false without logging.
        /// </summary>
        public bool FileExists(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // Callers use '#' as the path separator; it becomes '/' and trailing slashes are
                // dropped. Example: "Projects#Alpha#m.rvt#" becomes "Projects/Alpha/m.rvt".
                filePath = filePath.Replace('#', '/').TrimEnd('/');
            }

            AdminFault fault;
            ModelHistoryData folder;
            try
            {
                folder = _adminServiceClient.ModelHistory(_serviceSessionToken, _executingServer, filePath, out fault);
            }
            catch (Exception)
            {
                return false;
            }

            if (fault != null)
            {
                return false;
            }

            if (folder != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same pattern as FileExists but uses the directory-data call: one attempt, and an
        /// exception or fault gives false.
        /// </summary>
        public bool DirectoryExists(string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }

            AdminFault fault = null;
            DirectoryData folder = null;

            try
            {
                folder = _adminServiceClient.DirectoryData(_serviceSessionToken, _executingServer, directoryPath, out fault);
            }
            catch (Exception)
            {
                return false;
            }

            if (fault != null)
            {
                return false;
            }

            if (folder != null)
            {
                return true;
            } 

            return false;
        }

        /// <summary>
        /// A directory has children when it holds at least one subfolder or model. An exception on
        /// all three attempts, a fault, or a null reply all give false.
        /// </summary>
        public bool DirectoryHasChildren(string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }

            AdminFault fault = null;
            DirectoryData folder = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    folder = _adminServiceClient.DirectoryData(_serviceSessionToken, _executingServer, directoryPath, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"DirectoryHasChildren({directoryPath}): An exception occured retrieving directory contents.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"DirectoryHasChildren({directoryPath}): An exception occured retrieving directory contents.", new Exception(fault.Exception));
                return false;
            }

            if (folder != null)
            {
                if (folder.FolderCount > 0 || folder.ModelCount > 0)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        public RevitFile GetFileDetails(string folderName, string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }

            string modelPath = directoryPath + folderName;
            string fullExternalPath = $"RSN://{_executingServer}/{modelPath}";

            AdminFault fault = null;
            ModelHistoryData folder;
            try
            {
                // The history request is made for directoryPath, not the joined modelPath.
                folder = _adminServiceClient.ModelHistory(_serviceSessionToken, _executingServer, directoryPath, out fault);
            }
            catch (Exception e)
            {
                _Log.Error($"GetFileDetails({folderName}, {directoryPath}): An exception occured retrieving the file details.", e);
                return new RevitFile(folderName, fullExternalPath, modelPath);
            }

            if (fault != null)
            {
                _Log.Error($"GetFileDetails({folderName}, {directoryPath}): An exception occured retrieving the file details.", new Exception(fault.Exception));
                return new RevitFile(folderName, fullExternalPath, modelPath);
            }

            RevitFile revitFile = new RevitFile(folderName, fullExternalPath, modelPath);
            revitFile.FilePath = directoryPath;
            revitFile.FolderPath = directoryPath;
            revitFile.FileFound = true;

            // Sorting newest first makes the first item the latest version and the last item the
            // oldest. Example: items dated 1 May, 3 May and 2 May give last-updated 3 May and
            // created 1 May.
            ModelHistoryItem[] historyItems = folder.Items.OrderByDescending(mi => mi.Date).ToArray();
            // With no history items the file is still returned as found, but HistoryFound and the
            // date and size fields stay unset.
            if (historyItems.Count() > 0)
            {
                ModelHistoryItem mostRecentVersion = historyItems.First();
                ModelHistoryItem firstVersion = historyItems.Last();

                revitFile.LastUpdated = mostRecentVersion.Date;
                revitFile.LastUpdatedBy = mostRecentVersion.User;
                revitFile.DateCreated = firstVersion.Date;
                revitFile.CreatedBy = firstVersion.User;
                // Sizes and comment come from the most recent version only.
                revitFile.SupportFiles = mostRecentVersion.SupportSize;
                revitFile.ModelSize = mostRecentVersion.ModelSize;
                revitFile.Comment = mostRecentVersion.Comment;

                revitFile.HistoryFound = true;
            }

            return revitFile;
        }

        /// <summary>
        /// Builds a RevitFile listing every server history item as a RevitFileVersion, in the order
        /// the service returns them. A single attempt is made; an exception or fault returns a bare
        /// RevitFile with FileFound unset.
        /// </summary>
        public RevitFile GetFileHistory(string folderName, string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }
            string modelPath = directoryPath + folderName;
            string fullExternalPath = $"RSN://{_executingServer}/{modelPath}";

            AdminFault fault;
            ModelHistoryData folder = null;
            try
            {
                folder = _adminServiceClient.ModelHistory(_serviceSessionToken, _executingServer, directoryPath, out fault);
            }
            catch (Exception e)
            {
                _Log.Error($"GetFileHistory({folderName}, {directoryPath}): An exception occured retrieving the file details.", e);
                return new RevitFile(folderName, fullExternalPath, modelPath);
            }

            if (fault != null)
            {
                _Log.Error($"GetFileHistory({folderName}, {directoryPath}): An exception occured retrieving the file details.", new Exception(fault.Exception));
                return new RevitFile(folderName, fullExternalPath, modelPath);
            }

            RevitFile revitFile = new RevitFile(folderName, fullExternalPath, modelPath);
            revitFile.FileFound = true;

            foreach (ModelHistoryItem historyItem in folder.Items)
            {
                RevitFileVersion revitVersion = new RevitFileVersion();
                // Sets the same FolderPath on every pass, so it is only set when there is at least
                // one history item.
                revitFile.FolderPath = directoryPath;
                revitVersion.Version = historyItem.VersionNumber;
                revitVersion.Username = historyItem.User;
                revitVersion.DateCreated = historyItem.Date;
                revitVersion.ModelSize = historyItem.ModelSize;
                // Raw byte counts are kept and also passed through ConvertToFileSize for display.
                revitVersion.ModelSizeFormatted = historyItem.ModelSize.ConvertToFileSize();
                revitVersion.SupportFiles = historyItem.SupportSize;
                revitVersion.SupportFilesFormatted = historyItem.SupportSize.ConvertToFileSize();
                revitVersion.Comment = historyItem.Comment;
                revitFile.FileVersions.Add(revitVersion);
            }

            return revitFile;
        }

        /// <summary>
        /// Lists the parent of directoryPath and picks the entry whose name equals the last path
        /// segment. Null is returned on a fault, when no folder matches, or when the match has a
        /// lock state outside the mapped six.
        /// </summary>
        public RevitFolder GetDirectoryDetails(string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }

            AdminFault fault = null;
            FolderContents folder = null;

            // Builds the parent path from every segment except the last. Example:
            // "Projects/Alpha/Docs" gives containingFolder "Projects/Alpha" and target "Docs". A
            // single segment "Projects" gives "", so the root is listed.
            string[] paths = directoryPath.Split('/');
            string containingFolder = "";
            for (int i = 0; i < paths.Length - 1; i++)
            {
                containingFolder += paths[i];
                if (i != (paths.Length - 2))
                {
                    containingFolder += @"/";
                }
            }

            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    folder = _adminServiceClient.Contents(_serviceSessionToken, _executingServer, containingFolder, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"GetDirectoryDetail({directoryPath}): An exception occured retrieving directory contents.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"GetDirectoryDetail({directoryPath}): An exception occured retrieving directory contents.", new Exception(fault.Exception));
                return null;
            }

            if (folder != null)
            {
                foreach (FolderData folderData in folder.Folders)
                {
                    if (folderData.Name == paths.Last())
                    {
                        LockStatusType? folderLockStatus = null;
                        // The service's six lock states collapse into three statuses: an ancestor
                        // or descendant lock means the folder contains locked items. Locking
                        // counts as Locked and Unlocking as Unlocked.
                        switch (folderData.LockState)
                        {
                            case LockState.HasLockedAncestor:
                            case LockState.HasLockedDescendent:
                                folderLockStatus = LockStatusType.ContainsLockedItems;
                                break;
                            case LockState.Locked:
                            case LockState.Locking:
                                folderLockStatus = LockStatusType.Locked;
                                break;
                            case LockState.Unlocked:
                            case LockState.Unlocking:
                                folderLockStatus = LockStatusType.Unlocked;
                                break;
                        }

                        if (folderLockStatus != null)
                        {
                            string folderPath;
                            // At the root there is no parent prefix, so the path is the bare
                            // folder name rather than "/Name".
                            if (!string.IsNullOrEmpty(containingFolder))
                            {
                                folderPath = containingFolder + "/" + folderData.Name;
                            }
                            else
                            {
                                folderPath = folderData.Name;
                            }

                            string externalPath = $"RSN://{_executingServer.TrimEnd('/')}/{folderPath.Trim('/')}";
                            return new RevitFolder(folderData.Name, folderPath, folderLockStatus.Value, folderData.HasContents);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lists one directory and turns each subfolder and model into a RevitFolder or RevitFile.
        /// Each item keeps its lock status, and each model keeps its active locks. A fault returns
        /// the empty folder named folderName; a null reply after three throwing attempts returns an
        /// unnamed RevitFolder.
        /// </summary>
        public RevitFolder GetDirectoryContents(string folderName, string directoryPath)
        {
            if (!string.IsNullOrEmpty(directoryPath))
            {
                directoryPath = directoryPath.Replace('#', '/').TrimEnd('/');
            }

            AdminFault fault = null;
            FolderContents folder = null;
            RevitFolder revitFolder = new RevitFolder(folderName);
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    folder = _adminServiceClient.Contents(_serviceSessionToken, _executingServer, directoryPath, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"GetDirectoryContents({folderName}, {directoryPath}): An exception occured retrieving directory contents.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"GetDirectoryContents({folderName}, {directoryPath}): An exception occured retrieving directory contents.", new Exception(fault.Exception));
                return revitFolder;
            }

            if (folder != null)
            {
                foreach (FolderData folderData in folder.Folders)
                {
                    LockStatusType? folderLockStatus = null;
                    switch (folderData.LockState)
                    {
                        case LockState.HasLockedAncestor:
                        case LockState.HasLockedDescendent:
                            folderLockStatus = LockStatusType.ContainsLockedItems;
                            break;
                        case LockState.Locked:
                        case LockState.Locking:
                            folderLockStatus = LockStatusType.Locked;
                            break;
                        case LockState.Unlocked:
                        case LockState.Unlocking:
                            folderLockStatus = LockStatusType.Unlocked;
                            break;
                    }

                    // Items whose lock state has no mapping are left out of the result.
                    if (folderLockStatus != null)
                    {
                        _Log.Info($"GetDirectoryContents({folderName}, {directoryPath}): {directoryPath}/{folderData.Name}");
                        string folderPath = string.Empty;
                        if (!string.IsNullOrEmpty(directoryPath))
                        {
                            folderPath = directoryPath;
                        }
                        // Child paths always start with '/' at the root. Example: directoryPath ""
                        // and subfolder "Alpha" give "/Alpha"; "Projects" gives "Projects/Alpha".
                        folderPath = folderPath.TrimEnd('/') + "/" + folderData.Name;

                        string externalPath = $"RSN://{_executingServer.TrimEnd('/')}/{folderPath.Trim('/')}";
                        revitFolder.RevitFolders.Add(new RevitFolder(folderData.Name, folderPath, folderLockStatus.Value, folderData.HasContents));
                    }
                }

                foreach (ModelData modelData in folder.Models)
                {
                    RevitFile revitFile = null;
                    LockStatusType? fileLockStatus = null;
                    switch (modelData.LockState)
                    {
                        case LockState.HasLockedAncestor:
                        case LockState.HasLockedDescendent:
                            fileLockStatus = LockStatusType.ContainsLockedItems;
                            break;
                        case LockState.Locked:
                        case LockState.Locking:
                            fileLockStatus = LockStatusType.Locked;
                            break;
                        case LockState.Unlocked:
                        case LockState.Unlocking:
                            fileLockStatus = LockStatusType.Unlocked;
                            break;
                    }

                    if (fileLockStatus != null)
                    {
                        string filePath = string.Empty;
                        if (!string.IsNullOrEmpty(directoryPath))
                        {
                            filePath = directoryPath;
                        }
                        filePath = filePath.TrimEnd('/') + "/" + modelData.Name;
                        string externalPath = $"RSN://{_executingServer.TrimEnd('/')}/{filePath.Trim('/')}";

                        revitFile = new RevitFile(modelData.Name, externalPath, filePath, fileLockStatus.Value);

                        if (revitFile != null)
                        {
                            if (modelData.ModelLocksInProgress != null)
                            {
                                foreach (ModelLockData lockData in modelData.ModelLocksInProgress)
                                {
                                    RevitFileLock fileLock = new RevitFileLock();
                                    // Each lock gets a new random Id on every listing, so Ids are
                                    // not stable across calls.
                                    fileLock.Id = Guid.NewGuid().ToString();
                                    fileLock.Username = lockData.UserName;
                                    // Backslashes in the server's lock path become forward
                                    // slashes, matching the '/' separators used elsewhere.
                                    fileLock.ModelPath = lockData.ModelPath.Replace('\\', '/');
                                    fileLock.Type = lockData.ModelLockType.ToString();
                                    fileLock.Access = lockData.ModelLockOptions.ToString();
                                    fileLock.Created = lockData.TimeStamp;
                                    revitFile.FileLocks.Add(fileLock);
                                }
                            }
                            
                            revitFolder.RevitFiles.Add(revitFile);
                        }
                    }
                }

                return revitFolder;
            }

            return new RevitFolder();
        }

        /// <summary>
        /// Creates newFolderName on the server under relativePath, then the matching directory
        /// under the artifact path. With no relativePath, the folder goes under
        /// "Projects/{projectName}", unless the new folder is itself named "projects" (any case),
        /// in which case it is created at the root.
        /// </summary>
        public string AddFolder(string projectName, string relativePath, string newFolderName)
        {
            if (string.IsNullOrEmpty(relativePath) && newFolderName.ToLower() != "projects")
            {
                relativePath = $"Projects/{projectName}";
            }
            else
            {
                relativePath = relativePath.Replace('#', '/');
            }

            // Line breaks are removed and the trailing backslash trimmed, so exactly one separator
            // joins each part. Example: artifact path "D:\Art\", relativePath "" and project
            // "Alpha" with folder "Lib" give "D:\Art\Projects/Alpha\Lib", which Windows resolves
            // as D:\Art\Projects\Alpha\Lib.
            string artifactDirectory = _projectArtifactPath.Replace(Environment.NewLine, "").TrimEnd('\\');
            if (!string.IsNullOrEmpty(relativePath))
            {
                artifactDirectory = artifactDirectory + @"\" + relativePath + @"\" + newFolderName;
            }
            else
            {
                artifactDirectory = artifactDirectory + @"\" + newFolderName;
            }

            // The check runs before any server call, so a path escaping the artifact root, for
            // example through "..", changes nothing.
            if (!IsWithinArtifactPath(artifactDirectory))
            {
                _Log.Error($"AddFolder({relativePath}, {newFolderName}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    _adminServiceClient.NewFolder(_serviceSessionToken, _executingServer, relativePath, newFolderName, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"AddFolder({relativePath}, {newFolderName}): An exception occured creating a new folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            // A fault ends the method before the local directory is created.
            if (fault != null)
            {
                _Log.Error($"AddFolder({relativePath}, {newFolderName}): An exception occured creating a new folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            // If the artifact directory cannot be created, its error message is returned, and the
            // server folder made above stays in place.
            if (!Directory.Exists(artifactDirectory))
            {
                try
                {
                    Directory.CreateDirectory(artifactDirectory);
                }
                catch (Exception e)
                {
                    _Log.Error($"AddFolder({relativePath}, {newFolderName}): An exception occured creating a new artifact folder.", e);
                    return e.Message;
                }
            }

            return "";
        }

        /// <summary>
        /// Renames the last segment of relativePath to newFileName on the server, then moves the
        /// matching artifact directory. A name that ends in "/" has an empty last segment, which is
        /// what gets sent to Rename.
        /// </summary>
        public string UpdateFile(string relativePath, string newFileName)
        {
            relativePath = relativePath.Replace('#', '/');
            AdminFault fault = null;

            string containingFolder = "";
            // Builds the parent path from all segments but the last. Example:
            // "Projects/Alpha/m.rvt" gives "Projects/Alpha", sent with "m.rvt" as the current
            // name.
            for (int i = 0; i < relativePath.Split('/').Length - 1; i++)
            {
                containingFolder += relativePath.Split('/')[i];
                if (i < (relativePath.Split('/').Length - 2))
                {
                    containingFolder += @"/";
                }
            }

            // The old path is checked in both its backslash and forward-slash spellings, and the
            // new path is checked too. Any one failing blocks the rename.
            if (!IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath.Replace('/', '\\'))
                || !IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath)
                || !IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + containingFolder + @"\" + newFileName))
            {
                _Log.Error($"UpdateFile({relativePath}, {newFileName}): The artifact folder lies outside the project artifact path.");
                return "The file path lies outside the project artifact path.";
            }

            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    _adminServiceClient.Rename(_serviceSessionToken, _executingServer, containingFolder, relativePath.Split('/').Last(), newFileName, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"UpdateFile({relativePath}, {newFileName}): An exception occured renaming a file.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"UpdateFile({relativePath}, {newFileName}): An exception occured renaming a file.", new Exception(fault.Exception));
                return fault.Exception;
            }

            // Artifact work runs only when old and new paths differ other than by case or
            // surrounding spaces. A rename that only changes letter case leaves the artifact
            // directory as it is.
            if ((_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath.Replace('/', '\\')).Trim().ToLower() != (_projectArtifactPath.Replace(Environment.NewLine, "") + containingFolder + @"\" + newFileName).Trim().ToLower())
            {
                // Creating a missing source directory first gives Directory.Move something to
                // move, so the artifact tree ends up with the new name either way.
                if (!Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath))
                {
                    try
                    {
                        Directory.CreateDirectory(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath);
                    }
                    catch (Exception e)
                    {
                        _Log.Error($"UpdateFile({relativePath}, {newFileName}): An exception occured creating a new artifact folder.", e);
                        return e.Message;
                    }
                }

                try
                {
                    Directory.Move(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath.Replace('/', '\\'), _projectArtifactPath.Replace(Environment.NewLine, "") + containingFolder + @"\" + newFileName);
                }
                catch (Exception e)
                {
                    _Log.Error($"UpdateFile({relativePath}, {newFileName}): An exception occured moving an artifact folder.", e);
                    return e.Message;
                }

            }

            return string.Empty;
        }

        /// <summary>
        /// Renames the folder on the server first, then its artifact directory. If the artifact
        /// step fails, it renames the server folder back, so both sides keep the old name.
        /// </summary>
        public string UpdateFolder(string relativePath, string newFolderName)
        {
            relativePath = relativePath.Replace('#', '/');
            var paths = relativePath.Split('/');
            string containingFolder = "";
            // Each earlier segment is prefixed with '/', and the leading slash is cut below.
            // Example: "Projects/Alpha/Docs" gives "/Projects/Alpha", then "Projects/Alpha"; a
            // single segment leaves "".
            for (int i = 0; i < paths.Length - 1; i++)
            {
                containingFolder = containingFolder + "/" + paths[i];
            }

            if (containingFolder.Length > 0)
            {
                containingFolder = containingFolder.Substring(1);
            }

            string currentFolderName = paths.Last();
            string oldArtifactFolder = (_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath.Replace('/', '\\')).Trim();
            string newArtifactFolder = (_projectArtifactPath.Replace(Environment.NewLine, "") + containingFolder + @"\" + newFolderName).Trim();
            if (!IsWithinArtifactPath(oldArtifactFolder) || !IsWithinArtifactPath(newArtifactFolder))
            {
                _Log.Error($"UpdateFolder({relativePath}, {newFolderName}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            string renameError = RenameRevitFolder(containingFolder, currentFolderName, newFolderName);
            if (!string.IsNullOrEmpty(renameError))
            {
                return renameError;
            }

            string artifactError = string.Empty;
            // Compared without case, so a change only in letter case skips the artifact step.
            if (oldArtifactFolder.ToLower() != newArtifactFolder.ToLower())
            {
                // With no old artifact directory there is nothing to move, so an empty one is
                // created under the new name.
                if (!Directory.Exists(oldArtifactFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(newArtifactFolder);
                    }
                    catch (Exception e)
                    {
                        _Log.Error($"UpdateFolder({relativePath}, {newFolderName}): An exception occured creating a new artifact folder.", e);
                        artifactError = e.Message;
                    }
                }
                else
                {
                    try
                    {
                        Directory.Move(oldArtifactFolder, newArtifactFolder);
                    }
                    catch (Exception e)
                    {
                        _Log.Error($"UpdateFolder({relativePath}, {newFolderName}): An exception occured moving an artifact folder.", e);
                        artifactError = e.Message;
                    }
                }
            }

            if (!string.IsNullOrEmpty(artifactError))
            {
                // The rollback's own result is ignored; the message returned is still the artifact
                // error.
                RenameRevitFolder(containingFolder, newFolderName, currentFolderName);
            }

            return artifactError;
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and accepts only the base itself or paths
        /// beneath it. The base gets a trailing separator so "D:\Art" does not accept "D:\Art2".
        /// "D:\Art\..\Other" resolves to "D:\Other" and is rejected. An empty base resolves to the
        /// current directory, and any exception from invalid path text gives false.
        /// </summary>
        private bool IsWithinArtifactPath(string path)
        {
            string basePath = _projectArtifactPath.Replace(Environment.NewLine, "").Trim();
            try
            {
                string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    fullBase = fullBase.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                }

                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar), fullBase.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shared by UpdateFolder for both the rename and its rollback. It retries only on
        /// exceptions and returns the fault text, or an empty string.
        /// </summary>
        private string RenameRevitFolder(string containingFolder, string currentName, string newFolderName)
        {
            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    _adminServiceClient.Rename(_serviceSessionToken, _executingServer, containingFolder, currentName, newFolderName, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"RenameRevitFolder({containingFolder}, {currentName}, {newFolderName}): An exception occured renaming a folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"RenameRevitFolder({containingFolder}, {currentName}, {newFolderName}): An exception occured renaming a folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            return string.Empty;
        }

        /// <summary>
        /// A single attempt; a thrown exception or a returned fault yields an error message.
        /// </summary>
        public string LockItem(string relativePath)
        {
            relativePath = relativePath.Replace('#', '/');
            try
            {
                _adminServiceClient.Lock(_serviceSessionToken, _executingServer, relativePath, out AdminFault revitException);
                if (revitException != null)
                {
                    _Log.Error($"LockItem({relativePath}): An exception occured locking an item.", new Exception(revitException.Exception));
                    return revitException.Exception;
                }
            }
            catch (Exception e)
            {
                _Log.Error($"LockItem({relativePath}): An exception occured locking an item.", e);
                return e.Message;
            }

            return "";
        }

        /// <summary>
        /// A single attempt, like LockItem; an exception or fault returns its message. The true
        /// argument is passed to the service's Unlock as is.
        /// </summary>
        public string UnlockItem(string relativePath)
        {
            relativePath = relativePath.Replace('#', '/');
            try
            {
                _adminServiceClient.Unlock(_serviceSessionToken, _executingServer, relativePath, true, out AdminFault revitException);
                if (revitException != null)
                {
                    _Log.Error($"UnlockItem({relativePath}): An exception occured unlocking an item.", new Exception(revitException.Exception));
                    return revitException.Exception;
                }
            }
            catch (Exception e)
            {
                _Log.Error($"LockItem({relativePath}): An exception occured locking an item.", e);
                return e.Message;
            }

            return "";
        }

        /// <summary>
        /// Deletes relativePath on the server, then recursively deletes the artifact directory of
        /// the same relative path if it exists. The path is used without '#' conversion.
        /// </summary>
        public string DeleteFolder(string relativePath)
        {
            if (!IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath))
            {
                _Log.Error($"DeleteFolder({relativePath}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    _adminServiceClient.Delete(_serviceSessionToken, _executingServer, relativePath, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"DeleteFolder({relativePath}): An exception occured deleting a folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"DeleteFolder({relativePath}): An exception occured deleting a folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            if (Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath))
            {
                try
                {
                    Directory.Delete(_projectArtifactPath.Replace(Environment.NewLine, "") + relativePath, true);
                }
                catch (Exception e)
                {
                    _Log.Error($"DeleteFolder({relativePath}): An exception occured deleting the artifact folder.", e);
                    return e.Message;
                }
            }

            return "";
        }

        /// <summary>
        /// Deletes "Projects/{projectName}" on the server and the matching directory under the
        /// artifact path, including all of its contents.
        /// </summary>
        public string DeleteRootFolder(string projectName)
        {
            if (!IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + @"Projects/" + projectName))
            {
                _Log.Error($"DeleteRootFolder({projectName}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    _adminServiceClient.Delete(_serviceSessionToken, _executingServer, $"Projects/{projectName}", out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"DeleteRootFolder({projectName}): An exception occured deleting a folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"DeleteRootFolder({projectName}): An exception occured deleting a folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            if (Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + @"Projects/" + projectName))
            {
                try
                {
                    Directory.Delete(_projectArtifactPath.Replace(Environment.NewLine, "") + @"Projects/" + projectName, true);
                }
                catch (Exception e)
                {
                    _Log.Error($"DeleteRootFolder({projectName}): An exception occured deleting the artifact folder.", e);
                    return e.Message;
                }
            }

            return "";
        }

        /// <summary>
        /// Moves sourceFolder into targetFolder on the server, then moves the artifact directory.
        /// If there is no source artifact directory, only the target directory is made sure to
        /// exist.
        /// </summary>
        public string PasteCutFolder(string sourceFolder, string targetFolder)
        {
            sourceFolder = sourceFolder.Replace('#', '/');
            targetFolder = targetFolder.Replace('#', '/');

            if (!IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder)
                || !IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder))
            {
                _Log.Error($"PasteCutFolder({sourceFolder}, {targetFolder}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    string[] paths = sourceFolder.Split('/');
                    string foldersTreeName = paths[paths.Length - 1];
                    // The server paste moves with the final argument true; a fault comes back
                    // through fault and is not retried.
                    _adminServiceClient.Paste(_serviceSessionToken, _executingServer, sourceFolder, targetFolder, PasteAction.Move, true, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"PasteCutFolder({sourceFolder}, {targetFolder}): An exception occured pasting a cut folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"PasteCutFolder({sourceFolder}, {targetFolder}): An exception occured pasting a cut folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            if (Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder))
            {
                try
                {
                    Directory.Move(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder, _projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder);
                }
                catch (Exception e)
                {
                    _Log.Error($"PasteCutFolder({sourceFolder}, {targetFolder}): An exception occured moving the artifact folder.", e);
                    return e.Message;
                }
            }
            else
            {
                if (!Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(_projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder);
                    }
                    catch (Exception e)
                    {
                        _Log.Error($"PasteCutFolder({sourceFolder}, {targetFolder}): An exception occured creating the artifact folder.", e);
                        return e.Message;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Copies sourceFolder on the server by first creating a folder named after the source's
        /// last segment inside targetFolder, then pasting a copy into targetFolder. The local
        /// artifact tree is copied afterwards.
        /// </summary>
        public string PasteCopyFolder(string sourceFolder, string targetFolder)
        {
            sourceFolder = sourceFolder.Replace('#', '/');
            targetFolder = targetFolder.Replace('#', '/');

            if (!IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder)
                || !IsWithinArtifactPath(_projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder))
            {
                _Log.Error($"PasteCopyFolder({sourceFolder}, {targetFolder}): The artifact folder lies outside the project artifact path.");
                return "The folder path lies outside the project artifact path.";
            }

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    string[] paths = sourceFolder.Split('/');
                    string foldersTreeName = paths[paths.Length - 1];

                    _adminServiceClient.NewFolder(_serviceSessionToken, _executingServer, targetFolder, foldersTreeName, out fault);
                    // Both calls write the same out variable, so after a successful Paste call the
                    // fault checked below is the one from Paste.
                    _adminServiceClient.Paste(_serviceSessionToken, _executingServer, sourceFolder, targetFolder, PasteAction.Copy, true, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"PasteCopyFolder({sourceFolder}, {targetFolder}): An exception occured pasting the copied folder.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"PasteCopyFolder({sourceFolder}, {targetFolder}): An exception occured pasting the copied folder.", new Exception(fault.Exception));
                return fault.Exception;
            }

            // Files land in targetFolder itself, not in a subfolder named after the source.
            // Example: artifact file base+"A/X/f.txt" with source "A/X" and target "B" is copied
            // to base+"B/f.txt". Exceptions from this copy are not caught here and reach the
            // caller.
            if (Directory.Exists(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder))
            {
                // Directories are recreated before files are copied, so every File.Copy
                // destination folder already exists. Existing files are overwritten, as in the server paste.
                foreach (string folder in Directory.GetDirectories(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(folder.Replace(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder, _projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder));
                }

                foreach (string file in Directory.GetFiles(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder, "*.*", SearchOption.AllDirectories))
                {
                    File.Copy(file, file.Replace(_projectArtifactPath.Replace(Environment.NewLine, "") + sourceFolder, _projectArtifactPath.Replace(Environment.NewLine, "") + targetFolder), true);
                }
            }

            return "";
        }

        /// <summary>
        /// Moves a model to targetFolder/fileName on the server by deleting anything already at
        /// that path and then pasting. Only the server is changed; no artifact directory is
        /// touched.
        /// </summary>
        public string PasteCutFile(string sourceFolder, string targetFolder)
        {
            sourceFolder = sourceFolder.Replace('#', '/');
            targetFolder = targetFolder.Replace('#', '/');

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    string[] paths = sourceFolder.Split('/');
                    string fileName = paths[paths.Length - 1];

                    // The delete's fault is overwritten by the paste's, so a delete that finds
                    // nothing at the target does not stop the move.
                    _adminServiceClient.Delete(_serviceSessionToken, _executingServer, $"{targetFolder}/{fileName}", out fault);
                    _adminServiceClient.Paste(_serviceSessionToken, _executingServer, sourceFolder, $"{targetFolder}/{fileName}", PasteAction.Move, true, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"PasteCutFile({sourceFolder}, {targetFolder}): An exception occured pasting a cut file.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"PasteCutFile({sourceFolder}, {targetFolder}): An exception occured pasting a cut file.", new Exception(fault.Exception));
                return fault.Exception;
            }

            return "";
        }

        /// <summary>
        /// Works like PasteCutFile but pastes a copy, keeping the source model. Only the server is
        /// changed.
        /// </summary>
        public string PasteCopyFile(string sourceFolder, string targetFolder)
        {
            sourceFolder = sourceFolder.Replace('#', '/');
            targetFolder = targetFolder.Replace('#', '/');

            AdminFault fault = null;
            for (int i = 0; i < 3; i++)
            {
                bool retrySuccessful = true;
                try
                {
                    string[] paths = sourceFolder.Split('/');
                    string fileName = paths[paths.Length - 1];

                    // Clearing the target path first lets the copy replace an existing model with
                    // the same name.
                    _adminServiceClient.Delete(_serviceSessionToken, _executingServer, $"{targetFolder}/{fileName}", out fault);
                    _adminServiceClient.Paste(_serviceSessionToken, _executingServer, sourceFolder, $"{targetFolder}/{fileName}", PasteAction.Copy, true, out fault);
                }
                catch (Exception e)
                {
                    if (i == (3 - 1))
                    {
                        _Log.Error($"PasteCopyFile({sourceFolder}, {targetFolder}): An exception occured pasting the copied file.", e);
                    }
                    retrySuccessful = false;
                }

                if (retrySuccessful)
                {
                    break;
                }
            }

            if (fault != null)
            {
                _Log.Error($"PasteCopyFile({sourceFolder}, {targetFolder}): An exception occured pasting the copied filee.", new Exception(fault.Exception));
                return fault.Exception;
            }

            return "";
        }
    }
}
