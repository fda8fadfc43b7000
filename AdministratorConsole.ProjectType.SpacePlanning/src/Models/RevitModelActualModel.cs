/*
 * Per-model counts of spaces and FFE items, keyed by ModelRefId, with a name.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class RevitModelActualModel
    {
        public int ModelRefId { get; set; }
        public int NumSpaces { get; set; }
        public int NumFFE { get; set; }
        public string Name { get; set; }
    }
}
