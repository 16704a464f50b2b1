/*
 * Exercises the chemistry, peptide, loss, FASTA, digest, Gene Ontology and modification types in
 * turn and prints one line per area. Each argument has a built-in default, so it runs with none.
 * Several lines check round trips: a parsing rule and a digest peptide through their bytes, a loss
 * through its formula text, and a GAF-derived annotation file through a save and a fresh load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.GOManager;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.SearchEngine;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomicsToolsExample
{
    /// <summary>
    /// Runs the proteomics types on the given input and prints the results.
    /// Usage: ProteomicsToolsExample.exe [formula] [peptide ID] [FASTA header] [GAF file]
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string formula = args.Length > 0 ? args[0] : "C6H12O6";
            // The bracket holds a formula in the same notation as LossChemicalFormulaString:
            // +H+O3+P is HPO3, the group a phosphorylation adds.
            string peptideId = args.Length > 1 ? args[1] : "_PEPT[+H+O3+P]IDEK_";
            string header = args.Length > 2 ? args[2] : ">sp|P02768|ALBU_HUMAN Albumin";
            // Resolved against the program's own folder, not the working folder, so data/tiny.gaf
            // must sit next to the executable.
            string gaf = args.Length > 3 ? args[3] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "tiny.gaf");

            var cf = new ChemicalFormula(formula);
            Console.WriteLine(formula + ": monoisotopic mass " + cf.getMonoisotopicMass() + ", C count " + cf.getElementCount("C") + ", notation " + cf.CLPPIDString);
            Console.WriteLine("residue W: " + ProteinogenicAminoAcids.getResidueChemicalFormula('W').CLPPIDString + " " + ProteinogenicAminoAcids.getResidueMonoisotopicMass('W'));

            var peptide = new CanonicalLinearPolyPeptide(peptideId);
            string stripped = CanonicalLinearPolyPeptide.ToStrippedSequence(peptideId);
            Console.WriteLine(peptideId + ": mass " + peptide.getMonoisotopicMass() + ", canonical " + peptide.getCanonicalMoleculeID()
                + ", valid " + CanonicalLinearPolyPeptide.isValidLPPID(peptideId) + ", b3 " + CanonicalLinearPolyPeptide.FragmentSequence(stripped, IonTypes.b, 3)
                + ", y3 " + CanonicalLinearPolyPeptide.FragmentSequence(stripped, IonTypes.y, 3) + ", inverted " + CanonicalLinearPolyPeptide.Invert(peptideId));

            var losses = CommonFragmentLossTypesFactory.getInstance();
            var twoWater = losses.getNewLossType("2(H2O)");
            // Both prints go through LossType.ToString: the enum name for a common loss, the
            // formula text for CUSTOM_OR_HYBRID_PTM.
            Console.WriteLine("common losses " + string.Join(", ", losses.getCommonLossTypes().Select(l => l + " " + l.DeltaMass))
                + "; 2(H2O) = " + twoWater.LossChemicalFormulaString + " " + twoWater.DeltaMass + "; TMT10 by formula: "
                + losses.getNewLossType(losses.getCommonLossType(CommonLossTypes.TMT10).LossChemicalFormulaString));

            // The template's separators line up with the default header as db sp, id P02768, entry
            // ALBU_HUMAN and desc Albumin.
            var rule = new FASTAParsingRule(ParsingRule.generate(">$[db]$|$[id]$|$[entry]$ $[desc]$", new HashSet<string> { "db", "id", "entry", "desc" }, '$', "UniProt"), "entry");
            var fields = rule.Parse(header);
            Console.WriteLine(header + " -> " + string.Join(", ", fields.Select(kv => kv.Key + "=" + kv.Value)) + "; bytes round trip equal: " + rule.Equals(FASTAParsingRule.ParseBytes(rule.ToByte())));

            // ManagedFASTAFile hands the entry the same parsing rule used above.
            var entry = new FASTAFileProteinEntry(header, "MKWVTFISLLFLFSSAYSR", 0, new ManagedFASTAFile(rule));
            var decoy = entry.createDecoy(new DecoyGenerator(), 1);
            Console.WriteLine("protein " + entry.InferenceId + " " + entry.Sequence + "; decoy " + decoy.Header + " " + decoy.Sequence);

            // Offset 2 and length 5 cover WVTFI of MKWVTFISLLFLFSSAYSR; the same pair is given to
            // the peptide and to its hash.
            var digest = new DigestPeptide(0, 2, 5, new FNV1().computeHash(entry.Sequence, 2, 5));
            Console.WriteLine("digest peptide " + new PeptideStringSequence(entry, 2, 5) + ", bytes round trip equal: " + digest.Equals(new DigestPeptide(digest.ToByte())));
            Console.WriteLine("decoy of MPEPTIDEK: " + new DecoyGenerator().GenerateDecoyProtein("MPEPTIDEK"));

            var parent = new GOTerm("GO:0005575");
            var child = new GOTerm("GO:0005576");
            // The link is set on both terms, one call for each direction.
            child.addParent(new Relation(parent, "is_a"));
            parent.addChild(new Relation(child, "is_a"));
            Console.WriteLine("GO:0005576 is_a parents: " + child.getParents_IsA().Count + ", neighbours up to 1: " + child.countNeighboursUpToDistanceK_IsA(1));

            var annotations = ManagedGeneAnnotationFile.CreateFromGAF(gaf);
            string saved = Path.Combine(Path.GetTempPath(), "example.goannotation");
            annotations.saveAs(saved);
            var loaded = new ManagedGeneAnnotationFile(saved, false);
            // The protein comes from the in-memory file but is queried on the reloaded one; an
            // empty Entries gives an empty ID.
            string protein = annotations.Entries.Keys.FirstOrDefault() ?? "";
            Console.WriteLine(Path.GetFileName(gaf) + ": " + protein + " GO IDs " + string.Join(" ", loaded.getAllGOIDs(protein).OrderBy(x => x)) + " (saved and loaded from " + saved + ")");

            var phospho = new ModificationObject("Phospho (STY)", "+H+O3+P", "", ModificationPositionType.anywhere, ModificationType.Variable);
            // The loss +H3+O4+P is H3PO4, phosphoric acid, listed for S only.
            phospho.addSite("S", new List<ModificationNeutralLossType> { new ModificationNeutralLossType("H3PO4", "+H3+O4+P", "") });
            Console.WriteLine(phospho.Title + ": mass " + phospho.TotalChemicalFormula.getMonoisotopicMass() + ", active on S " + phospho.isActive("S", false, false)
                + ", on K " + phospho.isActive("K", false, false) + ", losses on S " + phospho.getSiteSpecificLossType("S").Count);
        }
    }
}
