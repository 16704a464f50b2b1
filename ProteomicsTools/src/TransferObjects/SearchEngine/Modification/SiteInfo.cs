/*
 * Holds, for one residue of a modification, a list of neutral losses and a list of diagnostic
 * peaks. Items are appended one at a time or as a range. The getters return the lists themselves,
 * so callers that add to them change this object. Removal matches by value: the first entry with
 * the same formula string and key as the argument is removed. The two tooltip builders turn each
 * list into one line of masses rounded to one decimal, which ModificationObject places under the
 * site in its tooltip tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class SiteInfo
    {
        private List<ModificationNeutralLossType> siteSpecificNeutralLoss = new List<ModificationNeutralLossType>();
        private List<ModificationDiagnosticPeakType> siteSpecificDiagnosticPeak = new List<ModificationDiagnosticPeakType>();

        public SiteInfo()
        {
        }

        public void addDiagnosticPeak(ModificationDiagnosticPeakType diagnosticPeak)
        {
            this.siteSpecificDiagnosticPeak.Add(diagnosticPeak);
        }
        public void addDiagnosticPeaks(List<ModificationDiagnosticPeakType> diagnosticPeaks)
        {
            // AddRange appends in order and keeps duplicates; a null list throws
            // ArgumentNullException.
            this.siteSpecificDiagnosticPeak.AddRange(diagnosticPeaks);
        }

        public List<ModificationDiagnosticPeakType> getDiagnosticPeak()
        {
            return siteSpecificDiagnosticPeak;
        }

        public void addNeutralLoss(ModificationNeutralLossType loss)
        {
            this.siteSpecificNeutralLoss.Add(loss);
        }

        public void addNeutralLosses(List<ModificationNeutralLossType> losses)
        {
            // Appends in order and keeps duplicates; a null list throws ArgumentNullException.
            this.siteSpecificNeutralLoss.AddRange(losses);
        }

        public List<ModificationNeutralLossType> getNeutralLoss()
        {
            return siteSpecificNeutralLoss;
        }

        /// <summary>
        /// The index is tracked alongside the loop, and the loop breaks on the first match, so
        /// RemoveAt removes exactly that entry and later duplicates remain. Removing after the loop
        /// avoids changing the list while it is enumerated. When nothing matches, the list is
        /// unchanged.
        /// </summary>
        public void removeNeutralLoss(ModificationNeutralLossType o)
        {
            ModificationNeutralLossType found = null;
            int i = -1;
            foreach(var loss in this.siteSpecificNeutralLoss)
            {
                i++;
                // reference equals didn't work because we always use a new object from the UI.
                if(loss.TotalChemicalFormulaString.Equals(o.TotalChemicalFormulaString) && loss.Key.Equals(o.Key))
                {
                    found = loss;
                    break;
                }
            }
            if(found!=null)
            {
                this.siteSpecificNeutralLoss.RemoveAt(i);
            }
        }

        /// <summary>
        /// Same first-match removal by formula string and key, applied to diagnostic peaks.
        /// </summary>
        public void removeDiagnosticPeak(ModificationDiagnosticPeakType o)
        {
            ModificationDiagnosticPeakType found = null;
            int i = -1;
            foreach (var dp in this.siteSpecificDiagnosticPeak)
            {
                i++;
                // reference equals didn't work because we always use a new object from the UI.
                if (dp.TotalChemicalFormulaString.Equals(o.TotalChemicalFormulaString) && dp.Key.Equals(o.Key))
                {
                    found = dp;
                    break;
                }
            }
            if (found != null)
            {
                this.siteSpecificDiagnosticPeak.RemoveAt(i);
            }
        }

        /// <summary>
        /// Skips null peaks and lists each DeltaMass with one decimal after a "Diagnostic Peaks: "
        /// label; masses 138.055 and 204.087 give "Diagnostic Peaks: 138.1, 204.1". A null
        /// DeltaMass formats as an empty string, and an empty list returns an empty string, which
        /// getTooltipText leaves out.
        /// </summary>
        internal string getDiagnosticPeakToolTipString()
        {
            string stip = string.Empty;
            string dpString = string.Empty;
            foreach(var dp in siteSpecificDiagnosticPeak)
            {
                if(dp!=null)
                {
                    if(string.IsNullOrEmpty(dpString))
                    {
                        dpString += "Diagnostic Peaks: ";
                        dpString += string.Format("{0:0.0}", dp.DeltaMass);
                    }
                    else
                    {
                        dpString += ", ";
                        dpString += string.Format("{0:0.0}", dp.DeltaMass);
                    }
                }
            }
            if(!string.IsNullOrEmpty(dpString))
                stip += dpString;

            return stip;
        }

        /// <summary>
        /// Same format under a "Neutral Losses: " label; one loss of 97.977 gives "Neutral Losses:
        /// 98.0".
        /// </summary>
        internal string getNeutralLossToolTipString()
        {
            string stip = string.Empty;
            string dpString = string.Empty;
            foreach (var dp in siteSpecificNeutralLoss)
            {
                if (dp != null)
                {
                    if (string.IsNullOrEmpty(dpString))
                    {
                        dpString += "Neutral Losses: ";
                        dpString += string.Format("{0:0.0}", dp.DeltaMass);
                    }
                    else
                    {
                        dpString += ", ";
                        dpString += string.Format("{0:0.0}", dp.DeltaMass);
                    }
                }
            }
            if (!string.IsNullOrEmpty(dpString))
                stip += dpString;

            return stip;
        }
    }
}
