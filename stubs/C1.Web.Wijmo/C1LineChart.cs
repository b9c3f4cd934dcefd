// Stand-in for ComponentOne's Wijmo C1LineChart (not served by any registry): binds the
// DataSource's rows into one series per C1ChartBinding and renders them as an inline SVG line chart.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.Wijmo.Controls.C1Chart
{
    public enum ChartDataXFieldType { Auto, String }
    public enum ChartDataYFieldType { Auto, Number }

    public class C1ChartBinding
    {
        public string XField { get; set; }
        public ChartDataXFieldType XFieldType { get; set; }
        public string YField { get; set; }
        public ChartDataYFieldType YFieldType { get; set; }
    }

    public class LineChartSeries
    {
        public string Label;
        public List<string> X = new List<string>();
        public List<double> Y = new List<double>();
    }

    public class C1LineChart : WebControl
    {
        readonly List<LineChartSeries> series = new List<LineChartSeries>();
        readonly List<C1ChartBinding> bindings = new List<C1ChartBinding>();
        static readonly string[] Colors = { "#1f77b4", "#d62728", "#2ca02c", "#ff7f0e", "#9467bd", "#8c564b", "#e377c2", "#17becf" };

        public List<LineChartSeries> SeriesList { get { return series; } }
        public List<C1ChartBinding> DataBindings { get { return bindings; } }
        public object DataSource { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            // Only a DataTable or DataView is bound here; any other DataSource leaves the chart
            // empty, whereas the Wijmo control binds any enumerable source.
            DataTable table = DataSource as DataTable ?? (DataSource as DataView)?.ToTable();
            if (table == null)
                return;
            foreach (C1ChartBinding binding in bindings)
            {
                LineChartSeries s = new LineChartSeries { Label = binding.YField };
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];
                    double y;
                    if (!double.TryParse(Convert.ToString(row[binding.YField], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                        continue;
                    s.X.Add(string.IsNullOrEmpty(binding.XField) ? i.ToString() : row[binding.XField].ToString());
                    s.Y.Add(y);
                }
                series.Add(s);
            }
            ViewState["svg"] = BuildSvg();
        }

        string BuildSvg()
        {
            // The chart is always drawn 800 by 320 units, ignoring the control's Width and Height,
            // which size the Wijmo chart.
            const double w = 800, h = 320, left = 50, right = 140, top = 10, bottom = 40;
            List<double> all = series.SelectMany(s => s.Y).ToList();
            if (all.Count == 0)
                return "";
            double min = all.Min(), max = all.Max();
            if (max == min) { max += 1; min -= 1; }
            int points = series.Max(s => s.Y.Count);
            double stepX = points > 1 ? (w - left - right) / (points - 1) : 0;
            Func<double, string> f = v => v.ToString("0.##", CultureInfo.InvariantCulture);
            Func<double, double> yPos = v => top + (max - v) * (h - top - bottom) / (max - min);
            var svg = new System.Text.StringBuilder();
            svg.Append("<svg xmlns='http://www.w3.org/2000/svg' direction='ltr' width='" + f(w) + "' height='" + f(h) + "'>");
            svg.Append("<line x1='" + f(left) + "' y1='" + f(h - bottom) + "' x2='" + f(w - right) + "' y2='" + f(h - bottom) + "' stroke='black'/>");
            svg.Append("<line x1='" + f(left) + "' y1='" + f(top) + "' x2='" + f(left) + "' y2='" + f(h - bottom) + "' stroke='black'/>");
            svg.Append("<text x='2' y='" + f(top + 10) + "' font-size='10'>" + f(max) + "</text>");
            svg.Append("<text x='2' y='" + f(h - bottom) + "' font-size='10'>" + f(min) + "</text>");
            for (int i = 0; i < series.Count; i++)
            {
                LineChartSeries s = series[i];
                string color = Colors[i % Colors.Length];
                string path = string.Join(" ", s.Y.Select((v, k) => f(left + k * stepX) + "," + f(yPos(v))));
                svg.Append("<polyline class='series' fill='none' stroke='" + color + "' points='" + path + "'/>");
                svg.Append("<text x='" + f(w - right + 10) + "' y='" + f(top + 14 * (i + 1)) + "' font-size='11' fill='" + color + "'>" + HttpUtility.HtmlEncode(s.Label) + "</text>");
            }
            LineChartSeries longest = series.First(s => s.Y.Count == points);
            svg.Append("<text x='" + f(left) + "' y='" + f(h - bottom + 15) + "' font-size='10'>" + HttpUtility.HtmlEncode(longest.X[0]) + "</text>");
            svg.Append("<text x='" + f(w - right) + "' y='" + f(h - bottom + 15) + "' font-size='10' text-anchor='end'>" + HttpUtility.HtmlEncode(longest.X[points - 1]) + "</text>");
            return svg.Append("</svg>").ToString();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(ViewState["svg"] as string);
        }
    }
}

namespace C1.Web.Wijmo.Controls.C1GridView { public class C1GridView { } }
namespace C1.Web.Wijmo.Controls.C1BarChart { public class C1BarChart { } }
namespace C1.Web.Wijmo.Controls.C1ComboBox { public class C1ComboBox { } }
