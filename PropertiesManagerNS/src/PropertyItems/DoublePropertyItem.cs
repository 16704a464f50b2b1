/*
 * Edits a double property in a text box, where validate decides whether the typed text becomes the
 * new value. Text is accepted only if the item is editable or the version is REBORN,
 * Util.TrySafeParse accepts it, and it lies within the optional inclusive min and max copied from
 * the property at construction. Any rejection shows a message and hands back the current value as
 * text, so the box can revert.
 */
using System;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using PropertiesManagerNS.GUIElements;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{
    class DoublePropertyItem : AbstractTextBoxPropertyItem
    {
        DoubleProperty prop;
        /// <summary>
        /// Null means no bound on that side.
        /// </summary>
        private double? min, max;
        public DoublePropertyItem(ref DoubleProperty value, EnvironmentVariables.SoftwareVersionType softwareVersion, bool editable, string sortingKey) : 
            base(value.get().ToString(), value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.min = value.min;
            this.max = value.max;
            prop = value;
        }

        public override string validate(string sValue)
        { 
            double value = double.NaN;
            if (prop != null)
            {
                Form form = this.getControlElement().FindForm() ;
                if (editable || SOFTWAREVERSION == SoftwareVersionType.REBORN)
                {
                    if (Util.TrySafeParse(sValue, true, out value))
                    {
                        // Example: with min 0 and max 1, input 1.5 fails the max test and the
                        // message reads between 0 and 1; with only min 0 it reads >= 0.
                        if ((min.HasValue && value >= (double)min || !min.HasValue) && (max.HasValue && value <= (double)max || !max.HasValue))
                        {
                            prop.set(Util.SafeParse(sValue));
                        }
                        else
                        {
                            string errorMessage = min.HasValue && max.HasValue ? "between " + min + " and " + max : (min.HasValue ? " >= " + min : " <= " + max);
                            RadMessageBox.Show(form, "Value out of Range\nValue must be " + errorMessage, "Parameter Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                            sValue = prop.get().ToString();
                        }
                    }
                    else
                    {
                        RadMessageBox.Show(form, "Value is not a valid decimal number!", "Parameter Error", MessageBoxButtons.OK, RadMessageIcon.Error);
                        sValue = prop.get().ToString();
                    }
                }
                else if (!sValue.Equals(prop.get().ToString()))
                {
                        // A read-only item complains only when the text differs from the stored
                        // value, so confirming an unchanged value is silent.
                        sValue = prop.get().ToString();
                        RadMessageBox.Show(form, "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
            // If prop is null, the input is returned as it came.
            return sValue;
        }

        public override bool visible(EnvironmentVariables.SoftwareVersionType softwareVersion)
        {
            return prop.isVisible(softwareVersion);
        }

        public override string getName()
        {
            return this.prop.getName();
        }

        public override object get()
        {
            return this.prop.get();
        }

        public override void Dispose()
        {
            base.Dispose();
            prop.clearEventHandler();
        }

    }
}
