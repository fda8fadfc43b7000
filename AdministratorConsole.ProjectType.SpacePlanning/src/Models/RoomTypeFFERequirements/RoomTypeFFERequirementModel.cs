/*
 * FFE requirement row of a room type: catalog codes, category, item and family names, with the
 * quantity and the modeled flag.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Models.RoomTypeFFERequirements
{
    public class RoomTypeFFERequirementModel
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
        public string FFECode { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string ItemCode { get; set; }
        public string Item { get; set; }
        public string Family { get; set; }
        public int Quantity { get; set; }
        public bool IsModeled { get; set; }
        /// <summary>
        /// Text form of IsModeled, held beside the bool; nothing here keeps the two in step.
        /// </summary>
        public string IsModeled_Text { get; set; }
    }
}
