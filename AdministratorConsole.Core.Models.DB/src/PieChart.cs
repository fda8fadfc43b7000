using System;
using System.Collections.Generic;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// One slice of a pie chart: its value and the label shown for it.
    /// </summary>
    public class PieData
    {
        public PieData(int value, String label)
        {
            Value = value;
            Label = label;
        }

        public int Value { get; set; }

        public String Label { get; set; }
    }

    /// <summary>
    /// The size and slices of a pie chart.
    /// </summary>
    public class PieChart
    {
        public PieChart(int width, int height, List<PieData> chartData)
        {
            Width = width;
            Height = height;
            ChartData = chartData;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public List<PieData> ChartData { get; set; }
    }
}
