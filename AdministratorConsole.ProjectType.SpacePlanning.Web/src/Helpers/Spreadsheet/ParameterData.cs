/*
 * Plain holder for one parameter's descriptive strings: element, name, data type, description and
 * range.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Spreadsheet
{
    public class ParameterData
    {
        public string Element { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public string Range { get; set; }
    }
}
