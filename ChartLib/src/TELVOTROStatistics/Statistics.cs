using System;
using System.Collections.Generic;
using System.Linq;

namespace TELVOTROStatistics
{
    /// <summary>
    /// Moments of a sample.
    /// </summary>
    public class ExtendedNormalDistribution
    {
        private readonly double[] values;

        public ExtendedNormalDistribution(double[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// Sample skewness g1 = m3 / m2^1.5 (central moments); 0 for fewer than two values or no
        /// spread.
        /// </summary>
        public double getSkewness()
        {
            if (values.Length < 2)
                return 0;
            double mean = values.Average();
            double m2 = values.Sum(x => (x - mean) * (x - mean)) / values.Length;
            double m3 = values.Sum(x => Math.Pow(x - mean, 3)) / values.Length;
            return m2 > 0 ? m3 / Math.Pow(m2, 1.5) : 0;
        }
    }
}

namespace TELVOTROStatistics.Stats
{
    public static class Stats
    {
        /// <summary>
        /// The q-quantile (0..1) of an ascending sorted list, interpolated linearly between the two
        /// neighbouring values (position q * (n - 1)).
        /// </summary>
        public static double quantile(List<double> sorted, double q)
        {
            double position = q * (sorted.Count - 1);
            int lower = (int)Math.Floor(position);
            int upper = Math.Min(lower + 1, sorted.Count - 1);
            return sorted[lower] + (position - lower) * (sorted[upper] - sorted[lower]);
        }
    }

    public static class StatsExtensions
    {
        /// <summary>
        /// True when value lies within [low, high], both ends included.
        /// </summary>
        public static bool between(this double value, double low, double high)
        {
            return value >= low && value <= high;
        }
    }

    /// <summary>
    /// A fitted regression: predicts y for x; the data it was fitted on may be given back. Its
    /// ToString names it (the plot uses it as the line's label).
    /// </summary>
    public abstract class ARegression
    {
        public abstract double predict(double x);

        public abstract double[] getXValues();

        public abstract double[] getYValues();
    }
}
