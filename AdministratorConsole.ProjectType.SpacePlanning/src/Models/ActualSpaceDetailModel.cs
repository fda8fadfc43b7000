/*
 * Flat row for one modeled space set against its requirement. Room type, level, department and
 * functional area are carried as display strings.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models
{
    public class ActualSpaceDetailModel
    {
        public int ReqId { get; set; }
        public string UniqueId { get; set; }
        public string RoomType { get; set; }
        public string CADType { get; set; }
        public decimal TargetArea { get; set; }
        public decimal ActualArea { get; set; }
        /// <summary>
        /// Carried as given; nothing here computes it from TargetArea and ActualArea.
        /// </summary>
        public decimal AreaVariance { get; set; }
        public string Level { get; set; }
        public string Department { get; set; }
        public string FunctionalArea { get; set; }
        public string CADModel { get; set; }

    }
}
