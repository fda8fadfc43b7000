/*
 * Parameter value attached to a room requirement, implementing IParameterModel. Description, Range
 * and Formula are [JsonIgnore], so JSON output carries only the name, data type, value, external
 * id and calculated flag.
 */
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RoomRequirementParameterModel : IParameterModel
    {
        public string Name { get; set; }

        [JsonIgnore]
        public string Description { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }

        [JsonIgnore]
        public string Range { get; set; }
        public string ExternalId { get; set; }
        public bool IsCalculatedParameter { get; set; }
        [JsonIgnore]
        public string Formula { get; set; }
    }
}
