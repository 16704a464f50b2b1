using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZedGraph;

namespace ChartLib.Elements.Histograms
{
    /// <summary>
    /// A histogram of one or more value series over common bins: the bin count comes from the bin
    /// strategy (Sturges' rule unless another is set), each series is one bar series, side by side
    /// when shifted, else overlaid; normalized bars show each series' share per bin. With no values
    /// the panel hides itself. HistogramBuilt is raised after each build.
    /// </summary>
    public class HistogramPanel : GenericTELVOTROChartPanel
    {
        private readonly bool shifted;
        private readonly bool normalized;
        private readonly List<DataSet1D> data = new List<DataSet1D>();

        public event HistogramBuiltHandler HistogramBuilt;

        public HistogramPanel(bool shifted, bool normalized)
        {
            this.shifted = shifted;
            this.normalized = normalized;
            BinStrategy = new SturgesBinStrategy();
            setYLabel(normalized ? "Relative Frequency" : "Count");
        }

        public object Root { get; set; }

        public object GroupKey { get; set; }

        public AHistogramBinStrategy BinStrategy { get; set; }

        public void addData(DataSet1D set)
        {
            data.Add(set);
            Visible = data.Any(d => d.visible && d.values.Length > 0);
        }

        public void refreshChart()
        {
            graphPane.CurveList.Clear();
            double[] all = data.Where(d => d.visible).SelectMany(d => d.values).ToArray();
            if (all.Length > 0)
            {
                double min = all.Min(), max = all.Max();
                int bins = Math.Max(1, Math.Min(500, BinStrategy.getAppropriateBinNr(all)));
                double width = max > min ? (max - min) / bins : 1;
                double[] centers = Enumerable.Range(0, bins).Select(i => min + (i + 0.5) * width).ToArray();
                Color[] colors = new Coloring.ColorGenerator().getColors(data.Count);
                for (int s = 0; s < data.Count; s++)
                {
                    DataSet1D d = data[s];
                    if (!d.visible)
                        continue;
                    double[] counts = new double[bins];
                    foreach (double v in d.values)
                        counts[Math.Min(bins - 1, (int)((v - min) / width))]++;
                    if (normalized && d.values.Length > 0)
                        for (int i = 0; i < bins; i++)
                            counts[i] /= d.values.Length;
                    Color color = d.userColor ?? colors[s];
                    BarItem bar = graphPane.AddBar(d.label, centers, counts, color);
                    bar.Bar.Fill = new Fill(d.fillArea ? Color.FromArgb(shifted ? 255 : 140, color) : Color.Transparent);
                    bar.Bar.Border.Color = color;
                    bar.Bar.Border.Style = d.dashStyle;
                }
                graphPane.BarSettings.Type = shifted ? BarType.Cluster : BarType.Overlay;
                graphPane.BarSettings.MinClusterGap = 0;
            }
            graphPane.AxisChange();
            Invalidate();
            if (HistogramBuilt != null)
                HistogramBuilt(this, new HistogramBuiltEventArgs(graphPane, data, normalized));
        }
    }
}
