/*
 * Stores the descriptive data of one amino acid in nullable backing fields behind get/set
 * properties, and derives three formulas from ResidueChemicalFormula each time they are read. Each
 * derived getter starts from ResidueChemicalFormula.copy() and changes only that result. So all
 * three throw a NullReferenceException while the residue formula is null.
 */
using System;

namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// Representing the amino acid
    /// </summary>
    public class AminoAcid
    {
        public string Name { get { return name; } set { name = value; } }
        public ChemicalFormula ResidueChemicalFormula { get { return residueChemicalFormula; } set { residueChemicalFormula = value; } }
        public char? OneLetterCode { get { return oneLetterCode; } set { oneLetterCode = value; } }
        public string ThreeLetterCode { get { return threeLetterCode; } set { threeLetterCode = value; } }
        public double? MonoisotopicMass { get { return monoisotopicMass; } set { monoisotopicMass = value; } }
        public double? AverageMass { get { return averageMass; } set { averageMass = value; } }
        public double? IsoelectricPoint { get { return isoelectricPoint; } set { isoelectricPoint = value; } }
        public double? PK1 { get { return pK1; } set { pK1 = value; } }
        public double? PK2 { get { return pK2; } set { pK2 = value; } }
        /// <summary>
        /// IsoelectricPoint, PK1 and PK2 are not set by the constructor, so they stay null until
        /// assigned through their properties.
        /// </summary>
        private string name = null;
        private ChemicalFormula residueChemicalFormula = null;
        private char? oneLetterCode = null;
        private string threeLetterCode = null;
        private double? monoisotopicMass = null;
        private double? averageMass = null;
        private double? isoelectricPoint = null;
        private double? pK1 = null;
        private double? pK2 = null;

        /// <summary>
        /// The one-letter code comes in as a plain char and is stored as a nullable char.
        /// standardGeneticCode fills Standard, whose private setter keeps it fixed from outside
        /// after construction.
        /// </summary>
        public AminoAcid(string name, ChemicalFormula residueChemicalFormula, string threeLetterCode, char oneLetterCode,
            double? monoisotopicMass, double? averageMass, bool standardGeneticCode)
        {
            this.Name = name;
            this.ResidueChemicalFormula = residueChemicalFormula;
            this.ThreeLetterCode = threeLetterCode;
            this.OneLetterCode = oneLetterCode;
            this.MonoisotopicMass = monoisotopicMass;
            this.AverageMass = averageMass;
            this.Standard = standardGeneticCode;
        }

        /// <summary>
        /// return poly peptide element sum formula: residue formula + H2O
        /// </summary>
        public ChemicalFormula PolyPeptideChemicalFormula
        {
          get
          {
                ChemicalFormula ppcf = ResidueChemicalFormula.copy();
                // Adding one water to the residue gives the formula of the free amino acid, since
                // the residue is the unit left in a chain after condensation.
                ppcf.add("H2O");
          return ppcf;
          }
          // Any assignment, even from inside the class, throws, so the value can only come from
          // the residue formula.
          private set
          {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
          }
        }
        /// <summary>
        /// return poly peptide element sum formula: residue formula
        /// </summary>
        public ChemicalFormula PolyPeptideResidueChemicalFormula
        {
            get
            {
                ChemicalFormula ppcf = ResidueChemicalFormula.copy();
                return ppcf;
            }
            private set
            {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
            }
        }
        /// <summary>
        /// return poly peptide element sum formula: residue formula minus peptide backbone C2H2NO
        /// </summary>
        public ChemicalFormula PolyPeptideSideChainChemicalFormula
        {
            get
            {
                ChemicalFormula ppcf = ResidueChemicalFormula.copy();
                // Removing the backbone unit leaves only the side chain. For a glycine residue of
                // C2H3NO, the result is H.
                ppcf.remove("C2H2NO");
                return ppcf;
            }
            private set
            {
                throw new NotImplementedException("cannot set PolyPeptideElementSumFormula");
            }
        }

        public bool Standard { get; private set; }
        
    }
}
