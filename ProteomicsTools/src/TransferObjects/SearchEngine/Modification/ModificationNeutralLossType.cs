/*
 * Holds a keyed neutral loss as a total chemical formula string plus the add and subtract formulas
 * it came from. The three-argument constructor subtracts one formula from the other and fills the
 * string, the parsed formula and the mass immediately. The other constructors keep only key and
 * string, and the properties below parse and cache the formula and mass when first read. The
 * public fields double as those caches.
 */
using ProteomicsTools.Molecule;
using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class ModificationNeutralLossType
    {
        public string AddChemicalFormula;
        public string SubtractChemicalFormula;
        public string TotalChemicalFormulaString;
        public double? mass;
        public ChemicalFormula totalChemicalFormula;

        public ModificationNeutralLossType(string Key, string addChemicalFormula, string subtractChemicalFormula)
        {
            this.Key = Key;
            AddChemicalFormula = addChemicalFormula;
            SubtractChemicalFormula = subtractChemicalFormula;

            // The local shadows the totalChemicalFormula field; the property assignment below
            // stores it there.
            ChemicalFormula totalChemicalFormula = new ChemicalFormula(AddChemicalFormula);
            totalChemicalFormula.subtract(SubtractChemicalFormula);
            TotalChemicalFormulaString = totalChemicalFormula.CLPPIDString;
            DeltaMass = totalChemicalFormula.getMonoisotopicMass();
            TotalChemicalFormula = totalChemicalFormula;
        }

        /// <summary>
        /// Lazily parses TotalChemicalFormulaString and caches the result; returns null when the
        /// string is null or empty.
        /// </summary>
        public ChemicalFormula TotalChemicalFormula { get { if ((totalChemicalFormula == null) && (!String.IsNullOrEmpty(TotalChemicalFormulaString))) { totalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString); } return totalChemicalFormula; } set { totalChemicalFormula = value; } }
        public ModificationNeutralLossType(string Key, string totalChemicalFormula)
        {
            this.Key = Key;
            this.TotalChemicalFormulaString = totalChemicalFormula;
           
        }

        /// <summary>
        /// Only key and formula string are copied, so AddChemicalFormula and
        /// SubtractChemicalFormula stay null and mass is derived again on first read.
        /// </summary>
        public ModificationNeutralLossType(ModificationNeutralLossType nl)
        {
            this.Key = nl.Key;
            this.TotalChemicalFormulaString = nl.TotalChemicalFormulaString;
        }
        public string Key { get; set; }
        /// <summary>
        /// A cached mass is returned as is; the setter overrides it without changing the formula
        /// string.
        /// </summary>
        public double? DeltaMass
        {
            get
            {
                if (!mass.HasValue)
                {
                    var formula = new ChemicalFormula(TotalChemicalFormulaString);
                    if (formula != null)
                    {
                        mass = formula.getMonoisotopicMass();
                    }
                }
                return mass;
            }
            set
            {
                mass = value;
            }
        }
    }
}
