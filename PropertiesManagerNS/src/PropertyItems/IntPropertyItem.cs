/*
 * Edits an integer property in a text box through validate. It writes the property only when the
 * item may be edited, int.TryParse accepts the text and the value sits inside the optional
 * inclusive bounds taken from the property at construction. On any rejection it shows a message
 * and returns the current value as text; otherwise it returns the input unchanged.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Telerik.WinControls;
using PropertiesManagerNS.GUIElements;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{
    class IntPropertyItem : AbstractTextBoxPropertyItem
    {
        private int? min, max;
        /// <summary>
        /// Typed as AProperty&lt;int&gt; and set from an IntProperty, so only the base property
        /// members are used here.
        /// </summary>
        private AProperty<int> prop;

        public IntPropertyItem(ref IntProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(value.get().ToString(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.min = value.min;
            this.max = value.max;
            this.prop = value;
        }

        public override string validate(string sValue)
        { 
            if (prop != null)
            {
                int intValue = -1;
                Form form = this.getControlElement().FindForm() ;
                if (editable || SOFTWAREVERSION == SoftwareVersionType.REBORN)
                {
                    if (int.TryParse(sValue, out intValue))
                    {
                        // Example: with min 1 and max 10, the values 0 and 11 are rejected, while
                        // 1 and 10 are accepted because both bounds are inclusive.
                        if ((min.HasValue && intValue >= (int)min || !min.HasValue) && (max.HasValue && intValue <= (int)max || !max.HasValue))
                        {
                            prop.set(Int32.Parse(sValue));
                        }
                        else
                        {
                            // With only a max of 5 the text becomes ' <= 5'. When both bounds are
                            // null the range test always passes, so this branch is reached only
                            // when at least one bound is set.
                            string errorMessage = min.HasValue && max.HasValue ? "between " + min + " and " + max : (min.HasValue ? " >= " + min : " <= " + max);
                            sValue = prop.get().ToString();
                            RadMessageBox.Show(form, "Value out of Range\nValue must be " + errorMessage, "Parameter Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                        } 
                    }
                    else
                    {
                        // Text such as '3.5' or an empty string fails int.TryParse and lands here.
                        RadMessageBox.Show(form, "Value is not a valid Integer!", "Parameter Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                        sValue = prop.get().ToString();
                    }
                }
                else if (!sValue.Equals(prop.get().ToString()))
                {
                    sValue = prop.get().ToString();
                    RadMessageBox.Show(form, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
            return sValue;
        }

        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override object get()
        {
            return this.prop.get();
        }

        public override string getName()
        {
            return this.prop.getName();
        }

        public override void Dispose()
        {
            base.Dispose();
            prop.clearEventHandler();
        }


    }
}
