/*
 * Handler signature for selection-change events, using Telerik's SelectionChangedEventArgs.
 */
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    
}
