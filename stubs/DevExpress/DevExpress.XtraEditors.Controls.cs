// Stands in for DevExpress.XtraEditors.Controls (DevExpress, not served): editor option enums.
namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
}
