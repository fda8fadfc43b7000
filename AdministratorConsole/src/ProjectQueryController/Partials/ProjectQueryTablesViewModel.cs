/*
 * Builds one ProjectQueryTable for each given table name. Each entry pairs a display name, which
 * drops a leading "pq_" prefix, with the raw name and with the sync records whose TableName
 * matches the display name.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    public class ProjectQueryTablesViewModel
    {
        #region CONTRUCTORS

        public ProjectQueryTablesViewModel ( string[] tableNames, IList<ProjectSync> projectSyncs )
        {
            ProjectQueryTables = new List<ProjectQueryTable> ( );

            foreach ( string tableName in tableNames )
            {
                string editedTableName;

                // The prefix test ignores case, so "PQ_Walls" qualifies and Substring(3) yields
                // "Walls".
                if ( tableName.Trim ( ).ToLower ( ).StartsWith ( "pq_" ) )
                {
                    editedTableName = tableName.Substring ( 3 );
                }
                else
                {
                    editedTableName = tableName;
                }

                // Sync records are matched against the stripped name, ignoring case, so a sync
                // stored as "walls" attaches to the table "PQ_Walls".
                ProjectQueryTables.Add ( new ProjectQueryTable ( editedTableName, tableName, projectSyncs.Where ( ps => ps.TableName.Equals ( editedTableName, System.StringComparison.OrdinalIgnoreCase ) ).ToList ( ) ) );
            }
        }

        #endregion

        #region PROPERTIES

        public IList<ProjectQueryTable> ProjectQueryTables
        {
            get;
            set;
        }
        #endregion
    }
}
