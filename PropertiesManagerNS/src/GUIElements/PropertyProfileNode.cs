/*
 * Tree node holding a properties profile. Its text is the profile's schema name, read once at
 * construction, and getProfile returns the stored profile.
 */
using PropertiesManagerNS.PropertyItems;
using Telerik.WinControls.UI;
using PropertiesManagerNS;


namespace PropertiesManagerNS.GUIElements
{
    public class PropertyProfileNode : RadTreeNode
    {
        private AbstractPropertiesProfile profile;

        public PropertyProfileNode(AbstractPropertiesProfile profile)
            : base()
        {
            this.profile = profile;
            Text = profile.getSchemaName();
        }

        public AbstractPropertiesProfile getProfile()
        {
            return profile;
        }
    }
}
