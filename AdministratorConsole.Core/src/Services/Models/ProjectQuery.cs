using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AdministratorConsole.Core.DataAccess;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// A cross-project query, read from its query file (XML, &lt;ProjectQuery&gt;&lt;Query&gt;SQL&lt;/Query&gt;&lt;/ProjectQuery&gt;),
    /// run on the index database; its rows name their project in a projectId column.
    /// </summary>
    public class ProjectQuery
    {
        public ProjectQuery(string indexConnectionString, string fileName)
        {
            IndexConnectionString = indexConnectionString;
            Filename = fileName;
            // Paths are kept in Windows form ("location\query").
            var document = XDocument.Load(fileName.Replace('\\', Path.DirectorySeparatorChar));
            Query = (string)document.Root.Element("Query");
        }

        public string IndexConnectionString { get; }

        public string Filename { get; }

        public string Query { get; }
    }

    /// <summary>The data of a project query for the projects a user may see.</summary>
    public class ProjectQueryDetails
    {
        private readonly ProjectQuery _projectQuery;

        public ProjectQueryDetails(ProjectQuery projectQuery)
        {
            _projectQuery = projectQuery;
        }

        /// <summary>The query's rows whose projectId is one of the given projects.</summary>
        public DataTable GetReportData(List<int> projectIds)
        {
            var data = DatabaseHelper.ExecuteGetQuery(_projectQuery.IndexConnectionString, _projectQuery.Query, true);
            var result = data.Clone();
            foreach (var row in data.Rows.Cast<DataRow>().Where(r => r["projectId"] != System.DBNull.Value && projectIds.Contains(System.Convert.ToInt32(r["projectId"]))))
            {
                result.ImportRow(row);
            }
            return result;
        }
    }
}
