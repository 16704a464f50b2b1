/*
 * Declares five event delegate types, each with a sender and its own argument class, covering axis
 * changes, selection changes, histogram building and image-export requests.
 */
namespace ChartLib.Elements
{
    public delegate void AxisChangedEventHandler(object sender, AxisChangedEventArgs e);
    public delegate void ChartSelectionChangedEventHandler(object sender, ChartSelectionChangedEventArgs e);
    public delegate void HistogramBuiltHandler(object sender, HistogramBuiltEventArgs e);
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public delegate void RequestImageExportHandler(object sender, RequestImageExportArgs e);
}
