using System.Windows.Forms;
using Telerik.WinControls.UI;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// Shows an ObjectProperty as an empty label plus a sub-collection parsed from the object's
    /// value. Changes in the sub-collection go to the parent's subCollectionChanged.
    /// </summary>
    class LabelItem : AbstractPropertyItem, ISubCollectionAble
    {
        private Label l;
        private PropertiesCollection c;
        private ObjectProperty prop;
        private bool _showSubCollections = true;

        public LabelItem(ObjectProperty o, PropertiesCollection parent, SoftwareVersionType softwareVersion, bool editable, bool showSubCollections, string sortingKey)
            : base(null, softwareVersion, editable, sortingKey)
        {
            c = new PropertiesCollection(softwareVersion, "", "", editable);
            l = new Label();
            l.Text = "";
            prop = o;
            _showSubCollections = showSubCollections;
            c.ValueChanged += parent.subCollectionChanged;
            PropertiesCollection.parse(o.get(), c);
        }

        public override Control getControlElement()
        {
            return l;
        }

        /// <summary>
        /// Returns the label text, which is set to "" and never changed here, not the object value.
        /// </summary>
        public override object get()
        {
            return l.Text;
        }
        public PropertiesCollection getChoice()
        {
            return c;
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
        /// Enabled follows the same visibility rule.
        /// </summary>
        public override bool enabled(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override void Dispose()
        {
            // Once l is null, repeated calls do nothing.
            if (l != null)
            {
                l.Dispose();
                l = null;
                prop.clearEventHandler();
            }
        }
    }
}
