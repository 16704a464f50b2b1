// Stand-in for Telerik.WinControls (Telerik UI for WinForms): the enums, event arguments and the
// message box that the project calls, built on plain WinForms.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum BorderBoxStyle { SingleBorder, FourBorders, OuterInnerBorders }

    public enum ElementVisibility { Visible, Hidden, Collapsed }

    public enum GradientStyles { Solid, Linear, Radial, Glass }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    public class TextChangingEventArgs : CancelEventArgs
    {
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }

    /// <summary>
    /// Shows a WinForms message box and returns the button pressed.
    /// </summary>
    public static class RadMessageBox
    {
        /// <summary>
        /// When a test sets it, it is called with text and caption instead of showing the box,
        /// and its answer is returned.
        /// </summary>
        public static Func<string, string, DialogResult> Answer;

        public static DialogResult Show(string text)
        {
            return Show(null, text, "", MessageBoxButtons.OK, RadMessageIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            if (Answer != null)
                return Answer(text, caption);
            MessageBoxIcon boxIcon = icon == RadMessageIcon.Info ? MessageBoxIcon.Information
                : icon == RadMessageIcon.Question ? MessageBoxIcon.Question
                : icon == RadMessageIcon.Exclamation ? MessageBoxIcon.Exclamation
                : icon == RadMessageIcon.Error ? MessageBoxIcon.Error : MessageBoxIcon.None;
            return owner == null ? MessageBox.Show(text, caption, buttons, boxIcon) : MessageBox.Show(owner, text, caption, buttons, boxIcon);
        }
    }
}

namespace Telerik.WinControls.Data
{
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
    }

    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}

namespace Telerik.WinControls.Enumerations
{
    public enum ToggleState { Off, On, Indeterminate }
}

namespace Telerik.WinControls.UI.Data
{
    public class PositionChangingCancelEventArgs : CancelEventArgs
    {
        public PositionChangingCancelEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; private set; }
    }

    public delegate void PositionChangingEventHandler(object sender, PositionChangingCancelEventArgs e);
}

namespace Telerik.WinControls.UI.Docking
{
    public enum SplitPanelSizeMode { Auto, Absolute, Relative, Fill }
}
