/*
 * Puts a Telerik text box inside a panel. The text shows in black while the box has focus and in
 * grey otherwise. When focus leaves or Return is pressed, the text is passed through the parent
 * item's validate and the result is written back, so only validated values stay in the box.
 */
using PropertiesManagerNS.PropertyItems;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace PropertiesManagerNS.GUIElements
{
    class SemiEditableTextBox : RadPanel
    {
        private AbstractTextBoxPropertyItem parent;
        RadTextBox box = new RadTextBox();

        public SemiEditableTextBox(AbstractTextBoxPropertyItem parent)
            : base()
        {
            InitializeComponent();
            this.parent = parent;
            box.ForeColor = Color.Gray;
            box.KeyDown += new KeyEventHandler(SemiEditableTextBox_KeyDown);
            box.LostFocus += new EventHandler(box_LostFocus);
            box.GotFocus += new EventHandler(box_GotFocus);
            box.Dock = DockStyle.Fill;
            this.Height = 20;            
            this.Controls.Add(box);
        }

        private void box_TextChanging(object sender, Telerik.WinControls.TextChangingEventArgs e)
        {
            if (!parent.validate(e.NewValue).Equals(e.NewValue))
                e.Cancel = true;

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        void box_LostFocus(object sender, EventArgs e)
        {
            box.ForeColor = Color.Gray;
            box.Text = parent.validate(box.Text);
        }

        public void SemiEditableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Return))
            {
                box.ForeColor = Color.Gray;
                box.Text = parent.validate(box.Text);
            }
        }

        /// <summary>
        /// Hides the panel's Text so reads and writes go to the inner box. Setting it here skips
        /// validation.
        /// </summary>
        public new string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }

        void box_GotFocus(object sender, EventArgs e)
        {
            // Selecting all on focus lets typed input replace the whole current value.
            box.ForeColor = Color.Black;            
            box.SelectAll();
        }

    }
}
