using System;
using TELVOTROStatistics;


namespace ChartLib.Elements.Histograms
{
    /// <summary>
    /// Sturges' rule. For example, n 100 gives ceil(3.322 * 6.64) + 1, which is 24 bins.
    /// </summary>
    public class SturgesBinStrategy : AHistogramBinStrategy
    {
        public override int getAppropriateBinNr(double[] allData)
        {
            double n = allData.Length;
            return (int)(Math.Ceiling(3.322 * Math.Log(n, 2)) + 1);
        }

        protected override string getName()
        {
            return "Sturges' Rule";
        }
    }
}
