/*
 * Holds a fixed table of 22 amino acids, each with a name, residue chemical formula, three- and
 * one-letter codes, two mass values and a flag. Pyrrolysine and selenocysteine, the two entries
 * marked nonstandard, set that flag to false. Lookup methods search the list linearly by
 * one-letter code and return residue formulas, side chain formulas or stored masses, throwing
 * ArgumentException when no entry matches. Symbol lists and a mass map are derived from the same
 * list; some of them include the nonstandard entries and some filter them out.
 * ModifiablePolyPeptideElement uses the residue formula lookup to build its net formula.
 */
using CustomDataStructures;
using System;
using System.Collections.Generic;

namespace ProteomicsTools.Molecule
{
    public static class ProteinogenicAminoAcids
    {
        /// <summary>
        /// Static field initialisers run in textual order, so these entries must stay declared
        /// above proteinogenicAminoAcids, or that list would be built from nulls.
        /// </summary>
        private static readonly AminoAcid alanine = new AminoAcid("Alanine", new ChemicalFormula("C3H5NO"), "Ala", 'A', 71.03711, 71.0788, true);
        private static readonly AminoAcid cysteine = new AminoAcid("Cysteine", new ChemicalFormula("C3H5NOS"), "Cys", 'C', 103.00919, 103.1388, true);
        private static readonly AminoAcid asparticAcid = new AminoAcid("Aspartic acid", new ChemicalFormula("C4H5NO3"), "Asp", 'D', 115.02694, 115.0886, true);
        private static readonly AminoAcid glutamicAcid = new AminoAcid("Glutamic acid", new ChemicalFormula("C5H7NO3"), "Glu", 'E', 129.04259, 129.1155, true);
        private static readonly AminoAcid phenylalanine = new AminoAcid("Phenylalanine", new ChemicalFormula("C9H9NO"), "Phe", 'F', 147.06841, 147.1766, true);
        private static readonly AminoAcid glycine = new AminoAcid("Glycine", new ChemicalFormula("C2H3NO"), "Gly", 'G', 57.02146, 57.0519, true);
        private static readonly AminoAcid histidine = new AminoAcid("Histidine", new ChemicalFormula("C6H7N3O"), "His", 'H', 137.05891, 137.1411, true);
        private static readonly AminoAcid isoleucine = new AminoAcid("Isoleucine", new ChemicalFormula("C6H11NO"), "Ile", 'I', 113.08406, 113.1594, true);
        private static readonly AminoAcid lysine = new AminoAcid("Lysine", new ChemicalFormula("C6H12N2O"), "Lys", 'K', 128.09496, 128.1741, true);
        private static readonly AminoAcid leucine = new AminoAcid("Leucine", new ChemicalFormula("C6H11NO"), "Leu", 'L', 113.08406, 113.1594, true);
        private static readonly AminoAcid methionine = new AminoAcid("Methionine", new ChemicalFormula("C5H9NOS"), "Met", 'M', 131.04049, 131.1986, true);
        private static readonly AminoAcid asparagine = new AminoAcid("Asparagine", new ChemicalFormula("C4H6N2O2"), "Asn", 'N', 114.04293, 114.1039, true);
        private static readonly AminoAcid pyrrolysine = new AminoAcid("Pyrrolysine", new ChemicalFormula("C12H21N3O3"), "Pyl", 'O', 255.15829, 255.3172, false); //Nonstandard
        private static readonly AminoAcid proline = new AminoAcid("Proline", new ChemicalFormula("C5H7NO"), "Pro", 'P', 97.05276, 97.1167, true);
        private static readonly AminoAcid glutamine = new AminoAcid("Glutamine", new ChemicalFormula("C5H8N2O2"), "Gln", 'Q', 128.05858, 128.1307, true);
        private static readonly AminoAcid arginine = new AminoAcid("Arginine", new ChemicalFormula("C6H12N4O"), "Arg", 'R', 156.10111, 156.1875, true);
        private static readonly AminoAcid serine = new AminoAcid("Serine", new ChemicalFormula("C3H5NO2"), "Ser", 'S', 87.03203, 87.0782, true);
        private static readonly AminoAcid threonine = new AminoAcid("Threonine", new ChemicalFormula("C4H7NO2"), "Thr", 'T', 101.04768, 101.1051, true);
        private static readonly AminoAcid selenocysteine = new AminoAcid("Selenocysteine", new ChemicalFormula("C3H5NOSe"), "Sec", 'U', 150.95363, 150.0388, false); //Nonstandard
        private static readonly AminoAcid valine = new AminoAcid("Valine", new ChemicalFormula("C5H9NO"), "Val", 'V', 99.06841, 99.1326, true);
        private static readonly AminoAcid tryptophan = new AminoAcid("Tryptophan", new ChemicalFormula("C11H10N2O"), "Trp", 'W', 186.07931, 186.2132, true);
        private static readonly AminoAcid tyrosine = new AminoAcid("Tyrosine", new ChemicalFormula("C9H9NO2"), "Tyr", 'Y', 163.06333, 163.176, true);

