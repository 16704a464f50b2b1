/*
 * Property row that edits a directory or file path: a read-only text box beside a Browse link,
 * both inside a panel. Browse opens a file dialog with the property's filter for a FileProperty,
 * or a folder dialog for any other DirectoryProperty. The chosen path goes through validate, which
 * stores it in the property and the text box only when the row is editable or the version is
 * Advanced, the path exists and it has no braces. On a read-only row, choosing a different path
 * shows a permission message instead. Dispose releases the controls and clears the property's
 * event handlers.
 */
using System;
using EnvironmentVariables;
using Telerik.WinControls.UI;
using System.Windows.Forms;
using Telerik.WinControls;
using GuiTemplates;
using System.Drawing;

namespace PropertiesManagerNS.PropertyItems
{
    class DirectoryPropertyItem : AbstractPropertyItem
    {
        /// <summary>
        /// May hold a FileProperty, which browseButton_Click and validate check for at run time.
        /// </summary>
        private DirectoryProperty prop;
        private RadTextBox textBox = new RadTextBox();
        private LinkLabelTemplate browseButton = new LinkLabelTemplate();
        private RadPanel panel = new RadPanel();
        
        public DirectoryPropertyItem(ref DirectoryProperty value, SoftwareVersionType softwareVersion, bool editable, string sortingKey)
            : base(value.getDescription(), softwareVersion, editable, sortingKey)
        {
            this.prop = value;
            // Read-only, so the path changes only through Browse and validate.
            this.textBox.ReadOnly = true;
            
            panel.Controls.Add(textBox);

            browseButton.Text = "Browse...";
            browseButton.Width = 70;
            textBox.Dock = DockStyle.Fill;
            textBox.Text = value.get();
            browseButton.Dock = DockStyle.Right;
            browseButton.AutoSize = false;
            browseButton.TextAlign = ContentAlignment.MiddleLeft;
            panel.Controls.Add(browseButton);
            panel.Height = 20;
            panel.PanelElement.PanelBorder.Width = 0;
            browseButton.Click += browseButton_Click;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (prop is FileProperty)
            {
                // The dialog title is the property's name, and the dialog is disposed whether or
                // not OK was chosen.
                System.Windows.Forms.OpenFileDialog searchDialog = System.Windows.Forms.SmartFileDialog.getOpenFileDialog(prop.getName());
                searchDialog.Filter = ((FileProperty)prop).getFileFilter();
                if (searchDialog.ShowDialog() == DialogResult.OK)
                {
                    string sValue = searchDialog.FileName;
                    sValue = validate(sValue);
                    // validate has already set the value when it accepted it; on rejection sValue
                    // is the current value, so this writes the value the property already holds.
                    prop.set(sValue);
                }
                searchDialog.Dispose();
            }
            else
            {
                if (prop != null)
                {
                    string result = "";
                    // result stays "" when the dialog is cancelled, and nothing is written.
                    if (System.Windows.Forms.SmartFileDialog.getFolderBrowserDialog(browseButton.FindForm(), prop.getName(), out result) == DialogResult.OK)
                    {
                        // validate stores the folder in the property and text box itself; its
                        // return value is not used here.
                        result = validate(result);
                    }
                }
            }
        }

        public override string getName()
        {
            return prop.getName();
        }
        /// <summary>
        /// Returns the accepted path or else the property's current value. For example, on an
        /// editable row an existing "C:/data" is set and returned, while "C:/{x}" or a missing
        /// folder returns prop.get() unchanged.
        /// </summary>
        public string validate(string sValue)
        {
            if (prop != null)
            {
                if (editable || SOFTWAREVERSION == SoftwareVersionType.Advanced)
                {
                    // Existence is checked as a file for FileProperty and as a directory
                    // otherwise.
                    bool exists = prop is FileProperty ? System.IO.File.Exists(sValue) : System.IO.Directory.Exists(sValue);
                    if ((!sValue.Contains("{") && !sValue.Contains("}")) && exists)
                    {
                        // The text box follows only when the property accepts the value, but
                        // sValue is returned either way.
                        if (prop.set(sValue))
                        {
                            textBox.Text = sValue;
                        }
                        return sValue;
                    }
                }
                else if (!sValue.Equals(prop.get()))
                {
                    RadMessageBox.Show(this.getControlElement().FindForm(), "Schema is not editable!\nCreate a new schema instead.", "Permission Denied", MessageBoxButtons.OK, RadMessageIcon.Info);
                }
            }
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

        public override Control getControlElement()
        {
            return panel;
        }

        /// <summary>
        /// Guarded by panel being non-null, so a second call does nothing.
        /// </summary>
        public override void Dispose()
        {
            if (panel != null)
            {
                textBox.Dispose();
                this.browseButton.Dispose();
                this.panel.Dispose();
                panel = null;
                textBox = null;
                browseButton = null;
                prop.clearEventHandler();
            }
        }
    }
}
