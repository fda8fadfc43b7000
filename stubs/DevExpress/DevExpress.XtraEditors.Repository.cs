// Stands in for DevExpress.XtraEditors.Repository (DevExpress, not served): the cell editors a grid
// column can carry; the grid stand-in turns them into DataGridView column kinds.
using System.Collections.Generic;

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.XtraEditors.Controls;

    /// <summary>Value: the export writes the cell's value; DisplayText: the text the cell shows.</summary>
    public enum ExportMode { Default, Value, DisplayText }

    public abstract class RepositoryItem
    {
        public ExportMode ExportMode { get; set; }
    }

    public class ComboBoxItemCollection : List<object>
    {
        public void AddRange(object[] items)
        {
            base.AddRange(items);
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();

        public TextEditStyles TextEditStyle { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public object DisplayValueChecked { get; set; }
        public object DisplayValueUnchecked { get; set; }
        public object DisplayValueGrayed { get; set; }
    }

    public class RepositoryItemMemoExEdit : RepositoryItem
    {
        public bool AcceptsReturn { get; set; }
    }
}
