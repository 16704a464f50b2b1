/*
 * Shared pieces of the chart panels: the abstract panel base, the series classes the panels read,
 * event argument types, a small handler list, a menu item whose checked state is kept per chart,
 * the store that keeps it, an outside legend and an image export window. Series are plain objects
 * whose public fields the panels read again on each redraw. Menu settings go from a chart into
 * ChartSettingsManager, which holds them in memory by chart key and rewrites one tab-separated
 * file on every store; on load it hands a copy back to the chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// Base of every chart panel: a panel whose axes can be bounded and whose ZedGraph pane can be
    /// reached.
    /// </summary>
    public abstract class AChartPanel : RadPanel, IChartPanel
    {
        /// <summary>
        /// Each axis end is set on its own; how a bound is applied to the pane is left to the
        /// subclass.
        /// </summary>
        public abstract void setMaxX(double max);
        public abstract void setMaxY(double max);
        public abstract void setMinX(double min);
        public abstract void setMinY(double min);
        /// <summary>
        /// The ZedGraph pane holds the curves and axes, and its GetImage renders them, so callers
        /// can draw into it or export it directly.
        /// </summary>
        public abstract GraphPane getGraphPane();
    }

    /// <summary>
    /// One data series: x/y values drawn as a line (showLine) or as points, or string x values with
    /// y values drawn as bars.
    /// </summary>
    public class DataSet
    {
        /// <summary>
        /// Static and writable: a new value changes lineWidth only for DataSets built afterwards,
        /// because each set copies it in its field initializer.
        /// </summary>
        public static float DEFAULT_LINESTRENGHT = 1.5f;

        public string label;
        public bool visible = true;
        /// <summary>
        /// When false, LineChartPanel draws circle symbols without a line.
        /// </summary>
        public bool showLine;
        public bool fillArea;
        /// <summary>
        /// Null lets the panel pick a colour from ColorGenerator by the set's index.
        /// </summary>
        public Color? userColor;
        public DashStyle dashStyle = DashStyle.Solid;
        public float lineWidth = DEFAULT_LINESTRENGHT;
        /// <summary>
        /// Line and point sets fill xValues and yValues, bar sets fill the barPlot arrays; each
        /// constructor sets one pair and leaves the other null.
        /// </summary>
        public double[] xValues;
        public double[] yValues;
        public string[] barPlotXValues;
        public double[] barPlotYValues;
        /// <summary>
        /// Set only by the bar constructor; null elsewhere.
        /// </summary>
        public string[] pointLabels;

        /// <summary>
        /// The arrays are kept, not copied, so later changes to them show on the next redraw.
        /// </summary>
        public DataSet(double[] x, double[] y, string label, bool showLine, bool fillArea, Color? color, DashStyle dashStyle = DashStyle.Solid)
        {
            xValues = x;
            yValues = y;
            this.label = label;
            this.showLine = showLine;
            this.fillArea = fillArea;
            userColor = color;
            this.dashStyle = dashStyle;
        }

        /// <summary>
        /// data[0, i] and data[1, i] are the i-th point's x and y.
        /// </summary>
        public DataSet(double[,] data, string label, bool showLine, bool fillArea, Color? color)
            : this(Enumerable.Range(0, data.GetLength(1)).Select(i => data[0, i]).ToArray(),
                   Enumerable.Range(0, data.GetLength(1)).Select(i => data[1, i]).ToArray(), label, showLine, fillArea, color)
        {
        }

        /// <summary>
        /// A bar series: one bar per x label.
        /// </summary>
        public DataSet(string[] barXValues, double[] barYValues, string label, bool fillArea = true, Color? color = null, string[] pointLabels = null)
        {
            // xValues stays null here, so LineChartPanel skips bar sets; visible, lineWidth and
            // dashStyle keep their field defaults.
            barPlotXValues = barXValues;
            barPlotYValues = barYValues;
            this.label = label;
            this.fillArea = fillArea;
            userColor = color;
            this.pointLabels = pointLabels;
        }
    }

    /// <summary>
    /// A series of single values, e.g. for a histogram.
    /// </summary>
    public class DataSet1D
    {
        /// <summary>
        /// HistogramPanel counts a set only when visible is true, and uses userColor over the
        /// generated colour when it is set.
        /// </summary>
        public readonly double[] values;
        public readonly string label;
        public readonly bool visible;
        public readonly bool fillArea;
        public readonly Color? userColor;
        public readonly DashStyle dashStyle;

        public DataSet1D(double[] values, string label, bool visible, bool fillArea, Color? color, DashStyle dashStyle)
        {
            this.values = values;
            this.label = label;
            this.visible = visible;
            this.fillArea = fillArea;
            userColor = color;
            this.dashStyle = dashStyle;
        }
    }

    public class AxisChangedEventArgs : EventArgs
    {
        public readonly XAxis XAxis;
        public readonly YAxis YAxis;

        public AxisChangedEventArgs(XAxis xAxis, YAxis yAxis)
        {
            XAxis = xAxis;
            YAxis = yAxis;
        }
    }

    public class RequestImageExportArgs : EventArgs
    {
        public string ExportFileName { get; set; }
    }

    /// <summary>
    /// Carries the rectangle SelectionPanel holds when a drag ends, in that control's pixel
    /// coordinates; adjustmentMode tells whether its left and right edges or its top edge are the
    /// threshold.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public readonly Rectangle selection;
        public readonly AdjustmentMode adjustmentMode;

        public SelectionChangedEventArgs(Rectangle selection, AdjustmentMode adjustmentMode)
        {
            this.selection = selection;
            this.adjustmentMode = adjustmentMode;
        }
    }

    /// <summary>
    /// Carries no data; raising the event is the whole message.
    /// </summary>
    public class ChartSelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void ExportNameRequestEventHandler(object sender, ExportNameRequestEventArgs e);

    /// <summary>
    /// Lets the owner choose an export file name; ExportFileName starts as the proposed name.
    /// </summary>
    public class ExportNameRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Both are handed back unchanged, so a handler can tell which entity and context the name
        /// is for.
        /// </summary>
        public readonly object BaseEntity;
        public readonly object Context;

        /// <summary>
        /// ExportFileName starts as the proposal; the raiser reads it back after handlers may have
        /// replaced it.
        /// </summary>
        public ExportNameRequestEventArgs(object baseEntity, string name, object context)
        {
            BaseEntity = baseEntity;
            ExportFileName = name;
            Context = context;
        }

        public string ExportFileName { get; set; }
    }

    /// <summary>
    /// A list of handlers without event keyword: add with +=, Call invokes them all.
    /// </summary>
    public class SlimEventHandler
    {
        /// <summary>
        /// Duplicates are kept: adding a handler twice calls it twice, and -= removes only its
        /// first occurrence.
        /// </summary>
        private readonly List<EventHandler> handlers = new List<EventHandler>();

        /// <summary>
        /// Changes and returns the same instance, so slim += h keeps every holder of the reference
        /// in step.
        /// </summary>
        public static SlimEventHandler operator +(SlimEventHandler slim, EventHandler handler)
        {
            slim.handlers.Add(handler);
            return slim;
        }

        public static SlimEventHandler operator -(SlimEventHandler slim, EventHandler handler)
        {
            slim.handlers.Remove(handler);
            return slim;
        }

        public void Call(object sender)
        {
            // Loops over a copy, so a handler may add or remove handlers during the call; such
            // changes count from the next Call on.
            foreach (EventHandler handler in handlers.ToArray())
                handler(sender, EventArgs.Empty);
        }

        public void Clear()
        {
            handlers.Clear();
        }
    }

    /// <summary>
    /// A checkable menu item whose state is stored per chart under its key (its text). It does not
    /// toggle itself on click: its owner does.
    /// </summary>
    public class MonitoredCheckBoxMenuItem : ToolStripMenuItem
    {
        /// <summary>
        /// Raised only by loadStatus, not by clicks.
        /// </summary>
        public event EventHandler<bool> StatusLoaded;

        public MonitoredCheckBoxMenuItem(string text, bool isChecked) : base(text)
        {
            Checked = isChecked;
            CheckOnClick = false;
        }

        /// <summary>
        /// The text is the key, so items with equal text share one stored value and a renamed item
        /// loses its stored one.
        /// </summary>
        public string getKey()
        {
            return Text;
        }

        public void loadStatus(bool status)
        {
            // Checked is set before the event, so StatusLoaded handlers already see the new state.
            Checked = status;
            if (StatusLoaded != null)
                StatusLoaded(this, status);
        }
    }

    /// <summary>
    /// Keeps each chart's menu settings by chart key, in a file of the user's application data so
    /// they survive the run. A chart without key is neither stored nor loaded.
    /// </summary>
    public class ChartSettingsManager
    {
        /// <summary>
        /// Created by the first getInstance call, which is also the only time the file is read.
        /// </summary>
        private static ChartSettingsManager instance;
        private readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ChartLib", "chartsettings.txt");
        /// <summary>
        /// Chart key to (setting key to value).
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, bool>> settings = new Dictionary<string, Dictionary<string, bool>>();

        private ChartSettingsManager()
        {
            // Each line is chartKey, settingKey and value separated by tabs; lines without exactly
            // three fields or with an unparsable value are skipped, and a later line with the same
            // keys overwrites an earlier one.
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] parts = line.Split('\t');
                    bool value;
                    if (parts.Length == 3 && bool.TryParse(parts[2], out value))
                        get(parts[0])[parts[1]] = value;
                }
        }

        public static ChartSettingsManager getInstance()
        {
            if (instance == null)
                instance = new ChartSettingsManager();
            return instance;
        }

        /// <summary>
        /// Creates an empty entry for an unseen key; only the constructor uses it.
        /// </summary>
        private Dictionary<string, bool> get(string chartKey)
        {
            Dictionary<string, bool> chart;
            if (!settings.TryGetValue(chartKey, out chart))
                settings[chartKey] = chart = new Dictionary<string, bool>();
            return chart;
        }

        public void loadChartSettings(IStoreableChart chart)
        {
            // Hands over a copy, so the chart cannot change the stored settings through it.
            if (chart.getChartKey() != null && settings.ContainsKey(chart.getChartKey()))
                chart.loadChartSettings(new Dictionary<string, bool>(settings[chart.getChartKey()]));
        }

        public void storeChartSettings(IStoreableChart chart)
        {
            if (chart.getChartKey() == null)
                return;
            // Replaces the chart's whole entry with the dictionary the chart returns, so keys it
            // no longer reports are dropped.
            settings[chart.getChartKey()] = chart.getChartSettings();
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Rewrites the file from all charts' settings; bools are written as True or False,
            // which bool.TryParse reads back without regard to case.
            File.WriteAllLines(file, settings.SelectMany(c => c.Value.Select(s => c.Key + "\t" + s.Key + "\t" + s.Value)));
        }
    }

    /// <summary>
    /// A legend outside the chart: one coloured line per labelled curve.
    /// </summary>
    public class CustomZedGraphLegend : FlowLayoutPanel
    {
        public CustomZedGraphLegend(Font font)
        {
            Font = font;
            FlowDirection = FlowDirection.TopDown;
            AutoScroll = true;
        }

        public void Set(CurveList curves)
        {
            // Rebuilt from scratch on each call; the square glyph shows the curve's colour through
            // ForeColor.
            Controls.Clear();
            foreach (CurveItem curve in curves)
                if (!string.IsNullOrEmpty(curve.Label.Text))
                    Controls.Add(new System.Windows.Forms.Label { Text = "\u25a0 " + curve.Label.Text, ForeColor = curve.Color, AutoSize = true });
        }
    }

    /// <summary>
    /// A window that saves the chart as an image (PNG, JPEG, BMP, GIF, TIFF by the file's
    /// extension) of a chosen size.
    /// </summary>
    public class ImageExportPanel : Form
    {
        private readonly ZedGraphControl graphControl;
        /// <summary>
        /// Width and height range over 50 to 10000 pixels; the constructor raises a smaller control
        /// size to 50 so the initial value fits.
        /// </summary>
        private readonly NumericUpDown widthBox = new NumericUpDown { Minimum = 50, Maximum = 10000 };
        private readonly NumericUpDown heightBox = new NumericUpDown { Minimum = 50, Maximum = 10000 };
        private readonly string fileName;

        public ImageExportPanel(ZedGraphControl graphControl, string fileName)
        {
            this.graphControl = graphControl;
            this.fileName = fileName;
            Text = "Save Image As";
            Size = new Size(300, 160);
            widthBox.Value = Math.Max(50, graphControl.Width);
            heightBox.Value = Math.Max(50, graphControl.Height);
            Button save = new Button { Text = "Save..." };
            // The window closes only after a save; cancelling the dialog leaves it open.
            save.Click += (s, e) =>
            {
                using (SaveFileDialog dialog = SmartFileDialog.getSaveFileDialog("ImageExport"))
                {
                    dialog.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|Bitmap (*.bmp)|*.bmp|GIF (*.gif)|*.gif|TIFF (*.tif)|*.tif";
                    dialog.FileName = this.fileName;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // this. is needed because the local Button named save hides the method
                        // inside the lambda.
                        this.save(dialog.FileName);
                        Close();
                    }
                }
            };
            FlowLayoutPanel layout = new FlowLayoutPanel { Dock = DockStyle.Fill };
            layout.Controls.AddRange(new Control[] { new System.Windows.Forms.Label { Text = "Width", AutoSize = true }, widthBox, new System.Windows.Forms.Label { Text = "Height", AutoSize = true }, heightBox, save });
            Controls.Add(layout);
        }

        public void save(string path)
        {
            // The extension picks the format, e.g. .jpeg as well as .jpg gives JPEG; an unknown or
            // missing extension gives PNG.
            string extension = Path.GetExtension(path).ToLowerInvariant();
            var format = extension == ".jpg" || extension == ".jpeg" ? System.Drawing.Imaging.ImageFormat.Jpeg
                : extension == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
                : extension == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif
                : extension == ".tif" || extension == ".tiff" ? System.Drawing.Imaging.ImageFormat.Tiff
                : System.Drawing.Imaging.ImageFormat.Png;
            // Renders the pane at 96 dpi at the chosen size, however large the control is on
            // screen; the image is disposed after saving.
            using (Image image = graphControl.GraphPane.GetImage((int)widthBox.Value, (int)heightBox.Value, 96))
                image.Save(path, format);
        }
    }
}
