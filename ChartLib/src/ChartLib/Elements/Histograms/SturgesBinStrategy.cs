using System;
using TELVOTROStatistics;


namespace ChartLib.Elements.Histograms
{
    /// <summary>
    /// Sturges' rule. For example, n 100 gives ceil(log2 100) + 1 = ceil(6.64) + 1, which is 8 bins.
    /// </summary>
    public class SturgesBinStrategy : AHistogramBinStrategy
    {
        public override int getAppropriateBinNr(double[] allData)
        {
            double n = allData.Length;
            return (int)(Math.Ceiling(Math.Log(n, 2)) + 1);
        }

        protected override string getName()
        {
            return "Sturges' Rule";
        }
    }
}
