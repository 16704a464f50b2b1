/*
 * Looks up isotope data for the elements in TABLE by element symbol and mass number. The private
 * constructor turns each table row into three dictionaries. Exact mass and abundance rank are
 * keyed by mass number followed by symbol, such as "13C". A third dictionary gives, per symbol,
 * the mass number of the rank-1 isotope. getInstance builds this once on first use and hands the
 * same object to every later caller, and each getter returns null rather than throwing when the
 * isotope or element is not in the table.
 */
using System.Collections.Generic;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// The stable isotopes of the elements the formulas use: exact mass (u) and natural-abundance
    /// rank (1 = the most abundant isotope of its element).
    /// </summary>
    public class Isotopes
    {
        /// <summary>
        /// Created on the first getInstance call and kept for the life of the process.
        /// </summary>
        private static Isotopes instance;

        // element, mass number, exact mass, natural-abundance rank
        private static readonly object[][] TABLE =
        {
            new object[] { "H", 1, 1.00782503223, 1 }, new object[] { "H", 2, 2.01410177812, 2 },
            new object[] { "C", 12, 12.0, 1 }, new object[] { "C", 13, 13.00335483507, 2 },
            new object[] { "N", 14, 14.00307400443, 1 }, new object[] { "N", 15, 15.00010889888, 2 },
            new object[] { "O", 16, 15.99491461957, 1 }, new object[] { "O", 17, 16.99913175650, 3 }, new object[] { "O", 18, 17.99915961286, 2 },
            new object[] { "S", 32, 31.9720711744, 1 }, new object[] { "S", 33, 32.9714589098, 3 }, new object[] { "S", 34, 33.967867004, 2 }, new object[] { "S", 36, 35.96708071, 4 },
            new object[] { "P", 31, 30.97376199842, 1 },
            new object[] { "Se", 74, 73.922475934, 6 }, new object[] { "Se", 76, 75.919213704, 3 }, new object[] { "Se", 77, 76.919914154, 5 },
            new object[] { "Se", 78, 77.91730928, 2 }, new object[] { "Se", 80, 79.9165218, 1 }, new object[] { "Se", 82, 81.9166995, 4 },
            new object[] { "Na", 23, 22.9897692820, 1 },
            new object[] { "K", 39, 38.9637064864, 1 }, new object[] { "K", 40, 39.963998166, 3 }, new object[] { "K", 41, 40.9618252579, 2 },
            new object[] { "Cl", 35, 34.968852682, 1 }, new object[] { "Cl", 37, 36.965902602, 2 },
            new object[] { "F", 19, 18.99840316273, 1 },
            new object[] { "Br", 79, 78.9183376, 1 }, new object[] { "Br", 81, 80.9162897, 2 },
            new object[] { "I", 127, 126.9044719, 1 },
            new object[] { "Ca", 40, 39.962590863, 1 }, new object[] { "Ca", 42, 41.95861783, 3 }, new object[] { "Ca", 43, 42.95876644, 5 },
            new object[] { "Ca", 44, 43.95548156, 2 }, new object[] { "Ca", 46, 45.9536890, 6 }, new object[] { "Ca", 48, 47.95252276, 4 },
            new object[] { "Mg", 24, 23.985041697, 1 }, new object[] { "Mg", 25, 24.985836976, 3 }, new object[] { "Mg", 26, 25.982592968, 2 },
            new object[] { "Fe", 54, 53.93960899, 2 }, new object[] { "Fe", 56, 55.93493633, 1 }, new object[] { "Fe", 57, 56.93539284, 3 }, new object[] { "Fe", 58, 57.93327443, 4 },
            new object[] { "Cu", 63, 62.92959772, 1 }, new object[] { "Cu", 65, 64.92778970, 2 },
            new object[] { "Zn", 64, 63.92914201, 1 }, new object[] { "Zn", 66, 65.92603381, 2 }, new object[] { "Zn", 67, 66.92712775, 4 },
            new object[] { "Zn", 68, 67.92484455, 3 }, new object[] { "Zn", 70, 69.9253192, 5 },
        };

        /// <summary>
        /// Exact mass per key of mass number then symbol, so 40K and 40Ca stay apart.
        /// </summary>
        private readonly Dictionary<string, double> masses = new Dictionary<string, double>();
        private readonly Dictionary<string, byte> ranks = new Dictionary<string, byte>();
        /// <summary>
        /// Per element symbol, the mass number of its rank-1 isotope; for carbon, 12.
        /// </summary>
        private readonly Dictionary<string, short> mostAbundant = new Dictionary<string, short>();

        private Isotopes()
        {
            foreach (object[] row in TABLE)
            {
                // The key is mass number then symbol: the row C, 12 gives "12C".
                string key = (int)row[1] + (string)row[0];
                masses[key] = (double)row[2];
                // The row holds a boxed int, so it is unboxed as int first; unboxing it straight
                // to byte or short would throw InvalidCastException.
                ranks[key] = (byte)(int)row[3];
                // Only the rank-1 row sets the element's entry; for oxygen that is 16, not 18,
                // which has rank 2.
                if ((int)row[3] == 1)
                    mostAbundant[(string)row[0]] = (short)(int)row[1];
            }
        }

        public static Isotopes getInstance()
        {
            if (instance == null)
                instance = new Isotopes();
            return instance;
        }

        /// <summary>
        /// The mass number of the element's most abundant isotope; null for an unknown element.
        /// </summary>
        public short? getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(string symbol)
        {
            short massNumber;
            // The null check is needed because Dictionary.TryGetValue throws ArgumentNullException
            // on a null key.
            return symbol != null && mostAbundant.TryGetValue(symbol, out massNumber) ? massNumber : (short?)null;
        }

        public short? getMassNumberOfNaturallyMostAbundantIsotopeByAtomicSymbol(string symbol)
        {
            return getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(symbol);
        }

        public byte? getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol(short massNumber, string symbol)
        {
            byte rank;
            // The short and the string concatenate into the key, e.g. 18 and "O" give "18O"; a
            // null symbol gives just "18", which no key matches, so the result is null.
            return ranks.TryGetValue(massNumber + symbol, out rank) ? rank : (byte?)null;
        }

        public double? getIsotopicMassByMassNumberAndPrimaryIsotopeAtomicSymbol(short massNumber, string symbol)
        {
            double mass;
            // Same key as the rank lookup; 13 and "C" give the carbon-13 mass.
            return masses.TryGetValue(massNumber + symbol, out mass) ? mass : (double?)null;
        }
    }
}
