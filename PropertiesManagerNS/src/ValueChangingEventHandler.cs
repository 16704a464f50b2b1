/*
 * Handler signature for value-changing events, carrying ValueChangingEventArgs.
 */
namespace PropertiesManagerNS
{
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);
}
