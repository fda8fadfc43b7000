namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Time and element changes of one model summed over a project's ModelTime rows.
    /// </summary>
    public class ModelTimeSummary
    {
        public string ModelPath { get; set; }
        public double TimeSpent { get; set; }
        public int ElementsAdded { get; set; }
        public int ElementsModified { get; set; }
        public int ElementsDeleted { get; set; }
    }
}
