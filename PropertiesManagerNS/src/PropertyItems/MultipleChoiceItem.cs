/*
 * Wraps a choice property (ChoiceProperty, EnumProperty or StringChoiceProperty) in a drop-down
 * list whose items pair each choice's display name with its value. For every choice, initChoices
 * also parses the choice object into a sub-collection whose value changes go to the parent
 * collection, so getChoice can return the properties belonging to a choice. Picking an item writes
 * the value and updates the parent when editing is allowed; otherwise the change can be refused
 * with a message. A StringChoiceProperty can change its choice list later, and the drop-down is
 * then refilled on the control's thread.
 */
using EnvironmentVariables;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// this class represents a combobox
    /// </summary>
    class MultipleChoiceItem : AbstractPropertyItem, ISubCollectionAble
    {
        private RadDropDownList comboBox = new RadDropDownList();
        /// <summary>
        /// Maps each choice value to its parsed sub-collection, or to null when parsing produced no
        /// properties.
        /// </summary>
        private Dictionary<object, PropertiesCollection> choiceProperties = new Dictionary<object, PropertiesCollection>();
        private AProperty<object> prop;
        private PropertiesCollection parent;
        private bool _showSubCollections;

        /// <summary>
        /// constructor
        /// </summary>
        public MultipleChoiceItem(ref ChoiceProperty selected, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, bool showSubCollections, string sortingKey)
            : base(selected.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.parent = parent;
            comboBox.MinimumSize = new Size(0, 0);

            _showSubCollections = showSubCollections;
            initChoices(selected, selected.getChoices());
        }

        public MultipleChoiceItem(ref EnumProperty selected, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(selected.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.parent = parent;
            _showSubCollections = false;
            initChoices(selected, selected.getChoices());
        }

        public MultipleChoiceItem(ref StringChoiceProperty selected, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(selected.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.parent = parent;

            // Removing before adding keeps at most one subscription of this item's handler on the
            // property.
            selected.choicesChanged -= selected_choicesChanged;
            selected.choicesChanged += selected_choicesChanged;

            _showSubCollections = false;
            initChoices(selected, selected.getChoices());
        }

        public override string getName()
        {
            return prop.getName();
        }

        private void selected_choicesChanged(object sender, System.EventArgs e)
        {
            // The change may be raised off the UI thread; the handler re-runs itself through
            // Invoke and returns, so the body runs only once, on the control's thread.
            if (comboBox.InvokeRequired)
            {
                comboBox.Invoke(new System.Action<object, System.EventArgs>(selected_choicesChanged), sender, e);
                return;
            }

            if (sender is StringChoiceProperty)
            {
                // initChoices appends to Items without clearing them, so they are cleared here to
                // avoid duplicate entries. Clearing is no pick, so the handler is detached first;
                // initChoices attaches it again.
                comboBox.SelectedIndexChanging -= comboBox_SelectedIndexChanging;
                comboBox.Items.Clear();

                List<object> choices = ((StringChoiceProperty)sender).getChoices();
                initChoices(((StringChoiceProperty)sender), choices);
            }
        }

        private void initChoices(AProperty<object> selected, List<object> propChoices)
        {
            if (selected != null)
            {
                // The map is rebuilt from scratch, and the handler is detached so setting
                // SelectedValue below is not treated as a user pick.
                choiceProperties.Clear();
                comboBox.SelectedIndexChanging -= comboBox_SelectedIndexChanging;

                foreach (object obj in propChoices)
                {
                    string name = selected.getDisplayName(obj);

                    comboBox.Items.Add(new RadListDataItem(name, obj));

                    // Each choice gets its own collection with this item's version and editable
                    // flag; parse fills it from the choice object.
                    PropertiesCollection coll = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
                    coll.ValueChanged += parent.subCollectionChanged;
                    PropertiesCollection.parse(obj, coll);

                    // Equal choice values share one key, so a later duplicate overwrites the
                    // earlier entry.
                    if (coll.Count() > 0)
                        choiceProperties[obj] = coll;
                    else
                    {
                        choiceProperties[obj] = null;
                    }
                }

                if (selected != null)
                {
                    // The selection is set to the property's current value while the handler is
                    // still detached, so nothing is written back.
                    comboBox.SelectedValue = selected.get();
                    prop = selected;
                }


                comboBox.DropDownStyle = RadDropDownStyle.DropDownList;
                // Attached last, so only later picks reach comboBox_SelectedIndexChanging.
                comboBox.SelectedIndexChanging += comboBox_SelectedIndexChanging;

            }
        }

        void comboBox_SelectedIndexChanging(object sender, PositionChangingCancelEventArgs e)
        {
            // Editable items, or any item under version m, store the value of the item at the new
            // position and then notify the parent.
            if (editable || SOFTWAREVERSION == SoftwareVersionType.m)
            {
                prop.set(comboBox.Items[e.Position].Value);
                updateParent();
            }
            else
            {
                if (comboBox.Items[e.Position] != prop.get())
                {
                    RadMessageBox.Show(getControlElement().FindForm(), "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                    // Cancelling keeps the previous item selected after the message.
                    e.Cancel = true;
                }
            }
        }
        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public PropertiesCollection getChoice()
        {
            // Uses the indexer directly, so a current value that is not a known choice raises
            // KeyNotFoundException; a known choice without sub-properties gives null.
            return choiceProperties[prop.get()];
        }

        public PropertiesCollection getChoice(object choice)
        {
            // Returns null both for an unknown choice and for a choice without sub-properties.
            if (choiceProperties.ContainsKey(choice))
            {
                return choiceProperties[choice];
            }
            return null;
        }

        public override Control getControlElement()
        {
            return comboBox;
        }

        public override object get()
        {
            return prop.get();
        }

        public int countChoices()
        {
            // Counts all choices, including those mapped to null.
            return choiceProperties.Count;
        }

        public override void Dispose()
        {
            // comboBox is set to null inside, so a second Dispose call does nothing.
            if (comboBox != null)
            {
                comboBox.Dispose();
                comboBox = null;
                parent = null;
                choiceProperties.Clear();
                prop.clearEventHandler();
            }
        }

        public override string ToString()
        {
            if (prop != null)
            {
                // Shows the display name of the current value rather than the raw object.
                return prop.getDisplayName(prop.get());
            }

            return base.ToString();
        }

    }
}
