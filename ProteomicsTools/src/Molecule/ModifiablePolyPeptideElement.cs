/*
 * Represents one element of a linear polypeptide: an N-terminus, a C-terminus or one of twenty
 * amino acid residues, together with a delta chemical formula for any modification on it. The net
 * formula is rebuilt on each request from a base formula plus the delta. The base is the
 * ProteinogenicAminoAcids residue formula for a residue, or H and HO for the two termini. Mass and
 * the possibility check both derive from that net formula. CLPPIDString renders the element as its
 * symbol, with any non-empty delta wrapped in the CanonicalLinearPolyPeptide delta symbols.
 */
using System;

namespace ProteomicsTools.Molecule
{
    public class ModifiablePolyPeptideElement
    {
        /// <summary>
        /// Private, so the kind of element can only be observed through the is... checks and the
        /// symbol properties.
        /// </summary>
        private EnumMPPEID Identifier { get; set; }
        public ChemicalFormula DeltaChemicalFormula { get; set; }

        public ModifiablePolyPeptideElement(EnumMPPEID identifier, string chemicalFormulaString)
        {
            this.Identifier = identifier;
            this.DeltaChemicalFormula = new ChemicalFormula(chemicalFormulaString);
        }

        /// <summary>
        /// Stores the given formula instance itself, so copy() and the original share one delta
        /// formula until one of them reassigns it.
        /// </summary>
        public ModifiablePolyPeptideElement(EnumMPPEID MPPESymbolEnum, ChemicalFormula chemicalFormula)
        {
            this.Identifier = MPPESymbolEnum;
            this.DeltaChemicalFormula = chemicalFormula;
        }

        /// <summary>
        /// Both termini map to the same CanonicalLinearPolyPeptide terminus symbol, so N- and
        /// C-terminus cannot be told apart from this string; residues give their enum name, a
        /// single letter such as "K".
        /// </summary>
        public string BasicMPPESymbolForCLPPID
        {
            get
            {
                if (Identifier == EnumMPPEID.Nterm || Identifier == EnumMPPEID.Cterm)
                {
                    return CanonicalLinearPolyPeptide.GENERATION_AA_TERMINUS_SYMBOL.ToString();
                }
                else
                {
                    return Identifier.ToString();
                }
            }
            // The setter throws; the value is always derived from Identifier.
            private set
            {
                throw new NotImplementedException("cannot set BasicMPPESymbolForCLPPID");
            }
        }

        public string CLPPIDString
        {
            get
            {
                string retval = BasicMPPESymbolForCLPPID;
                // An empty delta adds nothing, so an unmodified K renders as just "K"; an M whose
                // delta renders as "O" becomes "M", the open delta symbol, "O", then the close
                // delta symbol.
                if (!(DeltaChemicalFormula.CLPPIDString.Equals("")))
                {
                    retval += CanonicalLinearPolyPeptide.GENERATION_OPEN_DELTA_SYMBOL.ToString() + DeltaChemicalFormula.CLPPIDString + CanonicalLinearPolyPeptide.GENERATION_CLOSE_DELTA_SYMBOL.ToString();
                }
                return retval;
            }
            private set
            {
                throw new NotImplementedException("cannot set CLPPIDString");
            }
        }
        public bool isTerminus()
        {
            if (isNTerminus() || isCTerminus())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isNTerminus()
        {
            if (Identifier == EnumMPPEID.Nterm)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isCTerminus()
        {
            if (Identifier == EnumMPPEID.Cterm)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Anything that is not a terminus counts as an amino acid, which holds because Nterm and
        /// Cterm are the only enum members besides the letters.
        /// </summary>
        public bool isAminoAcid()
        {
            if (!isNTerminus() && !isCTerminus())
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// A delta can remove atoms, so the net formula may hold negative counts; such an element
        /// is reported as not possible.
        /// </summary>
        public bool isPossibleChemicalFormula()
        {
            if (MPPEChemicalFormula.hasNegativeIsotopeCounts())
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public double? getMonoisotopicMass()
        {
            return MPPEChemicalFormula.getMonoisotopicMass();
        }

        public ChemicalFormula MPPEChemicalFormula
        {
            get
            {
                ChemicalFormula retval = new ChemicalFormula();
                if (isAminoAcid())
                {
                    // Uses the one-letter enum name as the lookup key; the lookup throws for an
                    // unknown letter, but every letter in EnumMPPEID is present in its table.
                    retval = ProteinogenicAminoAcids.getResidueChemicalFormula(BasicMPPESymbolForCLPPID[0]);
                }
                else if (isNTerminus())
                {
                    // done this way to be clearer about where these arise
                    retval = new ChemicalFormula("H");
                }
                else if (isCTerminus())
                {
                    retval = new ChemicalFormula("HO");
                }
                // The delta is added last, on top of the base formula chosen above, so a
                // C-terminus with an empty delta yields just HO.
                retval.add(DeltaChemicalFormula);
                return retval;
            }
            private set
            {
                throw new NotImplementedException("cannot set the MPPE ChemicalFormula");
            }
        }
        public string getNetChemicalFormulaString()
        {
            return MPPEChemicalFormula.String;
        }

        /// <summary>
        /// Replaces only the copy's delta with its primary-isotope form; the residue or terminus
        /// base needs no change because MPPEChemicalFormula rebuilds it on each read.
        /// </summary>
        public ModifiablePolyPeptideElement getPrimaryIsotopeMPPE()
        {
            ModifiablePolyPeptideElement retval = this.copy();
            retval.DeltaChemicalFormula = DeltaChemicalFormula.getPrimaryIsotopeChemicalFormula();
            return retval;
        }

        /// <summary>
        /// Passes the same delta instance on, so the copy is shallow with respect to
        /// DeltaChemicalFormula.
        /// </summary>
        public ModifiablePolyPeptideElement copy()
        {
            return new ModifiablePolyPeptideElement(Identifier, DeltaChemicalFormula);
        }

        public enum EnumMPPEID { Nterm, A, C, D, E, F, G, H, I, K, L, M, N, P, Q, R, S, T, V, W, Y, Cterm };
    }
}
