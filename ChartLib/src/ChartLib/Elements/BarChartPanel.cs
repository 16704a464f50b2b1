using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ZedGraph;
using ChartLib.Coloring;
using EnvironmentVariables;
using Telerik.WinControls.UI;
using TRadGridView = Telerik.WinControls.UI.RadGridView;

namespace ChartLib.Elements {
    public class BarChartPanel : GenericTELVOTROChartPanel {

        protected List<DataSet> chartData = new List<DataSet>();

        /// <summary>
        /// flag if to allow for percentage representations
        /// </summary>
        public bool AllowRelative { get; set; }

        private List<ToolStripItem> customMenuItems = new List<ToolStripItem>();
        private ColorGenerator colorGenerator = new ColorGenerator();
        private ToolStripMenuItem usePercentage;
        protected double opacity = 1.0;
        private Color[] gradientColors;
        private double[] gradientBoundaries;
        private int maxXLabelLength = 8;
        private ToolStripMenuItem saveChartData = new ToolStripMenuItem("Save Chart Data");
        private string originalYAxis => yAxisLabel ?? "";
    
        public BarChartPanel(double opacity=1.0, BarType barType=BarType.Cluster, Color[] gradientColors = null, double[] gradientBoundaries = null, bool allowRelative= true, string chartKeyName = null) : base(chartKeyName){
            BarSettings.Type = barType;
            usePercentage.Checked = BarSettings.Type == BarType.PercentStack;
            this.opacity = opacity;
            setColorCoding(gradientColors,gradientBoundaries);
            AllowRelative = allowRelative;
            setBarChartSettings();
            AutoTrimXLabel = true;
        }

        public int MaxXLabelLength { set { maxXLabelLength = Math.Max(1, value);AutoTrimXLabel = value>0; } }
        public double Opacity { get { return opacity; } set { opacity = value; } }

        public ColorGenerator ColorGenerator { set { colorGenerator = value; } }

        public void refreshMe() {
            refreshChart();
        }
        public void setColorCoding(Color[] gradientColors, double[] gradientBoundaries) {
            if (gradientColors != null&& gradientBoundaries !=null && gradientColors.Length == gradientBoundaries.Length + 1) {
                Array.Sort(gradientBoundaries);
                this.gradientColors = new Color[gradientColors.Length];
                int targetAlpha = Math.Max(Math.Min((int)(255 * opacity), 255), 0);
                for (int i=0; i< gradientColors.Length; i++) {
                    this.gradientColors[i] = Color.FromArgb(targetAlpha, gradientColors[i].R, gradientColors[i].G, gradientColors[i].B);
                }
                this.gradientBoundaries = gradientBoundaries;
            }
        }

        protected override void init() {
            base.init();

            graphPane.XAxis.Type = AxisType.Text;
            graphPane.Legend.IsVisible = true;
            usePercentage = new ToolStripMenuItem("Relative");
            usePercentage.Click += usePercentage_Click;
            Resize += BarChartPanel_Resize;
        }

        private void BarChartPanel_Resize(object sender, EventArgs e) {
            resetAxis();
        }

        private void usePercentage_Click(object sender, EventArgs e) {
            setUsePercentage(!usePercentage.Checked);
            refreshChart();
        }


        public void setUsePercentage(bool usePercentageValue = true) {
            usePercentage.Checked = usePercentageValue;
            setBarChartSettings();

           
        }
        private void setBarChartSettings() {
            if (BarSettings.Type != BarType.Overlay) {
                if (usePercentage.Checked) {
                    BarSettings.Type = BarType.PercentStack;
                   
                    graphPane.YAxis.Title.Text = "Relative " + originalYAxis;

                } else {
                    BarSettings.Type = BarType.Cluster;
                    graphPane.YAxis.Title.Text = originalYAxis;
                }
                resetAxis();
            }else {
                AllowRelative = false;
            }
        }
        public ZedGraphControl getGraphControl() {
            return graphControl;
        }
       
