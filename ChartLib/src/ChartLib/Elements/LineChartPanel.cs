/*
 * Keeps a list of DataSet series and redraws the whole ZedGraph pane from it after each addition:
 * the curves are cleared and every visible set with xValues is added again, coloured by its
 * userColor or by a colour generated for its index.
 */
using System.Collections.Generic;
using System.Linq;
using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// Draws each DataSet as a curve: a line when it asks for one, else its points. A series with a
    /// single point shows as a point or as a bar from zero, as chosen.
    /// </summary>
    public class LineChartPanel : GenericTELVOTROChartPanel
    {
        private readonly OneDataPointBehavior oneDataPointBehavior;
        /// <summary>
        /// Subclasses may change this list; changes show only after repaintMe.
        /// </summary>
        protected List<DataSet> chartData = new List<DataSet>();

        public LineChartPanel(OneDataPointBehavior oneDataPointBehavior)
        {
            this.oneDataPointBehavior = oneDataPointBehavior;
        }

        /// <summary>
        /// Does not call AxisChange or Invalidate, so the screen updates on the next repaint.
        /// </summary>
        public void clear()
        {
            chartData.Clear();
            graphPane.CurveList.Clear();
        }

        public void addData(DataSet data)
        {
            if (data != null)
                chartData.Add(data);
            repaintMe();
        }

        public void addData(IEnumerable<DataSet> data)
        {
            if (data != null)
                chartData.AddRange(data.Where(x => x != null));
            repaintMe();
        }

        public void repaintMe()
        {
            graphPane.CurveList.Clear();
            // Colours depend on index and total count: with up to 8 sets they come from the
            // palette, with 9 the hues switch to 360 * i / 9, so adding a set can recolour sets
            // without userColor.
            System.Drawing.Color[] colors = new Coloring.ColorGenerator().getColors(chartData.Count);
            for (int i = 0; i < chartData.Count; i++)
            {
                DataSet d = chartData[i];
                if (!d.visible || d.xValues == null)
                    continue;
                System.Drawing.Color color = d.userColor ?? colors[i];
                if (d.xValues.Length == 1 && oneDataPointBehavior == OneDataPointBehavior.ShowBar)
                {
                    // A stick is three times the line width, e.g. 1.5 gives 4.5.
                    graphPane.AddStick(d.label, d.xValues, d.yValues, color).Line.Width = d.lineWidth * 3;
                    continue;
                }
                // Shown lines get no symbols; point sets get circles filled with their colour.
                LineItem curve = graphPane.AddCurve(d.label, d.xValues, d.yValues, color, d.showLine ? SymbolType.None : SymbolType.Circle);
                curve.Line.IsVisible = d.showLine;
                curve.Line.Style = d.dashStyle;
                curve.Line.Width = d.lineWidth;
                curve.Symbol.Fill = new Fill(color);
                if (d.fillArea)
                    curve.Line.Fill = new Fill(System.Drawing.Color.FromArgb(60, color));
            }
            graphPane.AxisChange();
            Invalidate();
        }
    }
}
