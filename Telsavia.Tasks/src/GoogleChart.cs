/*
 * Turns a label-to-value dictionary into an HTML img tag whose src is a quickchart.io URL with
 * Google Image Charts style parameters. The constructor sets a default size of 300 by 225 pixels.
 * GetResult rebuilds the tag on every call, so changes to Name, ChartType, Width or Height made in
 * between are reflected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Telsavia.Tasks
{
    internal class GoogleChart
    {
        /// <summary>
        /// Number of x-axis label rows. getLabels sets it from the first key, and it keeps its
        /// previous value when the data is empty.
        /// </summary>
        private int _labelRows = 1;

        private string _result;
        private Dictionary<string, double> _data;

        public string Name { get; set; }
        public ChartTypeEnum ChartType { get; set; }

        public int Height { get; set; }
        public int Width { get; set; }

        private GoogleChart(string name, ChartTypeEnum ct, Dictionary<string, double> data)
        {
            Name = name;
            ChartType = ct;
            _data = data;
            Height = 225;
            Width = 300;
        }

        internal static GoogleChart Create(string name, ChartTypeEnum ct, Dictionary<string, double> data)
        {
            return new GoogleChart(name, ct, data);
        }

        internal string GetResult()
        {
            buildResults();
            return _result;
        }

        /// <summary>
        /// Maps each enum value to its chart parameters. Any value not listed throws.
        /// </summary>
        private string getChartType()
        {
            switch (ChartType)
            {
                case ChartTypeEnum.Bar:
                    return "chbh=a&cht=bvg"; //chbs = # of bars vs. % auto calc
                case ChartTypeEnum.Line:
                    return "chls=1&cht=lc";
                case ChartTypeEnum.Pie:
                    return "cht=p";
            }
            throw new NotImplementedException("option: " + ChartType.ToString() + " not implemented!");
        }

        public enum ChartTypeEnum
        {
            Bar,  //vertical bars
            Line, //line
            Pie,
        }

        private string urlEncode(string input)
        {
            return HttpUtility.UrlEncode(input);
        }

        /// <summary>
        /// Each key is split on commas, one label row per part. The first key fixes the row count,
        /// so every key needs at least as many parts. Example: keys "A,x" and "B,y" give
        /// "1:|A|B|2:|x|y".
        /// </summary>
        private string getLabels(Dictionary<string, double> values)
        {
            var sb = new StringBuilder();
            if (values.Count > 0)
            {
                var first = values.First();
                var toks = first.Key.Split(',');
                _labelRows = toks.Length;
            }

            for (var labelType = 1; labelType <= _labelRows; labelType++)
            {
                if (labelType > 1)
                {
                    sb.Append("|");
                }
                sb.Append(labelType.ToString() + ":");

                var cnt = 0;
                foreach (var kv in values)
                {
                    var lb = kv.Key.Split(',')[labelType - 1];

                    sb.Append("|");
                    sb.Append(urlEncode(lb));
                    cnt++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds one x axis per label row after the y axis, so two rows yield "y,x,x".
        /// </summary>
        private string getAxes()
        {
            var result = "y";
            for (var labelType = 1; labelType <= _labelRows; labelType++)
            {
                result += ",x";
            }
            return result;
        }

        /// <summary>
        /// Values are formatted with the invariant culture so decimals always use a point, which
        /// the comma-separated list relies on.
        /// </summary>
        private string getData(Dictionary<string, double> values)
        {
            var sb = new StringBuilder();
            sb.Append("&chd=t:");
            var cnt = 0;
            foreach (var kv in values)
            {
                if (cnt > 0)
                {
                    sb.Append(",");
                }
                sb.Append(kv.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cnt++;
            }
            return sb.ToString();
        }

        private void buildResults()
        {
            // getLabels comes before getAxes in this concatenation, and C# evaluates left to
            // right, so _labelRows is already updated when the axes are built.
            var result = "<img src='https://quickchart.io/chart?" + getChartType() + "&chs=" + Width.ToString() + "x" + Height.ToString() + "&chds=a&chco=A2C180" + getData(_data) + "&chtt=" + urlEncode(Name) + "&chxl=" + getLabels(_data) + "&chxs=1,676767,11.5,0.5,l,676767&chxt=" + getAxes() + "' width='" + Width.ToString() + "' height='" + Height.ToString() + "' alt='" + Name + "' />";
            _result = result;
        }
    }
}
