/*
 * Base class for rules that turn a data array into a histogram bin count; ToString returns each
 * subclass's display name.
 */
namespace ChartLib.Elements.Histograms
{
    public abstract class AHistogramBinStrategy
    {
        protected abstract string getName();

        public abstract int getAppropriateBinNr(double[] allData);

        public override string ToString()
        {
            return getName();
        }
    }
}
