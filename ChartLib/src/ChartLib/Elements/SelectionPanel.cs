using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GuiTemplates;

namespace ChartLib.Elements
{
    /// <summary>
    /// Overlay for dragging threshold lines. In X_Axis mode the selection is two upright lines kept
    /// symmetric around their middle; in Y_Axis mode it is a level line (the top edge) over a fixed
    /// bottom. Dragging moves them; releasing the mouse raises SelectionChanged and hides the
    /// overlay, as does moving away from the lines without a button pressed. While shown, it draws
    /// what lies beneath it.
    /// </summary>
    public class SelectionPanel : Control
    {
        private const int GRIP = 7;
        private Rectangle selection;
        private Rectangle boundaries;
        private AdjustmentMode mode;
        private bool dragging;
        private Bitmap background;

        public event SelectionChangedEventHandler SelectionChanged;

        public SelectionPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        public void setBoundries(int left, int top, int right, int bottom)
        {
            boundaries = Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Shows the selection; with fullHeight an X_Axis selection spans the plotting area's
        /// height.
        /// </summary>
        public void setSelection(Rectangle selection, bool fullHeight, AdjustmentMode mode)
        {
            this.mode = mode;
            if (mode == AdjustmentMode.X_Axis && fullHeight)
                selection = new Rectangle(selection.X, boundaries.Top, selection.Width, boundaries.Height);
            if (mode == AdjustmentMode.Y_Axis)
                selection = new Rectangle(boundaries.Left, selection.Y, boundaries.Width, selection.Height);
            this.selection = selection;
            Invalidate();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && Parent != null && Width > 0 && Height > 0)
            {
                background = new Bitmap(Width, Height);
                foreach (Control sibling in Parent.Controls)
                    if (sibling != this && sibling.Visible)
                        sibling.DrawToBitmap(background, sibling.Bounds);
            }
            dragging = false;
        }

        private bool nearEdge(Point p)
        {
            if (mode == AdjustmentMode.X_Axis)
                return Math.Abs(p.X - selection.Left) <= GRIP || Math.Abs(p.X - selection.Right) <= GRIP;
            return Math.Abs(p.Y - selection.Top) <= GRIP;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragging = e.Button == MouseButtons.Left && nearEdge(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
                dragTo(e.Location);
            else if (e.Button == MouseButtons.None && !nearEdge(e.Location))
                Visible = false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragging)
                release(e.Location);
        }

        /// <summary>
        /// Moves the dragged line to the point (kept within the boundaries).
        /// </summary>
        public void dragTo(Point p)
        {
            int x = Math.Max(boundaries.Left, Math.Min(boundaries.Right, p.X));
            int y = Math.Max(boundaries.Top, Math.Min(boundaries.Bottom, p.Y));
            if (mode == AdjustmentMode.X_Axis)
            {
                int middle = selection.Left + selection.Width / 2;
                int half = Math.Abs(x - middle);
                selection = new Rectangle(middle - half, selection.Y, 2 * half, selection.Height);
            }
            else
                selection = Rectangle.FromLTRB(selection.Left, Math.Min(y, selection.Bottom), selection.Right, selection.Bottom);
            Invalidate();
        }

        /// <summary>
        /// Ends a drag at the point: the selection is reported and the overlay hidden.
        /// </summary>
        public void release(Point p)
        {
            dragTo(p);
            dragging = false;
            Visible = false;
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(selection, mode));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (background != null)
                e.Graphics.DrawImage(background, 0, 0);
            using (Pen pen = new Pen(TemplateColors.TELVOTRO_RED, 2) { DashStyle = DashStyle.Dash })
            {
                if (mode == AdjustmentMode.X_Axis)
                {
                    e.Graphics.DrawLine(pen, selection.Left, selection.Top, selection.Left, selection.Bottom);
                    e.Graphics.DrawLine(pen, selection.Right, selection.Top, selection.Right, selection.Bottom);
                }
                else
                    e.Graphics.DrawLine(pen, selection.Left, selection.Top, selection.Right, selection.Top);
            }
        }
    }
}
