/*
 * Option enums for choosing an X or Y axis, and point-versus-bar display.
 */
namespace ChartLib.Elements
{
    public enum AdjustmentMode
    {
	    X_Axis,
	    Y_Axis
    }

    public enum OneDataPointBehavior {
        ShowPoint,
        ShowBar
    }
}
