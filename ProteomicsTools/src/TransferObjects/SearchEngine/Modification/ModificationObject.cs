/*
 * Describes one chemical modification: its title, its total formula as a string and as a lazily
 * parsed ChemicalFormula, its float mass, its position type, and a dictionary from residue code to
 * SiteInfo with that residue's neutral losses and diagnostic peaks. It also keeps synonyms,
 * categories, user names and per-source info. isActive combines the site dictionary with the
 * position type to decide whether the modification applies at a given residue. CanonicalKey joins
 * formula, position and standard-residue sites into one string that Equals and GetHashCode rely
 * on. ExpandedSynonyms is rebuilt after synonym changes, while CanonicalKey is built once and
 * kept.
 */
using CustomDataStructures;
using ProteomicsTools.Molecule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    [Serializable]
    public class ModificationObject
    {

        public static ModificationObjectVersion Version = ModificationObjectVersion.V2;

        public string TotalChemicalFormulaString;
        /// <summary>
        /// Reads parse TotalChemicalFormulaString on first use; the setter does not update that
        /// string, so both constructors assign the string and the formula.
        /// </summary>
        public ChemicalFormula TotalChemicalFormula { get { if (_totalChemicalFormula == null) { _totalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString); } return _totalChemicalFormula; } set { _totalChemicalFormula = value; _primaryChemicalFormula = null; } }
        /// <summary>
        /// Excluded from binary serialization, so after deserialization the getter reparses the
        /// formula from the string field.
        /// </summary>
        [NonSerialized]
        ChemicalFormula _totalChemicalFormula = null;
        /// <summary>
        /// Recomputed from TotalChemicalFormula on every read.
        /// </summary>
        public ChemicalFormula PrimaryChemicalFormula { get { _primaryChemicalFormula = TotalChemicalFormula.getPrimaryIsotopeChemicalFormula(); return _primaryChemicalFormula; } }
        ChemicalFormula _primaryChemicalFormula = null;

        /// <summary>
        /// Keys are residue codes compared case-sensitively; addSite and addDiagnosticPeak store
        /// "-" as "_", while addSiteInfo stores the key as given.
        /// </summary>
        public Dictionary<string, SiteInfo> siteDictionary = new Dictionary<string, SiteInfo>();
        /// <summary>
        /// Synonyms, categories and expanded synonyms ignore case when comparing; userNames does
        /// not.
        /// </summary>
        private HashSet<string> synonyms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> categories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// An empty set means it is rebuilt on the next ExpandedSynonyms read; null is also allowed
        /// and is recreated there.
        /// </summary>
        private HashSet<string> expandedSynonymSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> userNames = new HashSet<string>();
        private Dictionary<ModificationSource, ModificationSourceInfo> sourceInfoDictionary = new Dictionary<ModificationSource, ModificationSourceInfo>();  // key could be UniMod, etc.
        string searchEngineCode;
        string internalCode;
        string externalCode;
        bool active;
        public float mass;
        public bool cumulative;
        public bool editable;
        /// <summary>
        /// Cache for CanonicalKey, null until the first read.
        /// </summary>
        string canonicalKey = null;
        /// <summary>
        /// Maps certain lower-case keys to short titles; lookup is case-sensitive, so a key must
        /// match one of these spellings exactly.
        /// </summary>
        public static readonly Dictionary<string, string> telvotroMidHash = new Dictionary<string, string>() { { "oxidation (m)", "Ox" } , { "acetyl (protein n-term)", "NtermAc" }, { "phospho (sty)", "Ph" }, { "carbamidomethyl (c)", "CAM" } };
        public static char MID_ESCAPE_CHARACTER = '\\';
        /// <summary>
        /// The character that the second constructor escapes with a backslash in titles.
        /// </summary>
        public static char MID_MOD_SEPARATOR = ',';

        // Constructors
        public ModificationObject(){}

        /// <summary>
        /// Builds the total formula as the empty formula plus addChemFormula minus
        /// subtractChemFormula, then sets mass, cumulative flag, position, type, a category named
        /// after the type, and three synonyms. Any exception sets Invalid and leaves the later
        /// fields at their defaults; this includes getMonoisotopicMass returning null, which makes
        /// .Value throw.
        /// </summary>
        public ModificationObject(string key, string addChemFormula, string subtractChemFormula, ModificationPositionType positionType,ModificationType type, bool editable=true)
        {
            setTitle(key);
            try
            {
                TotalChemicalFormula = new ChemicalFormula();
                TotalChemicalFormula.add(addChemFormula);
                TotalChemicalFormula.subtract(subtractChemFormula);
                TotalChemicalFormulaString = TotalChemicalFormula.CLPPIDString;

                // The double mass is narrowed to float, and that precision is what synonyms,
                // DeltaMassComparer and the tooltip use.
                this.mass = (float)TotalChemicalFormula.getMonoisotopicMass().Value;

                // Must follow the formula assignment, since isCumulativeTotalChemForm reads
                // TotalChemicalFormula.
                cumulative = isCumulativeTotalChemForm();

                PositionType = positionType;
                Type = type;

                Categories.Add(Type.ToString());
                this.editable = editable;

                // Runs last because the synonyms use both Title and mass.
                initializeSynonyms();
            }
            catch (Exception)
            {
                Invalid = true;
            }
        }
        /// <summary>
        /// Keys found in telvotroMidHash get their short title; any other key becomes Title
        /// unchanged.
        /// </summary>
        public void setTitle(string key)
        {
            if(telvotroMidHash.ContainsKey(key))
            {
                this.Title = telvotroMidHash[key];
                Title.Replace("[", "\\[");
                Title.Replace("]", "\\]");
                Title.Replace(MID_MOD_SEPARATOR.ToString(), "\\" + MID_MOD_SEPARATOR.ToString());
            }
            else
            {
                this.Title = key;
            }
        }
        /// <summary>
        /// Adds the rounded mass, the title and the signed one-decimal mass, each in brackets. For
        /// mass 15.9949 and title "Ox" this gives "[16]", "[Ox]" and "[+16.0]". A mass of -17.0265
        /// gives "[-17]" and "[-17.0]", and a mass of 0 gives "[0]" and "[+.0]", because '#' drops
        /// a leading zero.
        /// </summary>
        private void initializeSynonyms()
        {
             addSynonym("[" + Math.Round(mass) + "]");
            addSynonym("[" + Title + "]");
            addSynonym("[" + Math.Round(mass, 1).ToString("+#.0;-#.0") + "]");
        }


        /// <summary>
        /// Takes the mass as given instead of deriving it, and adds no category or synonyms. There
        /// is no exception handling, so anything thrown while parsing the formula reaches the
        /// caller and Invalid stays false.
        /// </summary>
        public ModificationObject (string key, string totalChemicalFormula, ModificationPositionType positionType, ModificationType type, float mass, bool editable=true)
        {
            if (telvotroMidHash.ContainsKey(key))
            {
                this.Title = telvotroMidHash[key];
            }
            else
            {
                this.Title = key;
            }
            TotalChemicalFormulaString=totalChemicalFormula;
            TotalChemicalFormula = new ChemicalFormula(TotalChemicalFormulaString);
            PositionType = positionType;
            Type = type;


            // Escapes '[', ']' and the separator with a backslash, so "A[1],B" becomes
            // "A\[1\]\,B"; the backslashes added earlier are not escaped again.
            this.Title = this.Title.Replace("[", "\\[");
            this.Title = this.Title.Replace("]", "\\]");
            this.Title = this.Title.Replace(MID_MOD_SEPARATOR.ToString(), "\\" + MID_MOD_SEPARATOR.ToString());
            this.mass = mass;
            // Placed after the formula is set, since it reads TotalChemicalFormula.
            cumulative = isCumulativeTotalChemForm();
            this.editable = editable;

        }

        /// <summary>
        /// A later call for the same source replaces the earlier info.
        /// </summary>
        public void addSourceInfo(ModificationSource source, ModificationSourceInfo info)
        {
            this.sourceInfoDictionary[source] = info;
        }

        /// <summary>
        /// Returns null when the source has no entry.
        /// </summary>
        public ModificationSourceInfo getSourceInfo(ModificationSource source)
        {
            ModificationSourceInfo si = null;
            if (this.sourceInfoDictionary.TryGetValue(source, out si))
            {
                return si;
            }
            else
                return null;
        }
        /// <summary>
        /// Returns the live dictionary, so changes made by callers affect this object.
        /// </summary>
        public Dictionary<ModificationSource, ModificationSourceInfo> getSources()
        {
            return this.sourceInfoDictionary;
        }

        public bool isEditable()
        {
            return this.editable;
        }

        public void addUserName(string user)
        {
            this.userNames.Add(user);
        }

        public void removeUserName(string user)
        {
            this.userNames.Remove(user);
        }

        public HashSet<string> getUserNames()
        {
            return this.userNames;
        }

        /// <summary>
        /// Clearing the expanded set makes ExpandedSynonyms rebuild from the new synonyms on its
        /// next read; the null check covers the state left by RefreshExpandedSynonyms.
        /// </summary>
        public void addSynonym(string synonym)
        {
            this.synonyms.Add(synonym);
            if (this.expandedSynonymSet != null)
                this.expandedSynonymSet.Clear();

        }

        /// <summary>
        /// Invalidates the expanded set the same way as addSynonym, even when the synonym was not
        /// present.
        /// </summary>
        public void removeSynonym(string synonym)
        {
            this.synonyms.Remove(synonym);
            if (this.expandedSynonymSet != null)
                this.expandedSynonymSet.Clear();

        }

        public void addCategory(string category)
        {
            categories.Add(category);
        }

        public void removeCategory(string category)
        {
            categories.Remove(category);
        }

        public void removeAllCategories()
        {
            categories.Clear();
        }

        /// <summary>
        /// Turns each isotope entry into its primary atomic symbol plus its absolute count and
        /// toggles that string in a set, so equal strings cancel in pairs. Returns true only when
        /// every string cancels. Entries with symbol C and counts 6 and -6 both give "C6" and leave
        /// the set empty, while three equal strings leave one behind and give false. An empty
        /// formula also gives true.
        /// </summary>
        public bool isCumulativeTotalChemForm()
        {
            HashSet<string> elements = new HashSet<string>();
            foreach (KeyValuePair<string, IsotopeCount> pair in TotalChemicalFormula.IsotopeCountDic)
            {
                string atom = pair.Value.PrimaryIsotopeAtomicSymbol.ToString() +
                System.Math.Abs(pair.Value.Count).ToString();
                if (!elements.Add(atom))
                {

                    elements.Remove(atom);
                }
            }

            if (elements.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool isActiveNterm()
        {
            return this.PositionType.Equals(ModificationPositionType.anynterm);
        }
        public bool isNotActiveCterm()
        {
            return this.PositionType.Equals(ModificationPositionType.notcterm);
        }
        public bool isActiveCterm()
        {
            return this.PositionType.Equals(ModificationPositionType.anycterm);
        }
        public bool isNotActiveNterm()
        {
            return this.PositionType.Equals(ModificationPositionType.notnterm);
        }
        public bool isAnywhere()
        {
            return this.PositionType.Equals(ModificationPositionType.anywhere);
        }
        public bool isNotAtTerminus()
        {
            return this.PositionType.Equals(ModificationPositionType.notterm);
        }
        public bool isActiveProteinNterm()
        {
            return this.PositionType.Equals(ModificationPositionType.proteinnterm);
        }
        public bool isActiveProteinCterm()
        {
            return this.PositionType.Equals(ModificationPositionType.proteincterm);
        }
        /// <summary>
        /// True for the four position types tied to one specific terminus; anyterm is not included.
        /// </summary>
        public bool isActiveOnTerm()
        {
            return isActiveCterm() || isActiveNterm() || isActiveProteinCterm() || isActiveProteinNterm();
        }

        /// <summary>
        /// Returns false for any residue not in siteDictionary; otherwise the first matching
        /// position type decides from the terminus flags, and types not handled here also give
        /// false.
        /// </summary>
        public bool isActive(string site,bool nTerm, bool cTerm, bool proteinNTerm = false, bool proteinCTerm = false, int sitePosition=-1, string strippedSequenceWithTerminals=null)
        {
            if (siteDictionary.ContainsKey(site) )
            {
                if (isAnywhere())
                    return true;
                if (isActiveNterm())
                    return nTerm;
                if (isActiveCterm())
                    return cTerm;
                if(isActiveProteinNterm())
                {
                    return proteinNTerm;
                }
                if(isActiveProteinCterm())
                {
                    return proteinCTerm;
                }
                if(isNotActiveCterm())
                {
                    return !cTerm;
                }
                if(isNotActiveNterm())
                {
                    return !nTerm;
                }
                if(PositionType==ModificationPositionType.anyterm)
                {
                    return cTerm || nTerm;
                }
                if(PositionType==ModificationPositionType.notterm)
                {
                    return !cTerm && !nTerm;
                }
                // Active only at the first occurrence of the site in
                // strippedSequenceWithTerminals, so sitePosition must index into that same string.
                // For "PEPTPE" and site "P", position 0 qualifies but 2 and 4 do not; without a
                // sequence, or with a negative position, the result is false.
                if(PositionType==ModificationPositionType.closesttonterm)
                {
                    if(strippedSequenceWithTerminals!=null && sitePosition>=0)
                    {
                        int index = strippedSequenceWithTerminals.IndexOf(site);

                        return sitePosition == index;
                    }
                    return false;
                }
                // Mirror case using the last occurrence: for "PEPTPE" and "P" only position 4
                // qualifies.
                if(PositionType==ModificationPositionType.closesttocterm)
                {
                    if (strippedSequenceWithTerminals != null && sitePosition >= 0)
                    {
                        int index = strippedSequenceWithTerminals.LastIndexOf(site);
                        return sitePosition == index;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for N-terminal types and peptideLength - 1 for C-terminal ones, so a peptide
        /// of length 8 gives 7; every other position type gives -1.
        /// </summary>
        public int getTermPosition(int peptideLength)
        {
            if(isActiveNterm() || isActiveProteinNterm())
            {
                return 0;
            }
            if(isActiveCterm() || isActiveProteinCterm())
            {
                return peptideLength - 1;
            }
            return -1;
        }

        /// <summary>
        /// A known site returns SiteInfo's own list; an unknown site gets a new empty list, so
        /// adding to it changes nothing here.
        /// </summary>
        public List<ModificationNeutralLossType> getSiteSpecificLossType(string site)
        {
            SiteInfo si = null;
            if (this.siteDictionary.TryGetValue(site, out si))
            {
                return si.getNeutralLoss();
            }

            return new List<ModificationNeutralLossType>();
        }
        /// <summary>
        /// Concatenates every site's losses in dictionary order and keeps duplicates.
        /// </summary>
        public List<ModificationNeutralLossType> getAllNeutralLossTypes()
        {
            List<ModificationNeutralLossType> losses = new List<ModificationNeutralLossType>();
            foreach (var siteInfo in siteDictionary)
            {
                losses.AddRange(siteInfo.Value.getNeutralLoss());
            }
            return losses;
        }
        public List<ModificationDiagnosticPeakType> getSiteSpecificDiagnosticPeak(string site)
        {

            SiteInfo si = null;
            if (this.siteDictionary.TryGetValue(site, out si))
            {
                return si.getDiagnosticPeak();
            }

            return new List<ModificationDiagnosticPeakType>();

        }

        /// <summary>
        /// Replaces any SiteInfo already stored under this residue.
        /// </summary>
        public void addSiteInfo(string residue, SiteInfo site)
        {
            this.siteDictionary[residue] = site;
        }

        /// <summary>
        /// Maps "-" to "_" so both spellings share one entry, then appends the losses to an
        /// existing site or creates a new one. A CanonicalKey already built and an ExpandedSynonyms
        /// set already filled are not refreshed by this call.
        /// </summary>
        public void addSite(string code, List<ModificationNeutralLossType> neutralLoss)
        {
            if (code.Equals("-"))
            {
                code = "_";
            }
            if (this.siteDictionary.ContainsKey(code))
            {
                this.siteDictionary[code].addNeutralLosses(neutralLoss);
            }
            else
            {
                SiteInfo site = new SiteInfo();
                site.addNeutralLosses(neutralLoss);

                this.siteDictionary.Add(code, site);
            }
        }
        /// <summary>
        /// Uses the same key mapping as addSite but appends diagnostic peaks instead of losses.
        /// </summary>
        public void addDiagnosticPeak(string code, List<ModificationDiagnosticPeakType> diagnosticPeak)
        {
            if (code.Equals("-"))
            {
                code = "_";
            }
            if (this.siteDictionary.ContainsKey(code))
            {
                this.siteDictionary[code].addDiagnosticPeaks(diagnosticPeak);
            }
            else
            {
                SiteInfo site = new SiteInfo();
                site.addDiagnosticPeaks(diagnosticPeak);
                this.siteDictionary.Add(code, site);
            }
        }
        public string Title
        {
            get;
            set;
        }
        public override string ToString()
        {
            return Title;
        }
        public HashSet<string> Synonyms { get { return this.synonyms; } }
        /// <summary>
        /// Setting null makes the next ExpandedSynonyms read recreate and refill the set, for
        /// example after sites change.
        /// </summary>
        public void RefreshExpandedSynonyms()
        {
            this.expandedSynonymSet = null;
        }
        /// <summary>
        /// Prefixes every synonym with every site key: synonym "[Ox]" with sites "M" and "W" gives
        /// "M[Ox]" and "W[Ox]". With no sites or no synonyms the set stays empty, and the loops run
        /// again on each read.
        /// </summary>
        public HashSet<string> ExpandedSynonyms
        {
            get
            {
                if (expandedSynonymSet == null)
                {
                    expandedSynonymSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }

                if (expandedSynonymSet.Count==0)  // Computed ad hoc for performance, only recompute when we know the underlying set is changing
                {
                    foreach (string synonym in this.synonyms)
                    {
                        foreach (string prefix in siteDictionary.Keys)
                        {
                            expandedSynonymSet.Add(prefix + synonym);
                        }
                    }
                }

                return this.expandedSynonymSet;
            }
        }

        /// <summary>
        /// Each synonym is added as by addSynonym, which empties the expanded set.
        /// </summary>
        public void addSynonyms(List<string> list)
        {
            foreach (string synonym in list)
            {
                addSynonym(synonym);
            }
        }
        public HashSet<string> Categories { get { return this.categories; } }
        public ModificationPositionType PositionType
        {
            get;
            set;
        }
        public TerminusType NewTerminus
        {
            get;
            set;
        }

        public ModificationType Type
        {
            get;
            set;
        }

        [Browsable(false)]
        public string SearchEngineCode { get { return searchEngineCode; } set { searchEngineCode = value; } }  // Can't do auto-implementation with these because NCalc doen't support the C# 6.0 compiler

        [Browsable(false)]
        public string InternalCode { get { return internalCode; } set { internalCode = value; } }

        [Browsable(false)]
        public string ExternalCode { get { return externalCode; } set { externalCode = value; } }

        [Browsable(false)]
        public bool Active { get { return active; } set { active = value; } }

        /// <summary>
        /// The key without sites; the cached CanonicalKey is left as it is.
        /// </summary>
        public string getCanonicalKeyWithoutSite()
        {
            return this.TotalChemicalFormulaString + "|" + this.PositionType;
        }

        /// <summary>
        /// Built on first read from the formula string, "|", the position type, and then each site
        /// that is a standard one-letter amino acid. Each site is followed by " NL: " with its loss
        /// formulas and " DP: " with its peak formulas, each list comma-separated. Sites such as
        /// "_" are skipped. The result always contains "|", so it is never empty again and later
        /// changes to formula or sites do not alter it.
        /// </summary>
        public string CanonicalKey
        {
            get
            {

                if (string.IsNullOrEmpty(canonicalKey))
                {
                    canonicalKey = this.TotalChemicalFormulaString;
                    canonicalKey = canonicalKey + "|" + this.PositionType;


                    if (siteDictionary.Count > 0)
                    {
                        List<string> keys = siteDictionary.Keys.ToList();
                        // Sorting makes the key independent of the order in which sites were
                        // added.
                        keys.Sort();
                        HashSet<string> standardOneLetterCodes = ProteinogenicAminoAcids.getUniqueStandardProteinogenicAminoAcidOneLetterSymbols();
                        foreach (string site in keys)
                        {
                            if (!standardOneLetterCodes.Contains(site))
                            {
                                continue;
                            }
                            canonicalKey = canonicalKey + "|" + site;

                            bool firstNL = true;
                            foreach (var nl in siteDictionary[site].getNeutralLoss())
                            {
                                if (firstNL)
                                {
                                    canonicalKey = canonicalKey + " NL: " + nl.TotalChemicalFormulaString;
                                    firstNL = false;
                                }
                                else
                                {
                                    canonicalKey = canonicalKey + "," + nl.TotalChemicalFormulaString;
                                }
                            }

                            bool firstDP = true;
                            foreach (var dp in siteDictionary[site].getDiagnosticPeak())
                            {
                                if (firstDP)
                                {
                                    canonicalKey = canonicalKey + " DP: " + dp.TotalChemicalFormulaString;
                                    firstDP = false;
                                }
                                else
                                {
                                    canonicalKey = canonicalKey + "," + dp.TotalChemicalFormulaString;
                                }
                            }
                        }
                    }
                }
                return canonicalKey;
            }

        }

        /// <summary>
        /// Orders by LastUsed, oldest first.
        /// </summary>
        public static Comparison<ModificationObject> DateTimeComparer = delegate (ModificationObject m1, ModificationObject m2)
        {
            return m1.LastUsed.CompareTo(m2.LastUsed);

        };
        /// <summary>
        /// Orders by the float mass, smallest first.
        /// </summary>
        public static Comparison<ModificationObject> DeltaMassComparer = delegate (ModificationObject m1, ModificationObject m2)
        {
            return m1.mass.CompareTo(m2.mass);

        };

        //auto property with setter and getter
        public DateTime LastUsed { get; set; }
        /// <summary>
        /// Shows mass with two decimals, 15.9949 as "15.99", then the position type, then an ASCII
        /// tree with one node per site and child lines for its losses and peaks when those strings
        /// are non-empty.
        /// </summary>
        public string getTooltipText()
        {
            string tooltipText = string.Empty;

            tooltipText += "Delta Mass: " + string.Format("{0:0.00}", mass) + "\n";
            tooltipText += "Position Type: " + PositionType +"\n";

            AsciiPrintTree tree = new AsciiPrintTree("Sites:");
            foreach(var kvp in getSites())
            {
                AsciiPrintTree child = new AsciiPrintTree(kvp.Key);
                tree.Nodes.Add(child);
                string loss = kvp.Value.getNeutralLossToolTipString();
                if(!String.IsNullOrEmpty(loss))
                {
                    child.Nodes.Add(new AsciiPrintTree(loss));
                }
                loss = kvp.Value.getDiagnosticPeakToolTipString();
                if (!String.IsNullOrEmpty(loss))
                {
                    child.Nodes.Add(new AsciiPrintTree(loss));
                }
            }
            tooltipText +=tree.Print(true);
            return tooltipText;
        }

        public string unimodID
        {
            get;
            set;
        } // used for PEAKS mods lookup

        public bool Invalid
        {
            get;
            set;
        }

        /// <summary>
        /// Two modifications are equal when their canonical keys match, whatever their titles,
        /// masses or synonyms.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is ModificationObject)
            {
                ModificationObject mod = (ModificationObject)obj;
                return mod.CanonicalKey.Equals(CanonicalKey);
            }
            return false;

        }

        /// <summary>
        /// Uses the cached key, so the hash stays the same after later site changes.
        /// </summary>
        public override int GetHashCode()
        {
            return CanonicalKey.GetHashCode();
        }

        /// <summary>
        /// Returns the live dictionary, unlike getCloneOfSites.
        /// </summary>
        public Dictionary<string, SiteInfo> getSites()
        {
            return this.siteDictionary;
        }

        /// <summary>
        /// Builds new SiteInfo objects holding copies of each loss and peak and skips null entries.
        /// The copies carry only key and formula string, so their formula and mass are derived
        /// again on first read.
        /// </summary>
        public Dictionary<string, SiteInfo> getCloneOfSites()
        {
            Dictionary<string, SiteInfo> clone = new Dictionary<string, SiteInfo>();
            foreach(var kvp in siteDictionary)
            {
                List<ModificationNeutralLossType> dupeNLList = new List<ModificationNeutralLossType>();
                List<ModificationDiagnosticPeakType> dupeDPList = new List<ModificationDiagnosticPeakType>();
                foreach (var nl in kvp.Value.getNeutralLoss())
                {
                    if(nl!=null)
                    {
                        dupeNLList.Add(new ModificationNeutralLossType(nl));
                    }
                }

                foreach (var dp in kvp.Value.getDiagnosticPeak())
                {
                    if (dp != null)
                    {
                        dupeDPList.Add(new ModificationDiagnosticPeakType(dp));
                    }
                }
                SiteInfo site = new SiteInfo();
                site.addDiagnosticPeaks(dupeDPList);
                site.addNeutralLosses(dupeNLList);
                clone.Add(kvp.Key, site);
            }
            return clone;
        }
    }
}
