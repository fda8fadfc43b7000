/*
 * One row of the two-user command comparison grid, giving each user's rank, count and percentage
 * for a single command.
 */
namespace AdministratorConsole.Models.CADManagementController.Partials
{
    public class CompareCommandUsageGridItem
    {
        public int User1Rank { get; set; }
        public int User2Rank { get; set; }
        public int User1Count { get; set; }
        public int User2Count { get; set; }

        public double User1Percentage { get; set; }
        public double User2Percentage { get; set; }

        public string CommandName { get; set; }
    }
}
