// Stand-in for Telerik.WinControls.UI panels, labels, text boxes and the split container, built on
// the WinForms controls they derive from. Styling members only hold their values.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI.Docking;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Maps the panel-style controls onto plain WinForms panels and labels. The split container is
    /// the one with logic: on every layout pass it places each SplitPanel from its SizeInfo, and it
    /// gives leftover pixels to the last relative panel unless that panel has a maximum.
    /// </summary>
    public class BorderPrimitive
    {
        public float Width { get; set; }
        public BorderBoxStyle BoxStyle { get; set; }
        public float TopWidth { get; set; }
        public float BottomWidth { get; set; }
        public float LeftWidth { get; set; }
        public float RightWidth { get; set; }
        public Color TopColor { get; set; }
        public Color RightColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class RadPanelElement
    {
        private readonly BorderPrimitive border = new BorderPrimitive();
        public BorderPrimitive PanelBorder { get { return border; } }
        public BorderPrimitive Border { get { return border; } }
        public Color BackColor { get; set; }
    }

    public class RadPanel : Panel
    {
        private readonly RadPanelElement element = new RadPanelElement();

        public RadPanelElement PanelElement { get { return element; } }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }

    public class RadLabel : Label
    {
        public ContentAlignment TextAlignment
        {
            get { return TextAlign; }
            set { TextAlign = value; }
        }

        public ContentAlignment ImageAlignment
        {
            get { return ImageAlign; }
            set { ImageAlign = value; }
        }
    }

    public class RadTextBox : TextBox
    {
    }

    public class RadScrollBar
    {
        private readonly ScrollProperties scroll;

        internal RadScrollBar(ScrollProperties scroll)
        {
            this.scroll = scroll;
        }

        public int Maximum { get { return scroll.Maximum; } }

        public int Value
        {
            get { return scroll.Value; }
            set { scroll.Value = Math.Max(scroll.Minimum, Math.Min(value, scroll.Maximum)); }
        }
    }

    public class RadScrollablePanel : Panel
    {
        private readonly RadPanelElement element = new RadPanelElement();

        public RadPanelElement PanelElement { get { return element; } }

        public RadScrollBar VerticalScrollbar { get { return new RadScrollBar(VerticalScroll); } }
    }

    public class SplitPanelSizeInfo
    {
        public SplitPanelSizeInfo()
        {
            SizeMode = SplitPanelSizeMode.Auto;
            RelativeRatio = new SizeF(1f, 1f);
        }

        public SplitPanelSizeMode SizeMode { get; set; }
        public Size AbsoluteSize { get; set; }
        public SizeF RelativeRatio { get; set; }
        public Size MaximumSize { get; set; }
        public Size MinimumSize { get; set; }
    }

    public class SplitPanel : Panel
    {
        private readonly SplitPanelSizeInfo sizeInfo = new SplitPanelSizeInfo();
        private readonly RadPanelElement element = new RadPanelElement();

        public SplitPanelSizeInfo SizeInfo { get { return sizeInfo; } }

        public RadPanelElement SplitPanelElement { get { return element; } }
    }

    public class SplitPanelCollection : List<SplitPanel>
    {
        private readonly RadSplitContainer owner;

        internal SplitPanelCollection(RadSplitContainer owner)
        {
            this.owner = owner;
        }

        public new void Add(SplitPanel panel)
        {
            base.Add(panel);
            owner.Controls.Add(panel);
            owner.PerformLayout();
        }
    }

    /// <summary>
    /// Lays its panels out side by side (Orientation.Vertical, the splitters stand upright) or
    /// stacked (Horizontal). An Absolute panel takes its AbsoluteSize; the other panels share the
    /// rest by their RelativeRatio, each kept within its MinimumSize and MaximumSize.
    /// </summary>
    public class RadSplitContainer : Panel
    {
        private readonly SplitPanelCollection panels;

        public RadSplitContainer()
        {
            panels = new SplitPanelCollection(this);
            Orientation = Orientation.Vertical;
            SplitterWidth = 4;
        }

        public SplitPanelCollection SplitPanels { get { return panels; } }

        public Orientation Orientation { get; set; }

        public bool EnableTheming { get; set; }

        public int SplitterWidth { get; set; }

        /// <summary>
        /// Unlike Telerik's RadSplitContainer, no splitter is drawn or can be dragged here. The
        /// SplitterWidth gaps stay empty, and sizes change only through SizeInfo.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (panels.Count == 0)
                return;
            bool sideBySide = Orientation == Orientation.Vertical;
            Rectangle area = DisplayRectangle;
            int total = (sideBySide ? area.Width : area.Height) - SplitterWidth * (panels.Count - 1);
            int[] sizes = new int[panels.Count];
            int rest = total;
            float ratioSum = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                SplitPanelSizeInfo info = panels[i].SizeInfo;
                if (info.SizeMode == SplitPanelSizeMode.Absolute)
                {
                    sizes[i] = sideBySide ? info.AbsoluteSize.Width : info.AbsoluteSize.Height;
                    rest -= sizes[i];
                }
                else
                    ratioSum += sideBySide ? info.RelativeRatio.Width : info.RelativeRatio.Height;
            }
            int last = -1;
            for (int i = 0; i < panels.Count; i++)
            {
                SplitPanelSizeInfo info = panels[i].SizeInfo;
                if (info.SizeMode == SplitPanelSizeMode.Absolute)
                    continue;
                float ratio = sideBySide ? info.RelativeRatio.Width : info.RelativeRatio.Height;
                int size = ratioSum > 0 ? (int)(Math.Max(rest, 0) * ratio / ratioSum) : 0;
                int min = sideBySide ? info.MinimumSize.Width : info.MinimumSize.Height;
                int max = sideBySide ? info.MaximumSize.Width : info.MaximumSize.Height;
                if (max > 0)
                    size = Math.Min(size, max);
                sizes[i] = Math.Max(size, min);
                last = i;
            }
            if (last >= 0)
            {
                int used = 0;
                foreach (int s in sizes)
                    used += s;
                SplitPanelSizeInfo info = panels[last].SizeInfo;
                int max = sideBySide ? info.MaximumSize.Width : info.MaximumSize.Height;
                if (max <= 0)
                    sizes[last] = Math.Max(0, sizes[last] + total - used);
            }
            int pos = sideBySide ? area.Left : area.Top;
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Dock = DockStyle.None;
                panels[i].Bounds = sideBySide
                    ? new Rectangle(pos, area.Top, sizes[i], area.Height)
                    : new Rectangle(area.Left, pos, area.Width, sizes[i]);
                pos += sizes[i] + SplitterWidth;
            }
        }
    }
}
