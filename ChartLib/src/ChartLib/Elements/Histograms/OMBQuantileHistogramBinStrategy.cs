/*
 * Picks a bin count from a range trimmed to the 1.5 × IQR fences around the quartiles, using a bin
 * width of IQR × n^(-1/3), half the Freedman-Diaconis width. When the IQR is zero the count comes
 * from Sturges' rule.
 */
using System;
using System.Collections.Generic;
using TELVOTROStatistics.Stats;

namespace ChartLib.Elements.Histograms
{
    public class OMBQuantileHistogramBinStrategy : AHistogramBinStrategy
    {
        public override int getAppropriateBinNr(double[] allData)
        {
            List<double> data = new List<double>(allData);
            data.Sort();
            double Q1 = Stats.quantile(data, 0.25);
            double Q3 = Stats.quantile(data, 0.75);
            double iqr = Q3 - Q1;

            double upperLimit = Q3 + iqr * 1.5;
            double lowerLimit = Q1 - iqr * 1.5;

            double newxmin = Q1;
            double newxmax = Q3;
            // The strict comparisons stretch the range from Q1 down and from Q3 up only to values
            // inside the fences; values on or beyond a fence are ignored, and the range stays Q1
            // to Q3 when nothing lies between.
            for (int i = 0; i < allData.Length; i++)
            {
                if (allData[i] > lowerLimit && allData[i] < Q1)
                {
                    newxmin = Math.Min(allData[i], newxmin);
                }

                if (allData[i] < upperLimit && allData[i] > Q3)
                {
                    newxmax = Math.Max(allData[i], newxmax);
                }
            }

            double range = newxmax - newxmin;
            // For Q1 10, Q3 20 and n 8, the fences are -5 and 35 and h is 10 × 0.5 = 5; with data
            // from 0 to 30 plus an outlier of 40, the range is 30, giving 6 bins.
            double h = iqr * Math.Pow(data.Count, -(1.0 / 3.0));

            // A zero IQR gives no bin width, so Sturges' rule counts the bins instead.
            if (h == 0) return new SturgesBinStrategy().getAppropriateBinNr(allData);
            return (int)Math.Ceiling(range / h);
        }

        protected override string getName()
        {
            return "OMB Quantile Rule";
        }
    }
}