        protected virtual void refreshChart() {
            if (InvokeRequired) {
                Invoke(new Action(refreshChart));
                return;
            }
           graphPane.CurveList.Clear();
            graphPane.GraphObjList.RemoveAll(o => o.Tag is BarItem);
            int colorIndex = 0;
            
            Color[] possibleColors = colorGenerator.getColors(chartData.Count);

            foreach (DataSet d in chartData) {
                processDataSet(d, d.userColor.HasValue?d.userColor.Value:possibleColors[colorIndex], d.dashStyle);
                colorIndex++;
            }
            graphPane.YAxis.Scale.Min = Math.Min(0, graphPane.YAxis.Scale.Min);
            Invalidate();
            Refresh();
        }
        protected virtual void processDataSet(DataSet d, Color barFillColor, DashStyle lineStyle = DashStyle.Solid) {
            if (d.visible) {
                double[] yValues = d.barPlotYValues;
                
                
                string[] xValues = d.barPlotXValues;
                string[] pointLabels = d.pointLabels;

                if (AutoTrimXLabel) {
                    for(int i=0; i < xValues.Length; i++) {
                        if (xValues[i].Length > maxXLabelLength) {
                            xValues[i] = "..." + xValues[i].Substring(xValues[i].Length- maxXLabelLength);
                        }
                    }
                }
                BarItem bar = graphPane.AddBar(d.label != null ? d.label : "", null, yValues, barFillColor);
                graphControl.AxisChange();

                if (showBarLabels && pointLabels != null && pointLabels.Length == yValues.Length) {
                    for (int i = 0; i < yValues.Length; i++) {
                        double labelOffset = getGraphPane().YAxis.Scale.MinorStep / 3;
                        var label = new TextObj(pointLabels[i], bar.Points[i].X, bar.Points[i].Y + labelOffset);
                        label.FontSpec.Border.IsVisible = false;
                        label.Tag = bar;
                        getGraphPane().GraphObjList.Add(label);
                    }
                }

                if (gradientColors != null) {

                    for (int i = 0; i < yValues.Length; i++) {
                        bar[i].ColorValue = 1;
                        for (int b = gradientBoundaries.Length - 1; b >= 0; b--) {
                            if (yValues[i] < gradientBoundaries[b]) {
                                bar[i].ColorValue = b / (float)gradientBoundaries.Length; //slightly different from yValues[i]/boundar..length due to 1 additional color
                            }
                        }
                    }
                    var fill = new Fill(gradientColors);
                    fill.Type = FillType.GradientByColorValue;
                    fill.SecondaryValueGradientColor = Color.Empty;


                    bar.Bar.Fill = fill;
                } else {

                    int targetAlpha = Math.Max(Math.Min((int)(255 * opacity), 255), 0);
                    if(!d.fillArea) {
                        targetAlpha /= 3;
                    }
                   
                    var fill = new Fill(Color.FromArgb(targetAlpha, bar.Color));
                    fill.SecondaryValueGradientColor = Color.Empty;

                    bar.Bar.Fill = fill;
                }

                bar.Bar.Border.Style = lineStyle;
                bar.Bar.Border.Width = d.lineWidth;
                bar.Bar.Border.IsVisible = d.lineWidth > 0;

                graphPane.XAxis.Scale.TextLabels = xValues;

            }
        }

        public bool AutoTrimXLabel { get; set; }

        public void clearCustomMenuStripItems() {
            customMenuItems.Clear();
        }

        public void setCustomMenuStripItems(IEnumerable<ToolStripItem> items) {
            if (items!=null) {
                customMenuItems.AddRange(items);
            }
        }

        protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems() {
            var toolStripItems = new List<ToolStripItem>();

            toolStripItems.Add(saveChartData);
            saveChartData.Click -= saveChartData_Click;
            saveChartData.Click += saveChartData_Click;

            if (AllowRelative) {
                if ((BarSettings.Type == BarType.Cluster) || (BarSettings.Type == BarType.PercentStack)) {
                    usePercentage.Checked = BarSettings.Type == BarType.PercentStack;
                }
                toolStripItems.Add(usePercentage);
            }


            toolStripItems.AddRange(customMenuItems);
            return toolStripItems;
        }

        private void saveChartData_Click(object sender, EventArgs e) {
            var sfd = SmartFileDialog.getSaveFileDialog("BarChartData");
            sfd.Filter = "Tab separated xls File (*.xls)|*.xls";
            sfd.FileName = FileUtil.toValidFileName(getTitle())+".xls";
            if (sfd.ShowDialog() == DialogResult.OK) {
                exportChartData(sfd.FileName);
            }
            sfd.Dispose();
        }
        public void exportChartData(string dest) {
            if (chartData != null) {
                using (var writer = new StreamWriter(dest)) {
                    int maxXEntry =0;
                    string header="XLabel";
                    foreach(var set in chartData) {
                        maxXEntry = Math.Max(set.barPlotXValues.Length,maxXEntry);
                        header += "\t"+set.label;
                    }
                    writer.WriteLine(header);
                   for(int i=0; i< maxXEntry; i++) {
                        string lineValue = null;
                        string yValue = "";
                        foreach (var set in chartData) {
                            string thisYValue = "";
                            if(i< set.barPlotXValues.Length) {
                                if(lineValue == null) {
                                    lineValue = set.barPlotXValues[i];
                                }
                                thisYValue = set.barPlotYValues[i]+"";
                            }
                            yValue += "\t" + thisYValue;
                        }
                        writer.WriteLine(lineValue + yValue);
                    }
                }
            }
           
            
             
        }

        public void addData(IEnumerable<DataSet> data) {
            chartData.AddRange(data);
            
            refreshChart();
        }
        public void addData(DataSet data) {
            chartData.Add(data);
          
            refreshChart();
        }

        public BarSettings BarSettings { get { return graphPane.BarSettings; } }
        
        public void clear() {
            chartData.Clear();
            if (graphPane != null) {
                graphPane.CurveList.Clear();
                graphPane.GraphObjList.Clear();
            }
            Refresh();
        }
        public bool showBarLabels { get; set; }
    }
}
