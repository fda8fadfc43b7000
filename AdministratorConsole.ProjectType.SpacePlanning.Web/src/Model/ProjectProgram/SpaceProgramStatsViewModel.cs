/*
 * Summary figures for a space program: its status, counts of scenarios, requirements and rooms,
 * and the total requirement area as a decimal.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public class SpaceProgramStatsViewModel
    {
        public ProgramStatusEnum Status { get; set; }
        public int NoScenarios { get; set; }
        public int NoRequirements { get; set; }
        public int NoActualRooms { get; set; }
        public int NoReqRooms { get; set; }
        public decimal RequirementTotalArea { get; set; }
    }
}
