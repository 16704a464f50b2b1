/*
 * Label that turns on user painting and fills its parent, drawing its own text at the top-left
 * corner in its foreground color and font.
 */
using Telerik.WinControls.UI;
using System.Windows.Forms;
using System.Drawing;

namespace PropertiesManagerNS.GUIElements
{
    class CustomTextBox : RadLabel
    {

        public CustomTextBox()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.Enabled = true;
            this.Dock = DockStyle.Fill;


        }

        protected override void OnPaint(PaintEventArgs e)
        {

            using (var brush = new SolidBrush(this.ForeColor))
                e.Graphics.DrawString(this.Text, this.Font, brush, 0, 0);
        }
    }
}
