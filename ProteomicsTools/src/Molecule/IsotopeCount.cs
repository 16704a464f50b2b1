/*
 * Holds a signed atom count for one isotope of one element, with an ID made from mass number and
 * symbol that ChemicalFormula uses as its dictionary key. The constructor looks up the natural
 * isotope rank, which decides whether String and CLPPIDString write the mass number. CompareTo
 * gives the order CLPPIDString sorts by, and getMonoisotopicMass scales the looked-up isotopic
 * mass by the count.
 */
namespace ProteomicsTools.Molecule
{
    using System;

    [Serializable]
    public class IsotopeCount : IComparable
    {
        /// <summary>
        /// These wrap the mass number in String, as in "(13)C", the form ChemicalFormula.parse
        /// reads back.
        /// </summary>
        public static readonly char START_MASS_NUMBER_SYMBOL = '(';
        public static readonly char END_MASS_NUMBER_SYMBOL = ')';
        public static readonly char GENERATION_PLUS_ISOTOPE_SYMBOL = '+';
        public static readonly char GENERATION_MINUS_ISOTOPE_SYMBOL = '-';

        /// <summary>
        /// Set once from MassNumber and PrimaryIsotopeAtomicSymbol, so 13 and "C" give "13C". It is
        /// not recomputed if those properties change later, and ChemicalFormula keys its dictionary
        /// by it.
        /// </summary>
        private string id;

        /// <summary>
        /// the number of protons + number of neutrons in this isotope
        /// </summary>
        public int MassNumber { get; set; }

        /// <summary>
        /// The letter designation of an atom, 
        /// ie "C" for carbon, "Fe" for iron, "K" for Potassium
        /// </summary>
        public string PrimaryIsotopeAtomicSymbol { get; set; }

        /// <summary>
        /// Signed number of atoms; a negative value marks atoms taken away, such as the lighter
        /// half of an isotopic label.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Looked up at construction; a rank of exactly 1 lets String and CLPPIDString leave out
        /// the mass number.
        /// </summary>
        public int? NaturalIsotopeRank { get; set; }

        /// <summary>
        /// unique identifier for this isotope, composed of massNumber and primaryIsotopeAtomicSymbol
        /// </summary>
        public string ID
        {
            get { return id; }
            private set { throw new System.NotImplementedException("cannot set ID"); }
        }
        /// <summary>
        /// Returns the sign of Count as 1, -1 or 0.
        /// </summary>
        public int SignCompare()
        {
            if (Count > 0)
            {
                return 1;
            }
            else if (Count < 0)
            {
                return -1;
            }
            return 0;
        }

        public IsotopeCount(int massNumber, string primaryIsotopeAtomicSymbol, int count)
        {
            this.MassNumber = massNumber;
            this.PrimaryIsotopeAtomicSymbol = primaryIsotopeAtomicSymbol;
            this.Count = count;
            this.NaturalIsotopeRank = Isotopes.getInstance().getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol((short)massNumber, primaryIsotopeAtomicSymbol);
            id = this.MassNumber + this.PrimaryIsotopeAtomicSymbol;
        }

        /// <summary>
        /// Used by clone so it can copy fields without repeating the Isotopes lookup.
        /// </summary>
        private IsotopeCount()
        {
        }

        /// <summary>
        /// Copies every field, including the stored ID, so the copy can change without touching the
        /// original. ChemicalFormula relies on this when it adds entries.
        /// </summary>
        public IsotopeCount clone()
        {
            IsotopeCount cic = new IsotopeCount();
            cic.MassNumber = this.MassNumber;
            cic.PrimaryIsotopeAtomicSymbol = this.PrimaryIsotopeAtomicSymbol;
            cic.Count = this.Count;
            cic.NaturalIsotopeRank = this.NaturalIsotopeRank;
            cic.id = id;
            return cic;
        }

        /// <summary>
        /// Decrements the count.
        /// ex: keeping track of water: NH2(+)CH(+)C(-)Ch4(+)N(+)H(+)O(+)H(+) --> NH2(-)CH(-)C(+)Ch4(-)N(-)H(-)O(-)H(-) = 0
        ///                                   --> removing .*C.*OH.* and changing .*NH.* [REMOVE(.*C.*OH.*)ADD(.*NH.*)]
        /// </summary>
        /// <param name="remove">amount to subtract from the count</param>
        public void remove(int remove)
        {
            Count -= remove;
        }

