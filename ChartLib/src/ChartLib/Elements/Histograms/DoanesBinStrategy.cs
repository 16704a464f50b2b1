/*
 * Picks a bin count by Doane's rule, log2 n + 1 + log2(1 + |skew| / sg1), rounded to the nearest
 * integer, with the skewness taken from ExtendedNormalDistribution.
 */
using System;
using TELVOTROStatistics;

namespace ChartLib.Elements.Histograms
{
    public class DoanesBinStrategy : AHistogramBinStrategy
    {
        public override int getAppropriateBinNr(double[] allData)
        {
            double skew = new ExtendedNormalDistribution(allData).getSkewness();
            double n = allData.Length;
            double sg1 = getSG1(n);
            // For n 100, sg1 is sqrt(588/10403), about 0.238; skew 0 gives 7.64, rounded to 8
            // bins, and skew 0.5 adds log2(3.10), about 1.63, giving 9.
            return (int)Math.Round(Math.Log(n, 2) + 1 + Math.Log(1 + Math.Abs(skew) / sg1, 2));
        }

        private double getSG1(double n)
        {
            return Math.Sqrt(6 * (n - 2) / ((n + 1) * (n + 3)));
        }

        protected override string getName()
        {
            return "Doane's Rule";
        }
    }
}
