/*
 * Text box item bound to a StringProperty, where validate decides which edited text is stored and
 * returns the text the box should show.
 */
using Telerik.WinControls;
using Telerik.WinControls.UI;
using EnvironmentVariables;
using System.Windows.Forms;

namespace PropertiesManagerNS.PropertyItems
{
    /// <summary>
    /// This class represents a string TextboxItem
    /// </summary>
    internal class StringPropertyItem : AbstractTextBoxPropertyItem
    {
        private StringProperty prop;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public StringPropertyItem(ref StringProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(value.get().ToString(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            prop = value;
        }


        /// <summary>
        /// stores the value in the Property
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public override string validate(string sValue)
        {
            if (prop != null)
            {

                // Text is stored only when the item is editable, or under version m, and holds no
                // curly brace; e.g. "a{b" is not stored.
                if (editable || SOFTWAREVERSION == SoftwareVersionType.m)
                {
                    if (!sValue.Contains("{") && !sValue.Contains("}"))
                    {
                        prop.set(sValue);
                        return sValue;
                    }
                }
                else
                {
                    // In a non-editable item, the message appears only when the text differs from
                    // the stored value.
                    if (sValue != prop.get())
                    {
                        RadMessageBox.Show(getControlElement().FindForm(), "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                    }
                }
            }

            // Any rejected text leads here, so the caller gets the stored value back and the box
            // shows the value again.
            return prop.get();
        }

        public override object get()
        {
            return prop.get();
        }

        public override bool visible(SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override string getName()
        {
            return prop.getName();
        }

        public override void Dispose()
        {
            base.Dispose();
            prop.clearEventHandler();
        }
    }
}
