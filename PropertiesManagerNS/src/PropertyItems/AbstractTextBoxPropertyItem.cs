/*
 * Shared base for items edited in a SemiEditableTextBox: the box is created with a reference to
 * this item and starts with the given text, and subclasses supply validate, which takes the
 * entered text and returns the text to keep.
 */
using System;
using System.Windows.Forms;
using Telerik.WinControls;
using PropertiesManagerNS.GUIElements;
using Telerik.WinControls.Enumerations;
using EnvironmentVariables;

namespace PropertiesManagerNS.PropertyItems
{	
    abstract class AbstractTextBoxPropertyItem : AbstractPropertyItem
    {
        SemiEditableTextBox textBox;

        public AbstractTextBoxPropertyItem(string value, string description, SoftwareVersionType softwareVersion, bool editable, string sortingKey) : base(description, softwareVersion, editable,sortingKey)
		{
            this.textBox = new SemiEditableTextBox(this);
            textBox.Text = value.ToString();
		} 

        public override Control getControlElement()
        {
            return textBox;
        }

        public abstract String validate(String value);

        /// <summary>
        /// Nulling the field makes a second Dispose do nothing; after this, getControlElement
        /// returns null.
        /// </summary>
        public override void Dispose()
        {
            if (textBox != null)
            {
                textBox.Dispose();
                textBox  = null;
            }

        }
    }
}
