/*
 * Serves remote project records and per-project file filters from the configuration database over
 * SOAP. Each method that does work first checks the license and then the service token, and raises
 * a SoapException with fault code InvalidLicense or InvalidToken before it touches any data.
 * ProjectDetails is the shape sent over the wire; it is filled from RemoteProject rows, or from
 * the project of a RevitServerModel found by guid or path. SyncProjects brings the stored list for
 * one central server into line with the list the caller sends, inserting, renaming and deleting as
 * needed. The create, update and delete methods only write a log entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using System.Web.Services.Protocols;

namespace CentralServerWebServices
{
    /// <summary>
    /// SOAP data class, serialized by the XML serializer, which needs the public parameterless
    /// constructor and the public get/set properties; the private fields only back those
    /// properties.
    /// </summary>
    [Serializable]
    public class ProjectDetails
    {
        public ProjectDetails()
        { }

        private string externalId;

        public string ExternalId
        {
            get { return externalId; }
            set { externalId = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        private DateTime dateCreated;

        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        private string revitServerVersion;

        /// <summary>
        /// Holds RemoteProject.ProjectType in GetAllRemoteProjects and SyncProjects, but
        /// Project.RevitServerVersion in LookupProjectFromModel.
        /// </summary>
        public string RevitServerVersion
        {
            get { return revitServerVersion; }
            set { revitServerVersion = value; }
        }

        private string centralServerName;

        /// <summary>
        /// SyncProjects ignores this value on each item and uses its own centralServerName argument
        /// instead; LookupProjectFromModel fills it with the local machine name.
        /// </summary>
        public string CentralServerName
        {
            get { return centralServerName; }
            set { centralServerName = value; }
        }
        
    }

    [WebService(Namespace = "http://www.centralserver.example/ProjectServices")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class ProjectServices : System.Web.Services.WebService
    {
        /// <summary>
        /// A single static logger named after the declaring type, shared by every request.
        /// </summary>
        private static log4net.ILog _Log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns all remote projects
        /// </summary>
        [WebMethod]
        public ProjectDetails[] GetAllRemoteProjects(string serviceToken)
        {
            var remoteProjectDataRepository = new RemoteProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            // The license is checked before the token, so an unlicensed server answers
            // InvalidLicense even when the token is also wrong.
            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            List<RemoteProject> projects = remoteProjectDataRepository.GetAllRemoteProjects();

            // With no stored projects the caller gets null, not an empty array.
            if (projects == null || projects.Count == 0)
            {
                return null;
            }

            //Turn the remoteProjects into projectDetails
            List<ProjectDetails> allProjects = new List<ProjectDetails>();
            foreach (RemoteProject project in projects)
            {
                // Copies each row field by field; the stored ProjectType becomes
                // RevitServerVersion.
                allProjects.Add(new ProjectDetails {ExternalId = project.ExternalId, Name = project.Name, DateCreated = project.DateCreated, RevitServerVersion = project.ProjectType, CentralServerName = project.CentralServerName});
            }
            return allProjects.ToArray();
        }

        /// <summary>
        /// Syncs remote projects
        /// </summary>
        [WebMethod]
        public void SyncProjects(string serviceToken, string centralServerName, ProjectDetails[] projects)
        {
            var remoteProjectDataRepository = new RemoteProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            //Get all the remote projects
            List<RemoteProject> remoteProjects = remoteProjectDataRepository.GetAllRemoteProjects(centralServerName);

            //Look for new and updated projects
            foreach (ProjectDetails project in projects)
            {
                //Look for new projects
                if (remoteProjects.Where(rp => rp.ExternalId == project.ExternalId).Count() == 0)
                {
                    //It's a new project
                    RemoteProject newProject = new RemoteProject();
                    // New rows take their fields from the incoming item, except CentralServerName,
                    // which comes from the method argument.
                    newProject.ExternalId = project.ExternalId;
                    newProject.Name = project.Name;
                    newProject.DateCreated = project.DateCreated;
                    newProject.ProjectType = project.RevitServerVersion;
                    newProject.CentralServerName = centralServerName;
                    remoteProjectDataRepository.Insert(newProject);
                    // Adding the new row to the local list sends a later item with the same
                    // ExternalId in the same call to the rename branch instead of inserting it a
                    // second time; the deletion pass below still keeps it because it is in the
                    // incoming array.
                    remoteProjects.Add(newProject);
                }
                else
                {
                    //Look for updated projects
                    remoteProjectDataRepository.GetRemoteProject(project.ExternalId).Name = project.Name;
                    // Only Name is copied onto an existing project; its date and type keep their
                    // stored values. Save runs once for each existing project.
                    remoteProjectDataRepository.Save();
                }
            }

            //Look for deleted projects
            foreach (RemoteProject project in remoteProjects)
            {
                // Every stored project for this central server whose ExternalId is absent from the
                // incoming array is deleted. Example: stored A and B, incoming B and C gives C
                // inserted, B renamed, A deleted. An empty incoming array deletes them all.
                if (projects.Where(p => p.ExternalId == project.ExternalId).Count() == 0)
                {
                    //It's a deleted project
                    remoteProjectDataRepository.Delete(project.ExternalId);
                }
            }
        }

        /// <summary>
        /// Checks for a given remote central server
        /// </summary>
        [WebMethod]
        public Boolean HasProject(string serviceToken, string externalId)
        {
            var remoteProjectDataRepository = new RemoteProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            // True exactly when the repository finds a record for the external id.
            return (remoteProjectDataRepository.GetRemoteProject(externalId) == null) ? false : true;
        }

        /// <summary>
        /// Create a new Remote project in the Database
        /// </summary>
        [WebMethod]
        public void CreateProject(string serviceToken, ProjectDetails projectDetails)
        {
            // Deprecated: nothing is checked and the database is left unchanged; the call is only
            // logged at error level, and the arguments are ignored.
            _Log.Error("*** DEPRECATED *** A call was made to the depricated create remote project SOAP method");
        }

        /// <summary>
        /// Update a project in the database
        /// </summary>
        [WebMethod]
        public void UpdateProject(string serviceToken, ProjectDetails projectDetails)
        {
            _Log.Error("*** DEPRECATED *** A call was made to the depricated update remote project SOAP method");
        }

        /// <summary>
        /// Deletes a project based on its external id
        /// </summary>
        [WebMethod]
        public void DeleteProject(string serviceToken, string externalId)
        {
            _Log.Error("*** DEPRECATED *** A call was made to the depricated delete remote project SOAP method");
        }

        /// <summary>
        /// Look up a Project based on a model id
        /// </summary>
        [WebMethod]
        public ProjectDetails LookupProjectFromModel(string serviceToken, string modelId)
        {
            // This repository takes both connection strings, while the other methods here use only
            // the main one.
            var modelDataRepository = new RevitServerModelDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            // the incoming modelId can either be a guid-based model id or the ModelPath. We'll start
            // by looking for a guid-based model id, and then fall back to searching by model path.
            RevitServerModel model = modelDataRepository.LookupRevitServerModelByGuid(modelId);
            if (model == null)
            {
                model = modelDataRepository.LookupRevitServerModelByPath(modelId);   
            }

            if (model != null)
            {
                // A model with no project attached is treated the same as a missing model and
                // gives a null result.
                if (model.Project != null)
                {
                    // CentralServerName is this machine's name, not the stored value.
                    // A missing creation date is returned as the default date.
                    return new ProjectDetails { CentralServerName = Environment.MachineName, DateCreated = model.Project.DateCreated.GetValueOrDefault(), ExternalId = model.Project.ExternalId, Name = model.Project.Name, RevitServerVersion = model.Project.RevitServerVersion };
                }
                else
                {
                    // Logged at info level only; control falls through to the null return.
                    _Log.Info("Looking up project from model: " + modelId + " found model but no project?");
                }
            }

            return null;
        }

        /// <summary>
        /// Returns all the file filters for the given project
        /// </summary>
        [WebMethod]
        public CentralServerWebServices.Models.SOAP.ProjectFilter[] GetAllProjectFileFilters(string serviceToken, string projectId)
        {
            var fileFilterRepository = new FileFilterDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new System.Xml.XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new System.Xml.XmlQualifiedName("InvalidToken"));
            }

            // An empty filter list gives an empty array, unlike GetAllRemoteProjects, which
            // returns null when it finds nothing.
            List<CentralServerWebServices.Models.SOAP.ProjectFilter> toReturn = new List<CentralServerWebServices.Models.SOAP.ProjectFilter>();
            var internalFilters = fileFilterRepository.GetAllFileFilters(projectId);
            foreach (FileFilter iFilter in internalFilters)
            {
                var nFilter = new CentralServerWebServices.Models.SOAP.ProjectFilter();
                nFilter.ExternalId = iFilter.ExternalId;
                // ProjectId is set from the request argument, not read from the stored filter.
                nFilter.ProjectId = projectId;
                nFilter.Include = iFilter.Include;
                nFilter.FilterType = iFilter.FilterType;
                nFilter.Text = iFilter.Text;
                toReturn.Add(nFilter);
            }
            return toReturn.ToArray();
        }
    }
}
