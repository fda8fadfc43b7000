// Stands in for DevExpress.XtraGrid (DevExpress, not served): the grid control. It hosts a
// System.Windows.Forms.DataGridView; its MainView lays the view's columns out on it.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private BaseView _mainView;
        private object _dataSource;
        private int _updating;

        internal DataGridView Grid { get; }

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                EnableHeadersVisualStyles = false
            };
            // Values a combo column does not list (or a failed parse) are shown, not thrown.
            Grid.DataError += (s, e) => e.ThrowException = false;
            Controls.Add(Grid);
        }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (value != null) value.GridControl = this;
            }
        }

        /// <summary>
        /// In this stub FocusedView always returns MainView. In XtraGrid it can return a focused
        /// detail view.
        /// </summary>
        public BaseView FocusedView
        {
            get { return _mainView; }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                refreshView();
            }
        }

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            if (_updating > 0) _updating--;
            refreshView();
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub. The view is laid out only when DataSource
        /// is set, or when EndUpdate brings the update count back to zero.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void refreshView()
        {
            if (_updating == 0 && _mainView != null) _mainView.LayoutGrid();
        }
    }

    public class ViewRepositoryCollection : List<BaseView>
    {
    }

    public class GridGroupSummaryItem
    {
        public string FieldName { get; set; }

        public SummaryItemType SummaryType { get; set; }
    }

    public class GridGroupSummaryItemCollection : List<GridGroupSummaryItem>
    {
    }
}
