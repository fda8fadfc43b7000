using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>
    /// A report of a project, read from its query file (XML): the SQL it runs on the project
    /// database, an optional row filter (a DataTable filter expression) and the columns it shows.
    /// <code>
    /// &lt;ReportQuery&gt;
    ///   &lt;Query&gt;SELECT * FROM Doors&lt;/Query&gt;
    ///   &lt;Filter&gt;FireRating = '60'&lt;/Filter&gt;
    ///   &lt;Columns&gt;&lt;Column ColumnName="Mark" Caption="Door" Width="80" /&gt;&lt;/Columns&gt;
    /// &lt;/ReportQuery&gt;
    /// </code>
    /// </summary>
    public class ReportQuery
    {
        public ReportQuery(Project project, string fileName, string databaseConnectionString, string projectConnectionString, string reportingDbServer, string reportingDbUsername, string reportingDbPassword)
        {
            Project = project;
            FileName = fileName;
            // Paths are kept in Windows form ("location\project\report").
            var document = XDocument.Load(fileName.Replace('\\', Path.DirectorySeparatorChar));
            Name = (string)document.Root.Element("Name") ?? Path.GetFileNameWithoutExtension(fileName.Replace('\\', '/'));
            Query = (string)document.Root.Element("Query");
            Filter = (string)document.Root.Element("Filter");
            Columns = document.Root.Elements("Columns").Elements("Column").Select(c => new ReportQueryColumn
            {
                ColumnName = (string)c.Attribute("ColumnName"),
                Caption = (string)c.Attribute("Caption") ?? (string)c.Attribute("ColumnName"),
                Width = (int?)c.Attribute("Width") ?? 0,
                Visible = (bool?)c.Attribute("Visible") ?? true
            }).ToList();
        }

        public Project Project { get; }

        public string FileName { get; }

        public string Name { get; }

        public string Query { get; }

        public string Filter { get; }

        /// <summary>The columns the file lists.</summary>
        public IList<ReportQueryColumn> Columns { get; }

        /// <summary>The visible columns the file lists, or every column of the data when it lists none.</summary>
        public IList<ReportQueryColumn> GetShownColumns(DataTable data)
        {
            return Columns.Count > 0
                ? Columns.Where(c => c.Visible).ToList()
                : data.Columns.Cast<DataColumn>().Select(c => new ReportQueryColumn { ColumnName = c.ColumnName, Caption = c.ColumnName, Visible = true }).ToList();
        }
    }

    /// <summary>A column a report shows: the result's column name, its caption and width (0: free).</summary>
    public class ReportQueryColumn
    {
        public string ColumnName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; }

        public bool Visible { get; set; }
    }
}
