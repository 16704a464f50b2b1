/*
 * Contract for saving and reloading a chart's boolean settings under its key.
 */
using System.Collections.Generic;

namespace ChartLib.Elements
{
    public interface IStoreableChart
    {
        string getChartKey();

        void loadChartSettings(Dictionary<string, bool> settings);

        Dictionary<string, bool> getChartSettings();
    }
}
