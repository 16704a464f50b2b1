/*
 * Handler signature for value-changed events, carrying ValueChangedEventArgs.
 */
namespace PropertiesManagerNS
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
