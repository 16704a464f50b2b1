/*
 * Represents a molecule or a change to one as signed atom counts per isotope plus a net charge,
 * parsed from two notations and changed by arithmetic. The constructor reads signed notation such
 * as "+C2-H3" through the piece parsers, or compact notation such as "(13)C6H12+" through parse.
 * Both paths merge entries in IsotopeCountDic by IsotopeCount.ID, so a repeated isotope adds to
 * one count. add, subtract and remove change counts and charge in place, and copy gives an
 * independent deep copy. String, CLPPIDString and the mass methods read the dictionary, and mass
 * numbers and masses come from the Isotopes singleton.
 */
namespace ProteomicsTools.Molecule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    [Serializable]
    public class ChemicalFormula
    {
        /// <summary>
        /// Used by getMonoisotopicMass, which subtracts it once for each unit of positive net
        /// charge, since a cation has lost that many electrons.
        /// </summary>
        public static readonly double ELECTRON_MASS = 0.00054857990946;
        /// <summary>
        /// Splits a signed-notation piece into an optional leading mass number, a run of letters
        /// read as one symbol, and a trailing count. The match is not anchored, so "13C6" gives
        /// "13", "C" and "6", and a piece with no letter fails to match.
        /// </summary>
        private static Regex massAtomCount = new Regex(@"(\d*)([a-zA-Z]+)(\d*)", RegexOptions.Compiled);

        /// <summary>
        /// Maps IsotopeCount.ID (mass number followed by symbol) to its entry; every parsing and
        /// arithmetic path merges into an existing entry with the same ID rather than adding a
        /// second one.
        /// </summary>
        private Dictionary<string, IsotopeCount> dic;

        public Dictionary<string, IsotopeCount> IsotopeCountDic
        {
            get { return dic; }
            private set { dic = value; }
        }

        /// <summary>
        /// Signed charge units: +1 for each '+' and -1 for each '-' read by parse. The
        /// signed-notation constructor path leaves it at 0.
        /// </summary>
        public int NetChargeCount = 0;

        public ChemicalFormula()
        {
            this.IsotopeCountDic = new Dictionary<string, IsotopeCount>();
        }

        public ChemicalFormula(string formula)
        {
            this.IsotopeCountDic = new Dictionary<string, IsotopeCount>();
            // Only the first character picks the notation, so "C2+H3" goes to parse, which reads
            // the '+' as a positive charge rather than as a second piece.
            if(formula.StartsWith("+") || formula.StartsWith("-"))
            {
                //parse solution formula into parts with + and - signs.  Get info from each part separately
                string[] parts = formula.Split('+');
                // parts[0] is whatever precedes the first '+': empty for a leading '+', the
                // negative terms for a leading '-'. In "+C2-H3-O" the '+' part "C2-H3-O" has the
                // positive piece "C2", and "H3" and "O" are negative: in each '+' part the pieces
                // after a '-' are negative.
                foreach (string part in parts)
                {
                    // parsePosPart returns early on the empty piece that a leading sign produces.
                    // parseNegPart has no such check, so an empty piece after a '-', as in
                    // "+C--H", fails the regex and throws.
                    string[] subParts = part.Split('-');
                    this.parsePosPart(subParts[0]);

                    for (int i = 1; i < subParts.Length; i++)
                    {
                        this.parseNegPart(subParts[i]);
                    }
                }
            }
            else
            {
                parse(formula);
            }
        }

        /// <summary>
        /// Adds one positive piece, so "13C6" becomes an entry with mass number 13, symbol C and
        /// count 6. Without a mass number the most abundant natural isotope is used, and .Value
        /// throws InvalidOperationException when that lookup gives null.
        /// </summary>
        private void parsePosPart(string pos)
        {
            if (string.IsNullOrEmpty(pos))
            {
                return;
            }
            Match m = massAtomCount.Match(pos);
            if (m.Success)
            {
                string primaryIsotopeAtomicSymbol = m.Groups[2].Value;
                int massNumber = 0;
                if (m.Groups[1].Value == "")
                {
                    //if no mass number, assume most natural isotopic mass number, which will only work if primaryIsotopAtomicSymbol is natural
                    massNumber = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(primaryIsotopeAtomicSymbol).Value;
                }
                else
                {
                    massNumber = int.Parse(m.Groups[1].Value);
                }
                string countString = m.Groups[3].Value;
                // An empty count means one atom, so "+O" adds 1.
                int count = getCountFromCountString(countString);
                IsotopeCount isotopeCount = new IsotopeCount(massNumber, primaryIsotopeAtomicSymbol, count);
                // Merging keeps one entry per ID, so "+C2+C3" leaves a single carbon entry with
                // count 5.
                if (IsotopeCountDic.ContainsKey(isotopeCount.ID))
                {
                    IsotopeCountDic[isotopeCount.ID].add(isotopeCount.Count);
                }
                else
                {
                    IsotopeCountDic.Add(isotopeCount.ID, isotopeCount);
                }
            }
            else
            {
                // Reached when the piece has no letter at all, as with "+12".
                throw new ArgumentException("The positive part of the chemical formula notation is not valid");
            }
        }
        /// <summary>
        /// Works like parsePosPart but negates the count, so "-H3" contributes -3. Merging nets it
        /// against a positive entry with the same ID, so "+H2-H3" leaves hydrogen at -1.
        /// </summary>
        private void parseNegPart(string neg)
        {
            Match m = massAtomCount.Match(neg);
            if (m.Success)
            {
                string primaryIsotopeAtomicSymbol = m.Groups[2].Value;
                int massNumber = 0;
                if (m.Groups[1].Value == "")
                {
                    //if no mass number, assume most natural isotopic mass number, which will only work if primaryIsotopAtomicSymbol is natural
                    massNumber = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(primaryIsotopeAtomicSymbol).Value;
                }
                else
                {
                    massNumber = int.Parse(m.Groups[1].Value);
                }
                string countString = m.Groups[3].Value;
                int count = -getCountFromCountString(countString);
                IsotopeCount isotopeCount = new IsotopeCount(massNumber, primaryIsotopeAtomicSymbol, count);
                if (IsotopeCountDic.ContainsKey(isotopeCount.ID))
                {
                    IsotopeCountDic[isotopeCount.ID].add(isotopeCount.Count);
                }
                else
                {
                    IsotopeCountDic.Add(isotopeCount.ID, isotopeCount);
                }
            }
            else
            {
                throw new ArgumentException("The negative part of the chemical formula notation is not valid");
            }
        }
        /// <summary>
        /// Consumes compact notation from the front, one token at a time. Each match gives an
        /// optional "(mass)" prefix, an element symbol, an optional count and optional charge
        /// signs. These are cut off the text and merged into the dictionary before the rest of the
        /// text is matched again.
        /// </summary>
        public void parse(string chemicalFormula)
        {
            int loopIter = 0;
            int lastLength = int.MaxValue;
            // lastLength starts at int.MaxValue, so the first pass always runs; after that the
            // loop runs while text remains and the last pass shortened it.
            while (chemicalFormula.Length > 0 && lastLength - chemicalFormula.Length > 0)
            {
                lastLength = chemicalFormula.Length;
                Match m = isotopeCountRegex.Match(chemicalFormula);
                if(m.Success)
                {
                    string massString = isotopeCountRegex.Match(chemicalFormula).Groups["mass_number"].ToString();
                    string elementSymbol = isotopeCountRegex.Match(chemicalFormula).Groups["element"].ToString();
                    string countString = isotopeCountRegex.Match(chemicalFormula).Groups["count"].ToString();
                    string chargeString = isotopeCountRegex.Match(chemicalFormula).Groups["charge"].ToString();
                    // The character that ends a token (the next capital letter or '(') is matched
                    // but lies in no group, so it is not counted and stays as the start of the
                    // next token. For "(13)C6H12" the first token is 4+1+1 = 6 characters, leaving
                    // "H12".
                    int combinedLength = massString.Length + elementSymbol.Length + countString.Length + chargeString.Length;
                    chemicalFormula = chemicalFormula.Substring(combinedLength, chemicalFormula.Length - combinedLength);
                    // The count group may carry a leading '-', so "C-2" gives -2; an absent count
                    // means 1.
                    int count = getCountFromCountString(countString);
                    int massNumber = getMassNumberFromMassNumberString(massString, elementSymbol);
                    IsotopeCount isotopeCount = new IsotopeCount(massNumber, elementSymbol, count);
                    if (IsotopeCountDic.ContainsKey(isotopeCount.ID))
                    {
                        IsotopeCountDic[isotopeCount.ID].add(isotopeCount.Count);
                    }
                    else
                    {
                        IsotopeCountDic.Add(isotopeCount.ID, isotopeCount);
                    }
                    // Charge signs may follow any token and add up, so "H2O+" and "H+O" each add
                    // +1 to the net charge.
                    this.NetChargeCount += getNetChargeFromChargeString(chargeString);
                }
                else
                {
                    // Raised when the remaining text cannot start a token, for example a lowercase
                    // letter, a digit or "()". The message includes the unparsed remainder.
                    throw new ArgumentException("this part of the chemical formula notation is not valid: '" + chemicalFormula + "'");
                }
                loopIter += 1;
            }
        }

        /// <summary>
        /// Counts each '+' as +1 and each '-' as -1, so "++" gives 2, "-" gives -1 and an empty
        /// string gives 0.
        /// </summary>
        private static int getNetChargeFromChargeString(string charge)
        {
            int count = 0;
            foreach(char c in charge)
            {
                if(c.Equals('+'))
                {
                    count += 1;
                }
                else if(c.Equals('-'))
                {
                    count -= 1;
                }
                else
                {
                    throw new ArgumentException("charge string is not properly formated: " + charge);
                }
            }
            return count;
        }

        private static int getCountFromCountString(string count)
        {
            if (count.Length == 0)
            {
                return 1;
            }
            return int.Parse(count);
        }

        /// <summary>
        /// parse passes the mass number still in its parentheses, so "(13)" is cut to the
        /// characters between the first and last, giving 13. An empty string falls back to the most
        /// abundant natural isotope.
        /// </summary>
        private static int getMassNumberFromMassNumberString(string isotope, string element)
        {
            if (isotope.Length == 0)
            {
                return Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element).Value;
            }
            else if (isotope.Length > 2)
            {
                return int.Parse(isotope.Substring(1, isotope.Length - 2));
            }
            else
            {
                throw new ArgumentException("could not parse mass number: " + isotope);
            }
        }

        /// <summary>
        /// Eight alternatives, each anchored at the start: with or without a "(mass)" prefix, with
        /// or without a count, and each followed by either the next token's first character (a
        /// capital or '(') or the end of the text. Text after a token that is neither, as in "C6x",
        /// matches no alternative, so parse throws.
        /// </summary>
        private static Regex isotopeCountRegex = new Regex(@"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)[A-Z\(]|" +
                                                        @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)$|" +
                                                        @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)[A-Z\(]|" +
                                                        @"^(?<mass_number>\(\d+\))(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)$|" +
                                                        @"^(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)[A-Z\(]|" + //element-count terminating in another element or mass number
                                                        @"^(?<element>[A-Z][a-z]*)(?<count>-*\d+)(?<charge>[\+-]*)$|" +     //element-count at the end of the formula
                                                        @"^(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)[A-Z\(]|" +              //element-charge terminating in another element or mass number
                                                        @"^(?<element>[A-Z][a-z]*)(?<charge>[\+-]*)$"                       //element-charge at the end of the formula
                                                        , RegexOptions.Compiled);

        /// <summary>
        /// Any exception thrown while the constructor parses the text gives false.
        /// </summary>
        public static bool isValid(string formula)
        {
            try
            {
                ChemicalFormula acf = new ChemicalFormula(formula);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string String
        {
            get
            {
                // Appends each entry's String in dictionary order, without sorting; an entry with
                // count 0 adds nothing. The charge signs come last.
                string chemicalFormula = "";
                foreach (string element in this.IsotopeCountDic.Keys)
                {
                    chemicalFormula += this.IsotopeCountDic[element].String;
                }
                chemicalFormula += NetChargeString;
                return chemicalFormula;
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
                // Only an uncharged formula has this form. Entries are sorted by
                // IsotopeCount.CompareTo, so two formulas with the same contents give the same
                // string whatever order their entries were added in. The loss-type factory uses
                // this string as a cache key.
                if (NetChargeCount == 0)
                {
                    System.Text.StringBuilder CLPPIDStringBuilder = new System.Text.StringBuilder();
                    List<IsotopeCount> isoCounts = IsotopeCountDic.Values.ToList();
                    isoCounts.Sort();
                    foreach (IsotopeCount iso in isoCounts)
                    {
                        CLPPIDStringBuilder.Append(this.IsotopeCountDic[iso.ID].CLPPIDString);
                    }
                    return CLPPIDStringBuilder.ToString();
                }
                else
                {
                    throw new ArgumentOutOfRangeException("cannot convert charged molecule to delta chemical formula for CLPPIDString");
                }
            }
            private set
            {
                throw new NotImplementedException("cannot set delta chemical formula for CLPPIDString");
            }
        }

        public void add(string chemicalFormula)
        {
            ChemicalFormula cf = new ChemicalFormula(chemicalFormula);
            add(cf);
        }

        public void subtract(string chemicalFormula)
        {
            ChemicalFormula cf = new ChemicalFormula(chemicalFormula);
            subtract(cf);
        }

        public void remove(string chemicalFormula)
        {
            ChemicalFormula cf = new ChemicalFormula(chemicalFormula);
            remove(cf);
        }

        /// <summary>
        /// Each entry of the argument goes through add(IsotopeCount), which clones new entries, so
        /// the argument's IsotopeCount objects are never stored here. The argument's charge is
        /// added too.
        /// </summary>
        public void add(ChemicalFormula chemicalFormula)
        {
            foreach (string id in chemicalFormula.IsotopeCountDic.Keys)
            {
                add(chemicalFormula.IsotopeCountDic[id]);
            }
            this.NetChargeCount += chemicalFormula.NetChargeCount;
        }

        /// <summary>
        /// Subtracts the argument's counts and charge; an isotope missing here is added with its
        /// count negated.
        /// </summary>
        public void subtract(ChemicalFormula chemicalFormula)
        {
            foreach (string id in chemicalFormula.IsotopeCountDic.Keys)
            {
                subtract(chemicalFormula.IsotopeCountDic[id]);
            }
            this.NetChargeCount -= chemicalFormula.NetChargeCount;
        }

        //adds opposite of chemicalFormula
        public void remove(ChemicalFormula chemicalFormula)
        {
            // Has the same net effect as subtract: existing entries go down by the argument's
            // counts, missing ones are added negated, and the charge is subtracted.
            foreach (string id in chemicalFormula.IsotopeCountDic.Keys)
            {
                remove(chemicalFormula.IsotopeCountDic[id]);
            }
            this.NetChargeCount -= chemicalFormula.NetChargeCount;
        }

        public void add(IsotopeCount ic)
        {
            IsotopeCount ic2;
            // An entry that reaches 0 stays in the dictionary. String and CLPPIDString render it
            // as nothing, but iteration still sees it.
            if (this.IsotopeCountDic.TryGetValue(ic.ID, out ic2))
            {
                ic2.add(ic.Count);
            }
            else
            {
                // The clone keeps this formula from sharing the caller's object, because later
                // arithmetic changes stored entries in place.
                ic2 = ic.clone();
                this.IsotopeCountDic.Add(ic2.ID, ic2);
            }
        }

        public void subtract(IsotopeCount ic)
        {
            IsotopeCount ic2;
            if (this.IsotopeCountDic.TryGetValue(ic.ID, out ic2))
            {
                ic2.subtract(ic.Count);
            }
            else
            {
                ic2 = ic.clone();
                // A missing isotope starts at the negated count, so subtracting 2 of an absent
                // isotope stores -2.
                ic2.Count = -ic2.Count;
                this.IsotopeCountDic.Add(ic2.ID, ic2);
            }
        }

        public void remove(IsotopeCount ic)
        {
            if(IsotopeCountDic.ContainsKey(ic.ID))
            {
                IsotopeCountDic[ic.ID].remove(ic.Count);
            }
            else
            {
                IsotopeCount remCount = ic.clone();
                remCount.Count *= -1;
                IsotopeCountDic.Add(remCount.ID, remCount);
            }
        }

        public ChemicalFormula copy()
        {
            // Each entry is cloned, so changing the copy's counts leaves this formula as it was.
            ChemicalFormula cf = new ChemicalFormula();
            foreach (KeyValuePair<string, IsotopeCount> kvp in this.dic)
            {
                cf.dic[kvp.Key] = kvp.Value.clone();
            }
            cf.NetChargeCount = this.NetChargeCount;
            return cf;
        }

        public string NetChargeString
        {
            get
            {
                // Writes one sign character per charge unit: 2 gives "++", -3 gives "---" and 0
                // gives an empty string.
                if (NetChargeCount == 0)
                {
                    return "";
                }
                else if (NetChargeCount > 0)
                {
                    return new string('+', Math.Abs(NetChargeCount));
                }
                else
                {
                    return new string('-', Math.Abs(NetChargeCount));
                }
            }
            private set
            {
                throw new NotImplementedException("cannot set NetChargeString, set the NetChargeCount instead");
            }
        }
        public bool hasNegativeIsotopeCounts()
        {
            foreach (string id in IsotopeCountDic.Keys)
            {
                if (IsotopeCountDic[id].Count < 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// If any entry's mass lookup gives null, the nullable sum carries the null through and
        /// null is returned. Otherwise one electron mass is removed per positive charge and added
        /// per negative charge, so a charge of 2 subtracts 2 × 0.00054857990946 = 0.00109715981892.
        /// </summary>
        public double? getMonoisotopicMass()
        {
            double? totalMonoisotopeicMass = 0;
            foreach (string id in IsotopeCountDic.Keys)
            {
                totalMonoisotopeicMass = totalMonoisotopeicMass + IsotopeCountDic[id].getMonoisotopicMass();
            }
            totalMonoisotopeicMass = totalMonoisotopeicMass + (-1 * NetChargeCount * ELECTRON_MASS);
            return totalMonoisotopeicMass;
        }

        public string ToIntMidString()
        {
            // A null mass is returned as the text of Double.NaN rather than thrown.
            double? d = getMonoisotopicMass();
            if (d != null)
            {
                return ToIntMidString(d.Value);
            }
            return Double.NaN.ToString();
        }

        /// <summary>
        /// Rounds to the nearest integer with Math.Round's default midpoint-to-even rule and puts
        /// '+' before positive values. So 18.0106 gives "+18", -17.03 gives "-17", 2.5 gives "+2"
        /// and 0 gives "0".
        /// </summary>
        public static string ToIntMidString(double mass)
        {
            System.Text.StringBuilder intMidSB = new System.Text.StringBuilder();
            if (mass > 0)
            {
                intMidSB.Append("+");
            }
            intMidSB.Append(((int)Math.Round(mass)).ToString());
            return intMidSB.ToString();
        }

        /// <summary>
        /// Adds up the Count of every entry, so the result is the signed number of atoms, not a sum
        /// of mass numbers; "+13C6-C6" gives 0.
        /// </summary>
        public int getTotalMassNumber()
        {
            int totalMassNumber = 0;
            foreach (KeyValuePair<string, IsotopeCount> IsotopeCountAndID in this.IsotopeCountDic)
            {
                totalMassNumber += IsotopeCountAndID.Value.Count;
            }
            return totalMassNumber;
        }

        /// <summary>
        /// True when the isotope counts of each element sum to zero, as in the heavy label
        /// "+13C6-C6", and for an empty formula.
        /// </summary>
        public bool isIsotopicLabel()
        {
            Dictionary<string, int> numOfIsotopeForElement = new Dictionary<string, int>();
            foreach (KeyValuePair<string, IsotopeCount> kvp in this.IsotopeCountDic)
            {
                int count;
                // TryGetValue leaves count at 0 for an element not seen yet, so the sum for each
                // element starts from zero.
                numOfIsotopeForElement.TryGetValue(kvp.Value.PrimaryIsotopeAtomicSymbol, out count);
                numOfIsotopeForElement[kvp.Value.PrimaryIsotopeAtomicSymbol] = count + kvp.Value.Count;
            }
            return numOfIsotopeForElement.Values.All(count => count == 0);
        }

        /// <summary>
        /// counts all isotopes of the same element
        /// </summary>
        public int getElementCount(string element)
        {
            int count = 0;
            foreach(string id in this.IsotopeCountDic.Keys)
            {
                // The symbol must match exactly, including case, and signed counts net out, so
                // "+13C6-C6" gives 0 for "C".
                if (this.IsotopeCountDic[id].PrimaryIsotopeAtomicSymbol.Equals(element))
                {
                    count += this.IsotopeCountDic[id].Count;
                }
            }
            return count;
        }

        /// <summary>
        /// retrieves the primary isotope chemical formula,
        /// ie replaces isotopes with the most natural isotopic mass for each element
        /// </summary>
        public ChemicalFormula getPrimaryIsotopeChemicalFormula()
        {
            // Each entry moves to its element's most abundant natural mass number and is merged
            // back through add, so all isotopes of one element collapse into one entry; "+13C6-C6"
            // ends as one carbon entry with count 0. The new formula keeps NetChargeCount at 0,
            // and massNumber.Value throws if the lookup gives null.
            ChemicalFormula primaryCF = new ChemicalFormula();
            foreach (string id in this.IsotopeCountDic.Keys)
            {
                short? massNumber = Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByAtomicSymbol(this.IsotopeCountDic[id].PrimaryIsotopeAtomicSymbol);
                byte? rank = Isotopes.getInstance().getNaturalIsotopeRankByMassNumberAndPrimaryIsotopeAtomicSymbol(massNumber.Value, this.IsotopeCountDic[id].PrimaryIsotopeAtomicSymbol);
                IsotopeCount ic = new IsotopeCount((int)massNumber.Value, this.IsotopeCountDic[id].PrimaryIsotopeAtomicSymbol, this.IsotopeCountDic[id].Count);
                primaryCF.add(ic);
            }
            return primaryCF;
        }
    }
}
