// Stands in for DevExpress.LookAndFeel (DevExpress, not served): a control's paint style, kept only.
namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
    }
}
