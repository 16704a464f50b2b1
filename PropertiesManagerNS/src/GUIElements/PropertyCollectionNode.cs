/*
 * A tree node bound to a properties collection. Its text is given separately, and its sort order
 * and GroupingKey both come from the collection's grouping key.
 */
using System;
using System.Drawing;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    public class PropertyCollectionNode : RadTreeNode, IComparable<PropertyCollectionNode>
    {
        private PropertiesCollection collection;

        public PropertyCollectionNode(string name, PropertiesCollection collection)
           : base()
        {
            this.Text = name;
            this.collection = collection;
        }
               
        public PropertiesCollection getCollection()
        {
            return this.collection;
        }

        /// <summary>
        /// Hides the base Enabled so setting it also greys the text. Setting Enabled through a
        /// RadTreeNode reference bypasses the colour change.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; this.ForeColor = value ? Color.Black : Color.Gray; }
        }

        /// <summary>
        /// Compares grouping keys only, so nodes with equal keys rank equal. b must not be null.
        /// </summary>
        public int CompareTo(PropertyCollectionNode b)
        {
            return this.collection.getGroupingKey().CompareTo(b.collection.getGroupingKey());
        }

        public string GroupingKey { get { return collection.getGroupingKey(); } }

    }
}
