/*
 * Builds sample data, shows five chart panels in tabs of one window and writes a histogram grid to
 * a PDF. The data is random but seeded, so every run draws the same charts. The histogram grid is
 * built twice from the same measurements. One copy is placed in a tab. The other is never shown,
 * gets loadData, and is saved once the form has been shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartLib.Elements;
using ChartLib.Elements.Histograms;
using EnvironmentVariables;
using TELVOTROStatistics.Stats;

namespace ChartLibExample
{
    public class Measurement
    {
        /// <summary>
        /// The string "getKind" in these attributes matches the method name below, so renaming the
        /// method means editing them too.
        /// </summary>
        [HistogramValue("Retention time", "minutes", "getKind")] public double rt;
        [HistogramValue("Score", "score", "getKind", 1)] public double score;
        public bool decoy;
        public string getKind() { return decoy ? "Decoy" : "Target"; }
    }

    public class Calibration : ARegression
    {
        /// <summary>
        /// A fixed line and four points close to it; predict(10) gives 10 against the measured
        /// 10.5.
        /// </summary>
        public override double predict(double x) { return 0.8 * x + 2; }
        public override double[] getXValues() { return new double[] { 10, 20, 30, 40 }; }
        public override double[] getYValues() { return new double[] { 10.5, 17.2, 26.1, 33.8 }; }
        public override string ToString() { return "y = 0.8x + 2"; }
    }

    /// <summary>
    /// Shows each chart kind on data it makes and writes the histogram grid as a PDF.
    /// Usage: ChartLibExample.exe [pdf path] (default: histograms.pdf in the working folder).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string pdf = args.Length > 0 ? args[0] : "histograms.pdf";
            Random random = new Random(7);
            // Box–Muller: turns two uniform draws into one standard normal value; 1 - NextDouble()
            // lies in (0, 1], so Log never gets 0.
            Func<double> gauss = () => Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());

            var bars = new BarChartPanel(0.8);
            bars.setTitle("Identifications per run");
            bars.setYLabel("Peptides");
            bars.addData(new DataSet(new[] { "Run 1", "Run 2", "Run 3" }, new[] { 5200.0, 6100, 4800 }, "Targets"));
            bars.addData(new DataSet(new[] { "Run 1", "Run 2", "Run 3" }, new[] { 310.0, 280, 350 }, "Decoys"));

            var volcano = new VolcanoPlotPanel(1.0, 0.01);
            volcano.setTitle("Differential abundance");
            double[] ratios = Enumerable.Range(0, 300).Select(i => gauss() * 1.2).ToArray();
            // Larger ratios in either direction get smaller p-values; at |r| = 1 the value is at
            // most e^-4, about 0.018.
            double[] pValues = ratios.Select(r => Math.Exp(-Math.Abs(r) * 4) * random.NextDouble()).ToArray();
            volcano.setData(ratios, pValues, Enumerable.Range(0, 300).Select(i => "P" + i).ToArray());

            var measurements = Enumerable.Range(0, 500).Select(i => (object)new Measurement
            {
                // Every fifth measurement, 100 of 500, is a decoy, with scores centred near 1
                // instead of 3.
                decoy = i % 5 == 0,
                rt = 40 + gauss() * 10,
                score = (i % 5 == 0 ? 1 : 3) + gauss()
            }).ToList();
            var grid = new HistogramMasterPanel(measurements, SoftwareVersionType.SPECTRONAUT);
            var pdfGrid = new HistogramMasterPanel(measurements, SoftwareVersionType.SPECTRONAUT);
            pdfGrid.loadData();

            var regression = new GenericRegressionLinePlot(new Calibration(), 0, 50);
            regression.Title = "Retention time calibration";
            regression.XLabel = "iRT";
            regression.YLabel = "RT";

            var line = new LineChartPanel(OneDataPointBehavior.ShowPoint);
            line.setTitle("Intensity trace");
            line.addData(new DataSet(Enumerable.Range(0, 60).Select(i => i / 2.0).ToArray(),
                Enumerable.Range(0, 60).Select(i => 1000 * Math.Exp(-Math.Pow(i / 2.0 - 15, 2) / 8)).ToArray(), "Trace", true, true, null));

            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (var chart in new Tuple<string, Control>[] { Tuple.Create("Histograms", (Control)grid), Tuple.Create("Bar chart", (Control)bars),
                Tuple.Create("Volcano", (Control)volcano), Tuple.Create("Regression", (Control)regression), Tuple.Create("Line chart", (Control)line) })
            {
                var page = new TabPage(chart.Item1);
                chart.Item2.Dock = DockStyle.Fill;
                page.Controls.Add(chart.Item2);
                tabs.TabPages.Add(page);
            }
            var form = new Form { Text = "ChartLib example", Size = new Size(1100, 750) };
            form.Controls.Add(tabs);
            // Saving inside Shown means the PDF is written after the window first appears, not
            // before Application.Run.
            form.Shown += (s, e) =>
            {
                pdfGrid.save(pdf);
                Console.WriteLine("Histogram grid written to " + pdf);
            };
            Application.Run(form);
        }
    }
}
