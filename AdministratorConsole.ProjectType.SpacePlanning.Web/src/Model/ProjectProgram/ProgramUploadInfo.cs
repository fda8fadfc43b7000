/*
 * Holds the state of a program spreadsheet upload: who uploaded it, the stored file's details,
 * whether the sheet is structured, and the choices for reading it. AvailableDataRange and
 * AvailableHeadersForMapping list the candidate ranges and headers, and DataRangeConfiguration
 * holds the chosen setup. ProgramSpreadsheet keeps the original and stored file names apart and
 * records size and type as strings.
 */
using AdministratorConsole.ProjectType.SpacePlanning.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Entities;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public class ProgramUploadInfo
    {
        public string User { get; set; }

        public ProgramSpreadsheet Spreadsheet { get; set; }

        public bool IsStructured { get; set; }

        public List<string> AvailableDataRange { get; set; }

        public DataRangeConfiguration DataRangeConfiguration { get; set; }

        public List<string> AvailableHeadersForMapping { get; set; }
    }

    public class ProgramSpreadsheet
    {
        public string OriginalFileName { get; set; }
        
        public string FileName { get; set; }
        
        public string FilePath { get; set; }
        
        public string FileSize { get; set; }
        
        public string FileType { get; set; }
    }
}
