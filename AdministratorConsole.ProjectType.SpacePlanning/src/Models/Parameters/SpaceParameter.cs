/*
 * Describes a space parameter by element, data type, name and description, with its range and
 * formula kept as raw strings.
 */
using Dapper;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models.Parameters
{
    public class SpaceParameter
    {
        public string Element { get; set; }
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        
        public string Range { get; set; }

        public string Formula { get; set; }

    }
}
