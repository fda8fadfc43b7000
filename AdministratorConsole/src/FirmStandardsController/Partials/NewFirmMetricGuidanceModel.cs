/*
 * Carries a new metric guidance's application, name, IssueLower and OKUpper values, and whether it
 * is selected.
 */
namespace AdministratorConsole.Models.FirmStandardsController.Partials
{
    public class NewFirmMetricGuidanceModel
    {
        #region PROPERTIES
        public string SourceApplication { get; set; }
        public string Name { get; set; }
        public int IssueLower { get; set; }
        public int OKUpper { get; set; }
        public bool Selected { get; set; }
        #endregion
    }
}
