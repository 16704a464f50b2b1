using System.Collections.Generic;
using ProteomicsTools.Molecule;

namespace FragLib.TransferObjects
{
    /// <summary>
    /// A neutral loss of a fragment ion: the formula lost and its monoisotopic mass. A loss made of
    /// several others keeps them as its components.
    /// </summary>
    public class LossType
    {
        private readonly ChemicalFormula formula;

        public LossType(ChemicalFormula formula, CommonLossTypes commonLossType)
        {
            this.formula = formula;
            CommonLossType = commonLossType;
            DeltaMass = (float)(formula.getMonoisotopicMass() ?? 0);
            Components = new List<LossType>();
        }

        public LossType(ChemicalFormula formula, List<LossType> combined) : this(formula, CommonLossTypes.CUSTOM_OR_HYBRID_PTM)
        {
            Components = combined;
        }

        public CommonLossTypes CommonLossType { get; private set; }

        public float DeltaMass { get; private set; }

        public List<LossType> Components { get; private set; }

        public ChemicalFormula LossChemicalFormula { get { return formula; } }

        /// <summary>
        /// The canonical formula text, e.g. "+H2+O" for water; ChemicalFormula(string) reads it back.
        /// </summary>
        public string LossChemicalFormulaString { get { return formula.CLPPIDString; } }

        public override string ToString()
        {
            return CommonLossType == CommonLossTypes.CUSTOM_OR_HYBRID_PTM ? LossChemicalFormulaString : CommonLossType.ToString();
        }
    }
}
