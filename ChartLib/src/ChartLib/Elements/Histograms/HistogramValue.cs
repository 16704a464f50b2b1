/*
 * Holds the histogram attribute and three event-argument types. HistogramValue marks a field or
 * method with a chart title, an x-axis label, an optional classMethodName, a sort order and the
 * lowest software version that shows it. The event-argument classes only carry a processed object,
 * a HistogramPanel with its HistogramData, or the data passed along when charts are finalized.
 */
using System;
using EnvironmentVariables;

namespace ChartLib.Elements.Histograms
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class HistogramValue : Attribute
    {
        private readonly string title;
        private readonly string xLabel;
        private readonly string classMethodName;
        private readonly int order;
        /// <summary>
        /// Lowest version that shows the histogram; the constructor always replaces this
        /// initializer with its own argument, which has the same default.
        /// </summary>
        private readonly SoftwareVersionType version = SoftwareVersionType.LastestVersion;

        public HistogramValue(string title, string xLabel, string classMethodName = null, int order = 0, SoftwareVersionType softwareVersion = SoftwareVersionType.LastestVersion)
        {
            this.title = title;
            this.xLabel = xLabel;
            this.classMethodName = classMethodName;
            this.order = order;
            this.version = softwareVersion;
        }

        public string getTitle()
        {
            return title;
        }

        public string getXLabel()
        {
            return xLabel;
        }

        public string getClassMethodName()
        {
            return classMethodName;
        }

        public int getOrder()
        {
            return order;
        }

        /// <summary>
        /// Enum values compare by their underlying numbers, so the histogram appears when the
        /// current version's value is at least the stored one's.
        /// </summary>
        public bool isShown(SoftwareVersionType currentVersion)
        {
            return currentVersion >= version;
        }
    }

    [Serializable]
    public class HistogramEntryProcessedEventArgs : EventArgs
    {
        public readonly object ProcessedObject;

        public HistogramEntryProcessedEventArgs(object processedObject)
        {
            ProcessedObject = processedObject;
        }
    }

    [Serializable]
    public class HistogramChartPostProcessEventArgs : EventArgs
    {
        public readonly HistogramPanel Histogram;
        public readonly HistogramData Data;

        public HistogramChartPostProcessEventArgs(HistogramPanel histogram, HistogramData data)
        {
            Histogram = histogram;
            Data = data;
        }
    }

    [Serializable]
    public class ChartsFinalizingArgs : EventArgs
    {
        public readonly object Data;

        public ChartsFinalizingArgs(object data)
        {
            Data = data;
        }
    }
}
