/*
 * Property row for an ObjectProperty that shows an empty label and parses the object's nested
 * values into a sub-collection, exposed through getChoice. Changes in that sub-collection go to
 * the parent collection's subCollectionChanged handler. get returns the label text, which stays
 * empty, and both visibility and enabled state follow the property's isVisible.
 */
using System.Windows.Forms;
using Telerik.WinControls.UI;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{
    class LabelItem : AbstractPropertyItem, ISubCollectionAble
    {
        private Label label;
        private PropertiesCollection subCollection;
        private ObjectProperty prop;
        private bool _showSubCollections = true;

        public LabelItem(ObjectProperty o, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, bool showSubCollections, string sortingKey)
            : base(null, softwareVersion, editable, sortingKey)
        {
            // Blank display name and grouping key; the sub-collection takes its version and
            // editable flag from this row.
            subCollection = new PropertiesCollection(softwareVersion, "", "", editable);
            label = new Label();
            label.Text = "";
            prop = o;
            _showSubCollections = showSubCollections;
            // Subscribed before parsing, so the parent is connected to the sub-collection by the
            // time its values are filled in.
            subCollection.ValueChanged += parent.subCollectionChanged;
            PropertiesCollection.parse(o.get(), subCollection);
        }

        public override Control getControlElement()
        {
            return label;
        }

        public override object get()
        {
            return label.Text;
        }
        public PropertiesCollection getChoice()
        {
            return subCollection;
        }


        public override string getName()
        {
            return prop.getName();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        /// <summary>
        /// Enabled state reuses the visibility rule, so a visible row is always enabled.
        /// </summary>
        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override void Dispose()
        {
            // Once label is null, repeated calls do nothing.
            if (label != null)
            {
                label.Dispose();
                label = null;
                prop.clearEventHandler();
            }
        }
    }
}
