/*
 * Declares three delegate types in the sender-and-arguments shape, each taking its own argument
 * class.
 */
namespace ChartLib.Elements.Histograms
{
    public delegate void ChartsFinalizingEventHandler(object sender, ChartsFinalizingArgs e);
    public delegate void HistogramChartPostProcessHandler(object sender, HistogramChartPostProcessEventArgs e);
    public delegate void HistogramEntryProcessedHandler(object sender, HistogramEntryProcessedEventArgs e);
}
