/*
 * Shows a boolean property as a check box and keeps the two in step: property changes update the
 * box, and box changes write the property and refresh the panel when the item is editable or the
 * version is REBORN, otherwise they are reverted with a message. When the property carries a
 * true-object with properties of its own, those are parsed into a sub-collection that getChoice
 * returns while the value is true, so the panel can show extra settings for the checked state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using PropertiesManagerNS.GUIElements;
using EnvironmentVariables;
using GuiTemplates;

namespace PropertiesManagerNS.PropertyItems
{
    class BooleanPropertyItem : AbstractPropertyItem, ISubCollectionAble
    {

        private BoolProperty prop;
        /// <summary>
        /// Holds at most one entry, under key true, and that entry is only added when the
        /// true-object yields at least one property.
        /// </summary>
        private Dictionary<bool, PropertiesCollection> choiceProperties = new Dictionary<bool, PropertiesCollection>();

        private CheckBox checkBox = new CheckBox();

        public BooleanPropertyItem(ref BoolProperty value, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(value.getDescription(),softwareVersion, editable,sortingKey)
        {
            this.prop = value;
            this.checkBox.Checked = value.get();
            this.checkBox.AutoSize = false;
            this.checkBox.Height = 25;
            this.checkBox.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.prop.ValueChangedInternal += prop_ValueChangedInternal;
            this.checkBox.CheckStateChanged += new EventHandler(checkBox_CheckStateChanged);

            if (value.GetTrueObject() != null)
            {
                PropertiesCollection subProps = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
                // Changes inside the sub-collection are reported to the owning collection.
                subProps.ValueChanged += new ValueChangedEventHandler(parent.subCollectionChanged);
                PropertiesCollection.parse(value.GetTrueObject(), subProps);

                if (subProps.Count() > 0)
                {
                    choiceProperties.Add(true, subProps);
                }
            }
        }

        void prop_ValueChangedInternal(object sender, ValueChangedEventArgs e)
        {
            checkBox.Checked = (bool)e.value;
        }

        void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (editable || SOFTWAREVERSION == SoftwareVersionType.REBORN)
            {
                this.prop.set(this.checkBox.Checked);
                updateParent();
            }
            else if (this.checkBox.Checked != prop.get())
            {
                Form form = this.getControlElement().FindForm();
                // Reverting raises this handler again, but then the box matches the property, so
                // neither branch acts and the message is shown only once.
                this.checkBox.Checked = prop.get();
                RadMessageBox.Show(form, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
            }
        }

        /// <summary>
        /// Returns null when the value is false or when no sub-properties were found.
        /// </summary>
        public PropertiesCollection getChoice()
        {
            if (this.choiceProperties.ContainsKey(this.prop.get()))
            {
                return choiceProperties[this.prop.get()];
            }
            return null;
        }

        public override string getName()
        {
            return this.prop.getName();
        }

        public override object get()
        {
            return this.prop.get();
        }

        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return this.prop.isVisible(softwareVersion);
        }

        public override Control getControlElement()
        {
            return this.checkBox;
        }

        /// <summary>
        /// The check on the check-box field makes a repeated call do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (checkBox != null)
            {
                checkBox.Dispose();
                checkBox = null;
                prop.clearEventHandler();
                choiceProperties.Clear();
            }
        }



    }
}
