/*
 * Contract for a disposable property: its name, visibility per software version, updating from
 * another property, and an optional base object for a sub-collection.
 */
using EnvironmentVariables;
using System;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS
{
    public interface IProperty    :IDisposable 
    {  
        void update(IProperty newProp);

        string getName();
                
        bool isVisible(SoftwareVersionType version);
        bool hasSubCollection();

        object getBaseObjectForSubPropertiesCollection();
    }
}
