using EnvironmentVariables;
using GuiTemplates;
using PropertiesManagerNS.PropertyItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements 
{    
    /// <summary>
    /// Shows a property collection as two aligned columns: names in the left table, editors in the
    /// right table, one row per shown item. Nested sub-collections follow their parent row,
    /// indented.
    /// </summary>
    public class PropertiesPanel : RadPanel
    {
        private SoftwareVersionType softwareVersion = SoftwareVersionType.UNKNOWN;
        /// <summary>
        /// One per panel, so ClearItems removes only this panel's tooltips.
        /// </summary>
        private ToolTip tip = new TooltipTemplate(null); 

        private RadScrollablePanel scrollPanel = new RadScrollablePanel();
        private SplitContainerTemplate splitContainer = new SplitContainerTemplate(Orientation.Vertical, 3, System.Drawing.Color.White);
        private TableLayoutPanel left = new TableLayoutPanel();
        private TableLayoutPanel right = new TableLayoutPanel();

        private PropertiesCollection properties; // must be set using setPropertiesCollection.
        private bool readonlyMode = false;

        /// <summary>
        /// Owns every item built for display, including sub-collection items, so they can be
        /// disposed together when the collection changes or the panel is disposed.
        /// </summary>
        private List<AbstractPropertyItem> uiElementsThatNeedDisposal = new List<AbstractPropertyItem>();
        /// <summary>
        /// The items a refresh replaced. A refresh runs inside the event of one of them, so they
        /// are disposed at the next clear.
        /// </summary>
        private List<AbstractPropertyItem> replacedItems = new List<AbstractPropertyItem>();

        public event EventHandler<PropertyCreatingEventArgs> PropertyItemCreating; // this is an event passed from each UIProperty and triggered for each UI element that is to be created -> can be used to alter the appearance

        /// <summary>
        /// Initializes a property manager panel that can be embedded into other panels
        /// </summary>
        /// <param name="softwareVersion"></param>
        public PropertiesPanel(SoftwareVersionType softwareVersion)
        {
            this.softwareVersion = softwareVersion;

            this.Dock = DockStyle.Fill;
            base.Padding = new Padding(1);
            base.PanelElement.PanelBorder.Width = 0;
            this.BackColor = System.Drawing.Color.White;

            right.Padding = new Padding(0, 3, 0, 0);
            left.Padding = new Padding(14, 3, 0, 0);

            left.Dock = DockStyle.Fill;
            right.Dock = DockStyle.Fill;

            RadPanel borderPanel = new RadPanel();
            borderPanel.Dock = DockStyle.Fill;
            borderPanel.PanelElement.PanelBorder.BoxStyle = BorderBoxStyle.FourBorders;
            borderPanel.Padding = new Padding(1);
            borderPanel.PanelElement.PanelBorder.TopWidth = 0;
            borderPanel.PanelElement.PanelBorder.BottomWidth = 0;
            borderPanel.PanelElement.PanelBorder.LeftWidth = 0;
            borderPanel.PanelElement.PanelBorder.RightWidth = 1f;
            borderPanel.PanelElement.PanelBorder.RightColor = TemplateColors.BORDER_LIGHT;
            borderPanel.Controls.Add(left);

            splitContainer.Orientation = Orientation.Vertical;
            Telerik.WinControls.UI.SplitPanel leftPanel = new Telerik.WinControls.UI.SplitPanel();
            Telerik.WinControls.UI.SplitPanel rightPanel = new Telerik.WinControls.UI.SplitPanel();
            leftPanel.Controls.Add(borderPanel);
            rightPanel.Controls.Add(right);

            splitContainer.SplitPanels.Add(leftPanel);
            splitContainer.SplitPanels.Add(rightPanel);
            splitContainer.Dock = DockStyle.Fill;
            
            scrollPanel.AutoScroll = true;
            scrollPanel.Dock = DockStyle.Fill;
            scrollPanel.PanelElement.Border.Width = 0;
            scrollPanel.Controls.Add(splitContainer);
            this.Controls.Add(scrollPanel);

            leftPanel.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Absolute;
            leftPanel.SizeInfo.AbsoluteSize = new System.Drawing.Size(240, 60);
            leftPanel.AutoScroll = true;
            rightPanel.AutoScroll = true;
        }

        /// <summary>
        /// Sets the Collection to be displayed on this panel and specifies whether the panel content will be readonly / non-editable
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="readonlyMode"></param>
        internal void setPropertiesCollection(PropertiesCollection properties, bool readonlyMode)
        {
            // Clears with disposal before swapping the collection, so items built from the old
            // collection are released. build must run afterwards, because rebuild reads properties
            // without a null check.
            this.readonlyMode = readonlyMode;
            ClearItems(false);
            this.properties = properties;
        }

        /// <summary>
        /// Builds the UI from the properties item list
        /// </summary>
        public void build()
        {
            rebuild(false);
        }

        /// <summary>
        /// Refreshes the UI elements so they display current property values
        /// </summary>
        public void triggerRefresh()
        {
            rebuild(true);
        }

        private void rebuild(bool fromChangedProperty)
        {
            // Saved before clearing so the user keeps their scroll position after a refresh.
            int verticalVal = this.scrollPanel.VerticalScrollbar.Value;

            this.BeginInit();
            // A refresh keeps the old items undisposed until the next clear, since the item that
            // asked for it is still in its own event.
            ClearItems(fromChangedProperty);                
            left.SuspendLayout();
            right.SuspendLayout();

            List<AbstractPropertyItem> tmp = properties.buildUIObjectList(true);
            // Sorting before adding fixes row order, because rows are appended to both tables in
            // lockstep.
            tmp = tmp.OrderBy(x => x.getSortingKey()).ToList();

            foreach (AbstractPropertyItem propertyItem in tmp)
                addProperty(propertyItem);

            uiElementsThatNeedDisposal.AddRange(tmp);

            // workaround: a transparent label placed at the last row fills the white space beneath the properties
            Label filler = new Label();
            filler.BackColor = System.Drawing.Color.Transparent;
            // Re-added because ClearItems removed every control from the scroll panel.
            this.scrollPanel.Controls.Add(this.splitContainer);

            left.ResumeLayout();
            right.ResumeLayout();
            this.EndInit();

            // Reads Top only after ResumeLayout and EndInit, when the rows have their final
            // positions. With no rows the label stays at the top.
            if (right.Controls.Count > 0)
            {
                filler.Top = right.Controls[right.Controls.Count - 1].Top;
            }

            this.scrollPanel.Controls.Add(filler);
            this.scrollPanel.PerformLayout();
            // Clamped because the content may now be shorter. For example, a saved value of 400
            // with a new Maximum of 250 gives 250.
            this.scrollPanel.VerticalScrollbar.Value = Math.Min(verticalVal, this.scrollPanel.VerticalScrollbar.Maximum);
            this.scrollPanel.PerformLayout();
        }

        /// <summary>
        /// Disposes the items an earlier refresh replaced. fromRebuild true then keeps the current
        /// items alive, to be disposed at the next clear, and only drops their controls. false
        /// also disposes them and empties the ownership list.
        /// </summary>
        public void ClearItems(bool fromRebuild)
        {
            foreach (AbstractPropertyItem c in replacedItems)
                c.Dispose();
            replacedItems.Clear();
            // The filler label of the last build is the panel's own.
            foreach (Label filler in scrollPanel.Controls.OfType<Label>().ToList())
                filler.Dispose();
            scrollPanel.Controls.Clear();
            tip.RemoveAll();
            // The left-column labels, and the right-column labels shown in place of an item's
            // control, are disposed here. The items' own controls are released with the items.
            foreach (Control c in left.Controls.Cast<Control>().ToList())
                c.Dispose();
            foreach (Control c in right.Controls.Cast<Control>().Where(c => !uiElementsThatNeedDisposal.Any(i => i.getControlElement() == c)).ToList())
                c.Dispose();
            left.Controls.Clear();
            right.Controls.Clear();
            left.RowStyles.Clear();
            right.RowStyles.Clear();

            if (!fromRebuild)
            {
                foreach (AbstractPropertyItem c in uiElementsThatNeedDisposal)
                    c.Dispose();
            }
            else
                replacedItems.AddRange(uiElementsThatNeedDisposal);
            uiElementsThatNeedDisposal.Clear();
        }

        /// <summary>
        /// Runs with every disposal, also when the hosting form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PropertyItemCreating = null;
                ClearItems(false);
                tip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnPropertyItemCreating(PropertyCreatingEventArgs args)
        {
            if (PropertyItemCreating != null)
                PropertyItemCreating(this, args);
        }

        /// <summary>
        /// Returns true only when a row was actually added. Children are added only under a shown
        /// parent, so hidden groups hide their whole subtree.
        /// </summary>
        private bool addProperty(AbstractPropertyItem item, int level = 0)
        {
            bool controlShown = false; // specifies if a visible Control element is added

            string name = item.getName();
            PropertyCreatingEventArgs e = new PropertyCreatingEventArgs(item, name);
            OnPropertyItemCreating(e);
            // Handlers can suppress an item entirely. The item then gets no row and no children.
            if (!e.Visible)
                return false;

            CustomTextBox label = new CustomTextBox();                
            item.setView(this);            
            Control additionalProperty = item.getControlElement();            
            additionalProperty.Margin = new Padding(1);

            // Read-only or handler-disabled items show their text as a gray label, so nothing can
            // be edited. A list view is kept but disabled, so its entries stay readable.
            if (readonlyMode || !e.Enabled)
            {
                if (!(additionalProperty is RadListView))
                {
                    additionalProperty = new Label();
                    additionalProperty.ForeColor = System.Drawing.Color.Gray;
                    additionalProperty.Margin = new Padding(5);
                    // NAString from the handler replaces the item's own text when set.
                    additionalProperty.Text = string.IsNullOrEmpty(e.NAString) ? item.ToString() : e.NAString;
                }
                else { additionalProperty.Enabled = false; }
            }

            additionalProperty.Dock = DockStyle.Top;            

            string levelSpacer = "";
            // Three spaces per nesting level. For example, level 2 gives a six-space indent before
            // the name.
            for (int i = 0; i < level; i++)
                levelSpacer += "   ";

            // in case we have Descriptions, set our own tooltip

            if (item.getDescription() != null)
                tip.SetToolTip(label, item.getDescription());

            label.Text = levelSpacer + name;
            
            bool showProperty = item.visible(this.softwareVersion);
            // The version check runs after the item's control was already created and the tooltip
            // already set.
            if (showProperty)
            {
                if (!item.enabled(this.softwareVersion))
                {
                    additionalProperty = new RadLabel();
                    additionalProperty.Margin = new Padding(5);
                    additionalProperty.Text = item.ToString();
                }

                this.right.Controls.Add(additionalProperty);                
                this.left.Controls.Add(label);

                controlShown = true;                    

                // A minimum row height of 25 keeps short controls readable. Both tables get the
                // same height so names stay level with their editors.
                int height = Math.Max(25, additionalProperty.Height);
                this.right.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
                this.left.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            }

            // now check if the property has a list of other properties (recursive creation)
            // it will then add the subproperties after the additionalProperty
            PropertiesCollection subCollection = null;
            if (item is ISubCollectionAble && controlShown) 
                subCollection = ((ISubCollectionAble)item).getChoice();
            if (subCollection != null)
            {
                List<AbstractPropertyItem> tmp = subCollection.buildUIObjectList(true);
                // Registered for disposal even when the recursive calls hide some of these items.
                uiElementsThatNeedDisposal.AddRange(tmp);
                foreach (AbstractPropertyItem subProperty in tmp)
                    addProperty(subProperty, level + 1);
            }

            return controlShown;
        }

    }
}
