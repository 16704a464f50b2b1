/*
 * Contract for setting each axis bound separately and reaching the ZedGraph pane.
 */
namespace ChartLib.Elements
{
    public interface IChartPanel
    {
        void setMaxX(double max);
        void setMaxY(double max);
        void setMinX(double min);
        void setMinY(double min);
		ZedGraph.GraphPane getGraphPane();
    }
}
