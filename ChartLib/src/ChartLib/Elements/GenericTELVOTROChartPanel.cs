using System;
using System.Collections.Generic;
using GuiTemplates;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using EnvironmentVariables;
using ZedGraph;
using CustomDataStructures;

namespace ChartLib.Elements
{
    #region GenericChartPanel
    public class GenericTELVOTROChartPanel : AChartPanel, IStoreableChart
    {
        # region Variables

        /// <summary>
        /// This font is shared by all instances and is never disposed by any one of them.
        /// </summary>
        private static Font ChartDefaultFont = new Font("monospaced", 10);
        /// <summary>
        /// This one tooltip is shared by every panel instance, so showing it on one chart moves it
        /// away from any other chart.
        /// </summary>
        private static ToolTip plottingToolTip = new TooltipTemplate(null);

        private ZedGraphControl _graphControl;
        protected GraphPane graphPane;

        // mouse over value display customization
        protected ICustomAxisScale customYAxisScale;
        protected ICustomAxisScale customXAxisScale;

        // zoom module
        private ZoomSetting defaultZoom = null;

        // legend replacement
        private CustomZedGraphLegend customLegendPanel = null;
        
        // OLD VARIABLES BELOW

        // context menu mod
        protected MonitoredCheckBoxMenuItem showLegendMenu = new MonitoredCheckBoxMenuItem("Show Legend", false);
        protected MonitoredCheckBoxMenuItem showPointValuesItem = new MonitoredCheckBoxMenuItem("Show Point Values", false);
        protected MonitoredCheckBoxMenuItem saveAsVectorGraphicItem = new MonitoredCheckBoxMenuItem("Save as Vector Graphic...", false);

        private List<ToolStripItem> customToolStripItemsBase = new List<ToolStripItem>();
        public event AxisChangedEventHandler AxisChanged;

        // image exporting
        /// <summary>
        /// Subscriber gets the opportunity to use a custom file name when feature "Save Image As" is launched.
        /// </summary>
        public event RequestImageExportHandler RequestImageExportFileName;

        protected string yAxisLabel;
        protected string xAxisLabel;

        // chart settings persistency
        private readonly string CHARTKEY;

        // caching
        private List<GraphObj> graphObjectsCache = new List<GraphObj>();
        private List<CurveItem> lineObjectsCache = new List<CurveItem>();

        #endregion


        #region Constructors

        public GenericTELVOTROChartPanel()
        {
            init();
        }

        #endregion

        protected ZedGraphControl graphControl
        {
            get
            {
                if (_graphControl == null && graphPane != null)
                {
                    // The pane outlives the control. After FlushForRebuild the pane is kept and
                    // the control is null, so the next access builds a new control around the same
                    // pane. RebuildFromCache assigns _graphControl before init reads this property
                    // again, which keeps the two from calling each other forever.
                    RebuildFromCache(); // should almost always be last, or we have infinite loops
                }
                else if (_graphControl == null)
                {
                    _graphControl = new ZedGraphControl();
                    _graphControl.Dock = DockStyle.Fill;
                }

                return _graphControl;
            }

            set
            {
                _graphControl = value;
            }
        }

        /// <summary>
        /// This hides Control.Dispose instead of overriding it. It runs only when called through
        /// this type, not through a Control or IDisposable reference.
        /// </summary>
        public new void Dispose()
        {
            FlushForRebuild();

            // dispose temp toolstrip items
            showLegendMenu.Dispose();
            showPointValuesItem.Dispose();

            base.Dispose();
        }


        /// <summary>
        /// The StatusLoaded handler is attached before the stored settings are loaded, so a stored
        /// legend state reaches graphPane.Legend during the load. If the order is swapped, the load
        /// has no visible effect on the legend.
        /// </summary>
        public GenericTELVOTROChartPanel(string chartKeyName)
        {
            CHARTKEY = chartKeyName;

            init();

            showLegendMenu.StatusLoaded += ShowLegendMenu_StatusLoaded;
            ChartSettingsManager.getInstance().loadChartSettings(this);
        }

        /// <summary>
        /// Detaches every handler that init attaches, disposes the control and nulls it, but keeps
        /// graphPane. Curves, objects and scales therefore survive, and the next graphControl
        /// access rebuilds the control around them.
        /// </summary>
        public void FlushForRebuild()
        {
            if (_graphControl != null)
            {
                Controls.Remove(_graphControl);

                showPointValuesItem.Click -= showPointValuesItem_Click; // weak event subscriber not worth it here
                graphPane.AxisChangeEvent -= graphPane_AxisChangeEvent;
                _graphControl.ContextMenuBuilder -= graphControl_ContextMenuBuilder;
                _graphControl.PointValueEvent -= graphControl_PointValueEvent;
                _graphControl.MouseMove -= graphControl_MouseMove;
                _graphControl.MouseLeave -= graphControl_MouseLeave;
                _graphControl.Dispose(); // this call is the critical one!
                _graphControl = null;
            }
        }

