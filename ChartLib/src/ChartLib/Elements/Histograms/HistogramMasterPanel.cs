/*
 * Builds a panel of histogram charts from arbitrary data objects by reflecting over their fields
 * and methods marked with a HistogramValue attribute. Construction shows a loading animation and,
 * once the window handle exists, starts a background task. That task runs loadHistogramData and
 * then buildCharts, which marshals back to the UI thread. loadHistogramData collects one
 * HistogramData per marked member, grouping values by a class name taken from each entry.
 * buildCharts turns each HistogramData into a HistogramPanel, and hookupCharts lays these out with
 * any added user charts in a two-column table above a "Save as PDF" link. FlushAll and RebuildAll
 * tear down and restore that table from the panels' caches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ChartLib.Elements;
using ChartLib.PDF;
using EnvironmentVariables;
using GuiTemplates;
using Telerik.WinControls.UI;
namespace ChartLib.Elements.Histograms
{
  public class HistogramMasterPanel : RadPanel, IDisposable
  {
    public event HistogramEntryProcessedHandler EntryProcessed = null; 

    public event HistogramEntryProcessedHandler EntryProcessing = null;
    
    public event HistogramEntryProcessedHandler BucketProcessing = null;

    public event HistogramChartPostProcessHandler HistogramGenerated = null;

    public event ExportNameRequestEventHandler ExportNameRequested = null;

    public event ChartsFinalizingEventHandler ChartsFinalizing = null;

    private readonly RadPanel blankPanel = new RadPanel();
    private readonly Label blankPanelLabel = new Label();
    private readonly RadPanel loadPanel = new RadPanel();

    /// <summary>
    /// Optional palette for the data sets, indexed by the sorted class-name position; ignored for a
    /// histogram whose class count exceeds its length.
    /// </summary>
    private Color[] userColors = null;

    private readonly int bins = 20;

    private TableLayoutPanel tablePanel = new TableLayoutPanel();
    private List<HistogramPanel> histograms = new List<HistogramPanel>();
    private List<AChartPanel> userCharts = new List<AChartPanel>();
    private RadPanel savePanel = new RadPanel();

    /// <summary>
    /// Passed to every HistogramPanel created in buildCharts.
    /// </summary>
    private bool shifted = true;

    private EnvironmentVariables.SoftwareVersionType softwareVersion = SoftwareVersionType.SPECTRONAUT;

    /// <summary>
    /// Set by FlushAll; RebuildAll does nothing until this is true.
    /// </summary>
    private bool hasBeenFlushed = false;

    /// <summary>
    /// Set at the end of buildCharts; FlushAll does nothing before the charts exist.
    /// </summary>
    private bool hasBeenBuilt = false;

    /// <summary>
    /// Asks each histogram, and each user chart of the one supporting type, to drop its rendering,
    /// then disposes the table; the panels themselves stay in their lists for RebuildAll.
    /// </summary>
    public void FlushAll()
    {
      if(hasBeenBuilt)
      {
        foreach (HistogramPanel hist in histograms)
          hist.FlushForRebuild();

        foreach (AChartPanel chart in userCharts)
          if (chart is GenericTELVOTROChartPanel)
            ((GenericTELVOTROChartPanel)chart).FlushForRebuild();

        if (tablePanel != null)
        {
          tablePanel.Controls.Clear();
          tablePanel.Dispose();
          tablePanel = null;
        }

        hasBeenFlushed = true;
      }
    }

    /// <summary>
    /// Restores each panel from its cache and creates a fresh table via hookupCharts, since
    /// FlushAll left tablePanel null.
    /// </summary>
    public void RebuildAll()
    {
      if(hasBeenFlushed)
      {
        foreach (HistogramPanel hist in histograms)
          hist.RebuildFromCache();

        foreach (AChartPanel chart in userCharts)
          if (chart is GenericTELVOTROChartPanel)
            ((GenericTELVOTROChartPanel)chart).RebuildFromCache();

        hookupCharts();
      }
    }

    /// <summary>
    /// Handed to each HistogramPanel and passed as the base entity when asking listeners for an
    /// export file name.
    /// </summary>
    private readonly object root;
    private readonly object groupKey;

    /// <summary>
    /// initGUI runs last so all fields it and the worker read are already set.
    /// </summary>
    public HistogramMasterPanel(IEnumerable<object> dataEntries, SoftwareVersionType softwareVersion, bool blankPage = false, Color[] userColors = null, bool shifted = false, object root = null, object groupKey = null)
    {
      this.root = root;
      this.groupKey = groupKey;
      this.userColors = userColors;
      Dock = DockStyle.Fill;
      AutoScroll = false;
      this.shifted = shifted;
      this.dataEntries = dataEntries;
      this.softwareVersion = softwareVersion;
      initGUI(blankPage); 
    }

    /// <summary>
    /// Either shows a static waiting message or shows a loading animation and starts loading. The
    /// load starts only when a handle exists, because buildCharts relies on InvokeRequired and
    /// BeginInvoke, which need one.
    /// </summary>
    public void initGUI(bool blankPage)
    {
      // make sure were on the main thread
      if (InvokeRequired)
      {
        BeginInvoke(new Action<bool>(initGUI), blankPage);
        return;
      }

      LinkLabel linkLabel = new LinkLabel();
      linkLabel.Text = "Save as PDF...";
      linkLabel.ActiveLinkColor = Color.FromArgb(194, 41, 42);
      linkLabel.LinkColor = Color.FromArgb(43, 152, 212);
      linkLabel.Dock = DockStyle.Fill;
      linkLabel.AutoSize = false;
      linkLabel.TextAlign = ContentAlignment.MiddleLeft;
      linkLabel.Click += saveLabel_Click;

      savePanel.Height = 30;
      savePanel.PanelElement.PanelBorder.BoxStyle = Telerik.WinControls.BorderBoxStyle.FourBorders;
      savePanel.PanelElement.PanelBorder.TopWidth = 1f;
      savePanel.PanelElement.PanelBorder.TopColor = GuiTemplates.TemplateColors.BORDER_LIGHT;
      savePanel.BackColor = Color.White;
      savePanel.Padding = new Padding(0, 1, 0, 0);
      savePanel.Dock = DockStyle.Bottom;
      savePanel.Controls.Add(linkLabel);

      this.Resize += HistogramMasterPanel_Resize;

      if (blankPage)
      {
        blankPanel.Dock = DockStyle.Fill;
        blankPanelLabel.Text = "No data to display.\nPlease wait while mass spectrometer raw files are loaded for this experiment...";
        blankPanelLabel.Dock = DockStyle.Fill;

        blankPanel.Controls.Add(blankPanelLabel);

        blankPanel.Dock = DockStyle.Fill;
        blankPanelLabel.BringToFront();
        blankPanelLabel.AutoSize = false;
        blankPanel.Controls.Add(blankPanelLabel);
        this.Controls.Add(blankPanel);

        blankPanelLabel.TextAlign = ContentAlignment.MiddleCenter;
      }
      else
      {
        // Clearing first lets a repeated call replace the blank page or an earlier loading panel
        // instead of stacking controls.
        loadPanel.Controls.Clear();
        this.Controls.Clear();
        RadLabel label = new RadLabel();
        loadPanel.Dock = DockStyle.Fill;
        loadPanel.Controls.Clear();
        label.ImageAlignment = ContentAlignment.MiddleCenter;
        label.Dock = DockStyle.Fill;
        label.AutoSize = false;
        label.Image = ChartLib.Properties.Resources.IDLE_TELVOTRO_GIF;
        loadPanel.Controls.Add(label);

        this.Controls.Add(loadPanel);

        // AttachedToParent only matters when called inside another task; faults go to
        // reportWorker_Failed, while successful completion needs no continuation.
        if (this.IsHandleCreated)
          Task.Factory.StartNew(new Action(this.reportWorker_DoWork), TaskCreationOptions.AttachedToParent)
            .ContinueWith(reportWorker_Failed, TaskContinuationOptions.OnlyOnFaulted);
        else
        {
          // Removing before adding keeps repeated initGUI calls from starting the load more than
          // once per handle creation.
          HandleCreated -= HistogramMasterPanel_HandleCreated;
          HandleCreated += HistogramMasterPanel_HandleCreated;
        }
      }
    }

    private void HistogramMasterPanel_Resize(object sender, EventArgs e)
    {
      AutoFitSize();
    }

    /// <summary>
    /// All rows but the last, the filler row, get a height of three thirteenths of the table width,
    /// using integer division first. For example, width 1312 gives 1312/13=100, then 300. The
    /// filler row takes what is left of this panel's height, at least 1. Exceptions are swallowed
    /// so a resize during teardown cannot throw.
    /// </summary>
    private void AutoFitSize()
    {
      try
      {
        if(tablePanel != null)
        {
          float remainder = this.Height;

          for (int i=0;i<tablePanel.RowStyles.Count-1;i++)
          {
            RowStyle row = tablePanel.RowStyles[i];
            row.Height = tablePanel.Width / 13 * 3;
            remainder -= row.Height;
          }

          tablePanel.RowStyles[tablePanel.RowStyles.Count - 1].Height = Math.Max(1, remainder);

          if(tablePanel != null)
          {
            tablePanel.Invalidate();
            tablePanel.Refresh();
          }
        }
      }
      catch { }
    }


    /// <summary>
    /// Starts the same load as initGUI does when the handle already existed.
    /// </summary>
    private void HistogramMasterPanel_HandleCreated(object sender, System.EventArgs e)
    {
      Task task = Task.Factory.StartNew(new Action(this.reportWorker_DoWork), TaskCreationOptions.AttachedToParent);
      task.ContinueWith(reportWorker_Failed, TaskContinuationOptions.OnlyOnFaulted);
    }

    // A load that throws replaces the loading animation with its error.
    private void reportWorker_Failed(Task task)
    {
      // The continuation runs on a pool thread, so the label swap is marshalled to the UI thread.
      BeginInvoke(new Action(() =>
      {
        blankPanelLabel.Text = "The histograms could not be loaded:\n" + task.Exception.GetBaseException().Message;
        blankPanelLabel.Dock = DockStyle.Fill;
        blankPanelLabel.TextAlign = ContentAlignment.MiddleCenter;
        Controls.Clear();
        Controls.Add(blankPanelLabel);
      }));
    }

    /// <summary>
    /// Each raise method passes this panel as sender rather than the sender it received.
    /// </summary>
    protected void OnEntryProcessed(object sender, HistogramEntryProcessedEventArgs data)
    {
      if (EntryProcessed != null)
        EntryProcessed(this, data);
    }

    protected void OnEntryProcessing(object sender, HistogramEntryProcessedEventArgs data)
    {
      if (EntryProcessing != null)
        EntryProcessing(this, data);
    }

    protected void OnBucketProcessing(object sender, HistogramEntryProcessedEventArgs data)
    {
      if (BucketProcessing != null)
        BucketProcessing(this, data);
    }

    /// <summary>
    /// Runs on the background task; any exception faults the task and ends in reportWorker_Failed.
    /// </summary>
    private void reportWorker_DoWork()
    {
      Dictionary<string,HistogramData> histogramData = loadHistogramData (dataEntries);
      buildCharts (histogramData);
    }

    /// <summary>
    /// Runs the load synchronously on the caller's thread; buildCharts still marshals to the UI
    /// thread if needed.
    /// </summary>
    public void loadData()
    {
      reportWorker_DoWork();
    }

    /// <summary>
    /// Null panels are ignored; added charts are placed after the histograms on the next
    /// hookupCharts and exported after them.
    /// </summary>
    public void AddChartPanel(AChartPanel panel)
    {
      if(panel != null)
        userCharts.Add(panel);
    }

    /// <summary>
    /// Splits the entries into buckets of 5000 and raises the bucket, per-entry start and per-entry
    /// end events. It reads every marked field and method of each entry. Values that are NaN,
    /// infinite or not a boxed double are skipped. Each remaining value is stored under the
    /// member's name. For example, 12000 entries give buckets of 5000, 5000 and 2000.
    /// </summary>
    private Dictionary<string, HistogramData> loadHistogramData (IEnumerable<object> dataEntries)
    {
      FieldInfo[] fields;
      MethodInfo[] methods;
      MethodInfo singleClassMethod;
      Dictionary<string, HistogramData> histogramData = loadAssemblyMeta (out fields, out methods, out singleClassMethod);

      // group the entries into buckets
      var grouped = new List<List<object>> ();
      List<object> current = new List<object> ();
      grouped.Add (current);

      int bucketSize = 5000;

      foreach (object o in dataEntries)
      {
        if (current.Count >= bucketSize)
        {
          current = new List<object> ();
          grouped.Add (current);
        }
        current.Add (o);
      }

      foreach (var bucket in grouped)
      {
        OnBucketProcessing(this, new HistogramEntryProcessedEventArgs (bucket));

        foreach (var o in bucket)
        {
          OnEntryProcessing (this, new HistogramEntryProcessedEventArgs (o));

          // extract classname once if its always the same, speed
          string classMethodName = null;
          // When all members share one class method, it is invoked once per entry here instead of
          // once per value inside HistogramData.getClassName.
          if (singleClassMethod != null)
          {
            object sc = singleClassMethod.Invoke (o, null);
            if (sc != null)
              classMethodName = sc.ToString ();
          }

          foreach (var field in fields)
          {
            double val = getDouble (field.GetValue (o));
            if (!(double.IsNaN (val) || double.IsInfinity (val)))
            { 
              if (classMethodName != null)
              {
                histogramData [field.Name].addValue (classMethodName, val);
              }
              else
              {
                histogramData [field.Name].addValue (o, val);
              }
            }
          }

          foreach (var method in methods)
          {
            double val = getDouble (method.Invoke (o, null));
            if (!(double.IsNaN (val) || double.IsInfinity (val)))
            { 
              if (classMethodName != null)
              {
                histogramData [method.Name].addValue (classMethodName, val);
              }
              else
              {
                histogramData [method.Name].addValue (o, val);
              }
            }
          }

          OnEntryProcessed (this, new HistogramEntryProcessedEventArgs (o));
        }
      }

      return histogramData;
    }

    /// <summary>
    /// Inspects only the runtime type of the first entry, so all entries must expose the same
    /// members. An empty sequence makes First throw. A member is included only if its attribute
    /// reports it shown for the current software version. The dictionary key is the member name, so
    /// a field and a method with the same name would make Add throw.
    /// </summary>
    private Dictionary<string, HistogramData> loadAssemblyMeta(out FieldInfo[] fields, out MethodInfo[] methods, out MethodInfo singleClassMethod)
    {
      var firstElement = dataEntries.First();
      var type = firstElement.GetType();
      Dictionary<string, HistogramData> histogramData = new Dictionary<string, HistogramData>();
      HashSet<string> classes = new HashSet<string>();
      List<FieldInfo> histFields = new List<FieldInfo>();
      List<MethodInfo> histMethods = new List<MethodInfo>();

      foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
      {
        if (field.IsDefined(typeof(HistogramValue), true))
        {
          HistogramValue attrib = (HistogramValue)field.GetCustomAttributes(typeof(HistogramValue), true)[0];
          if (attrib.isShown(softwareVersion))
          {
            histFields.Add(field);

            string className = attrib.getClassMethodName();
            classes.Add(className);
            histogramData.Add(field.Name, new HistogramData(attrib.getTitle(), className, attrib.getXLabel(), attrib.getOrder()));
          }
        }
      }

      foreach (MethodInfo info in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
      {
        if (info.IsDefined(typeof(HistogramValue), true))
        {
          HistogramValue attrib = (HistogramValue)info.GetCustomAttributes(typeof(HistogramValue), true)[0];
          if (attrib.isShown(softwareVersion))
          {
            histMethods.Add(info);

            string className = attrib.getClassMethodName();
            classes.Add(className);
            histogramData.Add(info.Name, new HistogramData(attrib.getTitle(), className, attrib.getXLabel(), attrib.getOrder()));
          }
        }
      }

      fields = histFields.ToArray();
      methods = histMethods.ToArray();
      singleClassMethod = null;

      // A shared class method is looked up only when exactly one non-null class-method name
      // occurs; otherwise each HistogramData resolves it per entry.
      if (classes.Count == 1 && !classes.Contains(null))
      {
        string m = classes.ToArray()[0];
        singleClassMethod = type.GetMethod(m, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
      }

      return histogramData;
    }

    /// <summary>
    /// Must run on the UI thread, so a call from the worker re-posts itself with BeginInvoke.
    /// ChartsFinalizing is raised before anything is cleared. Clearing the controls removes the
    /// loading animation. Histograms are sorted by their attribute order, and one data set is added
    /// per class name.
    /// </summary>
    private void buildCharts(Dictionary<string, HistogramData> data)
    {
      // make sure were on the main thread
      if (InvokeRequired)
      {
        BeginInvoke(new Action<Dictionary<string, HistogramData>>(buildCharts), data);
        return;
      }

      if (ChartsFinalizing != null)
      {
        ChartsFinalizing(this, new ChartsFinalizingArgs (dataEntries));
      }


      this.Controls.Clear();
      histograms.Clear();

      // generate histograms
      HistogramData[] hists = data.Values.ToArray();
      Array.Sort(hists);

      foreach (HistogramData hist in hists)
      {
        HistogramPanel panel = new HistogramPanel (shifted, true);
        panel.Root = root;
        panel.GroupKey = groupKey;

        panel.Dock = DockStyle.Fill;
        panel.setTitle(hist.Title);
        panel.setXLabel(hist.XLabel);

        string[] keys = hist.ClassValues.Keys.ToArray();
        // Sorting the class names makes a class's colour index depend only on its rank among that
        // histogram's classes.
        Array.Sort(keys);
        bool hasData =  keys.Length != 0;
        bool hasVisible = false;

        for (int i = 0; i < keys.Length; i++)
        { 
          Color? c;
          if (userColors != null && keys.Length <= userColors.Length)
            c = userColors[i];
          else
            c = default(Color?);

          DataSet1D ds = new DataSet1D (hist.ClassValues[keys[i]].ToArray(), keys[i], true, true, c, DashStyle.Solid);
          panel.addData (ds);
          hasVisible = hasVisible || panel.Visible;
        }

        // if its worth showing, show!
        if (hasData && hasVisible)
        { 
          OnHistogramChartProcessed(hist, panel);

          histograms.Add(panel);

          panel.refreshChart ();
          panel.resetAxis ();
        }
      }

      hookupCharts ();
      this.Controls.Add(savePanel);

      AutoFitSize(); 

      hasBeenBuilt = true;
    }

    /// <summary>
    /// Rebuilds the table from scratch with histograms first, then user charts, filling two columns
    /// row by row. A 300-pixel row is added at every even index, so five charts make three rows. A
    /// final 10-pixel row holds two empty panels, and AutoFitSize treats it as the remainder row.
    /// </summary>
    private void hookupCharts()
    {
      if (tablePanel != null)
      { 
        tablePanel.Controls.Clear();
        tablePanel.Dispose();
      }


      tablePanel = new TableLayoutPanel();
      tablePanel.ColumnCount = 2;
      tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tablePanel.Location = new Point(0, 0);
      // The table is anchored rather than docked so it leaves room for the save panel docked at
      // the bottom.
      tablePanel.Size = new Size(Width, Height - savePanel.Height);
      tablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tablePanel.Padding = new Padding(4);
      tablePanel.AutoScroll = true; 

      var charts = new List<RadPanel>();
      charts.AddRange(histograms);
      charts.AddRange(userCharts);
      int i = 0;

      foreach (RadPanel chart in charts)
      {
        if (i % 2 == 0)
          tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 300));
        tablePanel.Controls.Add(chart);
        i++;
      }

      tablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));
      tablePanel.Controls.Add(new BorderlessPanel (DockStyle.Fill));
      tablePanel.Controls.Add(new BorderlessPanel (DockStyle.Fill));

      this.Controls.Add(tablePanel);

      // this is to fix a bug where the table cannot resize its children
      // below the size it was loaded with
      // what breaks is that the height of the leftover panel allowed, after
      // setting the sizes of the rows above is set to something less than
      // what OnResize thinks is the height of higher rows.
      // so after everything is built, refresh me and force the proportions to 
      // exactly what they need to be to create what this table lays out.
      if (this.IsHandleCreated)
      {
        Invalidate();
        AutoFitSize();
      }
    }

    // expects a derived type of type PeptideEntry 
    // (which needs to allow subclassing to offer decedent types)
    // reads all public or not, instance fields, of type double, which are marked with a HistogramValue 
    // attribute which marks them as a data element to be charted as a histogram

    private IEnumerable<object> dataEntries = null;
    /// <summary>
    /// This method hides the inherited Dispose, so the cast to Component is needed to reach the
    /// base disposal. Both stages swallow exceptions so a failure in one does not skip the other.
    /// </summary>
    public void Dispose()
    {
      try
      {
        dataEntries = null;

        if(tablePanel != null)
          tablePanel.Dispose();
        tablePanel = null;

        this.Controls.Clear();
      }
      catch { }

      try
      {
        ((Component)this).Dispose();
      }
      catch { }
    }

    /// <summary>
    /// Listeners receive each panel after its data is added and before it is stored, refreshed and
    /// laid out.
    /// </summary>
    private void OnHistogramChartProcessed(HistogramData d, HistogramPanel chart)
    {
      if (HistogramGenerated != null)
        HistogramGenerated(this, new HistogramChartPostProcessEventArgs(chart, d));
    }

    /// <summary>
    /// The suggested file name comes from ExportNameRequested listeners, falling back to
    /// "Histograms.pdf".
    /// </summary>
    private void saveLabel_Click(object sender, EventArgs e)
    {
      SaveFileDialog sfd = System.Windows.Forms.SmartFileDialog.getSaveFileDialog ("Histograms");
      sfd.FileName = OnExportNameRequested ("Histograms.pdf", root);
      sfd.Filter = "Portable Document Format (*.pdf)|*.pdf|All files (*.*)|*.*";
      if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        save (sfd.FileName);
      }
      sfd.Dispose ();
    }

    /// <summary>
    /// Listeners may overwrite ExportFileName on the shared args; with none attached, the default
    /// name is returned.
    /// </summary>
    private string OnExportNameRequested(string name, object baseEntity)
    {
      var args = new ExportNameRequestEventArgs(baseEntity, name, null);

      if (ExportNameRequested != null)
        ExportNameRequested(this, args);

      return args.ExportFileName;
    }

    /// <summary>
    /// Writes every histogram and then every user chart into one PDF. A chart that throws is left
    /// out, so one failure does not stop the document. Histograms are resized before export and
    /// keep that size afterwards.
    /// </summary>
    public void save(string destination)
    { 
      var builder = new PDFBuilder("Scoring Report", "Fensatix");
      builder.setPageSize(1024, 640);

      foreach (IChartPanel panel in histograms)
      {
        try 
        {
          if (panel is HistogramPanel)
          {
            // constant 1:1 aspect ratio, anything else is just a stretch.
            ((HistogramPanel)panel).Size = new Size(400, 400);
            ((HistogramPanel)panel).resetAxis ();
          }
          builder.add(panel.getGraphPane());
        }
        catch { }
      }

      foreach (IChartPanel panel in userCharts)
      {
        try 
        {
          builder.add(panel.getGraphPane());
        }
        catch{}
      }

      builder.build(destination);
    }

    /// <summary>
    /// Only a boxed double unboxes successfully; null or any other boxed type, including int,
    /// yields NaN, which callers then drop.
    /// </summary>
    public double getDouble(object o)
    {
      if (o != null)
      {
        try
        {
          return (double)o;
        }
        catch
        {
        }
      }
      return double.NaN;
    }
  }

  /// <summary>
  /// Holds the values for one histogram, grouped by class name, plus the title, axis label and sort
  /// order from its attribute.
  /// </summary>
  public class HistogramData : IComparable<HistogramData>
  {
    private int order;
    public readonly string XLabel = "";
    public readonly string Title = "";
    private string classMethodName = "";

    /// <summary>
    /// One list per class name; each becomes a separate data set in the chart.
    /// </summary>
    public readonly Dictionary<string, List<double>> ClassValues = new Dictionary<string, List<double>>();

    public HistogramData (string title, string classMethodName, string xLabel, int order)
    {
      XLabel = xLabel;
      Title = title;
      this.order = order;
      this.classMethodName = classMethodName;
    }

    /// <summary>
    /// NaN values are ignored; a class's list is created the first time that class appears.
    /// </summary>
    public void addValue(string className, double value)
    {
      if (!double.IsNaN(value))
      {
        if (!ClassValues.ContainsKey(className))
          ClassValues.Add(className, new List<double>());

        ClassValues[className].Add(value);
      }
    }

    public void addValue(object entry, double value)
    {
      string className = getClassName (entry, classMethodName);
      addValue (className, value);
    }

    /// <summary>
    /// Looks up the method on the entry's own runtime type on every call. It returns an empty
    /// string when the name is null, no such method exists, the result is null or the call throws,
    /// so such entries share one "" class.
    /// </summary>
    public string getClassName(object o, string methodName)
    {
      try
      {
        if (methodName != null)
        {
          MethodInfo info = o.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
          if (info != null)
          {
            object ret = info.Invoke(o, null);
            if (ret != null)
            {
              return ret.ToString();
            }

          }
        }
      }
      catch { }

      return "";
    }

    /// <summary>
    /// Used by Array.Sort in buildCharts; histograms with equal order have no guaranteed relative
    /// position.
    /// </summary>
    public int CompareTo(HistogramData b)
    {
      return order.CompareTo(b.order);
    }

  }
} 
