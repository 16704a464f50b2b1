/*
 * Draws a volcano plot of log2 ratios against -log10 p-values, splitting points into a candidate
 * curve and a non-candidate curve by a fold-change threshold and a p-value threshold, with dashed
 * lines marking both. setData stores the arrays and rebuilds every curve, label and line, and
 * later threshold changes (dragging, reset, toggling annotations) redraw from those stored arrays,
 * so nothing redraws before the first setData. Moving the mouse within 7 pixels of a threshold
 * line shows the hidden SelectionPanel overlay, and its SelectionChanged event turns the pixel
 * selection back into thresholds, saves them to application settings and raises FilterChanged.
 */
using TELVOTROStatistics.Stats;
using GuiTemplates;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements
{
    public class VolcanoPlotPanel : GenericTELVOTROChartPanel
    {
        /// <summary>
        /// Last arrays passed to setData, kept so that threshold changes can rebuild the plot.
        /// </summary>
        private double[] log2Ratios;

        private double[] pValues;

        private string[] labels;

        /// <summary>
        /// Kept so the hover header can tell which of the two curves a point belongs to.
        /// </summary>
        private LineItem candidates;

        private LineItem other;

        /// <summary>
        /// Labels in the same order as the points of the candidate curve, and of the non-candidate
        /// curve below; they stay empty when setData gets no usable labels.
        /// </summary>
        private string[] candidatesLabels;

        private string[] otherLabels;

        private static readonly double LOG2RATIO_FACTORYSETTING = 1.5;

        private static readonly double PVALUE_FACTORYSETTING = 0.01;

        private double log2RatioThreshold = LOG2RATIO_FACTORYSETTING;

        private double pValueThreshold = PVALUE_FACTORYSETTING;
        /// <summary>
        /// Overlay that lets the user drag a threshold; it stays hidden until the mouse is near a
        /// threshold line.
        /// </summary>
        private SelectionPanel selectionPanel = new SelectionPanel();
        private ToolStripItem resetThresholdsItem = new ToolStripMenuItem("Reset Thresholds");
        private ToolStripMenuItem annotateCandidates = new ToolStripMenuItem("Annotate Candidates");
        private List<ToolStripItem> customToolStripItems = new List<ToolStripItem>();

        /// <summary>
        /// Raised only after the user drags a threshold, once the new values are saved.
        /// </summary>
        public SlimEventHandler FilterChanged = new SlimEventHandler();

        /// <summary>
        /// Creates a new VolcanoPlotPanel using thresholds from the settings
        /// </summary>
        public VolcanoPlotPanel()
            : this(Properties.Settings.Default.VolcanoFoldChange, Properties.Settings.Default.VolcanoPValue)
        {
        }

        /// <summary>
        /// The menu item's Checked state holds whether candidate labels are drawn; its Click
        /// handler toggles the state itself.
        /// </summary>
        public VolcanoPlotPanel(double log2RatioThreshold, double pValueThreshold, bool annotateCandidates = true)
        {
            this.log2RatioThreshold = log2RatioThreshold;
            this.pValueThreshold = pValueThreshold;
            this.annotateCandidates.Checked = annotateCandidates;
            selectionPanel.Visible = false;
            selectionPanel.Dock = DockStyle.Fill;
            graphControl.MouseMove += VolcanoPlotPanel_MouseMove;
            resetThresholdsItem.Click += resetThresholdsItem_Click;
            this.annotateCandidates.Click += AnnotateCandidates_Click;

            Controls.Add(selectionPanel);
            selectionPanel.BringToFront();
            // Removing the handler first keeps the event subscribed at most once.
            selectionPanel.SelectionChanged -= selectionPanel_SelectionChanged;
            selectionPanel.SelectionChanged += selectionPanel_SelectionChanged;
            Resize += VolcanoPlotPanel_Resize;
            setXLabel("Log2 Fold Change");
            setYLabel("-Log10 Pvalue");
            setTitle("");
            showPointValues(true);
        }

        /// <summary>
        /// Toggles labeling and redraws only when data has already been set.
        /// </summary>
        private void AnnotateCandidates_Click(object sender, EventArgs e)
        {
            annotateCandidates.Checked = !annotateCandidates.Checked;
            if (log2Ratios != null) setData(log2Ratios, pValues, labels);
        }

        /// <summary>
        /// Detaches the mouse, reset, selection and resize handlers and drops every FilterChanged
        /// subscriber, so dragging thresholds no longer works on this panel.
        /// </summary>
        public void clear()
        {
            graphControl.MouseMove -= VolcanoPlotPanel_MouseMove;
            resetThresholdsItem.Click -= resetThresholdsItem_Click;
            selectionPanel.SelectionChanged -= selectionPanel_SelectionChanged;
            Resize -= VolcanoPlotPanel_Resize;
            FilterChanged.Clear();
        }

        /// <summary>
        /// A null value becomes 0; nothing is saved or redrawn, so the change shows only at the
        /// next setData. With a p threshold of 0, only points whose p-value is exactly 0 can be
        /// candidates.
        /// </summary>
        public void setFilter(double? pvalue, double? foldChange)
        {
            pValueThreshold = pvalue == null ? 0 : pvalue.Value;
            log2RatioThreshold = foldChange == null ? 0 : foldChange.Value;
        }

        /// <summary>
        /// Maps the corners of the X and Y2 axis scales to pixels and confines the selection
        /// overlay to that area; the maxima give the top pixel row because screen Y grows downward,
        /// and both rows are moved up one pixel.
        /// </summary>
        private void VolcanoPlotPanel_Resize(object sender, EventArgs e)
        {
            PointF p1 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, graphPane.Y2Axis.Scale.Min,
                CoordType.AxisXY2Scale);
            PointF p2 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, graphPane.Y2Axis.Scale.Max,
                CoordType.AxisXY2Scale);

            selectionPanel.setBoundries((int)p1.X, (int)p2.Y - 1, (int)p2.X, (int)p1.Y - 1);
        }

        public void setData(double[] log2Ratios, double[] pValues, string[] labels = null)
        {
            this.log2Ratios = log2Ratios;
            this.pValues = pValues;
            this.labels = labels;
            List<double> otherLog2Ratios = new List<double>();
            List<double> otherPValues = new List<double>();
            List<double> candidateslog2Ratios = new List<double>();
            List<double> candidatesPValues = new List<double>();
            // Clearing the graph objects also removes the previous threshold lines and
            // annotations, so repeated calls don't stack them.
            graphPane.CurveList.Clear();
            graphPane.GraphObjList.Clear();

            bool hasLabels = false;
            // Labels are used only when there is one per ratio; otherwise no point gets a label
            // and the hover header falls back to the base class.
            if (labels != null && labels.Length == log2Ratios.Length)
            {
                hasLabels = true;
            }

            List<string> otherLabelList = new List<string>();
            List<string> candidateLabelList = new List<string>();
            for (int i = 0; i < log2Ratios.Length; i++)
            {
                double log2Ratio = log2Ratios[i];
                // Plotted as -log10, so p 0.01 sits at 2 and p 0.001 at 3; smaller p-values sit
                // higher.
                double logpvalue = -Math.Log10(pValues[i]);
                // A point is a candidate only if its ratio lies outside ±threshold and its p-value
                // is at most the p threshold. With 1.5 and 0.01, ratio 2.0 with p 0.005 is a
                // candidate, while ratio 2.0 with p 0.02 and ratio 1.0 with p 0.001 are not.
                if (log2Ratio.between(-log2RatioThreshold, log2RatioThreshold) || pValues[i] > pValueThreshold)
                {
                    otherLog2Ratios.Add(log2Ratio);
                    otherPValues.Add(logpvalue);
                    if (hasLabels)
                    {
                        otherLabelList.Add(labels[i]);
                    }
                }
                else
                {
                    candidateslog2Ratios.Add(log2Ratio);
                    candidatesPValues.Add(logpvalue);
                    if (hasLabels)
                    {
                        candidateLabelList.Add(labels[i]);
                    }
                }
            }

            // Labels are drawn only for candidates, left-aligned after two spaces so the text
            // clears the marker.
            for (int i = 0; i < candidateslog2Ratios.Count && hasLabels && annotateCandidates.Checked; i++)
            {
                addTextItem("  " + candidateLabelList[i], candidateslog2Ratios[i], candidatesPValues[i],
                    CoordType.AxisXYScale, Color.Black, 9, false, AlignH.Left, AlignV.Center);
            }

            // Built in the same loop as the point lists, so index i of each label array names
            // point i of its curve.
            otherLabels = otherLabelList.ToArray();
            candidatesLabels = candidateLabelList.ToArray();

            candidates = graphPane.AddCurve("Candidates", candidateslog2Ratios.ToArray(),
                candidatesPValues.ToArray(), Color.FromArgb(150, TemplateColors.TELVOTRO_RED), SymbolType.Circle);

            other = graphPane.AddCurve("Non-Candidates", otherLog2Ratios.ToArray(),
                otherPValues.ToArray(), Color.FromArgb(100, Color.Gray), SymbolType.Circle);

            // Both curves show filled markers only, with the fill in the marker's semi-transparent
            // border color.
            candidates.Line.IsVisible = false;
            other.Line.IsVisible = false;
            candidates.Symbol.Fill.Color = candidates.Symbol.Border.Color;
            other.Symbol.Fill.Color = other.Symbol.Border.Color;
            candidates.Symbol.Fill.IsVisible = true;
            other.Symbol.Fill.IsVisible = true;
            candidates.Symbol.Fill.Type = FillType.Solid;
            other.Symbol.Fill.Type = FillType.Solid;

            // Vertical dashed lines at ±ratio threshold span the full chart height (Y as chart
            // fraction 0 to 1); the horizontal line at -log10 of the p threshold spans the full
            // width.
            addLineItem(-log2RatioThreshold, 0, -log2RatioThreshold, 1, CoordType.XScaleYChartFraction, Color.LightGray,
                DashStyle.Dash, DataSet.DEFAULT_LINESTRENGHT);
            addLineItem(log2RatioThreshold, 0, log2RatioThreshold, 1, CoordType.XScaleYChartFraction, Color.LightGray,
                DashStyle.Dash, DataSet.DEFAULT_LINESTRENGHT);
            addLineItem(0, -Math.Log10(pValueThreshold), 1, -Math.Log10(pValueThreshold), CoordType.XChartFractionYScale,
                Color.LightGray, DashStyle.Dash, DataSet.DEFAULT_LINESTRENGHT);

            // Refits the selection overlay to the current axis scales before repainting.
            VolcanoPlotPanel_Resize(null, null);
            Invalidate();
            Refresh();
        }

        /// <summary>
        /// Uses the hovered curve's label array when the index falls inside it; any other case uses
        /// the base header.
        /// </summary>
        protected override string getDataPointHoverHeader(CurveItem hoveredItem, int hoveredIndex)
        {
            if (hoveredItem == candidates && candidatesLabels != null && (hoveredIndex >= 0 && hoveredIndex < candidatesLabels.Length))
            {
                return candidatesLabels[hoveredIndex];
            }
            if (hoveredItem == other && otherLabels != null && (hoveredIndex >= 0 && hoveredIndex < otherLabels.Length))
            {
                return otherLabels[hoveredIndex];
            }

            return base.getDataPointHoverHeader(hoveredItem, hoveredIndex);
        }

        /// <summary>
        /// Runs only while no mouse button is pressed. p1 and p2 are the pixel positions of the
        /// vertical threshold lines, and p3 and p4 mark the rows of the p threshold and of y 0 on
        /// the Y2 axis. A pointer within 7 pixels of a line opens the overlay, and a vertical line
        /// wins because of the early return; for example, if ratio 1.5 maps to x 400, columns 393
        /// to 407 count.
        /// </summary>
        private void VolcanoPlotPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                PointF p1 = graphPane.GeneralTransform(-log2RatioThreshold, graphPane.YAxis.Scale.Min,
                    CoordType.AxisXYScale);

                PointF p2 = graphPane.GeneralTransform(log2RatioThreshold, graphPane.YAxis.Scale.Max,
                    CoordType.AxisXYScale);

                double pvalueThreshold = -Math.Log10(pValueThreshold);
                PointF p3 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Min, pvalueThreshold,
                    CoordType.AxisXY2Scale);
                PointF p4 = graphPane.GeneralTransform(graphPane.XAxis.Scale.Max, 0,
                    CoordType.AxisXY2Scale);

                if ((e.X >= p1.X - 7 && e.X <= p1.X + 7) || (e.X >= p2.X - 7 && e.X <= p2.X + 7))
                {
                    if (e.Y <= p1.Y && e.Y >= p2.Y && !selectionPanel.Visible)
                    {
                        adjust(-log2RatioThreshold, log2RatioThreshold);
                        return;
                    }
                }
                if ((e.Y >= p3.Y - 7 && e.Y <= p3.Y + 7) || (e.Y >= p4.Y - 7 && e.Y <= p4.Y + 7))
                {
                    if (e.X >= p3.X && e.X <= p4.X && !selectionPanel.Visible)
                    {
                        adjust(pvalueThreshold);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the selection's corners from pixels back to scale values. In X mode the larger
        /// x becomes the symmetric ratio threshold; in Y mode the larger y is a -log10 value, so y
        /// 3 gives p 0.001.
        /// </summary>
        private void selectionPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Rectangle r = e.selection;

            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            graphPane.ReverseTransform(new PointF(r.X, r.Y), out x1, out y1);
            graphPane.ReverseTransform(new PointF(r.X + r.Width, r.Y + r.Height), out x2, out y2);

            if (e.adjustmentMode == AdjustmentMode.X_Axis)
            {
                log2RatioThreshold = Math.Max(x1, x2);
            }
            else
            {
                double yval = Math.Max(y1, y2);
                pValueThreshold = Math.Pow(10, -yval);
            }

            saveThresholds();

            FilterChanged.Call(this);
            if (log2Ratios != null) setData(log2Ratios, pValues, labels);
        }

        /// <summary>
        /// Returns the log2 ratio threshold, not a plain fold change.
        /// </summary>
        public double FoldChangeFilter
        {
            get { return log2RatioThreshold; }
        }

        /// <summary>
        /// Returns the p-value threshold as a plain p-value, not its -log10.
        /// </summary>
        public double PValueFilter
        {
            get { return pValueThreshold; }
        }

        /// <summary>
        /// Restores the factory thresholds, saves them and redraws if data exists.
        /// </summary>
        private void resetThresholdsItem_Click(object sender, EventArgs e)
        {
            log2RatioThreshold = LOG2RATIO_FACTORYSETTING;
            pValueThreshold = PVALUE_FACTORYSETTING;

            saveThresholds();
            if (log2Ratios != null) setData(log2Ratios, pValues, labels);
        }

        /// <summary>
        /// Persists both thresholds, so the next panel built with the parameterless constructor
        /// starts with them.
        /// </summary>
        private void saveThresholds()
        {
            Properties.Settings.Default.VolcanoFoldChange = log2RatioThreshold;
            Properties.Settings.Default.VolcanoPValue = pValueThreshold;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reset is enabled only when either threshold differs exactly from its factory value; the
        /// built-in items come before any custom ones.
        /// </summary>
        protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            resetThresholdsItem.Enabled = !(LOG2RATIO_FACTORYSETTING == log2RatioThreshold) || !(PVALUE_FACTORYSETTING == pValueThreshold);
            var items = new List<ToolStripItem> { resetThresholdsItem, annotateCandidates };
            items.AddRange(customToolStripItems);
            return items;
        }

        /// <summary>
        /// Added items appear after the built-in ones each time the plot's menu items are
        /// requested.
        /// </summary>
        public void AddCustomMenuItem(ToolStripItem item)
        {
            customToolStripItems.Add(item);
        }

        /// <summary>
        /// Builds a zero-height selection spanning the pixel columns between the two x values, then
        /// shows the overlay.
        /// </summary>
        private void adjust(double x1, double x2)
        {
            int p1 = getX(x1);
            int p2 = getX(x2);

            selectionPanel.setSelection(new Rectangle(p1, 0, p2 - p1, 0), true, AdjustmentMode.X_Axis);
            selectionPanel.Visible = true;
        }

        /// <summary>
        /// Spans from the threshold's pixel row down to the row of y 0; rows 100 and 300 give a
        /// height of 201.
        /// </summary>
        private void adjust(double y)
        {
            int p1 = getY(y);
            int p2 = getY(0);

            selectionPanel.setSelection(new Rectangle(0, p1, 0, p2 - p1 + 1), false, AdjustmentMode.Y_Axis);
            selectionPanel.Visible = true;
        }



        /// <summary>
        /// Pixel column of an x value on the X axis scale; the y coordinate is ignored.
        /// </summary>
        public int getX(double x)
        {
            return (int)graphPane.GeneralTransform(x, 0, CoordType.AxisXYScale).X;
        }

        /// <summary>
        /// Pixel row of a y value on the Y2 axis scale, the same axis used to place the overlay's
        /// boundaries.
        /// </summary>
        public int getY(double y)
        {
            return (int)graphPane.GeneralTransform(0, y, CoordType.AxisXY2Scale).Y;
        }
    }
}
