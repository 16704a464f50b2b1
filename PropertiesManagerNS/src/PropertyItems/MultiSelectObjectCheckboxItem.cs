/*
 * Shows a multi-select property as a checkable list, one row per choice, and writes the set of
 * checked rows back to the property. initChoices builds the rows from the property's choices and
 * current selection and hooks the events; it runs again whenever the property reports that its
 * choices changed, so each handler is removed before it is added. Checking is vetoed before it
 * happens when the item is read-only and the version is not REBORN. After a permitted change,
 * every checked value is sent to the property, and a refused set flips the toggled row back.
 */
using EnvironmentVariables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.PropertyItems
{
    class MultiSelectObjectCheckboxItem : AbstractPropertyItem
    {
        AProperty<Object> prop;
        /// <summary>
        /// Owning collection; its subCollectionChanged is hooked to the property's ValueChanged.
        /// </summary>
        PropertiesCollection parent;

        private GuiTemplates.RadListViewTemplate selectionList = new GuiTemplates.RadListViewTemplate();

        public MultiSelectObjectCheckboxItem(ref ObjectMultiSelectProperty selected, PropertiesCollection parent, EnvironmentVariables.SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(selected.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.parent = parent;
            selectionList.Height = 150;
            selectionList.ShowCheckBoxes = true;
            
            selectionList.ListViewElement.BorderColor = GuiTemplates.TemplateColors.BORDER_LIGHT;

            initChoices(selected, selected.getChoices());
        }

        private void initChoices(ObjectMultiSelectProperty selected, List<Object> propChoices)
        {
            // Re-entered on the list's UI thread when called from another thread, because the rows
            // are rebuilt here.
            if (selectionList.InvokeRequired)
            {
                selectionList.Invoke(new System.Action<ObjectMultiSelectProperty, List<Object>>(initChoices), new Object[] { selected, propChoices });
                return;
            }

            if (selected != null)
            {
                selectionList.Items.Clear();

                // Example: choices A, B, C with selection B give rows A off, B on, C off. Rows
                // follow the order of the choices, and a match uses Equals on the selected object.
                foreach (object pChoice in propChoices)
                {
                    ListViewDataItem dataItem = new ListViewDataItem(pChoice);
                    bool isSelected = false;
                    foreach (object pSelected in selected.Selected)
                    {
                        isSelected = isSelected || pSelected.Equals(pChoice);
                    }
                    dataItem.CheckState = isSelected ? ToggleState.On : ToggleState.Off;

                    selectionList.Items.Add(dataItem);
                }
                
                // Removing first keeps a single subscription for each event, even when this runs
                // again after a choices change.
                selectionList.ItemCheckedChanging -= selectionList_ItemCheckedChanging;
                selectionList.ItemCheckedChanging += new ListViewItemCancelEventHandler(selectionList_ItemCheckedChanging);
                selectionList.ItemCheckedChanged -= selectionList_ItemCheckedChanged;
                selectionList.ItemCheckedChanged += new ListViewItemEventHandler(selectionList_ItemCheckedChanged);

                
                selected.ValueChanged -= parent.subCollectionChanged;
                selected.ValueChanged+= parent.subCollectionChanged;

                selected.choicesChanged -= selected_choicesChanged;
                selected.choicesChanged += selected_choicesChanged;
                
                if (selected != null)
                {
                    this.prop = selected;
                }

            }
        }

        void selected_choicesChanged(object sender, EventArgs e)
        {
            // The sender is cast to the multi-select property that raised choicesChanged, and its
            // current choices replace all rows.
            initChoices((ObjectMultiSelectProperty)sender, ((ObjectMultiSelectProperty)sender).getChoices());
        }

        void selectionList_ItemCheckedChanging(object sender, ListViewItemCancelEventArgs e)
        {
            if (editable == false && SOFTWAREVERSION != SoftwareVersionType.REBORN)
            {
                RadMessageBox.Show(getControlElement().FindForm(), "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                e.Cancel = true;
            }
        }

        public override string getName()
        {
            return this.prop.getName();
        }

        void selectionList_ItemCheckedChanged(object sender, ListViewItemEventArgs e)
        {
            if (editable || SOFTWAREVERSION == SoftwareVersionType.REBORN)
            {
                // Collects the values of all checked rows in list order, so the array reflects the
                // list after this change.
                List<object> selected = new List<object>();


                foreach (ListViewDataItem dataItem in this.selectionList.Items)
                {
                    if (dataItem.CheckState == ToggleState.On)
                    {
                        selected.Add(dataItem.Value);
                    }
                }

                if (!this.prop.set(selected.ToArray()))
                {
                    // A false result from set means the property refused the selection, so only
                    // the row just toggled is reverted.
                    e.Item.CheckState = e.Item.CheckState == ToggleState.On ? ToggleState.Off : ToggleState.On;
                }
                // Runs whether or not the selection was accepted.
                updateParent();

            }
        }

        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion) && selectionList.Items.Count >= 0;
        }

        public override bool enabled(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override Control getControlElement()
        {
            // Detaches the list from any current container before handing it out, so it can be
            // placed into a new one; the size is reset on every call.
            if (this.selectionList.Parent != null)
            {
                this.selectionList.Parent.Controls.Remove(selectionList);
            }
            this.selectionList.Size = new System.Drawing.Size(20, 150);
            return selectionList;
        }

        public override object get()
        {
            return prop.get();
        }

        public int countChoices()
        {
            return selectionList.Items.Count;
        }

        public override void Dispose()
        {
            // The null check on the list makes a repeated call do nothing; the parent link is
            // dropped and the property's handlers are cleared.
            if (selectionList != null)
            {
                selectionList.Dispose();
                selectionList = null;
                parent = null;
                prop.clearEventHandler();
            }
        }

        /// <summary>
        /// Each pair is a row value together with whether it is checked, in list order, and
        /// unchecked choices are included.
        /// </summary>
        public List<Tuple<Object, bool>> getSelectionChoiceSet()
        {
            List<Tuple<Object, bool>> choices = new List<Tuple<object, bool>>();
            foreach (ListViewDataItem item in selectionList.Items)
            {
                choices.Add(new Tuple<object, bool>(item.Value, item.CheckState == ToggleState.On));
            }
            return choices;
        }

        /// <summary>
        /// Uses the property's display name for the current value when a property is set.
        /// </summary>
        public override string ToString()
        {
            if (prop != null)
            {
                return prop.getDisplayName(prop.get());
            }
            return base.ToString();
        }

    }
}
