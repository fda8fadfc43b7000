// Stands in for DevExpress.Web (ASP.NET grid, not served): the options and layout enums the
// console's grid settings set.
namespace DevExpress.Web
{
    public enum PopupHorizontalAlign { NotSet, LeftSides, Center, RightSides, OutsideLeft, OutsideRight, WindowCenter }

    public enum PopupVerticalAlign { NotSet, TopSides, Middle, BottomSides, Above, Below, WindowCenter }

    public enum ColumnResizeMode { Disabled, Control, NextColumn }

    public enum ScrollBarMode { Hidden, Visible, Auto }

    public class ASPxGridViewSettings
    {
        public bool ShowTitlePanel { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ShowHeaderFilterButton { get; set; }
        public bool ShowFooter { get; set; }
        public ScrollBarMode HorizontalScrollBarMode { get; set; }
        public ScrollBarMode VerticalScrollBarMode { get; set; }
        public int ColumnMinWidth { get; set; }
        public int VerticalScrollableHeight { get; set; }
    }

    public class GridViewPagerAllButton
    {
        public string Text { get; set; }
    }

    public class ASPxGridViewPagerSettings
    {
        public GridViewPagerAllButton AllButton { get; } = new GridViewPagerAllButton();
        public int PageSize { get; set; } = 10;
    }

    public class ASPxGridViewBehaviorSettings
    {
        public bool EnableCustomizationWindow { get; set; }
    }

    public class GridViewPopupSettings
    {
        public PopupHorizontalAlign HorizontalAlign { get; set; }
        public PopupVerticalAlign VerticalAlign { get; set; }
    }

    public class ASPxGridViewPopupControlSettings
    {
        public GridViewPopupSettings CustomizationWindow { get; } = new GridViewPopupSettings();
    }

    public class ASPxGridViewResizingSettings
    {
        public ColumnResizeMode ColumnResizeMode { get; set; }
    }
}
