using System.Collections.Generic;
using System.Data;
using System.Linq;
using AdministratorConsole.Core.Services.Models.SpaceProgramming;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    public class DatasheetService
    {
        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public DatasheetService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        /// <summary>
        /// The rows of a datasheet category in the project database ("room", "area" and "space"
        /// read Rooms, Areas and Spaces; any other template its own table), filtered.
        /// </summary>
        public DataTable GetCategoryDataTable(string template, Project project, List<RoomFilter> roomFilters)
        {
            string table;
            // Template matching ignores case. A null template becomes empty here, so it goes to
            // the default branch.
            switch ((template ?? string.Empty).ToLower())
            {
                case "room":
                    table = "Rooms";
                    break;
                case "area":
                    table = "Areas";
                    break;
                case "space":
                    table = "Spaces";
                    break;
                default:
                    // Only the text before the first '.' names the table, so "Doors.html" reads
                    // the Doors table.
                    table = template.Split('.').First();
                    break;
            }
            // Any ']' is doubled so the name stays a single bracketed SQL Server identifier.
            // "[DatabaseName]" in the connection string is replaced by the project's own database.
            var data = ProgramDatabaseViewData.GetProjectData("[" + table.Replace("]", "]]") + "]", roomFilters, _projectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase));
            // TableName is set to the bare name, not the bracketed one.
            data.TableName = table;
            return data;
        }
    }
}
