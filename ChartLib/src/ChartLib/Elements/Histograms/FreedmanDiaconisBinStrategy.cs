/*
 * Picks a bin count by the Freedman-Diaconis rule: bin width 2 × IQR × n^(-1/3) from quartiles of
 * a sorted copy of the data, and the number of bins is ceil(range / width).
 */
using System;
using System.Collections.Generic;
using TELVOTROStatistics.Stats;

namespace ChartLib.Elements.Histograms
{
    public class FreedmanDiaconisBinStrategy : AHistogramBinStrategy
    {
        public override int getAppropriateBinNr(double[] allData)
        {
            List<double> data = new List<double>(allData);
            // Sorting the copy puts the minimum and maximum at its ends and leaves the caller's
            // array unchanged; an empty array throws at data[0].
            data.Sort();
            double xmin = data[0];
            double xmax = data[data.Count - 1];
            double range = xmax - xmin;

            double q1 = Stats.quantile(data, 0.25);
            double q3 = Stats.quantile(data, 0.75);
            double iqRange = q3 - q1;

            double h = 2 * iqRange * Math.Pow(data.Count, -(1.0 / 3.0));

            // A zero IQR gives no bin width, so Sturges' rule counts the bins instead.
            if (h == 0) return new SturgesBinStrategy().getAppropriateBinNr(allData);
            // For n 8, IQR 4 and range 20, n^(-1/3) is 0.5, so the width is 4 and the result is 5
            // bins.
            return (int)Math.Ceiling(range / h);
        }

        protected override string getName()
        {
            return "Freedman-Diaconis Rule";
        }
    }
}
