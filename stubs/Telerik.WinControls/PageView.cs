// Stand-in for Telerik.WinControls.UI.RadPageView: a strip of tab buttons over a content area that
// shows the selected page. Changing the page raises SelectedPageChanging (cancellable) and
// SelectedPageChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Builds the page view from a FlowLayoutPanel of flat buttons docked on top and a fill panel
    /// below. The page collection tells its owner of each add and clear, and each button's Tag
    /// holds its page. Showing a page swaps it into the content panel and bolds its button.
    /// </summary>
    [Flags]
    public enum StripViewButtons { None = 0, LeftScrollButton = 1, RightScrollButton = 2, Close = 4, ItemList = 8 }

    public class RadPageViewCancelEventArgs : CancelEventArgs
    {
        public RadPageViewCancelEventArgs(RadPageViewPage page)
        {
            Page = page;
        }

        public RadPageViewPage Page { get; private set; }
    }

    public class RadPageViewPage : Panel
    {
    }

    public class RadPageViewContentArea
    {
        private readonly Panel panel;

        internal RadPageViewContentArea(Panel panel)
        {
            this.panel = panel;
        }

        public Color BackColor
        {
            get { return panel.BackColor; }
            set { panel.BackColor = value; }
        }

        public Padding Padding
        {
            get { return panel.Padding; }
            set { panel.Padding = value; }
        }

        public Color BorderColor { get; set; }
    }

    public class RadPageViewItemContainer
    {
        private readonly Control strip;

        internal RadPageViewItemContainer(Control strip)
        {
            this.strip = strip;
        }

        public ElementVisibility Visibility
        {
            get { return strip.Visible ? ElementVisibility.Visible : ElementVisibility.Collapsed; }
            set { strip.Visible = value == ElementVisibility.Visible; }
        }
    }

    public class RadPageViewStripElement
    {
        private readonly RadPageView owner;

        internal RadPageViewStripElement(RadPageView owner, Control strip, Panel content)
        {
            this.owner = owner;
            ItemContainer = new RadPageViewItemContainer(strip);
            ContentArea = new RadPageViewContentArea(content);
        }

        public RadPageViewItemContainer ItemContainer { get; private set; }

        public RadPageViewContentArea ContentArea { get; private set; }

        /// <summary>
        /// StripButtons is only stored here, and no scroll, close or item-list buttons appear. In
        /// Telerik these flags choose the buttons shown on the strip.
        /// </summary>
        public StripViewButtons StripButtons { get; set; }

        public Color BackColor { get; set; }

        public Padding Padding
        {
            get { return owner.Padding; }
            set { owner.Padding = value; }
        }
    }

    public class RadPageViewPageCollection : IEnumerable<RadPageViewPage>
    {
        private readonly RadPageView owner;
        private readonly List<RadPageViewPage> pages = new List<RadPageViewPage>();

        internal RadPageViewPageCollection(RadPageView owner)
        {
            this.owner = owner;
        }

        public int Count { get { return pages.Count; } }

        public RadPageViewPage this[int index] { get { return pages[index]; } }

        public void Add(RadPageViewPage page)
        {
            pages.Add(page);
            owner.pageAdded(page);
        }

        public void Clear()
        {
            pages.Clear();
            owner.pagesCleared();
        }

        public IEnumerator<RadPageViewPage> GetEnumerator()
        {
            return pages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RadPageView : Panel
    {
        private readonly FlowLayoutPanel strip = new FlowLayoutPanel();
        private readonly Panel content = new Panel();
        private readonly RadPageViewPageCollection pages;
        private readonly RadPageViewStripElement viewElement;
        private RadPageViewPage selected;

        public RadPageView()
        {
            pages = new RadPageViewPageCollection(this);
            strip.Dock = DockStyle.Top;
            strip.AutoSize = true;
            strip.WrapContents = false;
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
            Controls.Add(strip);
            viewElement = new RadPageViewStripElement(this, strip, content);
        }

        public event EventHandler<RadPageViewCancelEventArgs> SelectedPageChanging;

        public event EventHandler SelectedPageChanged;

        public RadPageViewPageCollection Pages { get { return pages; } }

        public RadPageViewStripElement ViewElement { get { return viewElement; } }

        public RadPageViewPage SelectedPage
        {
            get { return selected; }
            set
            {
                if (value == selected)
                    return;
                RadPageViewCancelEventArgs changing = new RadPageViewCancelEventArgs(value);
                if (SelectedPageChanging != null)
                    SelectedPageChanging(this, changing);
                if (changing.Cancel)
                    return;
                showPage(value);
                if (SelectedPageChanged != null)
                    SelectedPageChanged(this, EventArgs.Empty);
            }
        }

        private void showPage(RadPageViewPage page)
        {
            selected = page;
            content.Controls.Clear();
            if (page != null)
            {
                page.Dock = DockStyle.Fill;
                content.Controls.Add(page);
            }
            foreach (Control button in strip.Controls)
                button.Font = new Font(Font, button.Tag == page ? FontStyle.Bold : FontStyle.Regular);
        }

        internal void pageAdded(RadPageViewPage page)
        {
            Button button = new Button();
            // The tab caption is copied once, when the page is added, so a later change to the
            // page's Text leaves the button unchanged. Telerik's tab follows the page's Text.
            button.Text = page.Text;
            button.Tag = page;
            button.AutoSize = true;
            button.FlatStyle = FlatStyle.Flat;
            button.Click += (s, e) => SelectedPage = page;
            strip.Controls.Add(button);
            if (selected == null)
                showPage(page);
        }

        internal void pagesCleared()
        {
            strip.Controls.Clear();
            showPage(null);
        }
    }
}
