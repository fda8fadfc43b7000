// Stands in for DevExpress.XtraGrid.Views.BandedGrid (DevExpress, not served): the banded view. Bands
// order the columns, colour their headers and, when fixed left, freeze them; a WYSIWYG export
// writes the band captions above the column captions.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using ClosedXML.Excel;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; set; }
    }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        public new BandedGridColumn ColumnByFieldName(string fieldName)
        {
            return base.ColumnByFieldName(fieldName) as BandedGridColumn;
        }
    }

    public class GridBandColumnCollection : ReadOnlyCollection<BandedGridColumn>
    {
        internal GridBandColumnCollection(IList<BandedGridColumn> columns) : base(columns)
        {
        }

        public int VisibleColumnCount
        {
            get { return this.Count(c => c.Visible); }
        }
    }

    public class GridBand
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public int VisibleIndex { get; set; }
        public bool Visible { get; set; } = true;
        public FixedStyle Fixed { get; set; }
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        internal BandedGridView View { get; set; }

        /// <summary>
        /// A band's columns here are a read-only list, rebuilt on each get from the view's columns
        /// whose OwnerBand is this band. In DevExpress, columns are placed by adding them to
        /// band.Columns, which this collection cannot do.
        /// </summary>
        public GridBandColumnCollection Columns
        {
            get
            {
                var cols = View == null ? new List<BandedGridColumn>()
                    : View.Columns.OfType<BandedGridColumn>().Where(c => c.OwnerBand == this).ToList();
                return new GridBandColumnCollection(cols);
            }
        }
    }

    public class GridBandCollection : Collection<GridBand>
    {
        private readonly BandedGridView _view;

        internal GridBandCollection(BandedGridView view)
        {
            _view = view;
        }

        public GridBand AddBand(string caption)
        {
            var band = new GridBand { Caption = caption };
            Add(band);
            return band;
        }

        public void AddRange(GridBand[] bands)
        {
            foreach (var b in bands) Add(b);
        }

        protected override void InsertItem(int index, GridBand item)
        {
            item.View = _view;
            base.InsertItem(index, item);
        }
    }

    public class BandedGridView : GridView
    {
        public BandedGridView()
        {
            Bands = new GridBandCollection(this);
        }

        public GridBandCollection Bands { get; }

        public new BandedGridColumnCollection Columns
        {
            get { return (BandedGridColumnCollection)ColumnsCollection; }
        }

        protected override GridColumnCollection CreateColumnCollection()
        {
            return new BandedGridColumnCollection();
        }

        protected override GridColumn CreateColumn()
        {
            return new BandedGridColumn();
        }

        protected override void OnColumnPopulated(GridColumn column)
        {
            ((BandedGridColumn)column).OwnerBand = Bands.FirstOrDefault();
        }

        /// <summary>Visible bands, fixed-left ones first; in each band its visible columns in collection order.</summary>
        protected override IEnumerable<GridColumn> OrderedVisibleColumns()
        {
            // Band VisibleIndex is not used, and fixed-right bands keep their collection place
            // among the others, unlike DevExpress, which shows them at the right edge.
            var bands = Bands.Where(b => b.Visible).OrderBy(b => b.Fixed == FixedStyle.Left ? 0 : 1).ToList();
            return bands.SelectMany(b => Columns.OfType<BandedGridColumn>().Where(c => c.Visible && c.OwnerBand == b)).Cast<GridColumn>().ToList();
        }

        protected override Color HeaderBackColor(GridColumn column)
        {
            var band = ((BandedGridColumn)column).OwnerBand;
            return band == null ? Color.Empty : band.AppearanceHeader.BackColor;
        }

        protected override bool IsFrozen(GridColumn column)
        {
            var band = ((BandedGridColumn)column).OwnerBand;
            return band != null && band.Fixed == FixedStyle.Left;
        }

        protected override int WriteExportHeader(IXLWorksheet ws, IList<GridColumn> columns)
        {
            for (int c = 0; c < columns.Count; c++)
            {
                var band = ((BandedGridColumn)columns[c]).OwnerBand;
                ws.Cell(1, c + 1).Value = band == null ? "" : band.Caption;
            }
            ws.Row(1).Style.Font.Bold = true;
            return 2;
        }
    }
}
