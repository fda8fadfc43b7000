/*
 * Wraps one Dalrafen server. Sign-in goes through the security SOAP service and project creation
 * through the admin service; every other operation reads and writes the project database directly
 * with SelvaTiaDataContext, using a connection string whose "[Server]" token is filled from
 * DbServer. Login must succeed before AddProject, because createProject needs the Token and the
 * admin client that Login sets up. Each database method opens and disposes its own data context,
 * so no context is shared between calls. The state kept between calls is the server name, the
 * login identity, DbServer, a lazily read internal user id and a lazily named temp log file.
 * Conversions between file-based and remote projects rewrite working folders, file filters and
 * external model rows, and the copy methods pull tasks, filters and project details from another
 * server's database.
 */
using Dalrafen.ProjectUtility.AdminService;
using DalrafenClient;
using Dalrafen.ProjectUtility.Data;
using Dalrafen.TaskUtility.Data;
using Dalrafen.ProjectUtility.Objects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using Dalrafen.ProjectUtility.SecurityService;
using Folder = Dalrafen.ProjectUtility.Objects.Folder;

namespace Dalrafen.ProjectUtility.Business
{
    class Dalrafen
    {
        /// <summary>
        /// Host name given at construction. It is used to create the SOAP clients and is the
        /// default for DbServer.
        /// </summary>
        string _server;
        /// <summary>
        /// Passed to the client factory in Login to choose a secure connection to the services.
        /// </summary>
        bool _isSecure;
        /// <summary>
        /// Created in Login alongside _secSvc. createProject checks Token before using this client,
        /// and Token is only set after Login succeeds.
        /// </summary>
        AdminServiceSoapClient _adminSvc;
        SecuritySoapClient _secSvc;

        /// <summary>
        /// property to expose the server associated with this Dalrafen instance
        /// </summary>
        internal string Server { get { return _server; } }

        /// <summary>
        /// Stores the UserId after the user logs in
        /// </summary>
        internal string UserId { get; private set; }

        /// <summary>
        /// Stores the user's dalrafen login token
        /// </summary>
        internal string Token { get; private set; }

        /// <summary>
        /// As different objects may live on different instances, we'll just default to this, but allow this to be changed as appropriate
        /// </summary>
        internal string DbServer { get; set; }

        /// <summary>
        /// -1 means the id has not been read yet. createExternal calls getInternalId while the
        /// value is negative, and the value stays -1 if that read fails.
        /// </summary>
        int _dalrafenInternalId = -1;
        /// <summary>
        /// Null until the first log call picks a file name. Every later message from this instance
        /// is appended to that same file.
        /// </summary>
        string _logFile = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">Server to use for this instance.</param>
        /// <param name="secure">Should be https?</param>
        internal Dalrafen(string server, bool secure = false)
        {
            // No connection or sign-in happens here; the values are only stored for Login and
            // getConnectionString.
            _server = server;
            _isSecure = secure;
        }

        /// <summary>
        /// Login to a Dalrafen Database
        /// </summary>
        /// <param name="userId">The User Id to login with</param>
        /// <param name="password">The given user's password</param>
        public void Login(string userId, string password)
        {
            // Both clients are recreated on every Login call and replace any earlier ones.
            _secSvc = DalrafenClient.ClientFactory.CreateSecurity(_server, _isSecure);
            _adminSvc = DalrafenClient.ClientFactory.CreateDalrafenAdmin(_server, _isSecure);
            // The password is sent to DalrafenSignIn only in this encrypted form.
            string pass = CentralServerWebServices.Helpers.EncryptionHelper.Encrypt(password, "ENCRYPTION_KEY_PLACEHOLDER", true);
            // The machine name is sent with the credentials. A null or empty token means the
            // sign-in was rejected.
            var token = _secSvc.DalrafenSignIn(userId, pass, System.Environment.MachineName);
            if (string.IsNullOrEmpty(token))
            {
                throw new ApplicationException("Invalid UserId/Password");
            }

            // The identity is stored only after a token comes back, so a failed login leaves any
            // earlier UserId and Token in place.
            UserId = userId;
            Token = token;
        }

        /// <summary>
        /// Chooses the SQL server that DbServer names. Example: TestDbConnection("db01") first
        /// tries "db01". If that fails, DbServer becomes "db01\SQLExpress" and is tried. That value
        /// stays in DbServer even when the second attempt also fails, so later calls use it.
        /// </summary>
        public bool TestDbConnection(string server = null)
        {
            if (server == null)
            {
                // With no argument, the Dalrafen server itself is assumed to host the database.
                DbServer = _server;
            }
            else
            {
                DbServer = server;
            }
            bool result = false;
            // testConnection builds its connection through getConnectionString, which reads
            // DbServer. That is why DbServer must be assigned before this call.
            result = testConnection(DbServer);
            if (!result)
            {
                // Falls back to the named SQLExpress instance on the same host.
                DbServer = DbServer + "\\SQLExpress";
                result = testConnection(DbServer);
                return result;
            }
            else
                return result;
        }

        /// <summary>
        /// gets all projects
        /// </summary>
        /// <returns></returns>
        internal IList<DalrafenProject> GetAllProjects()
        {
            // Offices are loaded once and handed to buildProject, so each project's office name is
            // resolved in memory instead of with a query per project.
            var results = new List<DalrafenProject>();
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                var projs = rdc.Projects.ToList();
                var offices = rdc.Offices.ToList();

                foreach (var p in projs)
                {
                    var proj = buildProject(p, offices);

                    results.Add(proj);
                }
            }
            return results;
        }

        internal IList<OAuthToken> GetBIM360Tokens()
        {
            var results = new List<OAuthToken>();
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // Takes the first identifier named BIM360 or A360, compared case-insensitively.
                // With no such identifier the returned list is empty.
                var ident = rdc.OauthIdentifiers.FirstOrDefault(o => o.Name.ToUpper() == "BIM360" || o.Name.ToUpper() == "A360");
                if (ident != null)
                {
                    // OrderByDescending on a bool puts primary tokens first; tokens with the same
                    // flag are then sorted by alias.
                    var toks = rdc.OauthTokens.Where(o => o.OauthIdentifierId == ident.Id).OrderByDescending(o => o.IsPrimary).ThenBy(o => o.Alias);
                    foreach (var tok in toks)
                    {
                        results.Add(buildToken(tok));
                    }
                }
            }

