/*
 * Builds the right data sheet for a category name so callers never construct the concrete classes
 * themselves. All three GetDataSheet overloads use the same category mapping, and each passes more
 * to the chosen constructor than the one before: connection strings only, then also the project
 * and file, then also a uniqueId. A category that matches no case gets a generic sheet, or an
 * instance variant when the file name contains ".INSTANCE". Any exception is logged and turned
 * into a null return, so every caller must check for null.
 */
using AdministratorConsole.Core.Services.Models;
using System;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    public static class DataSheetFactory
    {
        /// <summary>
        /// The logger is keyed to this class's type and is written to only from the catch blocks,
        /// which is the sole trace of a failed lookup.
        /// </summary>
        static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Retrieves an instance of a IDataSheet class for the given category. Categories (case-insensitive) include the following:
        /// <list type="bullet">
        /// <item><term>"room" / "rooms"</term></item>
        /// <item><term>"roomtype"</term></item>
        /// <item><term>"roomreq"</term></item>
        /// <item><term>"area" / "areas"</term></item>
        /// <item><term>"space" / "spaces"</term></item>
        /// <item><term>"roomconsolidated"</term></item>
        /// <item><term>anything else: a generic data sheet (an instance data sheet if the file name contains ".INSTANCE")</term></item>
        /// </list>
        /// </summary>
        /// <param name="category">The type of data sheet to retrieve an instance of</param>
        /// <param name="file">The name of the file containing the data.</param>
        /// <returns>An instance of the requested IDataSheet class</returns>
        public static IDataSheet GetDataSheet(string category, string file, string databaseConnectionString, string projectConnectionString)
        {
            // The try covers both the category normalisation and the constructor call, so a
            // failure in either yields null instead of an exception.
            try
            {
                // Lowercasing makes the match case-insensitive: "Rooms" becomes "rooms" and
                // selects RoomDataSheet. A null category throws here, is caught and gives null.
                switch (category.ToLower())
                {
                    // Singular and plural spellings share one branch.
                    case "room":
                    case "rooms":

                        return new RoomDataSheet(databaseConnectionString, projectConnectionString);

                    // This category has no plural alias, so "roomtypes" falls through to the
                    // default branch and yields a generic sheet.
                    case "roomtype":
                        return new RoomTypeDataSheet(databaseConnectionString, projectConnectionString);

                    case "roomreq":
                        return new RoomReqDataSheet(databaseConnectionString, projectConnectionString);

                    case "area":
                    case "areas":
                        return new AreaDataSheet(databaseConnectionString, projectConnectionString);

                    case "space":
                    case "spaces":
                        return new SpaceDataSheet(databaseConnectionString, projectConnectionString);

                    case "roomconsolidated":
                        return new RoomConsolidatedDataSheet(databaseConnectionString, projectConnectionString);

                    default:
                        // In this overload the file name is read only here and in the log message.
                        // The test is a substring match on the upper-cased name, so both
                        // "plan.instance.csv" and "PLAN.INSTANCE" give the instance sheet. A null
                        // file with an unmatched category throws and returns null.
                        if (file.ToUpper().Contains(".INSTANCE"))
                        {
                            return new GenericInstanceDataSheet(databaseConnectionString, projectConnectionString);
                        }
                        return new GenericDataSheet(databaseConnectionString, projectConnectionString);

                }
            }
            catch (Exception ex)
            {
                // The message records the inputs that picked the branch, so a failed construction
                // can be traced back to its category and file.
                _Log.Error("GetDataSheet(" + category + ", " + file + "): Error retrieving datasheet", ex);
                return null;
            }
        }

        /// <summary>
        /// Uses the same mapping as the overload above, but hands the project and file to each
        /// constructor, so the sheet is tied to that project's file.
        /// </summary>
        public static IDataSheet GetDataSheet(string category, string file, Project project, string databaseConnectionString, string projectConnectionString)
        {
            try
            {
                switch (category.ToLower())
                {
                    case "room":
                    case "rooms":

                        return new RoomDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    case "roomtype":
                        return new RoomTypeDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    case "roomreq":
                        return new RoomReqDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    case "area":
                    case "areas":
                        return new AreaDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    case "space":
                    case "spaces":
                        return new SpaceDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    case "roomconsolidated":
                        return new RoomConsolidatedDataSheet(project, file, databaseConnectionString, projectConnectionString);

                    default:
                        // The same ".INSTANCE" substring rule applies as in the first overload.
                        if (file.ToUpper().Contains(".INSTANCE"))
                        {
                            return new GenericInstanceDataSheet(project, file, databaseConnectionString, projectConnectionString);
                        }
                        return new GenericDataSheet(project, file, databaseConnectionString, projectConnectionString);
                }
            }
            catch (Exception ex)
            {
                // Adds the project's ExternalId to the logged inputs, so the failing project can
                // be identified.
                _Log.Error("GetDataSheet(" + category + ", " + file + ", " + project.ExternalId + "): Error retrieving datasheet", ex);
                return null;
            }
        }

        /// <summary>
        /// Extends the previous overload with uniqueId, which is passed unchanged to whichever
        /// constructor is chosen.
        /// </summary>
        public static IDataSheet GetDataSheet(string category, string file, Project project, string uniqueId, string databaseConnectionString, string projectConnectionString)
        {
            try
            {
                switch (category.ToLower())
                {
                    case "room":
                    case "rooms":

                        return new RoomDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    case "roomtype":
                        return new RoomTypeDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    case "roomreq":
                        return new RoomReqDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    case "area":
                    case "areas":
                        return new AreaDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    case "space":
                    case "spaces":
                        return new SpaceDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    case "roomconsolidated":
                        return new RoomConsolidatedDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);

                    default:
                        // The instance or generic choice here uses the same file-name rule as the
                        // other overloads.
                        if (file.ToUpper().Contains(".INSTANCE"))
                        {
                            return new GenericInstanceDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);
                        }
                        return new GenericDataSheet(project, file, uniqueId, databaseConnectionString, projectConnectionString);
                }
            }
            catch (Exception ex)
            {
                // This message records the uniqueId alongside the other inputs.
                _Log.Error("GetDataSheet(" + category + ", " + file + ", " + project.ExternalId + ", " + uniqueId + "): Error retrieving datasheet", ex);
                return null;
            }
        }
    }
}