        /// <summary>
        /// This order fixes the order of every derived list and of each linear search; because the
        /// one-letter codes are all distinct, search order never changes which entry matches.
        /// </summary>
        public static readonly List<AminoAcid> proteinogenicAminoAcids = new List<AminoAcid>
        {
            alanine,
            cysteine,
            asparticAcid,
            glutamicAcid,
            phenylalanine,
            glycine,
            histidine,
            isoleucine,
            lysine,
            leucine,
            methionine,
            asparagine,
            pyrrolysine,
            proline,
            glutamine,
            arginine,
            serine,
            threonine,
            selenocysteine,
            valine,
            tryptophan,
            tyrosine
        };

        /// <summary>
        /// Returns every entry that has a code, nonstandard ones included, in list order: 22
        /// strings including "O" and "U". A new list is built on each call.
        /// </summary>
        public static List<string> getProteinogenicAminoAcidOneLetterSymbols()
        {
            List<AminoAcid> proteinogenicAminoAcids = ProteinogenicAminoAcids.proteinogenicAminoAcids;
            List<string> retval = new List<string>();
            for (int i = 0; i < proteinogenicAminoAcids.Count; i++)
            {
                if (proteinogenicAminoAcids[i].OneLetterCode != null)
                {
                    retval.Add(proteinogenicAminoAcids[i].OneLetterCode.Value.ToString());
                }
            }
            return retval;
        }

        /// <summary>
        /// Lazily filled set shared by all callers; the method below returns this same instance
        /// rather than a copy.
        /// </summary>
        public static HashSet<string> uniqueProteinogenicOneLetterCode = new HashSet<string>();
        //skips nonstandard
        public static HashSet<string> getUniqueStandardProteinogenicAminoAcidOneLetterSymbols()
        {
            // An empty set means the set has not been filled yet: the first call adds the 20
            // standard codes, and later calls return the set as it is.
            if (uniqueProteinogenicOneLetterCode.Count == 0)
            {
                List<AminoAcid> proteinogenicAminoAcids = ProteinogenicAminoAcids.proteinogenicAminoAcids;
                for (int i = 0; i < proteinogenicAminoAcids.Count; i++)
                {
                    if (proteinogenicAminoAcids[i].OneLetterCode != null && proteinogenicAminoAcids[i].Standard) //OneLetterCode can be null if a proteinogenic nonstandard amino acid not assigned to a specific symbol
                    {
                        uniqueProteinogenicOneLetterCode.Add(proteinogenicAminoAcids[i].OneLetterCode.Value.ToString());
                    }
                }
            }
            return uniqueProteinogenicOneLetterCode;
        }

        /// <summary>
        /// OneLetterCode is a nullable char, and Equals compares it by value with the boxed char,
        /// so 'K' matches lysine. 'O' and 'U' are found because the search covers nonstandard
        /// entries, while a code such as 'B' or 'X' throws.
        /// </summary>
        public static ChemicalFormula getResidueChemicalFormula(char oneLetterSymbol)
        {
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                if (aa.OneLetterCode.Equals(oneLetterSymbol))
                {
                    return aa.PolyPeptideResidueChemicalFormula;
                }
            }
            throw new ArgumentException("could not find " + oneLetterSymbol.ToString() + " in ProteinogenicAminoAcids");
        }

        /// <summary>
        /// Maps each standard code to a mass computed from ResidueChemicalFormula, not to the
        /// stored mass that getResidueMonoisotopicMass returns, giving 20 keys. Dictionary.Add
        /// would throw on a repeated code, which the distinct codes rule out.
        /// </summary>
        public static Dictionary<char, double> getAminoAcidMassMap()
        {
            Dictionary<char, double> retval = new Dictionary<char, double>();
            foreach (AminoAcid aa in ProteinogenicAminoAcids.proteinogenicAminoAcids)
            {
                if (aa.Standard == true) //assign nonstandard to other amino acid in other function if needed
                {
                    retval.Add(aa.OneLetterCode.Value, aa.ResidueChemicalFormula.getMonoisotopicMass().Value);
                }
            }
            return retval;
        }

        /// <summary>
        /// Same linear search as getResidueChemicalFormula, but returns the side chain formula
        /// property, with the same ArgumentException for an unknown code.
        /// </summary>
        public static ChemicalFormula getSideChainChemicalFormula(char oneLetterSymbol)
        {
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                if (aa.OneLetterCode.Equals(oneLetterSymbol))
                {
                    return aa.PolyPeptideSideChainChemicalFormula;
                }
            }
            throw new ArgumentException("could not find " + oneLetterSymbol.ToString() + " in ProteinogenicAminoAcids");
        }

        /// <summary>
        /// Returns the mass stored on the AminoAcid rather than one computed from its formula; an
        /// unknown code throws instead of returning null.
        /// </summary>
        public static double? getResidueMonoisotopicMass(char oneLetterSymbol)
        {
            foreach (AminoAcid aa in proteinogenicAminoAcids)
            {
                if (aa.OneLetterCode.Equals(oneLetterSymbol))
                {
                    return aa.MonoisotopicMass;
                }
            }
            throw new ArgumentException("could not find " + oneLetterSymbol.ToString() + " in ProteinogenicAminoAcids");
        }
    }
}
