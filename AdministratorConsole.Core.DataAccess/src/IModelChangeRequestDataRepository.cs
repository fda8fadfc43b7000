/*
 * Declares access to ModelChangeRequest rows. Reads cover a project, a single model item, a model
 * identifier or a table, active-only or all, with matching counts. Writes cover insert, status
 * updates and deletion by project, with a group id source, request logs and a bool-returning Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IModelChangeRequestDataRepository
    {
        /// <summary>
        /// Returns the next group id as an Int32.
        /// </summary>
        Int32 GetNextGroupId();
        /// <summary>
        /// Takes the project's list of Model items, passed as lastExportDates. The item-level count
        /// below takes a single nullable date instead.
        /// </summary>
        int GetAllActiveProjectChangeRequestsCount(Int32 projectId, IList<Model> lastExportDates);
        int GetAllActiveModelItemChangeRequestsCount(Int32 projectId, string uniqueId, DateTime? lastExportDate);
        IList<ModelChangeRequest> GetAllProjectChangeRequests(Int32 projectId);
        /// <summary>
        /// Filters the project's requests by a list of table names and a nullable last export date.
        /// </summary>
        IList<ModelChangeRequest> GetModelChangeRequestForTables(Int32 projectId, List<String> tableNames, DateTime? lastExportDate);
        IList<ModelChangeRequest> GetAllActiveProjectChangeRequests(Int32 projectId, IList<Model> lastExportDates);
        IList<ModelChangeRequest> GetAllActiveModelItemChangeRequests(String uniqueId, DateTime? lastExportDate);
        IList<ModelChangeRequest> GetAllActiveModelChangeRequests(String projectIdentifier);
        /// <summary>
        /// Reads by table name. The next overload also narrows the result by uniqueId.
        /// </summary>
        IList<ModelChangeRequest> GetTableValues(string table);
        IList<ModelChangeRequest> GetTableValues(string table, string uniqueId);
        /// <summary>
        /// Returns Log rows rather than requests for the given request id.
        /// </summary>
        IList<Log> GetAllRequestLogs(Int32 requestId);
        /// <summary>
        /// A request can be looked up by an Int32 id or by a String id.
        /// </summary>
        ModelChangeRequest GetModelChangeRequest(Int32 modelChangeRequestId);
        ModelChangeRequest GetModelChangeRequest(String modelChangeRequestId);
        ModelChangeRequest Insert(ModelChangeRequest modelChangeRequest);
        /// <summary>
        /// Sets the status and records who changed it. The String-id overload below also takes a
        /// comment, and both return Boolean.
        /// </summary>
        Boolean UpdateStatus(Int32 requestId, Int32 changedById, String status);
        Boolean UpdateStatus(String requestId, Int32 changedById, String status, String comment);
        /// <summary>
        /// Takes a project id.
        /// </summary>
        Boolean Delete(Int32 projectId);
        Boolean Save();
    }
}
