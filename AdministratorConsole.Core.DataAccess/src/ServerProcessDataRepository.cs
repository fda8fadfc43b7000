using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Reads and inserts ServerProcess rows. Reads return null on failure rather than an empty
    /// list, so callers must check for null.
    /// </summary>
    public class ServerProcessDataRepository : IServerProcessDataRepository
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IRevitDataContext _context;

        /// <summary>
        /// Instantiates a ServerProcessDataRepository.
        /// </summary>
        /// <param name="connectionString">Database connection string.</param>
        public ServerProcessDataRepository(string connectionString)
        {
            this._context = new RevitDataContext(connectionString);
        }

        /// <summary>
        /// Instantiates a ServerProcessDataRepository.
        /// </summary>
        /// <param name="context">The Database Context</param>
        public ServerProcessDataRepository(IRevitDataContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Gets the ServerProcess by the specified id.
        /// </summary>
        /// <param name="serverProcessId">The Server Process Id.</param>
        /// <returns>A ServerProcess or null if there is an error.</returns>
        public ServerProcess Get(int serverProcessId)
        {
            try
            {
                // Id is treated as unique; a duplicate would throw and this returns null.
                return this._context.ServerProcesses.SingleOrDefault(sp => sp.Id == serverProcessId);
            }
            catch (Exception e)
            {
                _Log.Error("Get(" + serverProcessId.ToString() + "): Error getting server process", e);
                return null;
            }
        }

        /// <summary>
        /// Retrieves a list of ServerProcesses by the specified project id.
        /// </summary>
        /// <param name="projectId">Dalrafen Project Id</param>
        /// <returns>A list of ServerProcesses or null if there is an error.</returns>
        public IList<ServerProcess> GetAllByProjectId(int projectId)
        {
            try
            {
                return this._context.ServerProcesses.Where(sp => sp.ProjectId == projectId).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllByProjectId(" + projectId.ToString() + "): Error getting server process", e);
                return null;
            }
        }

        /// <summary>
        /// Gets all ServerProcesses of the specified action type.
        /// </summary>
        /// <param name="serverProcessActionType">The ServerProcessActionType.</param>
        /// <returns>A list of ServerProcesses of the specified type or null if there is an error.</returns>
        public IList<ServerProcess> GetAllByActionType(ServerProcessActionType serverProcessActionType)
        {
            try
            {
                // ActionType is stored as text, so the comparison uses the enum member name;
                // renaming an enum member stops older rows from matching.
                return this._context.ServerProcesses.Where(sp => sp.ActionType == serverProcessActionType.ToString()).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllByActionType(" + serverProcessActionType.ToString() + "): Error getting server process", e);
                return null;
            }
        }

        /// <summary>
        /// Retreives a list of ServerProcess of the specific action type for a Dalrafen Project
        /// </summary>
        /// <param name="projectId">Dalrafen Project Id.</param>
        /// <param name="serverProcessActionType">The ServerProcessActionType.</param>
        /// <returns>A list of server processes or null if there is an error.</returns>
        public IList<ServerProcess> GetAllByActionType(int projectId, ServerProcessActionType serverProcessActionType)
        {
            try
            {
                return this._context.ServerProcesses.Where(sp => sp.ProjectId == projectId && sp.ActionType == serverProcessActionType.ToString()).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllByActionType(" + projectId.ToString() + ", " + serverProcessActionType.ToString() + "): Error getting server process", e);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of all ServerProcess records of the specified type by the project id.
        /// </summary>
        /// <param name="projectId">Dalrafen Project ID</param>
        /// <param name="serverProcessActionType">The ServerProcessActionType.</param>
        /// <returns></returns>
        public IList<ServerProcess> GetAllCurrentByProjectId(int projectId, ServerProcessActionType serverProcessActionType)
        {
            try
            {
                // "Current" means Status is Created or Started, compared by enum name as text; any
                // other status is treated as finished.
                return this._context.ServerProcesses.Where
                       (sp => 
                           sp.ProjectId == projectId &&
                           sp.ActionType == serverProcessActionType.ToString() &&
                              (
                                sp.Status == ServerProcessStatus.Created.ToString() ||
                                sp.Status == ServerProcessStatus.Started.ToString()
                              )
                       ).ToList();
            }
            catch (Exception e)
            {
                _Log.Error("GetAllCurrentByProjectId(" + projectId.ToString() + "): Error getting server process", e);
                return null;
            }
        }

        /// <summary>
        /// Inserts the ServerProcess.
        /// </summary>
        /// <param name="serverProcess">The server process.</param>
        /// <returns>The new ServerProcess or null if there is a problem.</returns>
        public ServerProcess Insert(ServerProcess serverProcess)
        {
            try
            {
                this._context.ServerProcesses.InsertOnSubmit(serverProcess);
                // Save does not catch, so a submit failure lands in the catch below and null is
                // returned. The pending insert is then withdrawn from the context so later submits
                // are not affected.
                this.Save();
                return serverProcess;
            }
            catch (Exception e)
            {
                _Log.Error("Insert: Error inserting server process", e);
                try
                {
                    this._context.ServerProcesses.DeleteOnSubmit(serverProcess);
                }
                catch (Exception removeError)
                {
                    _Log.Error("Insert: Error withdrawing pending server process", removeError);
                }
                return null;
            }
        }

        /// <summary>
        /// Applies changes to the DataSource.
        /// </summary>
        public void Save()
        {
            // Failures propagate, unlike Save in the other data access classes here.
            this._context.SubmitChanges();
        }
    }
}
