using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace DalrafenDataEditor.Utils
{
    /// <summary>
    /// With several cells selected, a value edited into one of them is written into the other
    /// selected cells of the same column, unless that column is read-only.
    /// </summary>
    public class MultiSelectionEditingHelper
    {
        private readonly BandedGridView _view;
        private bool _applying;

        public MultiSelectionEditingHelper(BandedGridView view)
        {
            _view = view;
            _view.CellValueChanged += onCellValueChanged;
        }

        private void onCellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (_applying || e.Column.OptionsColumn.ReadOnly) return;
            try
            {
                _applying = true;
                foreach (var cell in _view.GetSelectedCells())
                {
                    if (cell.Column == e.Column && cell.RowHandle != e.RowHandle)
                        _view.SetRowCellValue(cell.RowHandle, cell.Column, e.Value);
                }
            }
            finally
            {
                _applying = false;
            }
        }
    }
}
