/*
 * Pairs an integer parameter Id with its string Value.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class ParameterEntryModel
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