        /// <summary>
        /// Only acts when the control has been flushed. The existing pane is given to the new
        /// control before init, so init's "graphPane = graphControl.GraphPane" keeps the same pane
        /// instead of a fresh empty one. Any exception is swallowed, and the control may then stay
        /// null until the next access.
        /// </summary>
        public void RebuildFromCache()
        {
            try
            {
                if (_graphControl == null)
                {
                    _graphControl = new ZedGraphControl();
                    _graphControl.GraphPane = graphPane;
                    _graphControl.Dock = DockStyle.Fill;
                    bool legendVisible = graphPane.Legend.IsVisible;
                    init();
                    graphPane.Legend.IsVisible = legendVisible; // init shows the legend; a rebuild keeps its state
                }
            }
            catch (Exception) { } // UI Thread changes without proper InvokeRequired

        }

        /// <summary>
        /// Receives the stored legend state during settings load and applies it directly to the
        /// pane.
        /// </summary>
        private void ShowLegendMenu_StatusLoaded(object sender, bool e)
        {
            graphPane.Legend.IsVisible = e;
        }

        #region IStoreableChart Implementation

        /// <summary>
        /// Keys missing from the dictionary leave that item as it is. Only items found by the crawl
        /// can be restored, so custom items must be added before this runs to get their stored
        /// state.
        /// </summary>
        public void loadChartSettings(Dictionary<string, bool> settings)
        {
            foreach (MonitoredCheckBoxMenuItem item in crawlForMonitoredCheckBoxItems())
            {
                bool status = false;
                if (settings.TryGetValue(item.getKey(), out status))
                {
                    item.loadStatus(status);
                }
            }
        }

        /// <summary>
        /// One entry per item key. If two items share a key, the later one in crawl order wins and
        /// the earlier state is lost.
        /// </summary>
        public Dictionary<string, bool> getChartSettings()
        {
            Dictionary<string, bool> settings = new Dictionary<string, bool>(); // make sure the all keys are well defined!!
            foreach (MonitoredCheckBoxMenuItem item in crawlForMonitoredCheckBoxItems())
            {
                settings[item.getKey()] = item.Checked;
            }
            return settings;
        }

        public string getChartKey()
        {
            return CHARTKEY;
        }


        #endregion

        /// <summary>
        /// Runs from both constructors and again on every rebuild. Every handler is removed before
        /// it is added, so repeated runs leave exactly one subscription per event.
        /// </summary>
        protected virtual void init()
        {
            Size = new Size(1024, 768);

            // On a rebuild this is the cached pane, because RebuildFromCache set it on the new
            // control first.
            graphPane = graphControl.GraphPane;

            // make sure it's not subbed before we sub it. DO NOT USE WEAK EVENT SUBSCRIPTIONS HERE AS STRING LITERALS CAN BE REMOVED BY COMPILER
            // CHECK https://docs.microsoft.com/en-us/dotnet/api/system.string.intern?view=netframework-4.8
            saveAsVectorGraphicItem.Click -= SaveAsVectorGraphicItem_Click;

            // The menu item lives as long as the panel while controls come and go, so without the
            // removal above each rebuild would add one more save dialog per click.
            saveAsVectorGraphicItem.Click += SaveAsVectorGraphicItem_Click;
            HandleCreated -= GenericTELVOTROChartPanel_HandleCreated;
            HandleCreated += GenericTELVOTROChartPanel_HandleCreated;
            Validated -= GenericTELVOTROChartPanel_Validated;
            Validated += GenericTELVOTROChartPanel_Validated;

            graphControl.Dock = DockStyle.Fill;

            this.BeginInit();

            Controls.Add(graphControl);

            // zedgraph tooltips will simply not disappear for a while, so suppress fading
            plottingToolTip.UseFading = false;

            #region Initial ZedGraph Settings

            graphPane.IsFontsScaled = false;

            // no outside border
            graphPane.Border.IsVisible = false;
            graphPane.Border.Width = 0f;

            Padding = new Padding(5, 1, 1, 1);
            PanelElement.PanelBorder.Width = 0f;
            graphPane.Margin.All = 8;
            graphPane.Margin.Top = 10;
            graphPane.XAxis.Scale.MaxGrace = 0;
            graphPane.XAxis.Scale.MinGrace = 0;

            graphPane.XAxis.MajorTic.IsBetweenLabels = true;

            graphPane.Legend.IsVisible = true;

            graphPane.Fill.Color = Color.White;
            PanelElement.PanelBorder.Width = 0f;

            #endregion

            #region Zooming in Graphs

            setAllowScrollZooming(false);

            #endregion

            // old stuff
            graphControl.Font = ChartDefaultFont;

            float fontsize = 12;
            graphPane.IsFontsScaled = false;
            graphPane.XAxis.Title.FontSpec.Size = fontsize;
            graphPane.YAxis.Title.FontSpec.Size = fontsize;
            graphPane.Title.FontSpec.Size = fontsize;
            graphPane.XAxis.Scale.FontSpec.Size = fontsize;
            graphPane.YAxis.Scale.FontSpec.Size = fontsize;

            // make sure it's not subbed before we sub it
            showPointValuesItem.Click -= showPointValuesItem_Click;

            showPointValuesItem.Click += showPointValuesItem_Click;

            graphPane.AxisChangeEvent -= graphPane_AxisChangeEvent;
            graphPane.AxisChangeEvent += graphPane_AxisChangeEvent;

            graphControl.ContextMenuBuilder -= graphControl_ContextMenuBuilder;
            graphControl.ContextMenuBuilder += graphControl_ContextMenuBuilder;

            graphControl.PointValueEvent -= graphControl_PointValueEvent;
            graphControl.PointValueEvent += graphControl_PointValueEvent;

            graphControl.MouseMove -= graphControl_MouseMove;
            graphControl.MouseMove += graphControl_MouseMove;

            graphControl.MouseLeave -= graphControl_MouseLeave;
            graphControl.MouseLeave += graphControl_MouseLeave;

            // point value handling
            graphControl.IsShowPointValues = false;

            this.EndInit();
        }

        private void SaveAsVectorGraphicItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sf = SmartFileDialog.getSaveFileDialog("SaveEMFChart");
            sf.Filter = "Enhanced MetaFile (*.emf)|*.emf";
            if (sf.ShowDialog() == DialogResult.OK) saveAsVectorGraphic(graphControl, sf.FileName);
        }

        /// <summary>
        /// The custom legend is created once with a font one point larger than the panel font. Each
        /// call refreshes it and hides ZedGraph's built-in legend.
        /// </summary>
        public CustomZedGraphLegend GetCustomZedGraphLegend()
        {
            if (customLegendPanel == null)
            {
                customLegendPanel = new CustomZedGraphLegend(new Font(Font.FontFamily, Font.Size + 1));
            }
            refreshCustomLegend();
            graphPane.Legend.IsVisible = false; // disable the default legend
            return customLegendPanel;
        }

        /// <summary>
        /// Marshals itself to the UI thread. It does nothing until GetCustomZedGraphLegend has
        /// created the panel.
        /// </summary>
        public void refreshCustomLegend()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(refreshCustomLegend));
                return;
            }
            if (customLegendPanel != null) customLegendPanel.Set(graphPane.CurveList);
        }

        private void showPointValuesItem_Click(object sender, EventArgs e)
        {
            showPointValuesItem.Checked = !showPointValuesItem.Checked;
        }

        public ToolStripMenuItem ShowPointValuesMenuItem => showPointValuesItem;


        // baselines will NOT work any other way.
        private void GenericTELVOTROChartPanel_HandleCreated(object sender, EventArgs e)
        {
            resetAxis();
            HandleCreated -= GenericTELVOTROChartPanel_HandleCreated;
        }

        // Validated is the first event to fire after the Graph control has been drawn. (everything has been fully initialized at that point)
        // Therefore the Axes values and baselines can now be properly initialized.
        private void GenericTELVOTROChartPanel_Validated(object sender, EventArgs e)
        {
            resetAxis();
            Validated -= GenericTELVOTROChartPanel_Validated;
        }

        private void graphPane_AxisChangeEvent(GraphPane pane)
        {
            OnAxisChanged(new AxisChangedEventArgs(pane.XAxis, pane.YAxis));
        }

        #region Zooming
        public void setZoom(ZoomSetting zoom)
        {
            setZoom(zoom.MinX, zoom.MaxX, zoom.MinY, zoom.MaxY);
        }

        /// <summary>
        /// The bitmap-backed Graphics only provides a reference device context for the metafile,
        /// and its size matches the control. The metafile is disposed before the device context is
        /// released, which finishes the file while the reference DC is still valid.
        /// </summary>
        public static void saveAsVectorGraphic(ZedGraphControl graphControl, string destination)
        {
            using (Bitmap bitmap = new Bitmap(graphControl.Width, graphControl.Height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                IntPtr hdc = g.GetHdc();
                try
                {
                    // The file at destination is created or overwritten here.
                    using (Metafile emf = new Metafile(destination, hdc))
                    using (Graphics gFile = Graphics.FromImage(emf))
                    {
                        gFile.SmoothingMode = SmoothingMode.HighQuality; 
                        gFile.TextRenderingHint = TextRenderingHint.AntiAlias;
                        graphControl.GraphPane.Draw(gFile);
                    }
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
            }
        }

        // overridden so that an extra AxisChange when all axis values are changed, this makes UI react faster.
        public void setZoom(double? minX, double? maxX, double? minY, double? maxY)
        {
            bool axisChanged = false;
            if (minX != null)
            {
                // not using isRangeSupported for now, even if a value is out of range ZedGraph clips it.
                graphPane.XAxis.Scale.Min = (double)minX;
                axisChanged = true;
            }

            if (maxX != null)
            {
                // not using isRangeSupported for now, even if a value is out of range ZedGraph clips it.
                graphPane.XAxis.Scale.Max = (double)maxX;
                axisChanged = true;
            }

            if (minY != null)
            {
                // not using isRangeSupported for now, even if a value is out of range ZedGraph clips it.
                graphPane.YAxis.Scale.Min = (double)minY;
                axisChanged = true;
            }

            if (maxY != null)
            {
                // not using isRangeSupported for now, even if a value is out of range ZedGraph clips it.
                graphPane.YAxis.Scale.Max = (double)maxY;
                axisChanged = true;
            }
            if (axisChanged)
            {
                // The pane rectangle is taken from the panel size plus one pixel before
                // AxisChange, so the scale is computed for the current size even if no resize has
                // happened yet.
                graphPane.Rect = new RectangleF(0f, 0f, Width + 1, Height + 1);
                graphPane.AxisChange();
                // don't let anyone change this Invalidate. For some reason, axis labeling blows up on very small scales if this is omitted (ZedGraph bug??)
                // The disappearance of this call usually makes axis labeling go completely nuts (all second auto-increments like minute increments et cetera)
                Invalidate();
                Refresh();
                // Original Issue:
                // Even though the variables are changed above, in practice, the change does not actually take effect in the graphPane until the next event happens
                // essentially the change is "on hold" until the next axis change event. (setting the axis goes from lazy to eager evaluation) This Code fixes it
                OnAxisChanged(new AxisChangedEventArgs(graphPane.XAxis, graphPane.YAxis));// to force the update within this function
            }
        }
        #endregion

        /// <summary>
        /// Causes GraphPane to Refresh Axes! MAKE SURE TO CALL base.OnResize!!
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // Only base.OnResize is marshalled to the UI thread, so a resize raised from another
            // thread skips the AxisChange below. The AxisChange is also skipped while the pane
            // rectangle still has zero size during startup.
            if (IsHandleCreated) // this first check is just for convenience, so not as many invokes are run
            {
                if (InvokeRequired) // really necessary to prevent weird déjà vu
                {
                    Invoke(new Action<EventArgs>(base.OnResize), e);
                }
                else
                {
                    try
                    {
                        base.OnResize(e); // force redraw (original call)
                        if (graphPane != null && graphPane.Rect.Height > 0 && graphPane.Rect.Width > 0) // proper validation upon startup required
                            // graphPane.Rect is updated at this point, therefore a simple AxisChange should suffice
                            graphPane.AxisChange();
                    }
                    catch (Exception)
                    {
                        //DO NOT REMOVE EMPTY TRY CATCH STATEMENT!!! May cause faults upon shutdown and at certain points in time otherwise.
                    } // UI Thread changes without proper InvokeRequired
                }
            }
        }

        public ZoomSetting getZoom()
        {
            return new ZoomSetting(graphPane.XAxis.Scale.Min, graphPane.XAxis.Scale.Max, graphPane.YAxis.Scale.Min, graphPane.YAxis.Scale.Max);
        }

        #region protected functions

        /// <summary>
        /// Setting Checked raises CheckedChanged, and through the crawled subscription this also
        /// stores the chart settings.
        /// </summary>
        public void showPointValues(bool show)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(showPointValues), show);
                return;
            }
            showPointValuesItem.Checked = show;
        }
        public bool ShowPointValues => showPointValuesItem.Checked;

        /// <summary>
        /// 0.10 zooms by ten percent per wheel step, and 0 turns wheel zooming off.
        /// </summary>
        public void setAllowScrollZooming(bool allow)
        { graphControl.ZoomStepFraction = (allow) ? .10f : 0; }

        public void setMouseScrollZooming(double stepFraction)
        { graphControl.ZoomStepFraction = stepFraction; }

        public bool IsZoomToMouseCenter
        {
            get { return graphControl.IsZoomOnMouseCenter; }
            set {
                graphControl.IsZoomOnMouseCenter = value;
            }
        }

        public bool IsEnableVZoom
        { 
            get { return graphControl.IsEnableVZoom; }

            set { graphControl.IsEnableVZoom = value; }
        }


        public bool IsEnableHZoom
        {
            get { return graphControl.IsEnableHZoom; }

            set { graphControl.IsEnableHZoom = value; }
        }

        public Font getFont(int size)
        {
            return new Font("monospaced", size);
        }

        public void setFontSize(int size)
        {
            Font replaced = graphControl.Font;
            graphControl.Font = getFont(size);
            // Only the fonts made here are owned; a control given an equal font keeps its old one.
            if (replaced != ChartDefaultFont && replaced != graphControl.Font) replaced.Dispose();

            graphPane.IsFontsScaled = false;

            graphPane.XAxis.Title.FontSpec.Size = size;
            graphPane.YAxis.Title.FontSpec.Size = size;
            graphPane.Title.FontSpec.Size = size;
            graphPane.XAxis.Scale.FontSpec.Size = size;
            graphPane.YAxis.Scale.FontSpec.Size = size;
        }

        public ZedGraphControl GraphControl { get => graphControl; }
        public GraphPane GraphPane { get => graphPane; }

        public override GraphPane getGraphPane()
        {
            return graphPane; 
        }

        #endregion

        #region context menu methods
        /// <summary>
        /// Returns null rather than an empty list when no items were added, so callers must check
        /// for null.
        /// </summary>
        protected List<ToolStripItem> CustomMenuItems
        {
            get
            {
                if (customToolStripItemsBase != null && customToolStripItemsBase.Count > 0)
                {
                    return customToolStripItemsBase;
                }
                return null;
            }
        }
        protected virtual List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            return new List<ToolStripItem>();
        }

        public void addCustomToolStripItem(ToolStripItem item)
        {
            customToolStripItemsBase.Add(item);
        }



        /// <summary>
        /// Crawls Tool Strip Item hierarchy for "MonitoredCheckBoxMenuItem" items.
        /// Usually the list is generated once at right click (every time!), but if settings
        /// are loaded before the first right click, this is necessary too.
        /// </summary>
        /// <returns></returns>
        protected virtual List<MonitoredCheckBoxMenuItem> crawlForMonitoredCheckBoxItems()
        {
            // The two built-in items always come first, so their keys are always present in stored
            // settings even when no custom items exist.
            List<MonitoredCheckBoxMenuItem> items = new List<MonitoredCheckBoxMenuItem>();
            items.Add(showLegendMenu);
            items.Add(showPointValuesItem);

            if (CustomMenuItems != null)
            {
                // crawl through basic items
                foreach (ToolStripItem item in CustomMenuItems)
                {
                    crawlToolStripItemRecursive(item, items);
                }
            }

            // I'm aware that this is wasteful from a performance perspective (multiple MonitoredCheckBoxItems get subscribed multiple times..),
            // however since it's an extremely low-frequency operation it's ok.
            foreach (MonitoredCheckBoxMenuItem item in items)
            {
                // This runs on every right click and settings load. Removing first keeps one
                // subscription per item, so one toggle causes one store.
                item.CheckedChanged -= Item_CheckedChanged; // prevent double subscriptions
                item.CheckedChanged += Item_CheckedChanged;
            }

            return items;
        }


        /// <summary>
        /// Automatically stores if the status of an item has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            ChartSettingsManager.getInstance().storeChartSettings(this);
        }

        /// <summary>
        /// Descends only through ToolStripMenuItem drop-downs. A monitored item's own children are
        /// not searched, because the first branch stops there.
        /// </summary>
        private void crawlToolStripItemRecursive(ToolStripItem parent, List<MonitoredCheckBoxMenuItem> items)
        {
            if (parent is MonitoredCheckBoxMenuItem)
            {
                items.Add((MonitoredCheckBoxMenuItem)parent);
            }
            else if (parent is ToolStripMenuItem)
            {
                // deeper crawling
                foreach (ToolStripItem item in ((ToolStripMenuItem)parent).DropDownItems)
                {
                    crawlToolStripItemRecursive(item, items);
                }
            }
        }

        /// <summary>
        /// ZedGraph rebuilds this menu on every right click. Its built-in entries are removed by
        /// tag, and this panel's own items are appended in a fixed order: point values, image,
        /// vector, separator, legend, custom and derived items, separator, default scale.
        /// </summary>
        protected virtual void graphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            // Remove all custom menu items
            List<ToolStripItem> toRemove = new List<ToolStripItem>();
            foreach (ToolStripItem item in menuStrip.Items)
            {
                // as per documentation
                if ((string)item.Tag == "undo_all" ||
                    (string)item.Tag == "unzoom" ||
                    (string)item.Tag == "save_as" ||
                    (string)item.Tag == "show_val")
                    toRemove.Add(item);
            }

            if (toRemove != null)
                for (int i = 0; i < toRemove.Count; i++)
                    menuStrip.Items.Remove(toRemove[i]);

            // Add the custom menu items

            // "Save Image As"
            ToolStripMenuItem saveImage = new ToolStripMenuItem("Save Image As...");

            // "Default Scaling"
            ToolStripMenuItem myScaleDefaultItem = new ToolStripMenuItem("Set Scale to Default");

            // remove "Show Val" menu item
            ToolStripItem showvalmenuitem = menuStrip.Items[menuStrip.Items.Count - 1];
            menuStrip.Items.Remove(showvalmenuitem);

            #region Value Scale

            showLegendMenu.Checked = graphPane.Legend.IsVisible;

            showLegendMenu.Click -= showLegendMenu_Click;

            showLegendMenu.Click += showLegendMenu_Click;

            myScaleDefaultItem.Click -= myScaleDefaultItem_Click;

            myScaleDefaultItem.Click += myScaleDefaultItem_Click;

            saveImage.Click -= saveImageAs_Click;

            saveImage.Click += saveImageAs_Click;


            #endregion

            menuStrip.Items.Add(showPointValuesItem);
            menuStrip.Items.Add(saveImage);
            menuStrip.Items.Add(saveAsVectorGraphicItem);
            menuStrip.Items.Add(new ToolStripSeparator());


            // With a custom legend the built-in legend is hidden, so the Show Legend toggle is
            // left out.
            if (customLegendPanel == null) menuStrip.Items.Add(showLegendMenu);

            // add generic and plot specific menu items (items with value "null" will not be added)
            List<ToolStripItem> plotSpecificMenuItems = new List<ToolStripItem>();
            plotSpecificMenuItems.SaveAddRange(CustomMenuItems);
            plotSpecificMenuItems.SaveAddRange(getDerivedPlotSpecificMenuItems());
            // Null entries are skipped, and the closing separator is added only if at least one
            // real item was added.
            if (plotSpecificMenuItems != null && plotSpecificMenuItems.Count > 0)
            {
                bool menuItemsBeforeHadBeenAdded = false;
                foreach (ToolStripItem i in plotSpecificMenuItems)
                {
                    if (i != null)
                    {
                        menuStrip.Items.Add(i);
                        menuItemsBeforeHadBeenAdded = true;
                    }
                }

                if (menuItemsBeforeHadBeenAdded) menuStrip.Items.Add(new ToolStripSeparator());
            }

            menuStrip.Items.Add(myScaleDefaultItem);

            // Called for its side effect. Every monitored checkbox, including custom items added
            // after construction, gets subscribed so that a toggle is stored right away.
            crawlForMonitoredCheckBoxItems(); // CRAWLING
        }

        private void saveImageAs_Click(object sender, EventArgs e)
        {
            RequestImageExportArgs args = new RequestImageExportArgs();
            args.ExportFileName = FileUtil.toValidFileName(getTitle());
            RequestImageExportFileName?.Invoke(this, args);

            //openfiledialog not really necessary, image export panel provides sufficient controls
            ImageExportPanel ep = new ImageExportPanel(graphControl, args.ExportFileName);
            ep.Show();
        }

        private void myScaleDefaultItem_Click(object sender, EventArgs e)
        {
            resetAxis();
        }
        #endregion

        public virtual TextObj addTextItem(string text, double x, double y, CoordType coordType, Color c, float fontSize = 12.0f, bool border = false, AlignH alignH = AlignH.Left, AlignV alignV = AlignV.Center)
        {
            TextObj textObj = new TextObj(text, x, y, coordType, alignH, alignV);
            textObj.FontSpec.Border.IsVisible = border;
            textObj.FontSpec.FontColor = c;
            textObj.FontSpec.Size = fontSize;
            // graphPane.YAxis.Scale.Max is a tad low when autoscaling
            textObj.FontSpec.Border.InflateFactor = 1.2f;
            textObj.FontSpec.Fill.Color = Color.FromArgb(150, Color.White);
            textObj.FontSpec.Fill.IsVisible = false;
            textObj.IsClippedToChartRect = true;
            textObj.ZOrder = ZOrder.A_InFront; // neccessary to render on top of everything else

            graphPane.GraphObjList.Add(textObj);
            return textObj;
        }

        public void RemoveObjectItem(GraphObj obj)
        {
            if(obj != null) graphPane.GraphObjList.Remove(obj);
        }

        public void AddObjectItem(GraphObj obj)
        {
            if (obj != null) graphPane.GraphObjList.Add(obj);
        }

        // same thing as with textItems
        // borders are not actually removed if the user clicks "remove all objects" on the chart
        public virtual BoxObj addBoxItem(double x, double y, double width, double height, CoordType coordType, Color lineColor, Color fillColor, System.Drawing.Drawing2D.DashStyle dashStyle)
        {
            BoxObj box = new BoxObj(x, y, width, height, lineColor, fillColor);
            box.Border.Style = dashStyle;
            box.Location.CoordinateFrame = coordType;
            box.IsClippedToChartRect = true;
            box.ZOrder = ZOrder.E_BehindCurves; // this lets the gridlines (on certain axis) draw over the box
            graphPane.GraphObjList.Add(box);
            return box;
        }

        /// <summary>
        /// yValues must be at least as long as xValues, or an IndexOutOfRangeException is thrown.
        /// Extra y values are ignored.
        /// </summary>
        public virtual PolyObj addPolynom(double[] xValues, double[] yValues, CoordType coordType, Color lineColor, Color fillColor, System.Drawing.Drawing2D.DashStyle dashStyle)
        {
            // create polygon
            PointD[] points = new PointD[xValues.Length];
            for (int i = 0; i < xValues.Length; i++)
            {
                points[i] = new PointD(xValues[i], yValues[i]);
            }

            PolyObj poly = new PolyObj(points, lineColor, fillColor);
            poly.Location.CoordinateFrame = coordType;
            poly.Border.Style = dashStyle;
            poly.IsClippedToChartRect = true;
            poly.ZOrder = ZOrder.E_BehindCurves; // this lets the gridlines (on certain axis) draw over the box
            graphPane.GraphObjList.Add(poly);

            return poly;
        }

        public virtual LineObj addLineItem(double xFrom, double yFrom, double xTo, double yTo, CoordType coordType, Color c, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
        {
            LineObj line = new LineObj(c, xFrom, yFrom, xTo, yTo);
            line.Location.CoordinateFrame = coordType;
            line.Line.Style = dashStyle;
            line.Line.Width = width;
            line.IsClippedToChartRect = true;
            graphPane.GraphObjList.Add(line);
            return line;
        }

        public virtual void setTitle(string title)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string>(setTitle), title);
                return;
            }
            if (String.IsNullOrEmpty(title) == false)
            {
                graphPane.Title.Text = title;
            }
            else
            {
                graphPane.Title.Text = "";
            }
        }

        public string getTitle()
        {
            return graphPane.Title.Text;
        }

        /// <summary>
        /// The field is stored before the call is marshalled to the UI thread, so tooltips see the
        /// new label even before the pane title is updated. A null label becomes an empty title but
        /// stays null in the field.
        /// </summary>
        public void setXLabel(string xlabel)
        {
            xAxisLabel = xlabel;
            if (InvokeRequired)
            {
                Invoke(new Action<string>(setXLabel), xlabel);
                return;
            }
            if (String.IsNullOrEmpty(xlabel) == false)
            {
                graphPane.XAxis.Title.Text = xlabel;
            }
            else
            {
                graphPane.XAxis.Title.Text = "";
            }
        }

        public string getXLabel()
        {
            return xAxisLabel;
        }

        /// <summary>
        /// The same order as setXLabel: the field first, then the pane title on the UI thread.
        /// </summary>
        public virtual void setYLabel(string ylabel)
        {
            yAxisLabel = ylabel;
            if (InvokeRequired)
            {
                Invoke(new Action<string>(setYLabel), ylabel);
                return;
            }
            if (String.IsNullOrEmpty(ylabel) == false)
            {
                graphPane.YAxis.Title.Text = ylabel;
            }
            else
            {
                graphPane.YAxis.Title.Text = "";
            }
        }

        public ZoomSetting DefaultZoomLevel { 
            get { return defaultZoom; } 
            set { 
                defaultZoom = value; 
            } 
        }

        /// <summary>
        /// Restores ZedGraph's original scale, then applies DefaultZoomLevel if one is set.
        /// Otherwise the Y minimum is clamped to at most zero: an auto minimum of 5 becomes 0,
        /// while -3 stays -3. X and the Y maximum are left as they are.
        /// </summary>
        public virtual void resetAxis()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(resetAxis));
                return;
            }
            try
            {
                graphControl.RestoreScale(graphPane);

                // When DefaultZoomLevel is set, its null bounds keep whatever RestoreScale
                // produced.
                if (DefaultZoomLevel != null) setZoom(DefaultZoomLevel);
                else setZoom(null, null, Math.Min(0, graphPane.YAxis.Scale.Min), null);
                graphControl.AxisChange();
                graphPane.AxisChange();

                // A custom legend only shows the curves it was last given, so it is refreshed
                // after every reset.
                refreshCustomLegend(); // for software that uses custom legends
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void showLegendMenu_Click(object sender, EventArgs e)
        {
            ((ToolStripMenuItem)sender).Checked = !((ToolStripMenuItem)sender).Checked;
            showLegend(((ToolStripMenuItem)sender).Checked);
        }

        public void showLegend(bool show)
        {
            graphPane.Legend.IsVisible = show;
            graphControl.Refresh();
        }

        protected virtual void OnAxisChanged(AxisChangedEventArgs e)
        {
            // Invokes
            AxisChanged?.Invoke(this, e);
        }


        /// <summary>
        /// The assignment is skipped when the value is unchanged. These setters do not call
        /// AxisChange or raise AxisChanged; setZoom does both.
        /// </summary>
        public override void setMaxX(double max)
        {
            if (graphPane.XAxis.Scale.Max != max) graphPane.XAxis.Scale.Max = max;
        }

        public override void setMinX(double min)
        {
            if (graphPane.XAxis.Scale.Min != min) graphPane.XAxis.Scale.Min = min;
        }

        public override void setMaxY(double max)
        {
            if (graphPane.YAxis.Scale.Max != max) graphPane.YAxis.Scale.Max = max;
        }

        public override void setMinY(double min)
        {
            if (graphPane.YAxis.Scale.Min != min) graphPane.YAxis.Scale.Min = min;
        }

        /// <summary>
        /// Used both by ZedGraph's own point-value display and by the hover tooltip. The result has
        /// two lines with the stored axis label fields, not the pane titles. For example, with
        /// labels "t" and "v", x=2 and y=0.5 it gives "t: 2\nv: 0.5". The "G" format keeps full
        /// precision.
        /// </summary>
        private string graphControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            double x = curve[iPt].X;
            double y = curve[iPt].Y;

            const string format = "G"; //General format shows as many digits as precision allows
            string xValue = x.ToString(format);
            string yValue = y.ToString(format);

            if (customXAxisScale != null) xValue = customXAxisScale.getScaleValue(x);
            if (customYAxisScale != null) yValue = customYAxisScale.getScaleValue(y);

            return xAxisLabel + ": " + xValue + "\n" + yAxisLabel + ": " + yValue;
        }

        /// <summary>
        /// Used for mouse over tooltips
        /// </summary>
        public ICustomAxisScale CustomXAxisScale
        {
            get => customXAxisScale;
            // The handler is attached only on a change from null to non-null and detached only on
            // a change from non-null to null. Swapping one scale for another keeps the single
            // existing subscription.
            set
            {
                if (customXAxisScale != null && value == null)
                {
                    graphPane.XAxis.ScaleFormatEvent -= XAxis_ScaleFormatEvent;
                }
                if (customXAxisScale == null && value != null)
                {
                    graphPane.XAxis.ScaleFormatEvent -= XAxis_ScaleFormatEvent;
                    graphPane.XAxis.ScaleFormatEvent += XAxis_ScaleFormatEvent;
                }

                customXAxisScale = value;
            }

        }

        //sender is always the graph pane on which this graph is subscribed
        private string XAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            if (customXAxisScale != null) return customXAxisScale.getScaleValue(val);
            return val.ToString("F");
        }


        /// <summary>
        /// Used for mouse over tooltips
        /// </summary>
        public ICustomAxisScale CustomYAxisScale
        {
            get => customYAxisScale;
            // The same transition rules as CustomXAxisScale, applied to the Y axis.
            set
            {
                if (customYAxisScale != null && value == null)
                {
                    graphPane.YAxis.ScaleFormatEvent -= YAxis_ScaleFormatEvent;
                }
                if (customYAxisScale == null && value != null)
                {
                    graphPane.YAxis.ScaleFormatEvent -= YAxis_ScaleFormatEvent;
                    graphPane.YAxis.ScaleFormatEvent += YAxis_ScaleFormatEvent;
                }

                customYAxisScale = value;
            }
        }

        //sender is always the graph pane on which this graph is subscribed
        private string YAxis_ScaleFormatEvent(GraphPane pane, Axis axis, double val, int index)
        {
            if (customYAxisScale != null) return customYAxisScale.getScaleValue(val);
            return val.ToString("F");
        }


        // tooltips adapted from: https://stackoverflow.com/a/12083387
        private int lastIndex = -1;
        private CurveItem lastCurve = null;
        /// <summary>
        /// The tooltip is shown only when point values are enabled. It is redrawn only when the
        /// nearest curve or index changes or when no text is showing, so small moves over the same
        /// point do not make it flicker. It is offset 10 pixels right and down from the cursor.
        /// </summary>
        private void graphControl_MouseMove(object sender, MouseEventArgs e)
        {
            //convert from screen coordinates to actual pixel coordinates
            double xVal = 0.0f;
            double yVal = 0.0f;
            try
            {
                if (showPointValuesItem.Checked)
                {
                    graphPane.ReverseTransform(e.Location, out xVal, out yVal);

                    //get the nearest curve under the cursor, return null if nothing is near the cursor
                    CurveItem curve;
                    int index;

                    // FindNearestPoint can report success with an index outside the curve, so the
                    // bounds are checked before reading the point.
                    if (graphPane.FindNearestPoint(new PointF(e.X, e.Y), out curve, out index))
                    {
                        if (curve != null &&
                            index >= 0 &&
                            index < curve.NPts)
                        {
                            plottingToolTip.ToolTipTitle = getDataPointHoverHeader(curve,index);
                            string pointValue = graphControl_PointValueEvent(graphControl, graphPane, curve, index);
                            bool indexchanged = curve != lastCurve || lastIndex != index;
                            if (String.IsNullOrEmpty(plottingToolTip.GetToolTip(graphControl)) || indexchanged)
                                plottingToolTip.Show(pointValue + " ", graphControl, e.X + 10, e.Y + 10);

                        }
                        // These are updated even when the bounds check fails, so the next valid
                        // hit on the same curve and index does not count as a change.
                        lastIndex = index;
                        lastCurve = curve;
                    }
                }
            }
            catch { }
        }

        protected virtual string getDataPointHoverHeader(CurveItem hoveredItem, int hoveredIndex)
        {
           return  hoveredItem.Label.Text;
        }

        private void graphControl_MouseLeave(object sender, EventArgs e)
        {
            if (plottingToolTip != null) plottingToolTip.Hide(graphControl);
        }

        #region internal zoomsetting class

        public class ZoomSetting
        {
            public readonly double? MinX;
            public readonly double? MaxX;
            public readonly double? MinY;
            public readonly double? MaxY;

            public ZoomSetting(double? xMin, double? xMax, double? yMin, double? yMax)
            {
                MinX = xMin;
                MaxX = xMax;
                MinY = yMin;
                MaxY = yMax;
            }

            /// <summary>
            /// Nullable comparison, so two unset bounds count as equal and an unset bound never
            /// equals a set one. GetHashCode is not overridden to match.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is ZoomSetting setting)
                {
                    return this.MinX == setting.MinX && this.MaxX == setting.MaxX && this.MinY == setting.MinY && this.MaxY == setting.MaxY;
                }

                return false;
            }
        }
        #endregion
    }

    #endregion
}