        /// <summary>
        /// Increments the count.
        /// </summary>
        /// <param name="add">amount to add to the count</param>
        public void add(int add)
        {
            Count += add;
        }

        /// <summary>
        /// Same arithmetic as remove.
        /// </summary>
        public void subtract(int subtract)
        {
            Count -= subtract;
        }

        public string String
        {
            get
            {
                // A zero count renders as nothing, so a formula can keep emptied entries without
                // showing them.
                if (Count == 0)
                {
                    return "";
                }
                string isoCountString = "";
                // Equivalent to NaturalIsotopeRank != 1, so a null rank also gets the mass number.
                if (!(NaturalIsotopeRank == 1 && NaturalIsotopeRank != null))
                {
                    //NaturalIsotopeRank == null means this is an artificial isotope and NaturalIsotopeRank == 2 or greater means it's an unstable isotope
                    isoCountString=isoCountString + START_MASS_NUMBER_SYMBOL + MassNumber + END_MASS_NUMBER_SYMBOL;
                }
                isoCountString = isoCountString + PrimaryIsotopeAtomicSymbol;                

                // A count of 1 is implied; any other count, negatives included, is appended. A
                // carbon of mass number 13 whose rank is not 1 with count 6 gives "(13)C6", and a
                // rank-1 carbon with count -2 gives "C-2".
                if (Count != 1)
                {
                    isoCountString = isoCountString + Count;
                }
                return isoCountString;
            }
            private set
            {
                throw new System.NotImplementedException("cannot set String");
            }
        }

        public string CLPPIDString
        {
            get
            {
                if (Count == 0) return "";
                // The sign comes first and the absolute count last. So -6 atoms of a carbon of
                // mass number 13 whose rank is not 1 are written as the minus symbol followed by
                // "13C6". Unlike String, the mass number has no parentheses, and a null rank also
                // prints it.
                string generationPlusIsotopeString = CanonicalLinearPolyPeptide.GENERATION_PLUS_ISOTOPE_SYMBOL.ToString();
                if (Count < 0)
                {
                    generationPlusIsotopeString = CanonicalLinearPolyPeptide.GENERATION_MINUS_ISOTOPE_SYMBOL.ToString();
                }
                int countAbs = Math.Abs(Count);
                if (NaturalIsotopeRank == 1)
                {
                    if (countAbs == 1)
                        return generationPlusIsotopeString + PrimaryIsotopeAtomicSymbol;
                    else return generationPlusIsotopeString + PrimaryIsotopeAtomicSymbol + countAbs;
                }
                else
                {
                    if (countAbs == 1)
                        return generationPlusIsotopeString + MassNumber + PrimaryIsotopeAtomicSymbol;
                    else return generationPlusIsotopeString + MassNumber + PrimaryIsotopeAtomicSymbol + countAbs;
                }
            }
            private set
            {
                throw new System.NotImplementedException("cannot set CLPPIDString");
            }
        }

        public int CompareTo(object obj)
        {
            // Defines the order CLPPIDString uses: entries with a count of 0 or more come before
            // negative ones, then entries are ordered by symbol with string.Compare, then by
            // ascending mass number. The argument is expected to be an IsotopeCount.
            if (obj == null) return 1;

            IsotopeCount otherIsotope = obj as IsotopeCount;
            bool thisCountIsPositive = this.Count >= 0;
            bool otherCountIsPositive = otherIsotope.Count >= 0;
            if (thisCountIsPositive == otherCountIsPositive)
            {
                int cmp = string.Compare(PrimaryIsotopeAtomicSymbol, otherIsotope.PrimaryIsotopeAtomicSymbol);
                if (cmp != 0)
                {
                    return cmp;
                }
                else
                {
                    if (MassNumber > otherIsotope.MassNumber)
                    {
                        return 1;
                    }
                    else if (MassNumber == otherIsotope.MassNumber)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else if (thisCountIsPositive && !otherCountIsPositive)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// get the monoisotopic mass of this isotope
        /// </summary>
        public double? getMonoisotopicMass()
        {
            double count = this.Count;
            double? isotopicMass = Isotopes.getInstance().getIsotopicMassByMassNumberAndPrimaryIsotopeAtomicSymbol((short)MassNumber, PrimaryIsotopeAtomicSymbol);
            // Multiplies the isotopic mass by the signed count. A null lookup gives null through
            // nullable arithmetic; otherwise a count of 0 gives 0.
            return count * isotopicMass;
        }
    }
}
