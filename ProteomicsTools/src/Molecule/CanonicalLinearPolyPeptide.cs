/*
 * Parses a linear peptide notation string into a list of modifiable elements and checks that it
 * reads N-terminus, at least one amino acid, then C-terminus. The notation is rebuilt by joining
 * each element's own CLPPIDString. Parsing peels one element at a time off the front with
 * MPPERegex1, checks it again with MPPERegex2, and turns any bracketed delta into a
 * ChemicalFormula through isotopeCountRegex. Copying, canonical checks and add/remove all rely on
 * a round trip through the string form and the constructor. Static helpers also work on the
 * notation text directly: splitting, stripping, shuffling, inverting, substituting residues and
 * counting M and C.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FragLib.TransferObjects;
using EnvironmentVariables;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// immutable canonical simple linear non branched proteinogenic amino acid polymer
    /// </summary>
    public class CanonicalLinearPolyPeptide
    {
        #region members
        
        /// <summary>
        /// Lookup indexed by character code minus 65 ('A' is 0). It has 31 slots because '_' (code
        /// 95) maps to index 30, the highest index used.
        /// </summary>
        private static bool[] validResidue = new bool[31];

        public static readonly string PARSING_AA_ONE_LETTER_CODE = "ACDEFGHIKLMNPQRSTVWY";

        public static readonly char PARSING_AA_TERMINUS_SYMBOL = '_';

        /// <summary>
        /// Character class matching one element symbol: any of the twenty letters or the terminus
        /// underscore.
        /// </summary>
        private static string MPPESymbols =
        "[" + PARSING_AA_ONE_LETTER_CODE + PARSING_AA_TERMINUS_SYMBOL + "]";

        public static readonly char GENERATION_AA_TERMINUS_SYMBOL = PARSING_AA_TERMINUS_SYMBOL;

        public static readonly char GENERATION_OPEN_DELTA_SYMBOL = '[';

        public static readonly char GENERATION_CLOSE_DELTA_SYMBOL = ']';

        public static readonly char GENERATION_PLUS_ISOTOPE_SYMBOL = '+';

        public static readonly char GENERATION_MINUS_ISOTOPE_SYMBOL = '-';

        /// <summary>
        /// Finds the element at the start of the remaining string. The first alternative takes any
        /// symbol with its bracketed delta, whatever its position. The second takes a bare symbol
        /// only when the next character is not '[', so a symbol with a delta never splits from its
        /// bracket. The third takes a final bare symbol.
        /// </summary>
        private static Regex MPPERegex1 = new Regex(
                // if Nterm or Cterm with modification delta
                "^(?<MPPE>" + MPPESymbols + @"\[[^\]]+\])|" +
                // if internal amino acid with modification delta
                "^(?<MPPE>" + MPPESymbols + @")[^\[]|" +
                // if Cterm without modification
                "^(?<MPPE>" + MPPESymbols + ")$",
                RegexOptions.Compiled);

        /// <summary>
        /// Anchored at both ends, so it accepts one symbol, optionally with a single bracketed
        /// delta, and nothing else. The delta group is empty for a bare symbol.
        /// </summary>
        private static Regex MPPERegex2 = new Regex(
                // if Nterm or Cterm with modification delta
                "^(?<MPPE>" + MPPESymbols + @")\[(?<delta>[^\]]+)\]$|" +
                // if internal amino acid
                "^(?<MPPE>" + MPPESymbols + ")$"
                );

        /// <summary>
        /// Allows the empty string because of the * quantifier.
        /// </summary>
        public static Regex STRIPPEDSEQUENCE = new Regex(
        @"^[ARNDCQEGHILKMFPSTWYV]*$",
        RegexOptions.Compiled);

        // Regex to extract the information from modification string
        // example: " +13C6-2[CH3O]3"
        private static Regex isotopeCountRegex = new Regex(
        @"^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)(?<count>\d+)[\+-]|" +            //example: " +13C6-"
        @"^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)(?<count>\d+)$|" +               //example: " +13C6"
        @"^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)[\+-]|" +                        //example: " +13C-"
        @"^(?<sign>[\+-])(?<mass_number>\d+)(?<element>[A-Z][a-z]*)$|" +                            //example: " +13C"
        @"^(?<sign>[\+-])(?<element>[A-Z][a-z]*)(?<count>\d+)[\+-]|" +                              //example: " +C6-"
        @"^(?<sign>[\+-])(?<element>[A-Z][a-z]*)(?<count>\d+)$|" +                                  //example: " +C6" 
        @"^(?<sign>[\+-])(?<element>[A-Z][a-z]*)[\+-]|" +                                           //example: " +C-"
        @"^(?<sign>[\+-])(?<element>[A-Z][a-z]*)$",                                                 //example: " +C"
        RegexOptions.Compiled);

        static CanonicalLinearPolyPeptide()
        {
            // Marks the twenty letters and the terminus symbol as valid; every other slot stays
            // false.
            foreach (char residue in PARSING_AA_ONE_LETTER_CODE)
            {
                validResidue[ToIndex(residue)] = true;
            }
            validResidue[ToIndex(PARSING_AA_TERMINUS_SYMBOL)] = true;
        }

        #endregion

        #region validation

        public static bool IsValidCMIDResidue(char c)
        {
            int index = ToIndex(c);
            // Characters below 'A' give a negative index, and those above '_' (lower case
            // included) fall past the end, so both are rejected here and not by an exception.
            if (index < 0 || index >= validResidue.Length)
                return false;
            return validResidue[index];
        }

        public static bool IsValidStrippedResidue(char c)
        {
            int index = ToIndex(c);
            if (index < 0 || index >= validResidue.Length)
                return false;
            // Same lookup, but the terminus symbol is excluded, leaving only the twenty residue
            // letters.
            return validResidue[index] && !c.Equals(PARSING_AA_TERMINUS_SYMBOL);
        }

        private static int ToIndex(char c)
        {
            return c - 65;
        }

        #endregion

        public List<ModifiablePolyPeptideElement> ModifiablePolyPeptideElementList { get; private set; }

        /// <summary>
        /// An empty string passes the null check but fails validation, because it yields fewer than
        /// three elements.
        /// </summary>
        public CanonicalLinearPolyPeptide(string LPPIDString)
        {
            if (LPPIDString == null)
            {
                throw new ArgumentNullException("LPPIDString is null");
            }
            this.ModifiablePolyPeptideElementList = parseLPPID(LPPIDString);
        }

        private List<ModifiablePolyPeptideElement> parseLPPID(string LPPIDString)
        {
            if (LPPIDString == null)
            {
                throw new ArgumentNullException("LPPIDString is null");
            }
            //parse string
            List<ModifiablePolyPeptideElement> MPPEs = new List<ModifiablePolyPeptideElement>();
            int MPPECount = 0;
            int lastLength = int.MaxValue;
            // The length check stops the loop if an iteration consumes nothing. For "_PEK_", the
            // pieces are "_", "P", "E", "K" and "_".
            while (LPPIDString.Length > 0 && lastLength - LPPIDString.Length > 0)
            {
                lastLength = LPPIDString.Length;
                if (MPPERegex1.Match(LPPIDString).Success)
                {
                    string MPPEString = MPPERegex1.Match(LPPIDString).Groups["MPPE"].ToString();
                    MPPEs.Add(parseMPPEString(MPPEString, MPPECount));
                    // Only the matched element is cut off; the character that the second
                    // alternative looked ahead at stays for the next round.
                    LPPIDString = LPPIDString.Substring(MPPEString.Length, LPPIDString.Length - MPPEString.Length);
                }
                else
                {
                    throw new ArgumentException("notation of modifiable poly peptide elements is not valid " + LPPIDString);
                }
                MPPECount++;
            }
            validateMPPEs(MPPEs);
            return MPPEs;
        }

        private void validateMPPEs(List<ModifiablePolyPeptideElement> MPPEs)
        {
            if (MPPEs.Count < 3)
            {
                throw new FormatException("linear poly peptide must have at least three modifiable poly peptide elements");
            }
            // Each check throws FormatException at the first rule broken, so the order decides
            // which message a badly formed string produces.
            if (!MPPEs[0].isNTerminus())
            {
                throw new FormatException("linear poly peptide must have an N-terminus as first modifiable poly peptide element");
            }
            if (!MPPEs[MPPEs.Count-1].isCTerminus())
            {
                throw new FormatException("linear poly peptide must have an C-terminus as last modifiable poly peptide element");
            }
            for (int i = 1; i < MPPEs.Count - 1; i++)
            {
                if (!MPPEs[i].isAminoAcid())
                {
                    throw new FormatException("linear poly peptide must have amino acids between the N-terminus and the C-terminus");
                }
            }
            foreach (ModifiablePolyPeptideElement MPPE in MPPEs)
            {
                if (!MPPE.isPossibleChemicalFormula())
                {
                    throw new FormatException("modifiable poly peptide element "+MPPE.BasicMPPESymbolForCLPPID+" cannot have negative isotope count");
                }
            }
        }

        private ModifiablePolyPeptideElement parseMPPEString(string MPPEString, int MPPECount)
        {
            if (MPPEString == null)
            {
                throw new ArgumentNullException("MPPEString is null");
            }
            if (MPPEString.Length == 0)
            {
                throw new ArgumentException("MPPEString has length zero");
            }
            if (MPPERegex2.Match(MPPEString).Success)
            {
                string symbol = MPPERegex2.Match(MPPEString).Groups["MPPE"].ToString();
                string delta = MPPERegex2.Match(MPPEString).Groups["delta"].ToString();
                ModifiablePolyPeptideElement.EnumMPPEID MPPEID;
                // An underscore becomes the N-terminus only at position 0; at any other position
                // it becomes the C-terminus. An underscore in the middle is therefore caught later
                // by validateMPPEs.
                if (symbol.Equals(CanonicalLinearPolyPeptide.PARSING_AA_TERMINUS_SYMBOL.ToString()))
                {
                    if (MPPECount == 0)
                    {
                        MPPEID = ModifiablePolyPeptideElement.EnumMPPEID.Nterm;
                    }
                    else
                    {
                        MPPEID = ModifiablePolyPeptideElement.EnumMPPEID.Cterm;
                    }
                }
                else
                {
                    // Any other symbol is parsed as the enum member of the same name.
                    MPPEID = (ModifiablePolyPeptideElement.EnumMPPEID)Enum.Parse(typeof(ModifiablePolyPeptideElement.EnumMPPEID), symbol);
                }
                return new ModifiablePolyPeptideElement(MPPEID, parseDeltaChemicalFormula(delta));
            }
            else
            {
                throw new ArgumentException("notation of modifiable poly peptide element is not valid " + MPPEString);
            }
        }

        public static ChemicalFormula parseDeltaChemicalFormula(string MPPEDelta)
        {
            ChemicalFormula deltaCompound = new ChemicalFormula();
            if (MPPEDelta == null)
            {
                throw new ArgumentNullException("MPPEDelta string is null");
            }
            // An empty delta, as produced for a bare symbol, gives an empty formula.
            if (MPPEDelta.Equals(""))
            {
                return deltaCompound;
            }
            int currentCount = int.MaxValue;

            while (MPPEDelta.Length > 0 && currentCount - MPPEDelta.Length > 0)
            {
                currentCount= MPPEDelta.Length;
 
                // The pattern reads one signed term at a time. A term is a sign, an optional mass
                // number, an element, and an optional count, ending at the next sign or the end of
                // the string. Its alternatives are tried longest first. For "+C2+H3+O", the terms
                // are "+C2", then "+H3", then "+O". "+C2H3O" is rejected, because after "C2"
                // neither a sign nor the end follows.
                if (isotopeCountRegex.Match(MPPEDelta).Success)
                {
                    string sign = isotopeCountRegex.Match(MPPEDelta).Groups["sign"].ToString();
                    string isotope = isotopeCountRegex.Match(MPPEDelta).Groups["mass_number"].ToString();
                    string element = isotopeCountRegex.Match(MPPEDelta).Groups["element"].ToString();
                    string count = isotopeCountRegex.Match(MPPEDelta).Groups["count"].ToString();
                    // The length is rebuilt from the groups, so the following sign that the
                    // pattern only looked at stays in the string. For "+13C6-2H", this consumes 5
                    // characters and leaves "-2H". That remainder is then read as mass number 2 of
                    // H with count 1, negated.
                    int matchLength = sign.Length + isotope.Length + element.Length + count.Length;
                    MPPEDelta = MPPEDelta.Substring(matchLength, MPPEDelta.Length - matchLength);
                    int countNumber = getCountFromCountString(count);
                    if (sign.Equals("-"))
                    {
                        countNumber *= -1;
                    }
                    // Without a mass number, the element's naturally most abundant isotope is
                    // used, through the Isotopes singleton.
                    int isotopeMassNumber = getMassNumberFromMassNumberString(isotope, element);
                    IsotopeCount isotopeCount = new IsotopeCount(isotopeMassNumber, element, countNumber);
                    deltaCompound.add(isotopeCount);
                }
                else
                {
                    throw new ArgumentException("notation of modifiable poly peptide element modification is not valid " + MPPEDelta);
                }
            }
            return deltaCompound;
        }

        private static int getCountFromCountString(string count)
        {
            if (count.Length == 0)
            {
                // An omitted count means one atom.
                return 1;
            }
            else
            {
                return int.Parse(count);
            }
        }

        private static int getMassNumberFromMassNumberString(string isotope, string element)
        {
            if (isotope.Length == 0)
            {
                return Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(element).Value;
            }
            else
            {
                return int.Parse(isotope);
            }
        }

        public static bool isCanonicalLPPID(string LPPID)
        {
            try
            {
                CanonicalLinearPolyPeptide CLPP = new CanonicalLinearPolyPeptide(LPPID);
                string canonicalString = CLPP.CLPPIDString;
                // True only if regenerating the notation from the parsed elements gives back the
                // exact same text. Any exception, including null input, gives false.
                if (LPPID.Equals(canonicalString))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool isValidLPPID(string LPPID)
        {
            try
            {
                CanonicalLinearPolyPeptide CLPP = new CanonicalLinearPolyPeptide(LPPID);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string getPrimaryIsotopeCanonicalMoleculeID()
        {
            return getPrimaryIsotopeCLPP().CLPPIDString;
        }

        public CanonicalLinearPolyPeptide getPrimaryIsotopeCLPP()
        {
            // The copy is built by reparsing, so its list and elements are new objects, and
            // replacing entries here leaves this instance's list untouched.
            CanonicalLinearPolyPeptide CLPP = copy();
            for (int i = 0; i < CLPP.ModifiablePolyPeptideElementList.Count; i++)
            {
                CLPP.ModifiablePolyPeptideElementList[i] = CLPP.ModifiablePolyPeptideElementList[i].getPrimaryIsotopeMPPE();
            }
            return CLPP;
        }


        public CanonicalLinearPolyPeptide copy()
        {
            // Round-trips through the string form, so the copy holds freshly parsed elements and
            // any change to it does not touch this list.
            return new CanonicalLinearPolyPeptide(CLPPIDString);
        }

        public string getCanonicalMoleculeID()
        {
            string nameOfCanonicalMolecule = "";
            foreach (ModifiablePolyPeptideElement MPPE in ModifiablePolyPeptideElementList)
            {
                // Builds the same string as CLPPIDString.
                nameOfCanonicalMolecule += MPPE.CLPPIDString;
            }
            return nameOfCanonicalMolecule;
        }

        public string CLPPIDString { get {
                // compute
                string nameOfCanonicalMolecule = "";
                foreach (ModifiablePolyPeptideElement MPPE in ModifiablePolyPeptideElementList)
                {
                    nameOfCanonicalMolecule += MPPE.CLPPIDString;
                }
                
                return nameOfCanonicalMolecule;
            }
            private set
            {
                throw new NotImplementedException("cannot set CLPPIDString");
            }
        }

        public static List<string> identifyParts(string CMID)
        {
            // Splits notation text into one string per element, each keeping its bracketed delta.
            // For "_P[+O]K_", the parts are "_", "P[+O]", "K" and "_". The delta flag turns on at
            // a character followed by '[', and the part is closed at the matching ']'. An empty
            // input gives a list with one empty string.
            List<string> parts = new List<string>();
            string temp = "";
            bool delta = false;
            for (int i = 0; i < CMID.Length; i++)
            {
                temp += CMID[i].ToString();
                if
                       (
                       (i + 1 < CMID.Length && !delta && !CMID[i + 1].Equals('['))
                       ||
                       (CMID[i].Equals(']') && delta)
                       )
                {
                    parts.Add(temp);
                    temp = "";
                    delta = false;
                }
                else if (i + 1 < CMID.Length && CMID[i + 1].Equals('['))
                {
                    delta = true;
                }
            }
            // The last character is never followed by anything, so the final part is added after
            // the loop.
            parts.Add(temp);
            return parts;
        }


        public static int CountSulfur(string strippedSequence)
        {
            try
            {
                if (string.IsNullOrEmpty(strippedSequence))
                    return 0;
                // Each Replace call removes every occurrence, so the length difference is the
                // count. For "MCAM", that is 2 + 1 = 3.
                int nr = strippedSequence.Length - strippedSequence.Replace("M", "").Length;
                nr += strippedSequence.Length - strippedSequence.Replace("C", "").Length;
                return nr;
            }
            catch (Exception e) { Console.WriteLine(e); }
            return 0;
        }

        public static int CountSulfur(string strippedSequence, IonTypes frgType, int frgIndex)
        {
            int nr = 0;
            if (!string.IsNullOrEmpty(strippedSequence))
            {
                try
                {
                    // N-terminal ion types count the first frgIndex residues, and x, y and z count
                    // the last frgIndex. The i >= 0 check covers a frgIndex longer than the
                    // sequence.
                    int from = 0, to = Math.Min(strippedSequence.Length, frgIndex);
                    if (frgType == IonTypes.x || frgType == IonTypes.z ||
                        frgType == IonTypes.y)
                    {
                        from = strippedSequence.Length - frgIndex;
                        to = strippedSequence.Length;
                    }
                    // For "PEMCK" as a y ion with frgIndex 2, indices 3 to 4 ("CK") are checked,
                    // giving 1. A negative frgIndex leaves the range empty and gives 0.
                    for (int i = from; i < to; i++)
                        if (i >= 0 && (strippedSequence[i] == 'M' || strippedSequence[i] == 'C'))
                            nr += 1;
                }
                catch { nr = 0; }
            }
            return nr;
        }

        public static string FragmentSequence(string strippedSequence, IonTypes type, int nr)
        {
            if (string.IsNullOrEmpty(strippedSequence)) return "";
            // Buffer.BlockCopy counts bytes, and a char takes two, so offsets and lengths are
            // doubled. For "PEPTIDE" with nr 3, a y ion copies from byte 8 (char 4) and gives
            // "IDE", while other types give "PEP". When nr is at least the length, the whole
            // sequence is returned.
            char[] seq = new char[nr];
            if (nr < strippedSequence.Length)
            {
                char[] tmp = strippedSequence.ToCharArray();
                if (type == IonTypes.x || type == IonTypes.z || type == IonTypes.y)
                    System.Buffer.BlockCopy(tmp, 2 * (tmp.Length - nr), seq, 0, 2 * nr);
                else
                    System.Buffer.BlockCopy(tmp, 0, seq, 0, 2 * nr);

                return new string(seq);
            }
            return strippedSequence;
        }


        public static string Scramble(string CMID, Random rand = null)
        {
            String mod = "";
            int counter = 0;
            do
            {
                mod = "";
                List<String> modArray = identifyParts(CMID);
                // The first part (N-terminus) and the last two parts (final residue and
                // C-terminus) stay in place; only the parts between them are shuffled. For
                // "_PEK_", only "P" and "E" move.
                mod += modArray[0];
                modArray.RemoveAt(0);
                String cterm = modArray[modArray.Count - 2] + modArray[modArray.Count - 1];
                modArray.RemoveAt(modArray.Count - 1);
                modArray.RemoveAt(modArray.Count - 1);
                modArray.Shuffle<String>(rand);
                for (int i = 0; i < modArray.Count; i++)
                {
                    mod += modArray[i];
                }
                mod += cterm;
                ++counter;
                // Retries until the result differs from the input; once more than five attempts
                // have produced the unchanged input, it gives up and throws.
                if (counter > 5 && CMID.Equals(mod))
                    throw new InvalidOperationException("Selected Sequence \"" + CMID + "\" can not be shuffled");
            }
            while (CMID.Equals(mod));
            return mod;
        }


        public static string ToStrippedSequence(string CMID)
        {
            List<string> modArray = identifyParts(CMID);
            string mod = "";
            for (int i = 0; i < modArray.Count; i++)
            {
                // Keeps only the leading letter of each part, which drops deltas and termini;
                // "_P[+O]K_" gives "PK".
                if (modArray[i][0] != PARSING_AA_TERMINUS_SYMBOL)
                {
                    mod += modArray[i][0].ToString();
                }
            }
            return mod;
        }


        public static string Invert(string CMID)
        {
            string mod = "";
            List<string> modArray = identifyParts(CMID);
            mod += modArray[0];
            
            // Reverses the parts between the N-terminus and the final residue, then appends the
            // final residue and C-terminus unchanged; "_PEK_" gives "_EPK_". If the reversal
            // changes nothing, the method throws.
            for (int i = modArray.Count - 3; i > 0; i--)
            {
                mod += modArray[i];
            }
            mod += modArray[modArray.Count - 2];
            mod += modArray[modArray.Count - 1];
            if (mod.Equals(CMID))
                throw new InvalidOperationException("Selected Sequence \"" + CMID + "\" can not be inverted");
            return mod;
        }

        private static char[] AAs = { 'A', 'R', 'N', 'D', 'C', 'E', 'Q', 'G', 'H', 'K', 'M', 'F', 'P', 'S', 'T', 'W', 'Y', 'V', 'I', 'L' };

        /// <summary>
        /// Scanning backwards, ']' opens a delta and '[' closes it, so the first capital letter
        /// found outside brackets is the last residue. For "_PEK[+O]_", this finds K. The
        /// underscore lies above 'Z' and is skipped. If no such letter exists, the input is
        /// returned unchanged.
        /// </summary>
        public static string SubstituteLastAA(string sequence, Random rand)
        {
            int cnt = sequence.Length;
            bool bracket = false;
            bool done = false;
            while (!done)
            {
                --cnt;
                if (cnt < 0) return sequence;
                if (sequence[cnt] == ']') bracket = true;
                else if (sequence[cnt] == '[') bracket = false;
                else if (sequence[cnt] >= 'A' && sequence[cnt] <= 'Z' && !bracket)
                    done = true;
            }
            char[] arr = sequence.ToArray<char>();
            arr[cnt] = getNewAA(arr[cnt], rand);
            return new string(arr);
        }

        public static string DoModificationCheckOnLastAA(string sequence, out bool modificationPresent)
        {
            modificationPresent = false;
            // Looks only at the second-to-last character, so it needs at least two characters and
            // treats the last one as the C-terminus. For "_PEK[+O]_", the delta on K is cut,
            // giving "_PEK_" and setting modificationPresent. A delta on the C-terminus itself is
            // not detected.
            int cnt = sequence.Length - 2;
            if (sequence[cnt] == ']')
            {
                modificationPresent = true;
                bool done = false;
                while (!done)
                {
                    --cnt;
                    if (sequence[cnt] == '[')
                        done = true;
                }
                sequence = sequence.Substring(0, cnt) + sequence.Last<char>();
            }
            return sequence;
        }

        static char getNewAA(char current, Random rand)
        {
            char ret = current;
            // K and R swap for each other directly, without using rand.
            if (current == 'K') ret = 'R';
            else if (current == 'R') ret = 'K';
            else
            {
                ret = current;
                int candidateCount = (current.Equals('I') || current.Equals('L')) ? AAs.Length - 2 : AAs.Length;
                do
                {
                    int nr = rand.Next(candidateCount);
                    ret = AAs[nr];
                }
                while (ret.Equals(current));
            }
            return ret;
        }

        public string getAminoAcidSequence()
        {
            string AASequence = "";
            foreach (ModifiablePolyPeptideElement mppe in ModifiablePolyPeptideElementList)
            {
                // Termini are skipped, so only residue symbols are joined, without any deltas.
                if (!mppe.isTerminus())
                {
                    AASequence += mppe.BasicMPPESymbolForCLPPID;
                }
            }
            return AASequence;
        }

        /// <summary>
        /// returns the monoisotopic mass of the canonical linear poly peptide: sum of its modifiable poly peptide elements
        /// </summary>
        /// <returns>the computed monoisotopic mass of the molecule or null if any element mass is unknown</returns>
        public double? getMonoisotopicMass()
        {
            double? monoisotopicMass = 0;
            foreach (ModifiablePolyPeptideElement mppe in ModifiablePolyPeptideElementList)
            {
                // Lifted nullable addition makes the running sum null at the first unknown element
                // mass, and it stays null from then on.
                monoisotopicMass += mppe.getMonoisotopicMass();
            }
            return monoisotopicMass;
        }

        public ChemicalFormula getChemicalFormula()
        {
            ChemicalFormula cf = new ChemicalFormula();
            foreach (ModifiablePolyPeptideElement mppe in ModifiablePolyPeptideElementList)
            {
                cf.add(mppe.MPPEChemicalFormula);
            }
            return cf;
        }

        public void add(ChemicalFormula cf, int position)
        {
            try
            {
                // The change is first tried on a copy, which is then reparsed and checked for
                // canonical form. Only if that check passes is the same change made on this
                // instance. Otherwise the call returns without changing anything.
                CanonicalLinearPolyPeptide newLPP = this.copy();
                newLPP.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.add(cf);
                CanonicalLinearPolyPeptide test = new CanonicalLinearPolyPeptide(newLPP.CLPPIDString);
                if (isCanonicalLPPID(test.CLPPIDString))
                {
                    this.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.add(cf);
                }
            }
            catch
            {
                // Any failure, including a position outside the list, is replaced by a general
                // Exception naming the formula, the current notation and the position.
                throw new Exception("add " + cf.String + " not valid for " + this.CLPPIDString + " at position " + position + "!");
            }
        }

        public void remove(ChemicalFormula cf, int position)
        {
            try
            {
                // Mirrors add: the removal is tried on a reparsed copy and applied here only if
                // the result is still canonical. A change that would give a negative count fails
                // validation and ends in the exception below.
                CanonicalLinearPolyPeptide newLPP = this.copy();
                newLPP.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.remove(cf);
                CanonicalLinearPolyPeptide test = new CanonicalLinearPolyPeptide(newLPP.CLPPIDString);
                if (isCanonicalLPPID(test.CLPPIDString))
                {
                    this.ModifiablePolyPeptideElementList[position].DeltaChemicalFormula.remove(cf);
                }
            }
            catch
            {
                throw new Exception("remove " + cf.String + " not valid for " + this.CLPPIDString + " at position " + position + "!");
            }
        }
    }
}
