/*
 * Holds a keyed diagnostic peak as a total chemical formula string, from which the parsed formula
 * and the monoisotopic mass are derived. The add/subtract constructor computes formula, string and
 * mass at once. The other two constructors store only the key and the formula string, and the
 * TotalChemicalFormula and DeltaMass properties build and cache those values on first read. The
 * public mass and totalChemicalFormula fields are those caches.
 */
using ProteomicsTools.Molecule;
using System;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class ModificationDiagnosticPeakType
    {
        public string TotalChemicalFormulaString;
        public double? mass;
        public ChemicalFormula totalChemicalFormula;

        public ModificationDiagnosticPeakType(string Key, string addChemicalFormula, string subtractChemicalFormula) 
        {
            this.Key = Key;
            AddChemicalFormula = addChemicalFormula;
            SubtractChemicalFormula = subtractChemicalFormula;
            // This local shadows the field and reaches it only through the property setter further
            // down.
            ChemicalFormula totalChemicalFormula = new ChemicalFormula(AddChemicalFormula);
            totalChemicalFormula.subtract(SubtractChemicalFormula);
            TotalChemicalFormulaString = totalChemicalFormula.CLPPIDString;
            DeltaMass = totalChemicalFormula.getMonoisotopicMass();
            TotalChemicalFormula = totalChemicalFormula;
        }
        /// <summary>
        /// Parses the string on first read and keeps the result; with a null or empty string it
        /// returns null.
        /// </summary>
        public ChemicalFormula TotalChemicalFormula { get { if ((totalChemicalFormula == null) && (!String.IsNullOrEmpty(TotalChemicalFormulaString))) { totalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString); } return totalChemicalFormula; } set { totalChemicalFormula = value; } }
        public ModificationDiagnosticPeakType(string Key, string totalChemicalFormula) 
        {
            this.Key = Key;
            this.TotalChemicalFormulaString = totalChemicalFormula;
        }
        /// <summary>
        /// Copies only the key and formula string, so the copy drops the add/subtract parts and
        /// derives its own formula and mass on first read.
        /// </summary>
        public ModificationDiagnosticPeakType(ModificationDiagnosticPeakType dp)
        {
            this.Key = dp.Key;
            this.TotalChemicalFormulaString = dp.TotalChemicalFormulaString;
        }
        public string Key { get; set; }
        string AddChemicalFormula;
        string SubtractChemicalFormula;
        /// <summary>
        /// Once mass holds a value it is returned without reparsing; assigning a value replaces it
        /// without touching the formula or its string.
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
