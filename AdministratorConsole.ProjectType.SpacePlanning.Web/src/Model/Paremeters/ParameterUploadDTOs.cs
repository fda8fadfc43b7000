/*
 * Data carriers for a parameter spreadsheet upload: ParameterUploadInfo bundles the parsed
 * spreadsheet, an import summary and separate error and warning lists, whose entries each name the
 * parameter, the offending data and the issue. ParameterModelTemplate describes one parameter's
 * element, name, data type, description, range and formula.
 */
using AdministratorConsole.ProjectType.SpacePlanning.Web.ParametersImport;
using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Paremeters
{
    public class ParameterUploadInfo
    {
        public bool IsCleanUpload { get; set; }
        public ParametersSpreadsheet Spreadsheet { get; set; }
        public string ImportResults { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add entries to them directly.
        /// </summary>
        public IList<ParameterUploadValidationError> Errors { get; set; } = new List<ParameterUploadValidationError>();

        public IList<ParameterUploadValidationWarning> Warnings { get; set; } = new List<ParameterUploadValidationWarning>();
    }

    public class ParameterUploadValidationError
    {
        public string ParameterName { get; set; }
        public string Data { get; set; }
        public string Issue { get; set; }
    }

    public class ParameterUploadValidationWarning
    {
        public string ParameterName {  get; set; }
        public string Data { get; set; }
        public string Issue { get; set; }
    }

    class ParameterModelTemplate
    {
        public string Element { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public string Range { get; set; }
        public string Formula { get; set; }
    }
}
