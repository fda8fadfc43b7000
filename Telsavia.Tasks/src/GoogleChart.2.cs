/*
 * Builds an HTML img tag whose source URL asks the Google Chart API for a bar, line or pie chart
 * of a label-to-value dictionary. Each key may hold several comma-separated labels, and these
 * become separate x-axis label rows. The values, taken in the same enumeration order, become the
 * data series. GetResult rebuilds the whole tag on every call from the current name, type, size
 * and data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Globalization;

namespace Telsavia.Tasks
{
    class GoogleChart
    {
        public enum ChartTypeEnum
        {
            Bar,
            Line,
            Pie
        }

        public string Name { get; set; }
        public ChartTypeEnum ChartType { get; set; }


        /// <summary>
        /// Holds the last tag built by buildResults and is read only through GetResult.
        /// </summary>
        private string _result = null;

        public int Height { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// Number of x-axis label rows. It is taken from the first key each time labels are built
        /// and keeps its previous value when the dictionary is empty.
        /// </summary>
        private int _labelRows = 1;
        private Dictionary<string, double> _data = null;
        //e.g. http://chart.apis.google.com/chart?chf=bg,s,EFEFEF&chs=500x350&chd=t:60,40&cht=p&chl=Hello|World

        //e.g. http://chart.apis.google.com/chart?cht=bvg&chs=200x150&chd=t:30,60,90|40,40,70,80|40,80,56,56&chco=ff9900|ffffff|cdcdcd&chbh=15,6
        //IE: http://chart.apis.google.com/chart?chxl=0:|Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec&chxp=0,1,6,17,23,28,33,39,44,50,55,61,66&chxr=0,0,200&chxs=0,676767,11.5,0.5,l,676767&chxt=y,x&chbh=a&chs=600x225&chds=a&cht=bvg&chco=76A4FB&chd=t:114.1,100,98.3,100&chg=50,5.26,1,5&chtt=Teams+Dashboard

        //IE:http://chart.apis.google.com/chart?chxl=0:|Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec&chxp=0,1,6,17,23,28,33,39,44,50,55,61,66&chxr=0,0,1001&chxs=0,676767,11.5,0.5,l,676767&chxt=y,x&chbh=a&chs=300x225&chds=a&cht=bvg&chco=A2C180&chd=t:325,359,292,63,73,268,100,218,298,328,292,163&chtt=Audits+by+month

        private GoogleChart(string name, ChartTypeEnum ct, Dictionary<string, double> data)
        {
            this.Name = name;
            this.ChartType = ct;
            _data = data;
            // Default size in pixels. It is used both in the chs parameter and in the img width
            // and height attributes.
            this.Height = 225;
            this.Width = 300;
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

        private string getChartType()
        {
            // Each case appends the parameters for its chart type. The bar case also requests
            // automatic bar width.
            switch (this.ChartType)
            {
                case ChartTypeEnum.Bar: return "&chbh=a&cht=bvg";
                case ChartTypeEnum.Line: return "&chls=1&cht=lc";
                case ChartTypeEnum.Pie: return "&cht=p";
                default:
                    throw new NotImplementedException("option: " + this.ChartType.ToString() + " not implemented!");
            }

        }

        private string urlEncode(string input)
        {
            return HttpUtility.UrlEncode(input);
        }

        private string getLabels(Dictionary<string, double> values)
        {

            StringBuilder sbResult = new StringBuilder();
            // Example: keys "A,North" and "B,South" give two rows, "1:|A|B|2:|North|South". Every
            // key needs at least as many comma-separated tokens as the first key, or the index
            // below throws.
            if (values.Count > 0)
            {
                var first = values.First();
                string[] firsttokens = first.Key.Split(',');
                _labelRows = firsttokens.Length;
            }
            for(var i = 1; i <= _labelRows; i++)
            {
                if(i > 1)
                {
                    sbResult.Append("|");
                }
                sbResult.Append(i.ToString() + ":");
                int index = 0;
                foreach(var kvp in values)
                {
                    string labelToken = kvp.Key.Split(',')[i-1];
                    sbResult.Append("|");
                    sbResult.Append(this.urlEncode(labelToken));
                    ++index;
                }
            }

            return sbResult.ToString();


        }

        private string getAxes()
        {
            // Starts with the y axis and adds one x axis per label row, e.g. two rows give
            // "y,x,x". This matches the row numbers 1 and 2 that getLabels writes.
            string label = "y";
            for(int i = 1; i <= _labelRows; i++)
            {
                label += ",x";
            }
            return label;
        }

        private string getData(Dictionary<string, double> values)
        {
            var sb = new StringBuilder();
            sb.Append("&chd=t:");
            int index = 0;
            foreach (var kvp in values)
            {
                if (index > 0)
                {
                    sb.Append(",");
                }
                // The invariant culture keeps the decimal point a dot, so a value such as 12.5 is
                // not written with a comma that would split it into two data points.
                sb.Append(kvp.Value.ToString(CultureInfo.InvariantCulture));
                ++index;
            }
            return sb.ToString();

        }

        private void buildResults()
        {
            // The parameters are chxl for labels, chxs for axis 1 style, chxt for axes, chs for
            // size, chds=a for automatic scaling, then the chart type, chco for colour, chd for
            // data and chtt for the URL-encoded title.
            var sb = "<img src='http://chart.apis.google.com/chart";
            sb += "?chxl=" + this.getLabels(_data);
            sb += "&chxs=1,676767,11.5,0.5,l,676767";
            sb += "&chxt=" + getAxes();
            sb += "&chs=" + this.Width.ToString() + "x" + this.Height.ToString();
            sb += "&chds=a";
            sb += getChartType();
            sb += "&chco=A2C180";
            sb += getData(_data);
            sb += "&chtt=" + urlEncode(this.Name);
            sb += "' width='" + this.Width.ToString() + "' height='" + this.Height.ToString() + "' alt='" + this.Name + "' />";
            _result = sb;

        }

    }
}
