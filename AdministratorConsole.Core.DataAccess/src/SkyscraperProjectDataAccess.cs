using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// DataAccess component for SkyscraperProject.
    /// </summary>
    public class SkyscraperProjectDataAccess : ISkyscraperProjectDataAccess, IDisposable
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _context;

        /// <summary>
        /// Instantiate DataAccess with the specified connectionstring.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public SkyscraperProjectDataAccess(string connectionString)
        {
            this._context = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Instantiate DataAccess with the specified data context.
        /// </summary>
        /// <param name="context">The Data Context.</param>
        public SkyscraperProjectDataAccess(IRevitDataContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Tests the access.
        /// </summary>
        public void TestAccess()
        {
            // Forces a query so connection or permission errors surface as exceptions; nothing is
            // caught or returned.
            this._context.SkyscraperProjects.ToList();
        }

        /// <summary>
        /// Gets a listing of all available SkyscraperProjects on this hub.
        /// </summary>
        /// <returns>A list of SkyscraperProjects.</returns>
        public IList<SkyscraperProject> GetAll()
        {
            try
            {
                return this._context.SkyscraperProjects.ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAll(): Unable to retrieve skyscraper projects", e);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Return a listing of SkyscraperProjects that are unassigned.
        /// </summary>
        /// <param name="hubType">The hub type these projects should be found on.</param>
        /// <returns>A list of SkyscraperProjects or an empty list.</returns>
        public IList<SkyscraperProject> GetAllAvailable(string hubType)
        {
            List<string> skyscraperProjectIdIds;
            try
            {
                // Hub projects whose id a project already holds as its external id are left out.
                skyscraperProjectIdIds = this._context.Projects.Where(p => p.ExternalProjectId != null).Select(p => p.ExternalProjectId).ToList();
                // Hub type is compared ignoring case and surrounding spaces.
                return this._context.SkyscraperProjects.Where(sp => sp.HubType.Trim().ToLower() == hubType.Trim().ToLower() && !skyscraperProjectIdIds.Contains(sp.SkyscraperId)).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAll(): Unable to retrieve skyscraper projects", e);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Gets a list of all SkyscraperProjects that uses specified name..
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>A list of Skyscraper Projects that match the specified name or an empty list if they were none found matching the specified name.</returns>
        public IList<SkyscraperProject> GetByName(string name)
        {
            try
            {
                return this._context.SkyscraperProjects.Where(p => p.Name.Trim().ToLower() == name.Trim().ToLower()).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetByName(" + name + "): Unable to retrieve skyscraper projects", e);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Gets a list of all Skyscraper projects uses the specified id.
        /// </summary>
        /// <param name="skyscraperId">The skyscraper id.</param>
        /// <returns>A list of SkyscraperProjects that use the specified id or an empty list of none where found.</returns>
        public IList<SkyscraperProject> GetAllById(string skyscraperId)
        {
            try
            {
                return this._context.SkyscraperProjects.Where(sp => sp.SkyscraperId == skyscraperId).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllById(" + skyscraperId + "): Unable to retrieve skyscraper projects", e);
                return new List<SkyscraperProject>();
            }
        }

        /// <summary>
        /// Gets a SkyscraperProject by the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The SkyscraperProject if found, otherwise null.</returns>
        public SkyscraperProject GetById(int id)
        {
            try
            {
                return this._context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
            }
            catch (Exception e)
            {
                _Log.Error("GetById(" + id.ToString() + "): Unable to retrieve skyscraper project", e);
                return null;
            }
        }

        /// <summary>
        /// Gets the project using the specified skyscraperId.
        /// </summary>
        /// <param name="skyscraperId">The skyscraper Id.</param> 
        /// <returns>A SkyscraperProject if found, otherwise null.</returns>
        public SkyscraperProject GetBySkyscraperId(string skyscraperId)
        {
            SkyscraperProject skyscraperProject = null;

            try
            {
                // FirstOrDefault tolerates duplicate SkyscraperIds and returns an arbitrary one;
                // errors are logged and give null, the same as not found.
                skyscraperProject = this._context.SkyscraperProjects.FirstOrDefault(sp => sp.SkyscraperId == skyscraperId);
            }
            catch (Exception e)
            {
                _Log.Error("GetBySkyscraperId(skyscraperId) - There was an error: " + e.Message + " looking for a SkyscraperProject with SkyscraperId: " + skyscraperId + ".", e);
            }

            return skyscraperProject;
        }

        /// <summary>
        /// Determines whether [is assigned to dalrafen project] [the specified skyscraper id].
        /// </summary>
        /// <param name="skyscraperId">The skyscraper id.</param>
        /// <returns>A bool indicating whether this SkyscraperProject is matched to a Dalrafen Project or not.</returns>
        public bool IsAssignedToDalrafenProject(string skyscraperId)
        {
            try
            {
                // A Project with a null ExternalProjectId can make this comparison fail; any
                // failure is logged and reported as not assigned.
                return this._context.Projects.Any(project => project.ExternalProjectId.Trim().ToLower() == skyscraperId.Trim().ToLower());
            }
            catch (Exception e)
            {
                _Log.Error("GetProjectByExternalProjectId(" + skyscraperId + "): An exception occured retrieving a Dalrafen Project.", e);
                return false;
            }
        }
        /// <summary>
        /// Inserts a new SkyscraperProject.
        /// </summary>
        /// <param name="skyscraperProject">The skyscraper project to insert.</param>
        /// <returns>A SkyscraperProject with it's actual id populated.</returns>
        public SkyscraperProject Insert(SkyscraperProject skyscraperProject)
        {
            try
            {
                this._context.SkyscraperProjects.InsertOnSubmit(skyscraperProject);
                // Save rethrows, so a failed submit returns null here, while the unsaved insert
                // stays queued on the context.
                this.Save();
                return skyscraperProject;
            }
            catch (Exception e)
            {
                _Log.Error("Insert(): Error inserting SkyscraperProject", e);
                return null;
            }
        }

        /// <summary>
        /// Updates the SkyscraperProject using the skyscraperId.
        /// </summary>
        /// <param name="id">The skyscraper Id.</param>
        /// <param name="hostname">The hostname.</param>
        /// <param name="name">The new name.</param>
        /// <returns></returns>
        public SkyscraperProject Update(string id, string hostname, string name)
        {
            SkyscraperProject skyscraperProject = null;

            try
            {
                // Matches by SkyscraperId; if more than one record shares it, SingleOrDefault
                // throws and null is returned.
                skyscraperProject = this._context.SkyscraperProjects.SingleOrDefault(sp => sp.SkyscraperId == id);
            }
            catch (Exception e)
            {
                _Log.Error("Update(" + id + ", " + name + "): Unable to retrieve skyscraper project", e);
                return null;
            }

            if (skyscraperProject != null)
            {
                skyscraperProject.HostName = hostname;
                skyscraperProject.Name = name;
                // LastQueried uses local server time.
                skyscraperProject.LastQueried = DateTime.Now;
                try
                {
                    this.Save();
                    return skyscraperProject;
                }
                catch (Exception e)
                {
                    _Log.Error("Update(" + id + ", " + name + "): Unable to update skyscraper project", e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Updates the SkyscraperProject using the id.
        /// </summary>
        /// <param name="id">The SkyscraperProject Id.</param>
        /// <param name="skyscraperId">The skyscraper Id.</param>
        /// <param name="hostname">The new hostname.</param>
        /// <param name="name">The new name.</param>
        /// <returns></returns>
        public SkyscraperProject Update(int id, string skyscraperId, string hostname, string name)
        {
            SkyscraperProject skyscraperProject = null;

            try
            {
                skyscraperProject = this._context.SkyscraperProjects.SingleOrDefault(sp => sp.Id == id);
            }
            catch (Exception e)
            {
                _Log.Error("Update(" + id.ToString() + ", " + name + "): Unable to retrieve skyscraper project", e);
                return null;
            }

            if (skyscraperProject != null)
            {
                // When the external id changes, every Project linked to the old id is repointed so
                // the link survives. Both changes go out in the same submit below.
                if (skyscraperProject.SkyscraperId != skyscraperId)
                {
                    // The comparison is exact, unlike IsAssignedToDalrafenProject, which ignores
                    // case and spaces.
                    List<Project> projectsToUpdate = this._context.Projects.Where(p => p.ExternalProjectId == skyscraperProject.SkyscraperId).ToList();
                    foreach (Project projectToUpdate in projectsToUpdate)
                    {
                        _Log.Warn("Updating Skyscraper Project Id for Project: " + skyscraperProject.Name + " from " + skyscraperProject.SkyscraperId + " to " + skyscraperId);
                        projectToUpdate.ExternalProjectId = skyscraperId;
                    }
                }

                skyscraperProject.SkyscraperId = skyscraperId;
                skyscraperProject.HostName = hostname;
                skyscraperProject.Name = name;
                skyscraperProject.LastQueried = DateTime.Now;
                try
                {
                    this.Save();
                    return skyscraperProject;
                }
                catch (Exception e)
                {
                    _Log.Error("Update(" + id.ToString() + ", " + name + "): Unable to update skyscraper project", e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Applies changes to the SkyscraperProject.
        /// </summary>
        public void Save()
        {
            try
            {
                this._context.SubmitChanges();
            }
            catch (Exception e)
            {
                // Rethrowing with throw e resets the stack trace to this line; callers catch and
                // log it.
                throw e;
            }
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the context even when it was supplied by the caller, so a shared context is
            // unusable afterwards.
            this._context.Dispose();
        }
    }
}