            return results;
        }

        internal OAuthToken GetToken(int id)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // An unknown id throws ArgumentException rather than returning null.
                var tok = rdc.OauthTokens.FirstOrDefault(o => o.Id == id);
                if (tok == null)
                    throw new ArgumentException("The specified token Id: " + id + " does not exist?");
                return buildToken(tok);
            }
        }
        internal IList<BIM360Project> GetBIM360Projects(int tokenId)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // Only the linked project ids are fetched here. Every SkyscraperProject row is
                // then read and filtered in memory against that list.
                var ids = rdc.SkyscraperProjectOAuthTokens.Where(s => s.OauthTokenId == tokenId).Select(s => s.SkyscraperProjectId).ToList();
                var results = new List<BIM360Project>();
                foreach (var proj in rdc.SkyscraperProjects)
                {
                    if (ids.Contains(proj.Id))
                    {
                        var p = new BIM360Project()
                        {
                            HubId = proj.HubId,
                            HubName = proj.HostName,
                            ProjectName = proj.Name,
                            ProjectId = proj.SkyscraperId,
                            Region = proj.HubRegion
                        };
                        results.Add(p);
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// If we have created/converted certain projects, we can pass them to the monitoring service to have them scanned immediately
        /// </summary>
        /// <param name="newProjects"></param>
        internal void RequestRescan(IList<DalrafenProject> newProjects)
        {
            // Any failure is logged and swallowed, so callers never see an exception from this
            // method. The queued rows can be saved even when the service command later fails.
            try
            {
                using (var rdc = new SelvaTiaDataContext(getConnectionString()))
                {
                    foreach (var np in newProjects)
                    {
                        // One ServerProcess row with status "New" and action "MonitoringRescan" is
                        // queued per project, keyed by the project's database id.
                        ServerProcess sp = new ServerProcess();
                        sp.ProjectId = np.DbId;
                        sp.CreatedBy = "ProjectUtility:" + Environment.UserName;
                        sp.ActionType = "MonitoringRescan";
                        sp.Status = "New";
                        sp.Created = DateTime.Now;
                        rdc.ServerProcesses.InsertOnSubmit(sp);
                    }
                    // All rows go in one SubmitChanges, which LINQ to SQL wraps in a transaction:
                    // either every request is stored or none is.
                    rdc.SubmitChanges();
                }
                var svc = new ServiceController("Dalrafen Monitoring Service");
                try
                {
                    // The command is sent only after the rows are committed and only while the
                    // service reports Running. Otherwise just the queued rows remain.
                    if (svc != null && svc.Status == ServiceControllerStatus.Running)
                    {
                        svc.ExecuteCommand(252);            //Custom Command to force scan
                    }
                }
                catch (Exception ex)
                {
                    log("PassRescanProjectToMonitoringService(): Unable to pass command to Monitoring service: " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                log("Error encountered trying to trigger rescan: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        internal BIM360Project GetBIM360Project(string externalId)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // The stored id is upper-cased before the comparison, while externalId is used
                // exactly as given. A match therefore needs an upper-case argument.
                var proj = rdc.SkyscraperProjects.Where(s => s.SkyscraperId.ToUpper() == externalId).FirstOrDefault();
                if (proj != null)
                {
                    return new BIM360Project()
                    {
                        HubId = proj.HubId,
                        HubName = proj.HostName,
                        ProjectName = proj.Name,
                        ProjectId = proj.SkyscraperId
                    };
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// gets one specific project by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal DalrafenProject GetProjectByName(string name)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // Case-insensitive name match. Returns null when no project has the name; offices
                // are loaded only when a project is found.
                var proj = rdc.Projects.FirstOrDefault(p => p.Name.ToUpper() == name.ToUpper());
                if (proj != null)
                {
                    var offices = rdc.Offices.ToList();
                    return buildProject(proj, offices);
                }
            }
            return null;
        }

        internal IList<DalrafenTag> GetAllTags()
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                var results = new List<DalrafenTag>();
                // Each tag row becomes a DalrafenTag, with Value carried over as Name.
                foreach (var tag in rdc.Tags)
                {
                    results.Add(buildTag(tag));
                }
                return results;
            }
        }

        internal IList<DalrafenProjectTag> GetProjectTags()
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                var results = new List<DalrafenProjectTag>();
                // Every project-to-tag link is returned, across all projects and tags.
                foreach (var pt in rdc.ProjectTags)
                {
                    results.Add(buildProjectTag(pt));
                }
                return results;
            }
        }

        internal DalrafenProject AddProject(string host, DalrafenProject.ProjectTypeEnum type, Folder folder, DalrafenProject template, bool secure, string externalRevitVersion = null)
        {
            // pType is the type sent to createProject and written to the log. The follow-up switch
            // further down tests the type that was passed in.
            var pType = type;

            if (folder.InternalId != null && type == DalrafenProject.ProjectTypeEnum.BIM360 && folder.InternalId.ToString().ToUpper().StartsWith("A."))
            {
                pType = DalrafenProject.ProjectTypeEnum.C4R; //we have an hub id that starts with A.
            }

            log("Adding Project: " + pType.ToString() + ": " + folder.GetProjectName() + " (" + folder.FullName + ") Template: " + (template == null ? null : template.ToString()));

            // The service call returns only success or failure. The new project's id must be read
            // back from the database afterwards, by name. externalProjectId comes from
            // folder.ExternalIdentifier.
            if (createProject(host, pType, folder, template, secure, externalRevitVersion, folder.ExternalIdentifier))
            {
                log("  Successfully created project");

                //we need to get the new project (ID) back
                DalrafenProject newProj = null;
                // Up to six lookups, with a five-second pause after each miss: about 30 seconds in
                // total before the exception below.
                int tries = 6;
                int cnt = 0;
                while (cnt < tries)
                {
                    cnt++;
                    newProj = GetProjectByName(folder.GetProjectName());
                    if (newProj != null)
                        break;
                    //wait and try again.
                    Thread.Sleep(5000);
                }

                if (newProj == null)
                    throw new ApplicationException("Project " + folder.GetProjectName() + " was created, but wasn't visible within a reasonable amount of time?");

                // File, C4R and BIM360 projects get file filters from the folder's include marks.
                // Other types are returned without further changes.
                switch (type)
                {
                    case DalrafenProject.ProjectTypeEnum.File:
                        updateFileProject(newProj, folder);
                        break;
                    case DalrafenProject.ProjectTypeEnum.C4R:
                    case DalrafenProject.ProjectTypeEnum.BIM360:
                        updateFileProject(newProj, folder);
                        break;
                }
                return newProj;
            }
            return null;
        }

        /// <summary>
        /// checks if a given project can be converted to the desired type
        /// </summary>
        /// <param name="cp">project</param>
        /// <param name="toType">desired type</param>
        /// <returns></returns>
        internal bool IsAppropriateForConversion(DalrafenProject cp, DalrafenProject.ProjectTypeEnum toType)
        {
            // Allows only two conversions. An RS-version project can become remote, provided this
            // database knows it by ExternalId, and any non-File project can become File. Example:
            // RS2019 to RemoteRevitServer is true when the row exists, while File to File or C4R
            // to RemoteRevitServer is false.
            if (toType == DalrafenProject.ProjectTypeEnum.RemoteRevitServer)
            {
                //if remote revit server can't convert unless it is another RS 
                if (!cp.ProjectType.ToString().StartsWith("RS"))
                    return false;
                // This lookup runs against the database of this instance's DbServer.
                using (var rdc = new SelvaTiaDataContext(getConnectionString()))
                {
                    if (rdc.Projects.FirstOrDefault(p => p.ExternalId == cp.Id) == null)
                        return false;           //We don't have this project in our db, which means we're not on the right Dalrafen instance
                    return true;
                }
            }
            else
            {
                //if not converting to remote, then assume everything can
                if (toType == DalrafenProject.ProjectTypeEnum.File && cp.ProjectType != DalrafenProject.ProjectTypeEnum.File)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Converts a file-based to RS project. We are flexible and will take in a File-based or an RS
        /// </summary>
        /// <param name="cp"></param>
        internal void ConvertToRemote(DalrafenProject cp)
        {
            // Works on the database row found by ExternalId and throws when it is absent. All
            // changes are saved by the single SubmitChanges at the end, and cp.ProjectType is
            // updated only after that save succeeds.
            log("Attempting to convert Project " + cp.Name + " to Remote Revit Server");
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                Project dp = rdc.Projects.FirstOrDefault(p => p.ExternalId == cp.Id);
                if (dp == null)
                    throw new Exception("Missing ProjectId");
                //set the current RSVersion into ExternalProjectRevitVersion (which currently is not being used)
                var ver = dp.RevitServerVersion;
                // The previous RevitServerVersion is kept in ExternalProjectRevitVersion before
                // being overwritten with "Remote". ConvertToFile leaves that stored value as it
                // is.
                dp.ExternalProjectRevitVersion = ver;
                dp.RevitServerVersion = "Remote";
                var rsModels = dp.RevitServerModels.ToList();     //we need these for replacing paths starting with working folder and building filters
                // The external model list is materialised now because these rows are deleted at
                // the end, after being used for inference, comparison and new filters.
                var extModels = dp.ExternalRevitModels.ToList();

                //ok, 2 different scenarios
                //1) project has a working folder - make sure it points to correct place, add file filters following original rs filters.
                //2) project has a no working folder - can we guess it based on models?
                if (string.IsNullOrEmpty(dp.WorkingFolder))
                {
                    //attempt to infer working folder
                    var workFold = inferWorkingFolder(dp, rsModels, extModels);
                    // inferWorkingFolder throws when the external paths share no folder below the
                    // RSN root, which aborts the conversion before anything is saved.
                    dp.WorkingFolder = workFold;
                    log("Working folder inferred: " + workFold);
                }

                // Existing filters are captured before new ones are queued, so only the
                // pre-existing filters are rewritten below.
                var fileFilters = dp.FileFilters.ToList();

                //do we have all models within the working folder
                var wfHasAllModels = rsWorkingFolderHasAllModels(cp.ProjectType, dp.WorkingFolder, extModels);
                log("Working Folder contains all models? " + wfHasAllModels);
                if (!wfHasAllModels)
                {
                    log("Inserting file filters for " + extModels.Count + " models.");
                    //we need file filters to make it work.  We'll just use the extModels as they are supplied.
                    foreach (var m in extModels)
                    {
                        var ind = dp.WorkingFolder.Length;
                        var ff = new FileFilter();
                        ff.ExternalId = Guid.NewGuid().ToString();
                        ff.FilterType = "Equals";
                        ff.Include = true;
                        ff.ProjectId = dp.Id;
                        ff.Text = "/" + m.Path.Substring(ind).TrimStart(new char[] { '/' });
                        rdc.FileFilters.InsertOnSubmit(ff);
                    }
                }

                //whether the W/F has all models or not - we need to deal with the original file filters for rs (what if the rs model paths didn't match the external models?)
                log("Dealing with existing file filters...");
                foreach (var ff in fileFilters)
                {
                    // Example: for project "Alpha", the filter "/ALPHA/Arch/A.rvt" contains
                    // "/ALPHA/" and becomes "/Arch/A.rvt". Every occurrence of the name segment is
                    // replaced.
                    if (ff.Text.ToUpper().Contains("/" + cp.Name.ToUpper() + "/"))
                    {
                        ff.Text = replaceCaseInsensitive(ff.Text, "/" + cp.Name + "/", "/");
                    }
                }
                // The external model rows are deleted in the same submit as the new filters and
                // the version change.
                rdc.ExternalRevitModels.DeleteAllOnSubmit(extModels);

                rdc.SubmitChanges();
                cp.ProjectType = DalrafenProject.ProjectTypeEnum.RemoteRevitServer;
            }
        }

        /// <summary>
        /// replaces all instances of <paramref name="search"/> in <paramref name="input"/> with <paramref name="replacement"/> ignoring case
        /// </summary>
        /// <param name="input"></param>
        /// <param name="search"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        static string replaceCaseInsensitive(string input, string search, string replacement)
        {
            // Escape turns search into a literal pattern, and doubling "$" keeps the replacement
            // from being read as group references. Example: ("/a/ALPHA/x", "/alpha/", "/") gives
            // "/a/x".
            return Regex.Replace(
                input,
                Regex.Escape(search),
                replacement.Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
        }

        /// <summary>
        /// Converts an RS-based to File project
        /// </summary>
        /// <param name="cp"></param>
        internal void ConvertToFile(DalrafenProject cp, string workingFolder)
        {
            // Only the version string and the working folder change. File filters and model rows
            // are left as they are, and cp.ProjectType is updated after the save.
            log("Attempting to convert Project " + cp.Name + " to File-based");
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                Project dp = rdc.Projects.FirstOrDefault(p => p.ExternalId == cp.Id);
                if (dp == null)
                    throw new Exception("Missing ProjectId");

                //it should be remote already, and the ExternalProjectRevitVersion should store the old version
                dp.RevitServerVersion = "File";
                dp.WorkingFolder = workingFolder;
                rdc.SubmitChanges();
                cp.ProjectType = DalrafenProject.ProjectTypeEnum.File;
            }
        }

        /// <summary>
        /// gets a complete listing of the models associated with this project
        /// </summary>
        /// <param name="proj"></param>
        internal void GetModels(DalrafenProject proj, out IList<DalrafenModel> models, out IList<DalrafenModel> externals)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                models = new List<DalrafenModel>();
                externals = new List<DalrafenModel>();
                // The project is found by case-insensitive name rather than by id.
                // RevitServerModels become Standard models and ExternalRevitModels become External
                // ones, through the two buildModel overloads.
                var dp = rdc.Projects.FirstOrDefault(p => p.Name.ToUpper() == proj.Name.ToUpper());
                if (dp == null)
                    throw new SystemException("Could not find project named " + proj.Name);
                var mods = dp.RevitServerModels.ToList();
                var exts = dp.ExternalRevitModels.ToList();
                foreach (var m in mods)
                {
                    models.Add(buildModel(m));
                }
                foreach (var e in exts)
                {
                    externals.Add(buildModel(e));
                }
            }
        }

        internal void SetExternalModels(DalrafenProject proj, IList<string> externals, bool replace)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // Throws SystemException when no project has the name, before anything is changed.
                var dp = rdc.Projects.FirstOrDefault(p => p.Name.ToUpper() == proj.Name.ToUpper());
                if (dp == null)
                    throw new SystemException("Could not find project named " + proj.Name);
                // With replace, the old external rows are deleted and the new ones inserted in the
                // same SubmitChanges. Without it, the paths are appended, so paths already stored
                // are added again.
                if (replace)
                {
                    var exts = dp.ExternalRevitModels.ToList();    //delete all first
                    foreach (var e in exts)
                    {
                        rdc.ExternalRevitModels.DeleteOnSubmit(e);
                    }
                }

                // Distinct uses ordinal string equality, so paths that differ only in case are
                // both inserted.
                foreach (var ex in externals.Distinct().ToList())
                {
                    var em = createExternal(dp, ex);
                    rdc.ExternalRevitModels.InsertOnSubmit(em);
                }

                rdc.SubmitChanges();
            }
        }

        internal void Log(string msg)
        {
            // Exposes the private log, so callers write into this instance's temp file.
            log(msg);
        }

        /// <summary>
        /// Copies tasks from source to target
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        internal void CopyTasksByDB(string server, DalrafenProject source, DalrafenProject target, bool convertRS)
        {
            // The target uses this instance's connection string. The source uses a separate
            // Dalrafen for server, whose DbServer defaults to that server name in
            // getConnectionString. Single throws unless exactly one project row matches each
            // ExternalId.
            string connString = getConnectionString();
            var sourceDB = new Dalrafen(server, false);
            using (var rdcSource = new SelvaTiaDataContext(sourceDB.getConnectionString()))
            {
                using (var rdcTarget = new SelvaTiaDataContext(connString))
                {
                    var sourceProjDB = rdcSource.Projects.Single(p => p.ExternalId == source.Id);
                    var targProjDB = rdcTarget.Projects.Single(p => p.ExternalId == target.Id);
                    // Tasks are loaded fully before any insert. Nothing is submitted when the
                    // source project has no tasks.
                    var tasks = rdcSource.TaskSchedules.Where(t => t.ProjectId == sourceProjDB.Id).ToList();
                    if (tasks.Count > 0)
                    {
                        foreach (var task in tasks)
                        {
                            // copyTask builds fresh rows, so the target receives new ids;
                            // ProjectId is then pointed at the target project.
                            var t = copyTask(task, convertRS, target.Name);
                            t.ProjectId = targProjDB.Id;
                            rdcTarget.TaskSchedules.InsertOnSubmit(t);
                        }
                        rdcTarget.SubmitChanges();
                    }
                }
            }
        }

        internal void CopyFiltersByDB(string server, DalrafenProject source, DalrafenProject target, bool convertRS)
        {
            string connString = getConnectionString();
            // Same source and target setup as CopyTasksByDB. Single throws unless each ExternalId
            // matches exactly one row.
            var sourceDB = new Dalrafen(server, false);

            using (var rdcSource = new SelvaTiaDataContext(sourceDB.getConnectionString()))
            using (var rdcTarget = new SelvaTiaDataContext(connString))
            {
                var sourceProjDB = rdcSource.Projects.Single(p => p.ExternalId == source.Id);
                var targProjDB = rdcTarget.Projects.Single(p => p.ExternalId == target.Id);
                if (sourceProjDB.FileFilters.Count > 0)
                {
                    foreach (var f in sourceProjDB.FileFilters)
                    {
                        // Each source filter becomes a new target row with a new ExternalId.
                        // Existing target filters are kept, so repeated runs add duplicates.
                        var ff = new FileFilter()
                        {
                            FilterType = f.FilterType,
                            Include = f.Include,
                            Text = f.Text,
                            ProjectId = targProjDB.Id,
                            ExternalId = Guid.NewGuid().ToString()
                        };
                        rdcTarget.FileFilters.InsertOnSubmit(ff);
                    }
                    rdcTarget.SubmitChanges();
                }
            }
        }

        internal void UpdateProjectByDB(string server, DalrafenProject source, DalrafenProject target)
        {
            string connString = getConnectionString();
            // Overwrites photo, location, coordinates and global message on the target, and
            // appends copies of every source external model, all saved in one SubmitChanges.
            // Existing target models are kept, so a second run duplicates them.
            var sourceDB = new Dalrafen(server, false);

            using (var rdcSource = new SelvaTiaDataContext(sourceDB.getConnectionString()))
            using (var rdcTarget = new SelvaTiaDataContext(connString))
            {
                var sourceProjDB = rdcSource.Projects.Single(p => p.ExternalId == source.Id);
                var targProjDB = rdcTarget.Projects.Single(p => p.ExternalId == target.Id);

                //copy in basic things from the source - Image, photo mime, location, GlobalMessage
                targProjDB.Photo = sourceProjDB.Photo;
                targProjDB.PhotoMime = sourceProjDB.PhotoMime;
                targProjDB.Location = sourceProjDB.Location;
                targProjDB.GlobalMessage = sourceProjDB.GlobalMessage;
                targProjDB.LocationLat = sourceProjDB.LocationLat;
                targProjDB.LocationLong = sourceProjDB.LocationLong;

                foreach (var e in sourceProjDB.ExternalRevitModels)
                {
                    var ext = new ExternalRevitModel()
                    {
                        Added = e.Added,
                        ExternalId = e.ExternalId,
                        LastModified = e.LastModified,
                        LastModifiedBy = e.LastModifiedBy,
                        Path = e.Path,
                        Priority = e.Priority,
                        RevitVersion = e.RevitVersion,
                        URN = e.URN,
                        VersionNumber = e.VersionNumber
                    };
                    // AddedBy is normalised: 1 stays 1, and any other value or null becomes 0.
                    if (e.AddedBy != null && e.AddedBy == 1)
                        ext.AddedBy = 1;
                    else
                        ext.AddedBy = 0;
                    // A null LastModifiedBy is stored as an empty string.
                    if (e.LastModifiedBy == null)
                        ext.LastModifiedBy = "";
                    ext.ProjectId = targProjDB.Id;
                    targProjDB.ExternalRevitModels.Add(ext);
                }

                rdcTarget.SubmitChanges();
            }
        }


        /// <summary>
        /// Removes a specific tag - but only if it is not currently associated with any project
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool RemoveTag(DalrafenTag tag)
        {
            // Any links from projects to this tag are deleted in the same submit as the tag, so
            // the tag is removed even while projects use it. Returns false only when no tag has
            // the id.
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                var dbTag = rdc.Tags.FirstOrDefault(t => t.Id == tag.Id);
                if (dbTag != null)
                {
                    var projTags = rdc.ProjectTags.Where(pt => pt.TagId == dbTag.Id).ToList();
                    if (projTags.Count > 0)
                    {
                        rdc.ProjectTags.DeleteAllOnSubmit(projTags);
                    }
                    rdc.Tags.DeleteOnSubmit(dbTag);
                    rdc.SubmitChanges();
                    return true;
                }
            }
            return false;
        }

        public DalrafenTag AddTag(string name)
        {
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                // The duplicate check trims and ignores case, so " Foo" and "foo" count as the
                // same name. The stored Value is the name exactly as passed.
                if (rdc.Tags.Any(t => t.Value.ToUpper().Trim() == name.ToUpper().Trim()))
                    throw new ApplicationException("The given tag name already exists?");
                var tag = new Tag();
                tag.Value = name;
                rdc.Tags.InsertOnSubmit(tag);
                rdc.SubmitChanges();
                // The row is read back by exact Value after the submit, so the returned tag
                // carries its database-assigned Id.
                var dbTag = rdc.Tags.FirstOrDefault(t => t.Value == name);
                return buildTag(dbTag);
            }
        }

        public int UpdateProjectTags(DalrafenTag tag, IList<DalrafenProjectTag> toAdd, IList<DalrafenProjectTag> toRemove)
        {
            int updated = 0;       //to make it flexible, we could apply this to multiple tags

            // Tag and project ids come from each list entry. Every toAdd entry is counted, but a
            // removal counts only when a matching link exists. One submit applies both lists.
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                var pts = new List<ProjectTag>();
                foreach (var pt in toAdd)
                {
                    var p = new ProjectTag()
                    {
                        ProjectId = pt.ProjectId,
                        TagId = pt.TagId
                    };
                    pts.Add(p);
                    updated++;
                }
                if (pts.Count > 0)
                {
                    rdc.ProjectTags.InsertAllOnSubmit(pts);
                }

                foreach (var pt in toRemove)
                {
                    var p = rdc.ProjectTags.FirstOrDefault(t => t.TagId == pt.TagId && t.ProjectId == pt.ProjectId);
                    if (p != null)
                    {
                        rdc.ProjectTags.DeleteOnSubmit(p);
                        updated++;
                    }
                }

                // ContinueOnConflict makes LINQ to SQL attempt every change and report all
                // conflicts afterwards, instead of stopping at the first one.
                rdc.SubmitChanges(System.Data.Linq.ConflictMode.ContinueOnConflict);
                return updated;
            }
        }

        private DalrafenModel buildModel(RevitServerModel model)
        {
            // Only the path is carried over; Revit Server models are marked Standard.
            return new DalrafenModel()
            {
                FullName = model.Path,
                ModelType = DalrafenModel.ModelTypeEnum.Standard
            };
        }

        /// <summary>
        /// Makes a copy of the given task (paired down)
        /// </summary>
        /// <param name="task"></param>
        /// <param name="convertRS"></param>
        /// <param name="projectName"></param>
        /// <returns></returns>
        TaskSchedule copyTask(TaskSchedule task, bool convertRS, string projectName)
        {
            // Copies the schedule settings and both parameter lists into new objects without an id
            // or ProjectId. CopyTasksByDB sets ProjectId afterwards.
            var t = new TaskSchedule();
            t.AdministratorRequired = task.AdministratorRequired;
            t.DaysOfMonth = task.DaysOfMonth;
            t.DaysOfWeek = task.DaysOfWeek;
            t.EmailNotification = task.EmailNotification;
            t.Enabled = task.Enabled;
            t.LastModified = task.LastModified;
            t.LastRunTime = task.LastRunTime;
            t.ManualLaunchable = task.ManualLaunchable;
            t.Name = task.Name;
            t.Notes = task.Notes;
            t.OnlyOnChange = task.OnlyOnChange;
            t.PostTaskActionType = task.PostTaskActionType;
            t.Priority = task.Priority;
            t.ScheduleOption = task.ScheduleOption;
            t.ScheduleTime = task.ScheduleTime;
            t.Scope = task.Scope;
            t.Target = task.Target;
            // Target is first copied as is, then replaced when convertRS is set.
            if (convertRS)
            {
                t.Target = convertTarget(task.Target, projectName);
            }
            t.TaskType = task.TaskType;
            t.TimedScheduleType = task.TimedScheduleType;
            foreach (var a in task.TaskScheduleParameters)
            {
                t.TaskScheduleParameters.Add(new TaskScheduleParameter()
                {
                    Name = a.Name,
                    Value = a.Value
                });
            }
            foreach (var a in task.TaskActionParameters)
            {
                t.TaskActionParameters.Add(new TaskActionParameter()
                {
                    ActionType = a.ActionType,
                    ParameterName = a.ParameterName,
                    ParameterValue = a.ParameterValue
                });
            }
            return t;
        }

        string convertTarget(string original, string projectName)
        {
            // Example: "Alpha\Arch\A.rvt" with project "Alpha" gives "Arch\A.rvt". Replace is
            // case-sensitive and removes every occurrence of the name followed by a backslash.
            return original.Replace(projectName + "\\", "");
        }

        bool testConnection(string dbServer)
        {
            // Any exception, whether from connecting or from the query, results in false.
            try
            {
                using (var con = new SqlConnection(getConnectionString()))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    // Querying the Project table only succeeds against a Dalrafen database that
                    // this login can read.
                    cmd.CommandText = "SELECT Id FROM Project";
                    // ExecuteNonQuery is used only to learn whether the statement runs; its result
                    // is discarded.
                    cmd.ExecuteNonQuery();
                    return true;           //if we didn't throw an error, we have a Dalrafen db at the given server
                }
            }
            catch
            {
            }
            return false;           //we didn't have a dalrafen DB at the given server, or we didn't have access rights.
        }

        void getInternalId()
        {
            // Uses the lowest RevitUser id as the AddedBy value for new external models. On an
            // empty table MIN yields NULL, which ExecuteScalar returns as DBNull rather than null.
            // The cast then throws, the error is logged and the id stays -1.
            try
            {
                using (var con = new SqlConnection(getConnectionString()))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    cmd.CommandText = "SELECT MIN(Id) FROM RevitUser";
                    var obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        _dalrafenInternalId = (int)obj;
                    }
                }
            }
            catch (Exception ex)
            {
                log("Exception attempting to get Internal Id: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        private DalrafenModel buildModel(ExternalRevitModel model)
        {
            return new DalrafenModel()
            {
                FullName = model.Path,
                ModelType = DalrafenModel.ModelTypeEnum.External
            };
        }

        /// <summary>
        /// for a file based project, update the model big with ignores where applicable
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="folder"></param>
        private void updateFileProject(DalrafenProject proj, Folder folder)
        {
            // Runs only when at least one file in the folder has Include false. The filters then
            // added are for the files whose Include is true.
            if (folder.GetAllFiles().Count(f => f.Include == false) > 0)
            {
                log("  about to add files to project...");
                using (var rdc = new SelvaTiaDataContext(getConnectionString()))
                {
                    //get the project from the database and update the file filters
                    Project dp = rdc.Projects.FirstOrDefault(p => p.Name.ToUpper() == proj.Name.ToUpper());
                    if (dp == null)
                        throw new SystemException("Could not find project named " + proj.Name);
                    var ignores = folder.GetAllFiles().Where(f => f.Include == true).ToList();     //marked true because it was not in the drop - the checkbox semantics are wrong...
                    foreach (var mod in ignores)
                    {
                        //modify path to be relative
                        var include = mod.FullName.Substring(dp.WorkingFolder.Length);
                        // proj.ProjectType here comes from the row read back by GetProjectByName,
                        // so C4R projects take the forward-slash branch.
                        if (proj.ProjectType == DalrafenProject.ProjectTypeEnum.BIM360)
                        {
                            include = include.Replace('/', '\\');
                        }
                        else
                        {
                            include = mod.FullName.Substring(dp.WorkingFolder.Length).Replace('\\', '/');
                        }

                        var ff = new FileFilter()
                        {
                            ExternalId = Guid.NewGuid().ToString(),
                            Include = true,
                            FilterType = "Equals",
                            ProjectId = dp.Id,
                            Text = include
                        };
                        rdc.FileFilters.InsertOnSubmit(ff);
                    }
                    rdc.SubmitChanges();
                }
            }
        }

        private void updateRSProject(DalrafenProject proj, Folder folder)
        {
            log("   About to add files to project...");
            // Each included file becomes an ExternalRevitModel holding its full path, and all of
            // them are saved in one submit.
            using (var rdc = new SelvaTiaDataContext(getConnectionString()))
            {
                //get the project from the database and update the file filters
                Project dp = rdc.Projects.FirstOrDefault(p => p.Name.ToUpper() == proj.Name.ToUpper());
                if (dp == null)
                    throw new SystemException("Could not find project named " + proj.Name);
                IList<Objects.File> files = folder.GetAllFiles().Where(f => f.Include == true).ToList();
                foreach (var f in files)
                {
                    var pm = createExternal(dp, f.FullName);
                    rdc.ExternalRevitModels.InsertOnSubmit(pm);
                }
                log("  submitting " + files.Count + " files...");
                rdc.SubmitChanges();
            }
        }

        ExternalRevitModel createExternal(Project o, string fullName)
        {
            // getInternalId is retried on each call while the id is still negative. AddedBy gets
            // the internal id and LastModifiedBy the logged-in UserId.
            if (_dalrafenInternalId < 0)
                getInternalId();
            return new ExternalRevitModel()
            {
                ExternalId = Guid.NewGuid().ToString(),
                Path = fullName,
                Added = DateTime.Now,
                AddedBy = _dalrafenInternalId,
                LastModified = DateTime.Now,
                LastModifiedBy = UserId,
                ProjectId = o.Id
            };

        }

        string inferWorkingFolder(Project proj, IList<RevitServerModel> models, IList<ExternalRevitModel> extModels)
        {
            if (models.Count > 0)       //we're assuming a rootpath, but for rs->rem model paths start at the same place as workingfolders
            {
                return "RSN://" + Environment.MachineName + "/Projects/" + proj.Name;
            }
            if (extModels.Count == 0)
            {
                //no models - we're still going with our baseline
                return "RSN://" + Environment.MachineName + "/Projects/" + proj.Name;
            }

            var first = extModels.OrderBy(m => m.Path.Length).FirstOrDefault().Path;
            var idx = 999;
            while (idx > 0)
            {
                idx = first.LastIndexOfAny(new char[] { '\\', '/' });
                first = first.Substring(0, idx);
                if (first.ToUpper() == "RSN://" || first.ToUpper() == "RSN:/")
                {
                    idx = -1;
                    break;
                }
                var matchedAll = true;
                // The prefix test ignores case.
                foreach (var m in extModels)
                {
                    if (!m.Path.ToUpper().StartsWith(first.ToUpper()))
                    {
                        matchedAll = false;
                        break;
                    }
                }
                if (matchedAll)
                {
                    break;
                }
            }
            if (idx < 0)
                throw new ApplicationException("External Model Paths did not come from a common source?");
            return first;
        }

        private bool createProject(string host, DalrafenProject.ProjectTypeEnum type, Folder folder, DalrafenProject template, bool secure, string externalRevitVersion = null, string externalProjectId = null)
        {
            // Token is set only by a successful Login, so this guard stops the admin call before
            // its client exists.
            if (String.IsNullOrEmpty(Token))
            {
                throw new ApplicationException("Please login first!");
            }

            //types are: Skyscraper, BIM360Docs, file-basd
            var projType = "";
            // Maps the enum to the RevitServerVersion string sent to the admin service. Types not
            // listed throw.
            switch (type)
            {
                case DalrafenProject.ProjectTypeEnum.C4R:
                    projType = "Skyscraper";
                    break;
                case DalrafenProject.ProjectTypeEnum.BIM360:
                    projType = "BIM360Docs";
                    break;
                case DalrafenProject.ProjectTypeEnum.File:
                    projType = "file";
                    break;
                case DalrafenProject.ProjectTypeEnum.ProjectWise:
                    projType = "projectwise";
                    break;
                case DalrafenProject.ProjectTypeEnum.RS2015:
                case DalrafenProject.ProjectTypeEnum.RS2016:
                case DalrafenProject.ProjectTypeEnum.RS2017:
                case DalrafenProject.ProjectTypeEnum.RS2018:
                case DalrafenProject.ProjectTypeEnum.RS2019:
                case DalrafenProject.ProjectTypeEnum.RS2020:
                case DalrafenProject.ProjectTypeEnum.RS2021:
                case DalrafenProject.ProjectTypeEnum.RS2022:
                case DalrafenProject.ProjectTypeEnum.RS2023:
                case DalrafenProject.ProjectTypeEnum.RS2024:
                case DalrafenProject.ProjectTypeEnum.RS2025:
                    // RS folders under this host's Projects path are created as that RS version.
                    // Any other RS folder becomes a remote project, with the version recorded
                    // separately.
                    if (isInDalrafenConnectPath(folder.FullName, host))
                    {
                        projType = type.ToString().Substring(2);        //removes the RS part so we end up with just "2016"
                    }
                    else
                    {
                        // Example: RS2019 gives "2019", which is sent as SkyscraperRevitVersion.
                        externalRevitVersion = type.ToString().Substring(2);
                        projType = "remote";
                        //assure the target starts with RSN://
                        if (!folder.FullName.ToUpper().StartsWith("RSN:"))
                        {
                            folder.FullName = "RSN://" + folder.HostName + "/" + folder.FullName.Trim(new char[] { '/', ' ' });
                        }
                    }
                    break;
                case DalrafenProject.ProjectTypeEnum.RemoteRevitServer:
                    projType = "remote";
                    break;
                default:
                    throw new ApplicationException("Unexpected Project Type: " + type.ToString());
            }

            // File filters and folder structure are not copied from the template, while most other
            // settings are. For File, C4R and BIM360 types, AddProject adds filters afterwards
            // through updateFileProject.
            var ap = new AddProject() //this is the wsdl class we need
            {
                Name = folder.GetProjectName(),
                Number = string.Empty,
                RevitServerVersion = projType,
                WorkingFolder = folder.FullName,
                CopyAssignedUsers = true,
                CopyDatabaseScripts = true,
                CopyDatasheets = true,
                CopyFileFilters = false,
                CopyFolderStructure = false,
                CopyReports = true,
                CopyTaskProcessors = true,
                CopyTasks = true,
                CopyWebEditingAttributes = true,
                CopyGlueSettings = true,
                CopyProjectMessage = true,
                CopyViewerSettings = true,
                SkyscraperRevitVersion = externalRevitVersion,
                SkyscraperProject = externalProjectId,
                IsSecure = secure
            };

            if (template != null)
            {
                // The template is identified to the service by its name, not its id.
                ap.SourceProject = template.Name;
            }

            // The header carries the login identity and token for the admin call.
            var header = new DalrafenServiceHeader() { UserName = UserId, Token = Token, MachineName = Environment.MachineName };

            return _adminSvc.AddProject(header, ap);
        }

        private bool isInDalrafenConnectPath(string path, string host)
        {
            Regex x = new Regex("RSN://([^/]+)/Projects/(.+)", RegexOptions.IgnoreCase);
            var m = x.Match(path);
            if (!m.Success)
                return false;  //if we don't have an RSN:// at all, we don't match (this should not be!)
            var srvName = m.Groups[1].Value;
            // The test is idx > 0, so a name that starts with a dot is kept whole.
            var idx = srvName.IndexOf('.');
            if (idx > 0)
            {
                //chopp off possible domain
                srvName = srvName.Substring(0, idx);
            }
            var localHost = host;
            idx = host.IndexOf('.');
            if (idx > 0)
            {
                localHost = localHost.Substring(0, idx);
            }
            return srvName.ToUpper().Trim() == localHost.ToUpper().Trim();
        }

        /// <summary>
        /// Tests the given directory to assure it has all models from the extModels within it.  But in the style used for passing to a converted RS project, e.g. /A/B/C.rvt
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="models"></param>
        /// <returns></returns>
        private bool rsWorkingFolderHasAllModels(DalrafenProject.ProjectTypeEnum pType, string folder, List<ExternalRevitModel> extModels)
        {
            log("Testing if " + folder + " has all of the external models");
            // Lists every file under the folder through RevitServerProjects, then checks both
            // directions. Every mismatch is logged before the result is returned, rather than
            // stopping at the first.
            var rsp = new RevitServerProjects(this, pType);
            var f = rsp.GetFolders(folder);
            rsp.PopulateFiles(f, true);
            var files = f.GetAllFiles();
            var result = true;
            foreach (var file in files)
            {
                // Files found under the folder are checked against extModels, compared
                // case-insensitively.
                if (!extModels.Any(e => e.Path.ToUpper() == file.FullName.ToUpper()))
                {
                    log("  -> ExtModels does not have file: " + file.FullName);
                    result = false;
                }
            }
            foreach (var e in extModels)
            {
                if (!files.Any(fl => fl.FullName.ToUpper() == e.Path.ToUpper()))
                {
                    log("  -> Folder does not have external model: " + e.Path);
                    result = false;
                }
            }
            return result;
        }

        string getConnectionString()
        {
            // The setting is a template containing "[Server]". DbServer falls back to the Dalrafen
            // server on first use, which is how the separate Dalrafen in the copy methods reaches
            // that server's database.
            var connString = Properties.Settings.Default.SelvaTiaConnectionString;
            if (string.IsNullOrEmpty(DbServer))
            {
                DbServer = _server;
            }
            return connString.Replace("[Server]", DbServer);
        }

        OAuthToken buildToken(OauthToken token)
        {
            // The name falls back to AuthenticatedBy when the alias is empty.
            return new OAuthToken()
            {
                Id = token.Id,
                Name = string.IsNullOrEmpty(token.Alias) ? token.AuthenticatedBy : token.Alias,
                AccessToken = token.AuthToken,
                RefreshToken = token.RefreshToken,
                Expires = token.Expires
            };
        }

        DalrafenTag buildTag(Tag tag)
        {
            return new DalrafenTag()
            {
                Id = tag.Id,
                Name = tag.Value
            };
        }

        DalrafenProjectTag buildProjectTag(ProjectTag pt)
        {
            return new DalrafenProjectTag()
            {
                Id = pt.Id,
                ProjectId = pt.ProjectId,
                TagId = pt.TagId
            };
        }

        DalrafenProject buildProject(Project p, IList<Office> offices)
        {
            // Id carries ExternalId and DbId the row key; the methods above look rows up by one or
            // the other. Status is always Existing.
            DalrafenProject proj = new DalrafenProject();
            proj.Name = p.Name;
            proj.Status = DalrafenProject.StatusEnum.Existing;
            proj.WorkingFolder = p.WorkingFolder;
            proj.Id = p.ExternalId;
            proj.DbId = p.Id;

            proj.ExternalRevitVersion = p.ExternalProjectRevitVersion;
            proj.ExternalProjectId = p.ExternalProjectId;
            proj.ExternalProjectFolder = p.ExternalWorkingFolder;
            proj.Secure = p.IsSecure;
            if (p.OfficeId.HasValue)
            {
                // An office id with no matching office leaves Office null.
                proj.Office = offices.FirstOrDefault(o => o.Id == p.OfficeId)?.Name;
            }

            // The stored version string is matched case-insensitively, and any unmatched value
            // becomes Other. "projectwise", which createProject sends for ProjectWise, has no case
            // here and so maps to Other.
            switch (p.RevitServerVersion.ToUpper())
            {
                case "FILE":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.File;
                    break;
                case "SKYSCRAPER":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.C4R;
                    break;
                case "2015":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2015;
                    break;
                case "2016":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2016;
                    break;
                case "2017":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2017;
                    break;
                case "2018":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2018;
                    break;
                case "2019":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2019;
                    break;
                case "2020":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2020;
                    break;
                case "2021":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2021;
                    break;
                case "2022":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2022;
                    break;
                case "2023":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2023;
                    break;
                case "2024":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2024;
                    break;
                case "2025":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RS2025;
                    break;

                case "BIM360DOCS":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.BIM360;
                    break;
                case "REMOTE":
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.RemoteRevitServer;
                    break;
                default:
                    proj.ProjectType = DalrafenProject.ProjectTypeEnum.Other;
                    break;
            }
            return proj;
        }

        void log(string msg)
        {
            if (_logFile == null)
            {
                // The ticks in the name give each instance its own file in the temp folder.
                _logFile = Path.Combine(Path.GetTempPath(), "DalrafenProjectUtil" + DateTime.Now.Ticks + ".log");
            }
            // AppendAllText creates the file on the first write and opens and closes it for every
            // message.
            System.IO.File.AppendAllText(_logFile, msg + System.Environment.NewLine);
        }
    }
}
