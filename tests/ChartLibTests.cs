/*
 * Drives the chart panels directly and checks their ZedGraph pane state: curve and point counts,
 * graph objects, axis titles and scales, and exported files. Where needed, it reads private fields
 * through PropertiesManagerTests.field. Each test builds its own panel, adds data, then asserts.
 * Tests that depend on layout add the panel to a Form, show it and pump Application.DoEvents
 * before asserting. Files go to a temporary folder made in the constructor, and since xUnit builds
 * a new class instance for every test, each test writes into its own folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ChartLib.Coloring;
using ChartLib.Elements;
using ChartLib.Elements.Histograms;
using EnvironmentVariables;
using TELVOTROStatistics.Stats;
using Xunit;
using ZedGraph;

namespace Tests
{
    /// <summary>
    /// Sample row for the histogram grid: the test expects one histogram per HistogramValue field,
    /// titled by the attribute's first argument and in declaration order, so Score and then Length.
    /// </summary>
    public class Peptide
    {
        [HistogramValue("Score", "score")] public double score;
        [HistogramValue("Length", "residues", null, 1)] public double length;
        public Peptide(double score, double length) { this.score = score; this.length = length; }
    }

    /// <summary>
    /// The third attribute argument names getKind; the test expects the score histogram split into
    /// one series per string that method returns, Decoy and Target.
    /// </summary>
    public class ClassedPeptide
    {
        [HistogramValue("Score", "score", "getKind")] public double score;
        private readonly bool decoy;
        public ClassedPeptide(double score, bool decoy) { this.score = score; this.decoy = decoy; }
        public string getKind() { return decoy ? "Decoy" : "Target"; }
    }

    /// <summary>
    /// Fixed regression for the plot test: predict gives y = 2x + 1, so x = 10 yields 21; the
    /// sample points are (1, 3), on the line, and (2, 5.5), half a unit above it.
    /// </summary>
    public class Line : ARegression
    {
        public override double predict(double x) { return 2 * x + 1; }
        public override double[] getXValues() { return new double[] { 1, 2 }; }
        public override double[] getYValues() { return new double[] { 3, 5.5 }; }
        public override string ToString() { return "y = 2x + 1"; }
    }

    public class ChartLibTests
    {
        /// <summary>
        /// A new folder per test instance; format "N" gives 32 hex digits with no hyphens, so the
        /// name is a plain path segment.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "chart_" + Guid.NewGuid().ToString("N"));

        public ChartLibTests()
        {
            Directory.CreateDirectory(dir);
        }

        [Fact]
        public void BarChartColourCodesWithOpacityKeepsTheTitleWhenRelativeAndExportsItsTable()
        {
            var bars = new BarChartPanel(0.5, BarType.Cluster, new[] { Color.Red, Color.Green }, new[] { 10.0 });
            bars.setYLabel("Count");
            bars.addData(new DataSet(new[] { "a", "b" }, new[] { 5.0, 20.0 }, "run 1"));
            bars.addData(new DataSet(new[] { "a", "b" }, new[] { 7.0, 1.0 }, "run 2"));
            var bar = (BarItem)bars.GraphPane.CurveList[0];
            Assert.Equal(2, bars.GraphPane.CurveList.Count);
            // Opacity 0.5 is expected to give alpha 127 on every gradient colour (255 × 0.5 =
            // 127.5, stored as 127).
            Assert.All(PropertiesManagerTests.field<Color[]>(bars, "gradientColors"), c => Assert.Equal(127, c.A));
            // In the first series, value 5 maps to colour value 0 and value 20 to 1, the two ends
            // of the gradient.
            Assert.Equal(0f, bar[0].ColorValue);
            Assert.Equal(1f, bar[1].ColorValue);

            // Percentage mode prefixes the y title with "Relative "; switching back must restore
            // the label set earlier, not a default.
            bars.setUsePercentage(true);
            Assert.Equal("Relative Count", bars.GraphPane.YAxis.Title.Text);
            bars.setUsePercentage(false);
            Assert.Equal("Count", bars.GraphPane.YAxis.Title.Text);

            string table = Path.Combine(dir, "bars.xls");
            // The export is tab-separated: a header of XLabel plus each series label, then one row
            // per category holding that category's value from each series in order.
            bars.exportChartData(table);
            Assert.Equal(new[] { "XLabel\trun 1\trun 2", "a\t5\t7", "b\t20\t1" }, File.ReadAllLines(table));

            // With showBarLabels set, each DataSet's label array becomes one TextObj per bar,
            // listed series by series.
            var labelled = new BarChartPanel { showBarLabels = true };
            labelled.addData(new DataSet(new[] { "a", "b" }, new[] { 5.0, 20.0 }, "run 1", true, null, new[] { "5", "20" }));
            labelled.addData(new DataSet(new[] { "a", "b" }, new[] { 7.0, 1.0 }, "run 2", true, null, new[] { "7", "1" }));
            Assert.Equal(new[] { "5", "20", "7", "1" }, labelled.GraphPane.GraphObjList.OfType<TextObj>().Select(t => t.Text));
        }

        [Fact]
        public void VolcanoSplitsCandidatesAndADraggedThresholdIsKept()
        {
            // With bounds 1.0 and 0.05, P1 (2, 0.001) and P2 (−3, 0.01) pass both, P3 fails on
            // |0.5| < 1 and P4 on 0.2 > 0.05, giving two candidates and two others; only the
            // candidates get a text label.
            var volcano = new VolcanoPlotPanel(1.0, 0.05);
            // Size and pane rectangle are set by hand because the panel is never shown, which
            // gives getX a fixed pixel frame to map axis values into.
            volcano.Size = new Size(600, 400);
            volcano.GraphPane.Rect = new RectangleF(0, 0, 600, 400);
            volcano.setData(new[] { 2.0, -3.0, 0.5, 2.0 }, new[] { 0.001, 0.01, 0.001, 0.2 }, new[] { "P1", "P2", "P3", "P4" });
            var curves = volcano.GraphPane.CurveList;
            Assert.Equal(new[] { 2, 2 }, new[] { curves["Candidates"].NPts, curves["Non-Candidates"].NPts });
            Assert.Equal(new[] { "  P1", "  P2" }, volcano.GraphPane.GraphObjList.OfType<TextObj>().Select(t => t.Text));
            Assert.Equal(3, volcano.GraphPane.GraphObjList.OfType<LineObj>().Count());

            int changed = 0;
            volcano.FilterChanged += (s, e) => changed++;
            var selection = PropertiesManagerTests.field<SelectionPanel>(volcano, "selectionPanel");
            selection.setBoundries(0, 0, 600, 400);
            // The selection starts as a zero-height band between the pixels of −1 and +1, the
            // current fold-change bounds, adjusted in X_Axis mode.
            selection.setSelection(new Rectangle(volcano.getX(-1), 0, volcano.getX(1) - volcano.getX(-1), 0), true, AdjustmentMode.X_Axis);
            // Releasing at the pixel for 2.5 moves the bound there; it is compared to one decimal
            // because the position passes through whole pixels. At 2.5 only P2 (|−3|) remains a
            // candidate, so the counts become 1 and 3, and FilterChanged fires once.
            selection.release(new Point(volcano.getX(2.5), 100));
            Assert.Equal(2.5, volcano.FoldChangeFilter, 1);
            Assert.Equal(1, changed);
            // The new bound is also written to the application setting, which is static and stays
            // for the rest of the process.
            Assert.Equal(volcano.FoldChangeFilter, ChartLib.Properties.Settings.Default.VolcanoFoldChange);
            Assert.Equal(new[] { 1, 3 }, new[] { volcano.GraphPane.CurveList["Candidates"].NPts, volcano.GraphPane.CurveList["Non-Candidates"].NPts });
        }

        [Fact]
        public void VolcanoShownInAFormSpansItsDataAfterSetDataAlone()
        {
            var volcano = new VolcanoPlotPanel(1.0, 0.05) { Dock = DockStyle.Fill };
            // The panel gets data but no size; once docked in a shown form and after DoEvents, the
            // axes must still span all points: x from −3 to 2, and y up to at least 3, which
            // equals −log10 of the smallest p-value 0.001.
            volcano.setData(new[] { 2.0, -3.0, 0.5 }, new[] { 0.001, 0.01, 0.2 }, new[] { "P1", "P2", "P3" });
            using (var form = new Form { Size = new Size(600, 400) })
            {
                form.Controls.Add(volcano);
                form.Show();
                Application.DoEvents();
                Assert.InRange(volcano.GraphPane.XAxis.Scale.Min, double.MinValue, -3);
                Assert.InRange(volcano.GraphPane.XAxis.Scale.Max, 2, double.MaxValue);
                Assert.InRange(volcano.GraphPane.YAxis.Scale.Max, 3, double.MaxValue);
            }
        }

        [Fact]
        public void HistogramGridsSaveAsPdfLinkIsNotCovered()
        {
            // The 40 rows give scores 0 to 6 and lengths 7 to 11.
            var grid = new HistogramMasterPanel(Enumerable.Range(0, 40).Select(i => (object)new Peptide(i % 7, 7 + i % 5)), SoftwareVersionType.SPECTRONAUT, true);
            using (var form = new Form { Size = new Size(800, 600) })
            {
                form.Controls.Add(grid);
                form.Show();
                // loadData runs after Show, so the grid is laid out with the form's real size.
                grid.loadData();
                Application.DoEvents();
                var savePanel = PropertiesManagerTests.field<Telerik.WinControls.UI.RadPanel>(grid, "savePanel");
                var link = savePanel.Controls.OfType<LinkLabel>().Single();
                Assert.Equal("Save as PDF...", link.Text);
                Assert.True(link.Visible && link.Height > 0);
                // A point near the bottom edge, half the save panel's height up, must hit the save
                // panel itself, so no histogram covers the link.
                Assert.Same(savePanel, grid.GetChildAtPoint(new Point(10, grid.Height - savePanel.Height / 2)));
            }
        }

        [Fact]
        public void HistogramGridComesFromTaggedObjectsWithAndWithoutAClassMethod()
        {
            var plain = new HistogramMasterPanel(Enumerable.Range(0, 40).Select(i => (object)new Peptide(i % 7, 7 + i % 5)), SoftwareVersionType.SPECTRONAUT);
            plain.loadData();
            var histograms = PropertiesManagerTests.field<List<HistogramPanel>>(plain, "histograms");
            Assert.Equal(new[] { "Score", "Length" }, histograms.Select(h => h.getTitle()));
            // Without a class method, each histogram holds a single curve.
            Assert.Equal(1, histograms[0].GraphPane.CurveList.Count);

            // Every fourth row is a decoy: 10 of the 40 rows are Decoy and 30 are Target.
            var classed = new HistogramMasterPanel(Enumerable.Range(0, 40).Select(i => (object)new ClassedPeptide(i, i % 4 == 0)), SoftwareVersionType.SPECTRONAUT);
            classed.loadData();
            var series = PropertiesManagerTests.field<List<HistogramPanel>>(classed, "histograms").Single().GraphPane.CurveList;
            Assert.Equal(new[] { "Decoy", "Target" }, series.Select(c => c.Label.Text));
            // The Decoy series' points sum to 1 within six decimals, so its bins hold shares of
            // that class rather than counts.
            Assert.Equal(1, Enumerable.Range(0, series[0].NPts).Sum(i => series[0].Points[i].Y), 6);

            string pdf = Path.Combine(dir, "histograms.pdf");
            // In PDF, /Count in the page tree gives the number of pages, so the single histogram
            // fits on one page.
            classed.save(pdf);
            string text = File.ReadAllText(pdf);
            Assert.StartsWith("%PDF", text);
            Assert.Contains("/Count 1", text);
        }

        [Fact]
        public void BinStrategiesCountBins()
        {
            // For 1 to 100, Sturges gives ceil(log2 100) + 1 = 7 + 1 = 8. Freedman–Diaconis gives
            // a width of 2 × IQR / n^(1/3) = 2 × 49.5 / 4.64 ≈ 21.3 over a range of 99, so
            // ceil(4.64) = 5. Doane adds a skew term that is 0 for this symmetric data, leaving 8.
            double[] data = Enumerable.Range(1, 100).Select(i => (double)i).ToArray();
            Assert.Equal(8, new SturgesBinStrategy().getAppropriateBinNr(data));
            Assert.Equal(12, new FixedBinStrategy(12).getAppropriateBinNr(data));
            Assert.Equal(5, new FreedmanDiaconisBinStrategy().getAppropriateBinNr(data));
            Assert.Equal(10, new OMBQuantileHistogramBinStrategy().getAppropriateBinNr(data));
            Assert.Equal(8, new DoanesBinStrategy().getAppropriateBinNr(data));
            // Both quartiles of this set are 5, so its interquartile range is 0; the test still
            // expects 4 bins from both strategies.
            double[] mostlyEqual = { 1, 5, 5, 5, 5, 5, 5, 9 };
            Assert.Equal(4, new FreedmanDiaconisBinStrategy().getAppropriateBinNr(mostlyEqual));
            Assert.Equal(4, new OMBQuantileHistogramBinStrategy().getAppropriateBinNr(mostlyEqual));
            // Linear interpolation at position p·(n−1): 0.25 × 99 = 24.75 falls between the 25th
            // and 26th values, 25 and 26, giving 25.75.
            Assert.Equal(25.75, Stats.quantile(data.ToList(), 0.25), 6);
        }

        [Fact]
        public void RegressionPlotDrawsTheLineWithItsPoints()
        {
            // A range of 0 to 10 in steps of 1 gives 11 line points.
            var plot = new GenericRegressionLinePlot(new Line(), 0, 10, 1);
            var curves = plot.GraphPane.CurveList;
            // Curve 0 has an empty label and its line hidden; curve 1 is the line, labelled by
            // ToString.
            Assert.Equal(new[] { "", "y = 2x + 1" }, curves.Select(c => c.Label.Text));
            Assert.Equal(11, curves[1].NPts);
            Assert.Equal(21, curves[1].Points[10].Y);
            Assert.False(((LineItem)curves[0]).Line.IsVisible);
            // Selecting a point adds a third curve, placed first in the list, at x = 4.
            plot.selectDataPoint(4, 9);
            Assert.Equal(3, plot.GraphPane.CurveList.Count);
            Assert.Equal(4, plot.GraphPane.CurveList[0].Points[0].X);
            // A range of 3 to 3 leaves a single line point.
            plot.setRegression(new Line(), 3, 3);
            Assert.Equal(1, plot.GraphPane.CurveList[1].NPts);
        }

        [Fact]
        public void ColourRampRunsFromBlueToGoldAndClamps()
        {
            // Values below the minimum clamp to the first colour (0, 0, 139); the midpoint 5 gives
            // (69, 139, 0) and the maximum gives (255, 193, 37).
            var ramp = new ColorRampGenerator(0, 10);
            Assert.Equal(Color.FromArgb(0, 0, 139).ToArgb(), ramp.getColor(-5).ToArgb());
            Assert.Equal(Color.FromArgb(69, 139, 0).ToArgb(), ramp.getColor(5).ToArgb());
            Assert.Equal(Color.FromArgb(255, 193, 37).ToArgb(), ramp.getColor(10).ToArgb());
            // Halfway from 0 to 255 is 127.5, which the ramp returns as 128.
            Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), new ColorRampGenerator(0, 1, Color.Black, Color.White).getColor(0.5).ToArgb());
        }

        [Fact]
        public void TitlesZoomAndResetAxis()
        {
            var chart = new LineChartPanel(OneDataPointBehavior.ShowPoint);
            chart.setTitle("Run: 1/2");
            chart.setXLabel("x");
            Assert.Equal("Run: 1/2", chart.getTitle());
            Assert.Equal("x", chart.GraphPane.XAxis.Title.Text);
            chart.addData(new DataSet(new double[] { 0, 10 }, new double[] { 0, 5 }, "d", true, false, null));
            AxisChangedEventArgs changed = null;
            chart.AxisChanged += (s, e) => changed = e;
            // setZoom raises AxisChanged; getZoom is compared by value against a new ZoomSetting.
            chart.setZoom(2, 4, 1, 3);
            Assert.Equal(new GenericTELVOTROChartPanel.ZoomSetting(2, 4, 1, 3), chart.getZoom());
            Assert.NotNull(changed);
            chart.DefaultZoomLevel = new GenericTELVOTROChartPanel.ZoomSetting(-1, 11, -1, 6);
            // resetAxis returns to DefaultZoomLevel, not to the data's own range.
            chart.resetAxis();
            Assert.Equal(chart.DefaultZoomLevel, chart.getZoom());
            // ':' and '/' each become '_', so the title can serve as a file name.
            Assert.Equal("Run_ 1_2", FileUtil.toValidFileName(chart.getTitle()));
        }

        [Fact]
        public void AnnotationsGoIntoThePane()
        {
            var chart = new LineChartPanel(OneDataPointBehavior.ShowBar);
            // The last argument is the font size.
            var text = chart.addTextItem("peak", 1, 2, CoordType.AxisXYScale, Color.Black, 9);
            Assert.Equal(9f, text.FontSpec.Size);
            chart.addBoxItem(0, 0, 1, 1, CoordType.AxisXYScale, Color.Black, Color.Yellow, DashStyle.Dot);
            chart.addPolynom(new double[] { 0, 1, 1 }, new double[] { 0, 0, 1 }, CoordType.AxisXYScale, Color.Black, Color.Empty, DashStyle.Solid);
            var line = chart.addLineItem(0, 0, 1, 1, CoordType.AxisXYScale, Color.Red, DashStyle.Dash, 2);
            // The text, box, polygon and line make four pane objects; removing the line leaves
            // three.
            Assert.Equal(4, chart.GraphPane.GraphObjList.Count);
            chart.RemoveObjectItem(line);
            Assert.Equal(3, chart.GraphPane.GraphObjList.Count);
            // A single point under ShowBar is drawn as a StickItem.
            chart.addData(new DataSet(new double[] { 3 }, new double[] { 4 }, "one", false, false, null));
            Assert.IsType<StickItem>(chart.GraphPane.CurveList.Single());
        }

        [Fact]
        public void ChartExportsAnImage()
        {
            var chart = new LineChartPanel(OneDataPointBehavior.ShowPoint);
            chart.addData(new DataSet(new double[] { 0, 1 }, new double[] { 0, 1 }, "d", true, false, null));
            string png = Path.Combine(dir, "chart.png");
            new ImageExportPanel(chart.GraphControl, "chart").save(png);
            // Image.FromFile keeps the file open until the image is disposed, hence the using.
            using (var image = Image.FromFile(png))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
        }

        [Fact]
        public void ChartSettingsAreStoredAndLoadedByKey()
        {
            // A fresh key keeps entries stored by earlier runs from deciding the result.
            string key = "chart" + Guid.NewGuid().ToString("N");
            var first = new GenericTELVOTROChartPanel(key);
            first.showPointValues(true);
            ChartSettingsManager.getInstance().storeChartSettings(first);
            // A panel built with the same key picks up the stored settings on construction; a
            // different key keeps the default, off.
            var second = new GenericTELVOTROChartPanel(key);
            Assert.True(second.ShowPointValues);
            Assert.False(new GenericTELVOTROChartPanel("other" + key).ShowPointValues);
            Assert.False(second.GraphPane.Legend.IsVisible);
        }
    }
}
