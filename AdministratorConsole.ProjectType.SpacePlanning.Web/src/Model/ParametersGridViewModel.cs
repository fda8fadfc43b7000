/*
 * Row of a parameters grid: an integer Id and four text columns, with Range and DataType kept as
 * plain strings.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model
{
    public class ParametersGridViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Element { get; set; }
        public string Range { get; set; }
        public string DataType { get; set; }
    }
}
