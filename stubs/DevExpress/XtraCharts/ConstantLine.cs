// Stands in for DevExpress.XtraCharts' ConstantLine (not served): a line across a chart at one
// axis value, with its colour, title and legend options.
using System.Drawing;

namespace DevExpress.XtraCharts
{
    public class ConstantLineTitle
    {
        public bool Visible { get; set; } = true;
        public string Text { get; set; }
    }

    public class ConstantLine
    {
        public ConstantLine(string name)
        {
            Name = name;
            Title.Text = name;
        }

        public string Name { get; set; }
        public object AxisValue { get; set; }
        public Color Color { get; set; }
        public bool ShowBehind { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public ConstantLineTitle Title { get; } = new ConstantLineTitle();
    }
}
