/*
 * Event data pairing a property item with its name, both fixed at construction. NAString, Enabled
 * and Visible stay writable, and Enabled and Visible start true.
 */
using PropertiesManagerNS.PropertyItems;

namespace PropertiesManagerNS.GUIElements
{
    public class PropertyCreatingEventArgs
    {
        public readonly AbstractPropertyItem PropertyItem;
        public readonly string PropertyName;
        public string NAString;
        public bool Enabled = true;
        public bool Visible = true;

        public PropertyCreatingEventArgs(AbstractPropertyItem propertyItem, string propertyName)
        {
            PropertyItem = propertyItem;
            PropertyName = propertyName;
        }
    }
}
