/*
 * Internal contract for drawing a legend image from colors, dash style and width.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartLib.Elements
{
	interface ILegendImageFactory
	{
		Image drawLegendImage(Color lineColor, Color fillColor, DashStyle style, int lineStrength);
	}
}
