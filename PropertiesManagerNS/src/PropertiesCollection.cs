using CustomDataStructures;
using EnvironmentVariables;
using PropertiesManagerNS.PropertyItems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Collection of given properties to use. Necessary to give structure to the UI.
    /// Represents a column with given fields (key - value pair).
    /// </summary>
    public class PropertiesCollection : IEnumerable<IProperty>
    {
        /// <summary>
        /// The eventhandler for value changes.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        public void dispose()
        {
            // Disposes every property and empties the list. The collection stays usable but holds
            // nothing afterwards.
            foreach (var p in properties)
            {
                p.Dispose();
            }
            properties.Clear();
        }

        /// <summary>
        /// The softwareversion that shall be used to get the visible properties set.
        /// </summary>
        private SoftwareVersionType SOFTWAREVERSION = SoftwareVersionType.DEFAULT_VERSION;

        /// <summary>
        /// Indicates whether this profile shall be editable.
        /// </summary>
        private bool editable = true;

        /// <summary>
        /// A name for the collection that may displayed in the UI.
        /// </summary>
        private string displayName = "";

        /// <summary>
        /// The grouping key for this collection.
        /// </summary>
        private string groupingKey = "";

        /// <summary>
        /// List of given properties or sub collections.
        /// </summary>
        private List<IProperty> properties = new List<IProperty>();

        /// <summary>
        /// Constructor will set the fields, this is the only way of doint it.
        /// </summary>
        /// <param name="displayname"></param>
        /// <param name="groupingkey"></param>
        /// <param name="editable"></param>
        public PropertiesCollection(SoftwareVersionType softwareVersion, String displayName, String groupingKey, bool editable)
        {
            this.SOFTWAREVERSION = softwareVersion;
            this.editable = editable;
            // A null or empty grouping key falls back to the display name.
            if (string.IsNullOrEmpty(groupingKey))
            {
                groupingKey = displayName;
            }
            this.groupingKey = groupingKey;
            this.displayName = displayName;
        }

        /// <summary>
        /// Eventprocessor to fire the ValueChanged event.
        /// </summary>
        /// <param name="e">Forwarded event Arguments</param>
        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        /// <summary>
        /// Gets the displayname for this collection.
        /// </summary>
        /// <returns></returns>
        public String getDisplayName()
        {
            return displayName;
        }

        /// <summary>
        /// Gets the soritng key for this collection and its containing items.
        /// </summary>
        /// <returns></returns>
        public String getGroupingKey()
        {
            return groupingKey;
        }


        public int Count()
        {
            return properties.Count;
        }

        /// <summary>
        /// Adds a given IProperty item to the list.
        /// </summary>
        /// <param name="value"></param>
        internal void addProperty(IProperty value)
        {
            // There is no duplicate check, so adding the same property twice lists it twice.
            properties.Add(value);
        }

        internal void AddRange(IEnumerable<IProperty> pset)
        {
            properties.AddRange(pset);
        }

        /// <summary>
        /// Builds a list of ui compatible objects.
        /// This list can be displayed in a prop editor.
        /// </summary>
        /// <param name="showSubCollection">boolean value</param>
        /// <returns></returns>
        internal List<AbstractPropertyItem> buildUIObjectList(bool showSubCollection)
        {
            List<AbstractPropertyItem> props = new List<AbstractPropertyItem>();
            foreach (var i in properties)
            {
                // Properties of types without a UI mapping come back as null and are left out.
                var n = getDynamicPropertyItem(i, showSubCollection);
                if (n != null)
                    props.Add(n);
            }
            return props;
        }

        #region Type Switch Methods
        /// <summary>
        /// Converts into IPropertyItem compatible items that can be display
        /// in a prop ui.
        /// </summary>
        /// <param name="f">Item from properties as IProperty</param>
        /// <returns></returns>
        private AbstractPropertyItem getDynamicPropertyItem(IProperty f, bool showSubCollection)
        {
            // The first matching type test wins, so a type must be tested before any type it
            // derives from.
            if (f is DirectoryProperty)
            {
                DirectoryProperty c = (DirectoryProperty)f;
                return getPropertyItem(c);
            }
            if (f is StringParsingRuleProperty)
            {
                StringParsingRuleProperty c = (StringParsingRuleProperty)f;
                return getPropertyItem(c);
            }
            if (f is StringAutoFillProperty)
            {
                StringAutoFillProperty c = (StringAutoFillProperty)f;
                return getPropertyItem(c);
            }
            if (f is StringProperty)
            {
                StringProperty c = (StringProperty)f;
                return getPropertyItem(c);
            }
            if (f is DoubleProperty)
            {
                DoubleProperty c = (DoubleProperty)f;
                return getPropertyItem(c);
            }
            if (f is IntProperty)
            {
                IntProperty c = (IntProperty)f;
                return getPropertyItem(c);
            }
            if (f is BoolProperty)
            {
                BoolProperty c = (BoolProperty)f;
                return getPropertyItem(c);
            }
            if (f is ObjectProperty)
            {
                ObjectProperty c = (ObjectProperty)f;
                return getLabelPropertyItem(c, showSubCollection);
            }
            if (f is ObjectMultiSelectProperty)
            {
                ObjectMultiSelectProperty c = (ObjectMultiSelectProperty)f;
                return getPropertyItem(c);
            }
            if (f is ChoiceProperty)
            {
                ChoiceProperty c = (ChoiceProperty)f;
                return getPropertyItem(c, showSubCollection);
            }
            if (f is EnumProperty)
            {
                EnumProperty c = (EnumProperty)f;
                return getPropertyItem(c);
            }
            if (f is StringChoiceProperty)
            {
                StringChoiceProperty c = (StringChoiceProperty)f;
                return getPropertyItem(c);
            }
            return null;
        }

        /// <summary>
        /// Registers the change handler and wraps the property in a UI item.
        /// </summary>
        /// <param name="value">The property item to wrap</param>
        /// <returns>The UI item for the property.</returns>
        private StringPropertyItem getPropertyItem(StringProperty value)
        {
            // Clearing first keeps repeated builds from stacking handlers. It also drops every
            // other listener, so a property forwards changes only to the collection that built its
            // latest UI item. The methods below follow the same pattern.
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new StringPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        private StringAutofillPropertyItem getPropertyItem(StringAutoFillProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new StringAutofillPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal DirectoryPropertyItem getPropertyItem(DirectoryProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new DirectoryPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal DoublePropertyItem getPropertyItem(DoubleProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new DoublePropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal IntPropertyItem getPropertyItem(IntProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new IntPropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal BooleanPropertyItem getPropertyItem(BoolProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new BooleanPropertyItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal MultipleChoiceItem getPropertyItem(ChoiceProperty value, bool showSubCollection)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, showSubCollection, value.getSortingKey());
        }

        internal MultiSelectObjectCheckboxItem getPropertyItem(ObjectMultiSelectProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new MultiSelectObjectCheckboxItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal ParsingRulePropertyItem getPropertyItem(StringParsingRuleProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new ParsingRulePropertyItem(ref value, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal MultipleChoiceItem getPropertyItem(StringChoiceProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal MultipleChoiceItem getPropertyItem(EnumProperty value)
        {
            value.clearEventHandler();
            value.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new MultipleChoiceItem(ref value, this, SOFTWAREVERSION, editable, value.getSortingKey());
        }

        internal LabelItem getLabelPropertyItem(ObjectProperty o, bool showSubCollection)
        {
            o.clearEventHandler();
            o.ValueChangedInternal += new ValueChangedEventHandler(value_ValueChanged);
            return new LabelItem(o, this, SOFTWAREVERSION, editable, showSubCollection, o.getSortingKey());
        }

        #endregion Type Switch Methods

        /// <summary>
        /// Determines whether the element is empty.
        /// </summary>
        /// <param name="version">
        /// The software version used to check the visibility of the properties.
        /// </param>
        /// <returns></returns>
        public bool isEmpty(SoftwareVersionType version)
        {
            // Also true for a collection with no properties.
            int count = 0;
            foreach (var p in properties)
            {
                count += p.isVisible(version) ? 1 : 0;
            }
            return count == 0;
        }

        /// <summary>
        /// Builds the string representation of this collection.
        /// </summary>
        /// <returns>String</returns>
        public String makeCollectionString()
        {
            var sb = new StringBuilder();
            foreach (var p in properties)
            {
                sb.Append(makePropertyItemString(p));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compiles a list of all visible nodes of this ascii tree.
        /// </summary>
        /// <returns>All nodes in a list</returns>
        internal List<AsciiPrintTree> buildVisibleSubNodes()
        {
            List<AsciiPrintTree> result = new List<AsciiPrintTree>();
            foreach (var p in this)
            {
                var n = buildPropertyItemSubNodes(p);
                if (n != null)
                    result.Add(n);
            }
            return result;
        }

        /// <summary>
        /// Recursive adding all subcollections and nodes to the ascii
        /// tree.
        /// </summary>
        /// <param name="item">The item to proceed</param>
        /// <returns>A node containing all subnodes with further information</returns>
        private AsciiPrintTree buildPropertyItemSubNodes(IProperty item)
        {
            bool baseNodeVisible = false;
            bool dispNode = false;
            // Other items show when visible. A MultipleChoiceItem shows only when it is visible
            // and offers more than one choice. Invisible choice items still enter this branch but
            // get false.
            if (item.isVisible(SOFTWAREVERSION) || item is MultipleChoiceItem)
            {
                dispNode = (item.isVisible(SOFTWAREVERSION) ||
                            !(item is MultipleChoiceItem)) &&
                           (!(item is MultipleChoiceItem) ||
                            ((MultipleChoiceItem)item).countChoices() > 1);

            }
            var itemName = item.getName();

            // Multi-select items show only their name, with one child node per selection entry.
            // Other items show their name, a tab and their text.
            var actualNode = item is MultiSelectObjectCheckboxItem ? new AsciiPrintTree(itemName) : new AsciiPrintTree(itemName + ":\t" + item);
            if (item is MultiSelectObjectCheckboxItem)
            {
                foreach (var itemTuple in ((MultiSelectObjectCheckboxItem)item).getSelectionChoiceSet())
                {
                    actualNode.Nodes.Add(new AsciiPrintTree(itemTuple.Item1.ToString(), itemTuple.Item2));
                }
            }
            //Most of the time values own a sub collection
            PropertiesCollection c = null;
            // The sub collection is rebuilt by reflection over the current base object each time,
            // using this collection's version and editable flag.
            if (item.hasSubCollection())
            {
                c = new PropertiesCollection(SOFTWAREVERSION, "", "", editable);
                parse(item.getBaseObjectForSubPropertiesCollection(), c);
            }
            //Sometimes they dont, try to find this case
            if (c != null)
            {
                // When a sub collection exists, the node shows only if at least one sub node is
                // visible, whatever the item's own visibility.
                foreach (var colItem in c)
                {
                    var mayResult = buildPropertyItemSubNodes(colItem);
                    if (mayResult != null)
                    {
                        actualNode.Nodes.Add(mayResult);
                        baseNodeVisible = true;
                    }
                }

            }
            else
            {
                baseNodeVisible = dispNode;
            }

            return baseNodeVisible ? actualNode : null;
        }

        /// <summary>
        /// Creates a string representation out of a given item.
        /// Replaces makeString() in IPropertyItem values.
        /// </summary>
        /// <param name="item"> The item to convert</param>
        /// <returns> A string with the propertyitem details or "" when no string could be build</returns>
        private String makePropertyItemString(IProperty item, int level = 0)
        {
            bool baseNodeVisible = false;
            bool showNodeName = false;
            StringBuilder b = new StringBuilder();
            // Same visibility rule as in buildPropertyItemSubNodes.
            if (item.isVisible(SOFTWAREVERSION) || item is MultipleChoiceItem)
            {
                showNodeName = (item.isVisible(SOFTWAREVERSION) ||
                            !(item is MultipleChoiceItem)) &&
                           (!(item is MultipleChoiceItem) ||
                            ((MultipleChoiceItem)item).countChoices() > 1);
            }
            var s = item.getName() + ": " + item.ToString();
            b.Append(s);
            b.Append(Environment.NewLine);

            //Most of the time values own a sub collection
            PropertiesCollection c = null;
            // Unlike the tree, sub properties come from ISubCollectionAble.getChoice rather than
            // from reflection.
            if (item is ISubCollectionAble)
                c = ((ISubCollectionAble)item).getChoice();
            //Sometimes they dont, try to find this case
            if (c != null)
            {
                String s2 = "";
                foreach (var colItem in c)
                {
                    s2 += makePropertyItemString(colItem, level + 1);
                }
                // An item with a sub collection is written, followed by its sub lines, only when
                // some sub item produced text.
                if (!string.IsNullOrEmpty(s2))
                {
                    baseNodeVisible = true;
                    b.Append(s2);
                }
            }
            else
            {
                baseNodeVisible = showNodeName;
            }

            return baseNodeVisible ? b.ToString() : "";
        }

        public static void parse(Object o, PropertiesCollection c)
        {
            // Takes public and non-public instance fields of the runtime type. Private fields
            // declared in base classes are not returned, so properties kept there are not
            // collected. GetFields does not guarantee declaration order. Null fields are skipped
            // because null is not an IProperty.
            foreach (FieldInfo p in o.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public))
            {
                // A field that cannot be read is skipped without stopping the scan.
                try
                {
                    var val = p.GetValue(o);
                    if (val is IProperty)
                        c.addProperty((IProperty)val);
                }
                catch (Exception)
                {

                }
            }
        }

        #region IEnumerable Members

        public IEnumerator<IProperty> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing properties during a foreach throws
            // InvalidOperationException.
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        private void value_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Re-raised with this collection as sender, so the changed property is no longer the
            // sender.
            OnValueChanged(e);
        }

        /// <summary>
        /// Will be called in case of subcollection changed.
        /// </summary>
        /// <param name="sender">The object of sender</param>
        /// <param name="e">The changed event</param>
        public void subCollectionChanged(object sender, ValueChangedEventArgs e)
        {
            // Lets an owner relay changes of a sub collection as changes of this collection.
            OnValueChanged(e);
        }
    }
}
