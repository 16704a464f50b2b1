/*
 * Colours shared by the GUI elements so that borders, backgrounds and accents match.
 * Three-argument FromArgb makes all of them fully opaque.
 */
using System.Drawing;

namespace GuiTemplates
{
    /// <summary>
    /// The colours the GUI elements share.
    /// </summary>
    public static class TemplateColors
    {
        public static readonly Color BORDER_LIGHT = Color.FromArgb(220, 220, 220);
        public static readonly Color BORDER_DARK = Color.FromArgb(160, 160, 160);
        public static readonly Color BACKCOLOR = Color.FromArgb(245, 245, 245);
        public static readonly Color TELVOTRO_RED = Color.FromArgb(193, 2, 43);
        public static readonly Color TELVOTRO_TURQOISE = Color.FromArgb(0, 150, 160);
    }
}
