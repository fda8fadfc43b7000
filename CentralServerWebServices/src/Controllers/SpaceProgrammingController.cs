/*
 * Takes the snapshot with two INSERT ... SELECT statements run against the project's own database,
 * after checking that the project exists and that its space programming tables do. Both statements
 * share one DateRecorded value, and the response is the total number of rows written.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using CentralServerWebServices.Filters;
using log4net;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// Records a dated snapshot of a project's space program (asked nightly by the task servers'
    /// scheduler for each active project): its requirements and actual spaces, with the names of
    /// their room types, departments, levels and functional areas, are copied into the history
    /// tables of the project's database.
    /// </summary>
    [AuthenticationFilter(AcceptServiceToken = true)]
    public class SpaceProgrammingController : ApiController
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A three-part name prefix: the lookup tables are read from that database's dbo schema,
        /// while the unprefixed tables resolve in the project database the connection points to.
        /// </summary>
        private const string Main = "[SelvaTia].[dbo].";

        /// <summary>
        /// Writes one history row per requirement. TotalArea is Area times NoRooms, so 3 rooms of
        /// 20 give 60. LEFT JOINs keep a requirement whose room type, department, level or
        /// functional area is missing, with that name null.
        /// </summary>
        private const string RequirementSnapshot = @"INSERT INTO SpaceProgramRequirementHistory (DateRecorded, RequirementId, RoomType, Department, Level, FunctionalArea, NumRooms, RoomArea, TotalArea)
            SELECT @DateRecorded, r.Id, rt.Name, d.Name, l.Name, fa.Name, r.NoRooms, r.Area, r.Area * r.NoRooms
            FROM SpaceProgramRequirement r
            LEFT JOIN " + Main + "[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id LEFT JOIN " + Main + "[SpaceProgramDepartment] d ON r.DepartmentId = d.Id " +
            "LEFT JOIN " + Main + "[SpaceProgramLevel] l ON r.LevelId = l.Id LEFT JOIN " + Main + "[SpaceProgramFunctionalArea] fa ON r.FunctionalAreaId = fa.Id";

        /// <summary>
        /// The LEFT JOIN to the requirement keeps spaces that have none. Their room type,
        /// department and functional area are then null, since those come through the requirement.
        /// The level comes from the space's own LevelId, so it can still be filled.
        /// </summary>
        private const string ActualSpaceSnapshot = @"INSERT INTO SpaceProgramActualSpaceHistory (DateRecorded, CADIdentifier, ReqId, RoomType, Department, Level, FunctionalArea, ActualArea)
            SELECT @DateRecorded, a.CADIdentifier, a.RequirementId, rt.Name, d.Name, l.Name, fa.Name, a.ActualArea
            FROM SpaceProgramActualSpace a LEFT JOIN SpaceProgramRequirement r ON a.RequirementId = r.Id
            LEFT JOIN " + Main + "[SpaceProgramRoomType] rt ON r.RoomTypeId = rt.Id LEFT JOIN " + Main + "[SpaceProgramDepartment] d ON r.DepartmentId = d.Id " +
            "LEFT JOIN " + Main + "[SpaceProgramLevel] l ON a.LevelId = l.Id LEFT JOIN " + Main + "[SpaceProgramFunctionalArea] fa ON r.FunctionalAreaId = fa.Id";

        [HttpPost]
        [Route("REST/SpaceProgramming/{id}/snapshot")]
        public HttpResponseMessage Snapshot(string id)
        {
            try
            {
                var project = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString).GetProject(id);
                if (project == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Project " + id + " not found");
                }
                // The project connection string holds a [DatabaseName] placeholder, replaced here
                // by the project's database.
                var projectDb = DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase);
                // Without the requirement table, the call answers 404 instead of failing inside
                // the SQL.
                if (!DatabaseHelper.CheckTableExists(projectDb, "SpaceProgramRequirement"))
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "The Space Programming Tables have not been initialized for project: " + project.Name);
                }

                // Both inserts get this one timestamp, so the two halves of a snapshot can be
                // matched by date.
                var parameters = new Dictionary<string, object> { { "DateRecorded", DateTime.Now } };
                // The two writes are separate calls; if the second fails, the requirement rows
                // already written remain and the caller gets a 500.
                int requirements = DatabaseHelper.ExecuteWriteQuery(projectDb, RequirementSnapshot, parameters);
                int spaces = DatabaseHelper.ExecuteWriteQuery(projectDb, ActualSpaceSnapshot, parameters);
                _Log.Info($"Space programming snapshot of {project.Name}: {requirements} requirement(s), {spaces} actual space(s)");
                // Returns the sum of both counts, for example 12 requirements and 30 spaces give
                // 42.
                return Request.CreateResponse(HttpStatusCode.OK, requirements + spaces);
            }
            catch (Exception ex)
            {
                // The exception is logged with the project id; the caller sees a fixed message.
                _Log.Error("Error taking the space programming snapshot of project " + id, ex);
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, "Error taking the snapshot - see logs.");
            }
        }
    }
}
