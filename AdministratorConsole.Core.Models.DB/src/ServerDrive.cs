using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net.Config;
using System.IO;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.WebControls;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A drive's free and total space in bytes, with helpers that show free against used space in
    /// whole gigabytes.
    /// </summary>
    public class ServerDrive
    {
        private String name;
        private long freeSpace;
        private long totalSpace;
        private PieChart diskChart;

        public ServerDrive() { }

        public ServerDrive(String name, long freeSpace, long totalSpace)
        {
            this.name = name;
            this.freeSpace = freeSpace;
            this.totalSpace = totalSpace;
        }

        /// <summary>
        /// Width and height go through Unit(int), so they are pixels.
        /// </summary>
        public System.Web.UI.DataVisualization.Charting.Chart BuildDrivePieChart(int width, int height)
        {
            List<PieData> chartData = new List<PieData>();

            // Gigabytes
            chartData.Add(new PieData((int)(freeSpace / 1073741824L), "Space Available" + " - " + ((int)(freeSpace / 1073741824L)).ToString() + "gb"));
            // Dividing by 1073741824 (2^30) truncates: 5,905,580,032 bytes free shows 5gb. Each
            // slice truncates on its own, so the two can sum to one less than the total. Under 1
            // GB a slice is 0.
            chartData.Add(new PieData((int)((totalSpace - freeSpace) / 1073741824L), "Space Used" + " - " + ((int)((totalSpace - freeSpace) / 1073741824L)).ToString() + "gb"));

            // Only ChartData is used from this object; its 200×200 doesn't size the chart, Width
            // and Height below do.
            diskChart = new PieChart(200, 200, chartData);

            Chart diskSpaceStats = new Chart();
            diskSpaceStats.Titles.Add("Server Drive" + " - " + name);
            diskSpaceStats.Width = new Unit(width);
            diskSpaceStats.Height = new Unit(height);
            diskSpaceStats.Attributes.Add("align", "left");

            diskSpaceStats.ChartAreas.Add(new ChartArea());

            diskSpaceStats.Series.Add(new Series());
            diskSpaceStats.Legends.Add(new Legend());
            // Index 0 is the single legend and series added just above.
            diskSpaceStats.Legends[0].TableStyle = LegendTableStyle.Auto;
            diskSpaceStats.Legends[0].Docking = Docking.Bottom;

            diskSpaceStats.Series[0].ChartType = SeriesChartType.Pie;
            
            diskSpaceStats.Series[0]["PieLabelStyle"] = "Inside";
            diskSpaceStats.Series[0]["PieLabelStyle"] = "Disabled";

            diskSpaceStats.Series[0].BackGradientStyle = GradientStyle.DiagonalLeft;
            diskSpaceStats.Series[0].BackSecondaryColor = System.Drawing.Color.LightGray;

            diskSpaceStats.Series[0]["PieLineColor"] = "Black";
            diskSpaceStats.Series[0]["PieDrawingStyle"] = "SoftEdge";

            // Points keep list order: available first, then used.
            foreach (PieData item in diskChart.ChartData)
            {                
                DataPointCollection points = diskSpaceStats.Series[0].Points;
                DataPoint dp = new DataPoint();
                dp.AxisLabel = item.Label;
                dp.YValues = new double[] { item.Value };
                points.Add(dp);
            }

            return diskSpaceStats;
        }

        /// <summary>
        /// Same chart as BuildDrivePieChart, returned as a base64 data URI string that fits an img
        /// src.
        /// </summary>
        public string BuildDrivePieChartImageAsBaseUrl(int width, int height)
        {
            List<PieData> chartData = new List<PieData>();

            // Gigabytes
            chartData.Add(new PieData((int)(freeSpace / 1073741824L), "Space Available" + " - " + ((int)(freeSpace / 1073741824L)).ToString() + "gb"));
            chartData.Add(new PieData((int)((totalSpace - freeSpace) / 1073741824L), "Space Used" + " - " + ((int)((totalSpace - freeSpace) / 1073741824L)).ToString() + "gb"));

            diskChart = new PieChart(200, 200, chartData);

            Chart diskSpaceStats = new Chart();
            diskSpaceStats.Titles.Add("Server Drive" + " - " + name);
            diskSpaceStats.Width = new Unit(width);
            diskSpaceStats.Height = new Unit(height);
            diskSpaceStats.Attributes.Add("align", "left");

            diskSpaceStats.ChartAreas.Add(new ChartArea());

            diskSpaceStats.Series.Add(new Series());
            diskSpaceStats.Legends.Add(new Legend());
            diskSpaceStats.Legends[0].TableStyle = LegendTableStyle.Auto;
            diskSpaceStats.Legends[0].Docking = Docking.Bottom;

            diskSpaceStats.Series[0].ChartType = SeriesChartType.Pie;

            diskSpaceStats.Series[0]["PieLabelStyle"] = "Inside";
            diskSpaceStats.Series[0]["PieLabelStyle"] = "Disabled";

            diskSpaceStats.Series[0].BackGradientStyle = GradientStyle.DiagonalLeft;
            diskSpaceStats.Series[0].BackSecondaryColor = System.Drawing.Color.LightGray;

            diskSpaceStats.Series[0]["PieLineColor"] = "Black";
            diskSpaceStats.Series[0]["PieDrawingStyle"] = "SoftEdge";

            foreach (PieData item in diskChart.ChartData)
            {
                DataPointCollection points = diskSpaceStats.Series[0].Points;
                DataPoint dp = new DataPoint();
                dp.AxisLabel = item.Label;
                dp.YValues = new double[] { item.Value };
                points.Add(dp);
            }

            // Generate chart to .png
            System.Drawing.Bitmap chartImage = new System.Drawing.Bitmap(400, 300);
            System.Drawing.Graphics chartGraphics = System.Drawing.Graphics.FromImage(chartImage);

            // Save chart image to memory stream
            MemoryStream imageStream = new MemoryStream();
            // The bytes come from the chart's own rendering at the Width and Height set above.
            diskSpaceStats.SaveImage(imageStream, ChartImageFormat.Png);
            diskSpaceStats.TextAntiAliasingQuality = TextAntiAliasingQuality.SystemDefault;
            string chartImageContent = Convert.ToBase64String(imageStream.ToArray());
            string chartImageData = string.Format("data:image/gif;base64,{0}", chartImageContent);
           
            chartGraphics.Dispose();

            chartImage.Dispose();

            return chartImageData;
        }

        public String Name { get { return name; } set { name = value; } }
        public long FreeSpace { get { return freeSpace; } set { freeSpace = value; } }
        public long TotalSpace { get { return totalSpace; } set { totalSpace = value; } }
        /// <summary>
        /// Whole gigabytes, truncated. 1,610,612,736 bytes (1.5 GB) shows "1 GB"; anything under 1
        /// GB shows "&lt; 1 GB".
        /// </summary>
        public String FreeSpaceInGigs { get { return (freeSpace / 1073741824) < 1 ? "< 1 GB" : (freeSpace / 1073741824).ToString() + " GB"; } }
        public String TotalSpaceInGigs { get { return (totalSpace / 1073741824) < 1 ? "< 1 GB" : (totalSpace / 1073741824).ToString() + " GB"; } }
    }
}
