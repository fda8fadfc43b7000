// Stands in for DevExpress.Utils (DevExpress, not served): three-state options and the appearance
// (colours) of grid cells and band headers.
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
    }
}
