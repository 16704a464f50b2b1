/*
 * Keeps one shared registry of fragment neutral-loss types and decides whether a loss fits a given
 * fragment ion. The private constructor registers the built-in water, ammonia, no-loss and legacy
 * losses. The getNewLossType overloads then build custom losses on demand and cache them by
 * formula string in newLossType and by float delta mass in deltamassToChemForm, so a repeated key
 * returns the stored object. The list-combining overload and getLossType both turn a delta mass
 * back into a formula through these caches. allowLoss matches a loss against the built-in
 * instances by reference and then checks the ion's residues or the modified residue.
 */
namespace ProteomicsTools.Molecule
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    using ProteomicsTools.TransferObjects.SearchEngine.Modification;

    using FragLib.TransferObjects;

    public class CommonFragmentLossTypesFactory
    {
        #region Properties
        /// <summary>
        /// Created once, under instanceLock, by whichever of buildInstance and getInstance runs
        /// first.
        /// </summary>
        private static CommonFragmentLossTypesFactory instance;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// The common map holds H2O, NH3 and the no-loss entry, which getCommonLossTypes returns.
        /// The legacy map holds losses that getCommonLossType still finds but getCommonLossTypes
        /// leaves out.
        /// </summary>
        private Dictionary<CommonLossTypes, LossType> commonLossTypeDictionary = new Dictionary<CommonLossTypes, LossType>();
        private Dictionary<CommonLossTypes, LossType> legacyLossTypeDictionary = new Dictionary<CommonLossTypes, LossType>();
        /// <summary>
        /// Maps a float delta mass to a formula string. Keys are compared exactly, so a lookup must
        /// pass the very same float value.
        /// </summary>
        private ConcurrentDictionary<float, string> deltamassToChemForm = new ConcurrentDictionary<float, string>();
        /// <summary>
        /// Static cache from formula string to LossType, unlike the instance-level maps; every
        /// getNewLossType overload reads it and adds to it.
        /// </summary>
        private static ConcurrentDictionary<string, LossType> newLossType = new ConcurrentDictionary<string, LossType>();
        #endregion

        #region Constructor
        private CommonFragmentLossTypesFactory()
        {
            // Each built-in loss is registered three ways: in its enum map, by delta mass, and in
            // the string cache under a formula key. String and delta lookups therefore return
            // these same instances.
            this.commonLossTypeDictionary[CommonLossTypes.H2O] = new LossType(new ChemicalFormula("+H2+O"), CommonLossTypes.H2O);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.H2O].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.H2O].LossChemicalFormulaString;
            newLossType["+H2+O"] = commonLossTypeDictionary[CommonLossTypes.H2O];
            this.commonLossTypeDictionary[CommonLossTypes.NH3] = new LossType(new ChemicalFormula("+H3+N"), CommonLossTypes.NH3);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.NH3].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.NH3].LossChemicalFormulaString;
            newLossType["+H3+N"] = commonLossTypeDictionary[CommonLossTypes.NH3];
            this.commonLossTypeDictionary[CommonLossTypes.NONE] = new LossType(new ChemicalFormula(), CommonLossTypes.NONE);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.NONE].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.NONE].LossChemicalFormulaString;
            // The empty key maps to the no-loss type, so getNewLossType("") returns it without
            // parsing.
            newLossType[""] = commonLossTypeDictionary[CommonLossTypes.NONE];
            //legacy loss types
            this.legacyLossTypeDictionary[CommonLossTypes.Phosphorylation] = new LossType(new ChemicalFormula("+H3+O4+P"), CommonLossTypes.Phosphorylation);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.Phosphorylation].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.Phosphorylation].LossChemicalFormulaString;
            newLossType["+H3+O4+P"] = legacyLossTypeDictionary[CommonLossTypes.Phosphorylation];
            this.legacyLossTypeDictionary[CommonLossTypes.ReporterIonQuantInterference] = new LossType(new ChemicalFormula("+O4+P"), CommonLossTypes.ReporterIonQuantInterference);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.ReporterIonQuantInterference].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.ReporterIonQuantInterference].LossChemicalFormulaString;
            newLossType["+O4+P"] = legacyLossTypeDictionary[CommonLossTypes.ReporterIonQuantInterference];
            this.legacyLossTypeDictionary[CommonLossTypes.TMT10] = new LossType(new ChemicalFormula("+H13+C8+N1+O5"), CommonLossTypes.TMT10);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.TMT10].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.TMT10].LossChemicalFormulaString;
            // The key is spelled in CLPPIDString's element order (C, H, N, O, with a count of 1
            // left out), not in the order the formula was built from, so a lookup by that
            // CLPPIDString can find this entry.
            newLossType["+C8+H13+N+O5"] = legacyLossTypeDictionary[CommonLossTypes.TMT10];
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// The null check is locked, so concurrent first calls share one instance.
        /// </summary>
        public static void buildInstance()
        {
            lock (instanceLock)
            {
                if(instance == null)
                {
                    instance = new CommonFragmentLossTypesFactory();
                }
            }
        }

        public LossType[] getCommonLossTypes()
        {
            return commonLossTypeDictionary.Values.ToArray();
        }

        /// <summary>
        /// Creates the instance lazily under the same lock as buildInstance, so either call may
        /// come first.
        /// </summary>
        public static CommonFragmentLossTypesFactory getInstance()
        {
            lock (instanceLock)
            {
                if(instance == null)
                {
                    instance = new CommonFragmentLossTypesFactory();
                }
            }
            return instance;
        }

        /// <summary>
        /// Checks the common map before the legacy one. Any other value, such as
        /// CUSTOM_OR_HYBRID_PTM, gives null.
        /// </summary>
        public LossType getCommonLossType(CommonLossTypes clt)
        {
            LossType loss;
            if (this.commonLossTypeDictionary.TryGetValue(clt, out loss))
            {
                return loss;
            }
            else if (this.legacyLossTypeDictionary.TryGetValue(clt, out loss))
            {
                return loss;
            }
            return null;
        }

        /// <summary>
        /// On a cache miss the text is read as human-readable notation, which allows a repeat count
        /// such as "2(+H2+O)". The new loss is stored under its delta mass and under the text
        /// exactly as given, so equal formulas spelled differently get separate entries.
        /// </summary>
        public LossType getNewLossType(string chemicalFormulaString)
        {
            LossType loss;
            if(!newLossType.TryGetValue(chemicalFormulaString, out loss))
            {
                ChemicalFormula chemicalFormula = parseHumanReadableChemicalFormulaString(chemicalFormulaString);
                loss = new LossType(chemicalFormula, CommonLossTypes.CUSTOM_OR_HYBRID_PTM);
                deltamassToChemForm[loss.DeltaMass] = loss.LossChemicalFormulaString;
                newLossType.TryAdd(chemicalFormulaString, loss);
            }
            return loss;
        }

        public LossType getNewLossType(ChemicalFormula chemicalFormula, List<LossType> lossTypesToCombine)
        {
            LossType loss;
            // CLPPIDString throws for a charged formula. Because it is sorted, the key does not
            // depend on the order the formula's entries were added.
            string chemicalFormulaString = chemicalFormula.CLPPIDString;
            if (!newLossType.TryGetValue(chemicalFormulaString, out loss))
            {
                loss = new LossType(chemicalFormula, lossTypesToCombine);
                deltamassToChemForm[loss.DeltaMass] = loss.LossChemicalFormulaString;
                newLossType.TryAdd(chemicalFormulaString, loss);
            }
            return loss;
        }

        public LossType getNewLossType(ModificationNeutralLossType neutralLoss)
        {
            LossType loss;
            // Uses the modification's formula text as the key and parses it with the
            // ChemicalFormula constructor, without the repeat-count handling of the string
            // overload.
            if (!newLossType.TryGetValue(neutralLoss.TotalChemicalFormulaString, out loss))
            {
                loss = new LossType(new ChemicalFormula(neutralLoss.TotalChemicalFormulaString), CommonLossTypes.CUSTOM_OR_HYBRID_PTM);
                deltamassToChemForm[loss.DeltaMass] = loss.LossChemicalFormulaString;
                newLossType.TryAdd(neutralLoss.TotalChemicalFormulaString, loss);
            }
            return loss;
        }

        public LossType getNewLossType(List<LossType> lossTypesToCombine)
        {
            // The no-loss type is dropped first, and if exactly one loss remains it is returned
            // unchanged. A list that is empty after filtering goes on with a delta of 0.
            lossTypesToCombine = lossTypesToCombine.Where(x => x.CommonLossType != CommonLossTypes.NONE).ToList();
            if (lossTypesToCombine.Count == 1)
            {
                return lossTypesToCombine[0];
            }
            else
            {
                double delta = 0;
                foreach (LossType Loss in lossTypesToCombine)
                {
                    delta += Loss.DeltaMass;
                }
                // Combinations are matched by their summed delta mass as a float, so any
                // combinations whose sums convert to the same float share one cached formula.
                float deltamass = (float)delta;
                string chemicalFormula = null;
                if (!this.deltamassToChemForm.TryGetValue(deltamass, out chemicalFormula))
                {
                    // On a miss the losses' formulas are summed into one ChemicalFormula, and its
                    // CLPPIDString is recorded for this delta before the combined loss is built.
                    ChemicalFormula cf = new ChemicalFormula();
                    foreach (LossType Loss in lossTypesToCombine)
                    {
                        cf.add(Loss.LossChemicalFormula);
                    }
                    chemicalFormula = cf.CLPPIDString;
                    this.deltamassToChemForm[deltamass] = chemicalFormula;
                    return getNewLossType(cf, lossTypesToCombine);
                }
                else
                {
                    // On a hit the stored formula string goes through the string overload, which
                    // parses it if it is not yet in the string cache.
                    return getNewLossType(chemicalFormula);
                }
            }
        }

        /// <summary>
        /// Returns null for a delta that no loss has been registered under; the float must equal
        /// the key exactly.
        /// </summary>
        public LossType getLossType(float deltamass)
        {
            string chemicalFormula = null;
            if (!this.deltamassToChemForm.TryGetValue(deltamass, out chemicalFormula))
            {
                return null;
            }
            return getNewLossType(chemicalFormula);
        }

        public LossType getNoLossLossType()
        {
            return this.commonLossTypeDictionary[CommonLossTypes.NONE];
        }
        #endregion
        
        /// <summary>
        /// Any '(' is taken to open a repeat group whose ')' is the last character. For "2(+H2+O)"
        /// the '(' is at index 1, the inner text is Substring(2, 5) = "+H2+O", and the count 2 is
        /// read from the text before the '('.
        /// </summary>
        private ChemicalFormula parseHumanReadableChemicalFormulaString(string formula)
        {
            int index = -1;
            if ((index = formula.IndexOf('(')) >= 0)
            {
                //add the polymerIndexes from within the parenthesis to all the polymers of this peptide
                string cf = formula.Substring(index + 1, formula.Length - index - 2);
                if (index == 0)
                {
                    return new ChemicalFormula(cf);
                }
                else
                {
                    ChemicalFormula chemicalFormula = new ChemicalFormula(cf);
                    ChemicalFormula unit = new ChemicalFormula(cf);
                    int count = int.Parse(formula.Substring(0, index));
                    // Starting from one unit, this adds count - 1 more, so a count of 2 gives two
                    // units and a count of 1 or less leaves one unit.
                    for(int i=count;i>1;i--)
                    {
                        chemicalFormula.add(unit);
                    }
                    return chemicalFormula;
                }
            }
            else
            {
                return new ChemicalFormula(formula);
            }
        }

        #region For Confidence Evaluation
        public bool allowLoss(LossType losstype, string sequence, IFragmentIon ion, int modPosInSeq = -1, ModificationObject mod = null)
        {
            // Built-in losses are recognized by reference, so only the instances this factory
            // stores match here. Every other loss, legacy ones included, goes to the modification
            // check.
            if(ReferenceEquals(losstype,commonLossTypeDictionary[CommonLossTypes.NONE]))
            {
                return true;
            }
            else if(ReferenceEquals(losstype, commonLossTypeDictionary[CommonLossTypes.NH3]))
            {
                return allowNH3Loss(sequence, ion);
            }
            else if (ReferenceEquals(losstype, commonLossTypeDictionary[CommonLossTypes.H2O]))
            {
                return allowH2OLoss(sequence, ion);
            }
            else
            {
                return allowModificationSpecificLoss(sequence, ion, modPosInSeq, mod);
            }
        }

        private bool allowNH3Loss(string sequence, IFragmentIon ion)
        {
            bool retVal = false;
            bool fromLeftSide = IonTypeSide.getInstance().fromLeftSide(ion.Type);
            // These are the residues the ion covers: a left-side ion spans indices 0 to Position -
            // 1, and a right-side ion spans the last Position residues. For "PEPTIDEK" and a
            // right-side ion at position 3, the loop checks "DEK".
            int start = fromLeftSide ? 0 : sequence.Length - ion.Position;
            int end = fromLeftSide ? ion.Position : sequence.Length;
            // Stops at the first residue that permits the loss. Q, N, R and H do; any other
            // residue does not.
            for(int i = start;i<end && !retVal;i++)
            {
                switch(sequence[i])
                {
                    case 'Q':
                        retVal = true;
                        break;
                    case 'N':
                        retVal = true;
                        break;
                    case 'R':
                        retVal = true;
                        break;
                    case 'H':
                        retVal = true;
                        break;
                    case 'O':
                        break;
                    case 'P':
                        break;
                }
            }
            return retVal;
        }

        private bool allowH2OLoss(string sequence, IFragmentIon ion)
        {
            bool retVal = false;
            bool fromLeftSide = IonTypeSide.getInstance().fromLeftSide(ion.Type);
            int start = fromLeftSide ? 0 : sequence.Length - ion.Position;
            int end = fromLeftSide ? ion.Position : sequence.Length;
            // Uses the same span as allowNH3Loss; an S or T anywhere in it permits the water loss.
            for (int i = start; i < end && !retVal; i++)
            {
                switch (sequence[i])
                {
                    case 'S':
                        retVal = true;
                        break;
                    case 'T':
                        retVal = true;
                        break;
                }
            }
            return retVal;
        }

        private bool allowModificationSpecificLoss(string sequence, IFragmentIon ion, int modPosInSeq, ModificationObject mod)
        {
            bool retVal = false;
            // Without a modification and its position (the defaults null and -1) no modification
            // specific loss is allowed.
            if (mod == null || modPosInSeq < 0)
                return false;
            // Only whether the modified residue has any site-specific loss matters here; the loss
            // type passed to allowLoss is not checked. The indexer throws if the position lies
            // past the end of the sequence.
            string aa = sequence[modPosInSeq].ToString();
            if (mod.getSiteSpecificLossType(aa).Count > 0)
            {
                bool fromLeftSide = IonTypeSide.getInstance().fromLeftSide(ion.Type);
                //if mod is at second residue of peptide sequence, skip it bc we're probably looking at a missing residue at the first residue of the peptide sequence, which is usually a methionine with a lot of neutral losses
                if (ion.Position == (fromLeftSide ? (modPosInSeq + 1) : (sequence.Length - modPosInSeq)))
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        #endregion
    }
}
