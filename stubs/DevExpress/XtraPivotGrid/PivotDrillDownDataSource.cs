// Stands in for DevExpress.XtraPivotGrid's PivotDrillDownDataSource (not served): the source rows
// behind one pivot cell.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraPivotGrid
{
    public class PivotDrillDownDataSource : ReadOnlyCollection<object>
    {
        public PivotDrillDownDataSource(IList<object> rows) : base(rows)
        {
        }

        public int RowCount => Count;
    }
}
