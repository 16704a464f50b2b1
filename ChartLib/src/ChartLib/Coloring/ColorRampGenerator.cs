/*
 * Maps a value to a color through a ColorBlender built either from five fixed stops (dark blue,
 * sky blue, green, gold, goldenrod) or from caller-supplied colors; min and max go only to the
 * base class.
 */
using ChartLib;
using EnvironmentVariables;
using System.Drawing;

namespace ChartLib.Coloring
{
	public class ColorRampGenerator : AColorGradientGenerator
	{
		private static Color BLUE4 = Color.FromArgb (0, 0, 139);
		private static Color DEEPSKYBLUE = Color.FromArgb (0, 191, 255);
		private static Color CHARTREUSE4 = Color.FromArgb (69, 139, 0);
		private static Color GOLD = Color.FromArgb (255, 215, 0);
		private static Color GOLDENROD1 = Color.FromArgb (255, 193, 37);

		private ColorBlender colorblender;
		public ColorRampGenerator(double min, double max) : base(min, max)
		{
			this.colorblender = new ColorBlender(new Color[]{BLUE4, DEEPSKYBLUE, CHARTREUSE4, GOLD, GOLDENROD1});
		}

		public ColorRampGenerator (double min, double max, params Color[] colors) : base(min, max)
		{
			this.colorblender = new ColorBlender(colors);
		}

		/// <summary>
		/// The value reaches the blender unchanged, with no scaling here.
		/// </summary>
		protected override Color doGetColor (double value)
		{
			return this.colorblender.getColor (value);
		}



		/// <summary>
		/// These two public colors are not used by this class.
		/// </summary>
		public static Color METALIC_BLUE = Color.FromArgb (31, 73, 125);
		public static Color METALIC_RED = Color.FromArgb (128, 0, 0);
	}
}
