using System;
using System.Drawing;
using GuiTemplates;

namespace ChartLib.Coloring
{
    /// <summary>
    /// Maps values of [min, max] to colours: the value is scaled into 0..1 (clamped) and handed to
    /// doGetColor.
    /// </summary>
    public abstract class AColorGradientGenerator
    {
        private readonly double min, max;

        protected AColorGradientGenerator(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        protected abstract Color doGetColor(double value);

        public Color getColor(double value)
        {
            double scaled = max > min ? (value - min) / (max - min) : 0;
            return doGetColor(Math.Max(0, Math.Min(1, scaled)));
        }
    }

    /// <summary>
    /// Blends evenly spaced colours: 0 gives the first, 1 the last, values between mix the two
    /// neighbouring colours linearly.
    /// </summary>
    public class ColorBlender
    {
        private readonly Color[] colors;

        public ColorBlender(Color[] colors)
        {
            this.colors = colors;
        }

        public Color getColor(double value)
        {
            if (colors.Length == 1)
                return colors[0];
            double position = Math.Max(0, Math.Min(1, value)) * (colors.Length - 1);
            int lower = Math.Min((int)Math.Floor(position), colors.Length - 2);
            double f = position - lower;
            Color a = colors[lower], b = colors[lower + 1];
            Func<int, int, int> mix = (x, y) => (int)Math.Round(x + (y - x) * f);
            return Color.FromArgb(mix(a.A, b.A), mix(a.R, b.R), mix(a.G, b.G), mix(a.B, b.B));
        }
    }

    /// <summary>
    /// Distinct colours for data series: a fixed palette, then hues spread around the colour wheel.
    /// </summary>
    public class ColorGenerator
    {
        private static readonly Color[] PALETTE =
        {
            ColorRampGenerator.METALIC_BLUE, TemplateColors.TELVOTRO_RED, TemplateColors.TELVOTRO_TURQOISE, Color.FromArgb(255, 193, 37),
            Color.FromArgb(69, 139, 0), Color.FromArgb(128, 0, 128), Color.FromArgb(255, 127, 14), Color.FromArgb(127, 127, 127)
        };

        public Color[] getColors(int n)
        {
            Color[] colors = new Color[n];
            for (int i = 0; i < n; i++)
                colors[i] = n <= PALETTE.Length ? PALETTE[i] : fromHue(360.0 * i / n);
            return colors;
        }

        private static Color fromHue(double hue)
        {
            double x = 1 - Math.Abs(hue / 60 % 2 - 1);
            double[] rgb = hue < 60 ? new[] { 1, x, 0 } : hue < 120 ? new[] { x, 1, 0 } : hue < 180 ? new[] { 0, 1, x }
                : hue < 240 ? new[] { 0, x, 1 } : hue < 300 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
            return Color.FromArgb((int)(rgb[0] * 200), (int)(rgb[1] * 200), (int)(rgb[2] * 200));
        }
    }
}
