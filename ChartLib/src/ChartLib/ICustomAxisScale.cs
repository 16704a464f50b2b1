/*
 * Contract for turning a raw axis value into the text shown for it.
 */
namespace ChartLib
{
    public interface ICustomAxisScale
    {
        string getScaleValue(double originalValue);
    }
}
