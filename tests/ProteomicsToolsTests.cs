/*
 * Unit tests for a proteomics library, written for xUnit. They cover chemical formula arithmetic
 * and masses, residue and peptide masses, fragment loss types and the rules for when a loss is
 * allowed, FASTA header parsing rules, protein entries and decoys, digest peptides and hashes, a
 * GO term graph, gene annotation files, and modification definitions. Each test builds its own
 * objects, except that the loss factory is obtained through getInstance and so is shared. The only
 * file state is a temporary directory per test class instance, and only the annotation test writes
 * to it.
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
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.SearchEngine;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using Xunit;

namespace Tests
{
    public class ProteomicsToolsTests
    {
        /// <summary>
        /// GUID format "N" gives 32 hex digits with no hyphens, so each instance gets its own
        /// directory under the system temp path.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "prot_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit constructs a new instance for every test method, so the directory exists before
        /// any test body runs.
        /// </summary>
        public ProteomicsToolsTests()
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// In the template, '$' wraps each bracketed field name, and the literal '&gt;', '|' and
        /// space between fields act as separators. For "&gt;sp|P12345|ALBU_HUMAN Serum albumin"
        /// this yields id=P12345, entry=ALBU_HUMAN and desc=Serum albumin. The header test asserts
        /// these values.
        /// </summary>
        private static ParsingRule uniprotRule()
        {
            return ParsingRule.generate(">$[db]$|$[id]$|$[entry]$ $[desc]$", new HashSet<string> { "db", "id", "entry", "desc" }, '$', "UniProt");
        }

        [Fact]
        public void FormulaMassesAndArithmetic()
        {
            var water = new ChemicalFormula("H2O");
            // The monoisotopic mass of water is 2 × 1.007825 + 15.994915 = 18.010565.
            Assert.Equal(18.010565, water.getMonoisotopicMass().Value, 6);
            Assert.Equal(2, water.getElementCount("H"));
            var f = new ChemicalFormula("H2O");
            // remove and subtract must give the same result. Taking a proton (H+) away from H2O
            // leaves a net charge of -1.
            f.remove(new ChemicalFormula("H+"));
            var g = new ChemicalFormula("H2O");
            g.subtract(new ChemicalFormula("H+"));
            Assert.Equal(g.String, f.String);
            Assert.Equal(-1, f.NetChargeCount);
            var h = new ChemicalFormula("H2O");
            // add also accepts a formula string. 18.010565 for H2O plus 17.026549 for NH3 gives
            // 35.037114.
            h.add("NH3");
            Assert.Equal(35.037114, h.getMonoisotopicMass().Value, 5);
            // Each element carries its own sign, so counts can be negative: H -2, O -1, C +2, N
            // -1, S +1.
            var signed = new ChemicalFormula("-H2-O+C2-N+S");
            Assert.Equal(new[] { -2, -1, 2, -1, 1 }, new[] { "H", "O", "C", "N", "S" }.Select(signed.getElementCount));
            // "+13C6-C6" replaces six carbons with carbon-13, so the element balance is zero and
            // it counts as a label. "+13C6" alone adds atoms and does not.
            Assert.True(new ChemicalFormula("+13C6-C6").isIsotopicLabel());
            Assert.False(new ChemicalFormula("+13C6").isIsotopicLabel());
            // An unknown symbol makes isValid return false, while the constructor throws
            // InvalidOperationException.
            Assert.False(ChemicalFormula.isValid("Xx2"));
            Assert.Throws<InvalidOperationException>(() => new ChemicalFormula("Xx2"));
        }

        [Fact]
        public void AminoAcidResidues()
        {
            // Residue masses exclude water: proline as a residue, C5H7NO, is 97.052764.
            Assert.Equal(97.052764, ProteinogenicAminoAcids.getResidueMonoisotopicMass('P').Value, 5);
            Assert.Equal(103.009185, ProteinogenicAminoAcids.getResidueMonoisotopicMass('C').Value, 4);
            Assert.Equal(1, ProteinogenicAminoAcids.getResidueChemicalFormula('M').getElementCount("S"));
        }

        [Fact]
        public void PeptideIdsMassesAndFragments()
        {
            // Underscores mark the two termini. 799.35996 is the sum of the seven residue masses
            // (781.34940) plus one water (18.01056).
            var peptide = new CanonicalLinearPolyPeptide("_PEPTIDE_");
            Assert.Equal(799.35996, peptide.getMonoisotopicMass().Value, 4);
            Assert.Equal("PEPTIDE", peptide.getAminoAcidSequence());
            // A bracketed signed formula after a residue adds its mass to the peptide: HPO3 is
            // 79.96633.
            var phospho = new CanonicalLinearPolyPeptide("_PEPT[+H+O3+P]IDE_");
            Assert.Equal(799.35996 + 79.96633, phospho.getMonoisotopicMass().Value, 4);
            Assert.True(CanonicalLinearPolyPeptide.isValidLPPID("_PEPT[+H+O3+P]IDE_"));
            // An unknown element inside the brackets makes the ID invalid.
            Assert.False(CanonicalLinearPolyPeptide.isValidLPPID("_PEPT[+Qq]IDE_"));
            Assert.Equal("PEPTIDE", CanonicalLinearPolyPeptide.ToStrippedSequence("_PEPT[+H+O3+P]IDE_"));
            // c ions take residues from the N-terminus (PEP), and x ions take them from the
            // C-terminus (IDE).
            Assert.Equal("PEP", CanonicalLinearPolyPeptide.FragmentSequence("PEPTIDE", IonTypes.c, 3));
            Assert.Equal("IDE", CanonicalLinearPolyPeptide.FragmentSequence("PEPTIDE", IonTypes.x, 3));
            // b3 of MPEPTIDEC is MPE, which holds one sulfur from M. x3 is DEC, which holds one
            // sulfur from C.
            Assert.Equal(1, CanonicalLinearPolyPeptide.CountSulfur("MPEPTIDEC", IonTypes.b, 3));
            Assert.Equal(1, CanonicalLinearPolyPeptide.CountSulfur("MPEPTIDEC", IonTypes.x, 3));
            // A seeded Random makes the shuffle repeatable. The asserts require the same residue
            // composition and an unchanged trailing K before the terminus mark.
            string scrambled = CanonicalLinearPolyPeptide.Scramble("_PEPTIDEK_", new Random(3));
            Assert.Equal("PEPTIDEK".OrderBy(c => c), CanonicalLinearPolyPeptide.ToStrippedSequence(scrambled).OrderBy(c => c));
            Assert.EndsWith("K_", scrambled);
        }

        [Fact]
        public void LossTypesAreSharedAndFoundByMass()
        {
            // getInstance returns one shared factory, and its loss objects are cached, so the
            // Assert.Same checks compare identity.
            var factory = CommonFragmentLossTypesFactory.getInstance();
            var water = factory.getCommonLossType(CommonLossTypes.H2O);
            // Loss formulas are rendered with a sign before every element.
            Assert.Equal("+H2+O", water.LossChemicalFormulaString);
            // Looking up a loss by its delta mass returns the cached object, not a new one.
            Assert.Same(water, factory.getLossType(water.DeltaMass));
            // Asking for a new loss whose formula already exists returns the existing instance.
            Assert.Same(factory.getCommonLossType(CommonLossTypes.TMT10), factory.getNewLossType(factory.getCommonLossType(CommonLossTypes.TMT10).LossChemicalFormulaString));
            // "n(formula)" multiplies the formula: 2 × 18.010565 = 36.02113.
            var twoWater = factory.getNewLossType("2(H2O)");
            Assert.Equal(36.02113, twoWater.DeltaMass, 3);
            // Combining a list sums the formulas, and the no-loss type contributes nothing, giving
            // "+H4+O2" with the same mass as 2(H2O).
            var combined = factory.getNewLossType(new List<LossType> { water, water, factory.getNoLossLossType() });
            Assert.Equal(new object[] { "+H4+O2", twoWater.DeltaMass }, new object[] { combined.LossChemicalFormulaString, combined.DeltaMass });
        }

        [Fact]
        public void LossRulesDependOnResidues()
        {
            var factory = CommonFragmentLossTypesFactory.getInstance();
            // A b ion at position 2 covers the first two residues, "PE" in PEPTIDE and "KR" in
            // KRPTIDE.
            var ion = new FragmentIon { Type = IonTypes.b, Position = 2 };
            Assert.True(factory.allowLoss(factory.getNoLossLossType(), "PEPTIDE", ion));
            // The NH3 result changes with the residues in the fragment: it is refused for "PE" and
            // allowed for "KR".
            Assert.False(factory.allowLoss(factory.getCommonLossType(CommonLossTypes.NH3), "PEPTIDE", ion));
            Assert.True(factory.allowLoss(factory.getCommonLossType(CommonLossTypes.NH3), "KRPTIDE", ion));
            Assert.True(factory.allowLoss(factory.getCommonLossType(CommonLossTypes.H2O), "PEPTIDE", new FragmentIon { Type = IonTypes.y, Position = 4 }));
            // x3 of PEPTIDE covers IDE, yet the H2O loss is refused, so the ion type matters as
            // well as the residues.
            Assert.False(factory.allowLoss(factory.getCommonLossType(CommonLossTypes.H2O), "PEPTIDE", new FragmentIon { Type = IonTypes.x, Position = 3 }));

            var phospho = new ModificationObject("Phospho (STY)", "+H+O3+P", "", ModificationPositionType.anywhere, ModificationType.Variable);
            // The H3PO4 neutral loss is attached only to site S of the phospho modification.
            phospho.addSite("S", new List<ModificationNeutralLossType> { new ModificationNeutralLossType("H3PO4", "+H3+O4+P", "") });
            var h3po4 = factory.getCommonLossType(CommonLossTypes.Phosphorylation);
            // The extra arguments give a modification position and the modification. With position
            // 3, y4 allows H3PO4 and y5 does not. Without them the loss is refused outright.
            Assert.True(factory.allowLoss(h3po4, "PEPSIDE", new FragmentIon { Type = IonTypes.y, Position = 4 }, 3, phospho));
            Assert.False(factory.allowLoss(h3po4, "PEPSIDE", new FragmentIon { Type = IonTypes.y, Position = 5 }, 3, phospho));
            Assert.False(factory.allowLoss(h3po4, "PEPSIDE", new FragmentIon { Type = IonTypes.y, Position = 4 }));
        }

        /// <summary>
        /// A minimal IFragmentIon with settable properties, so tests can build ions with object
        /// initializers.
        /// </summary>
        private class FragmentIon : IFragmentIon
        {
            public IonTypes Type { get; set; }
            public ushort Position { get; set; }
        }

        [Fact]
        public void HeaderRulesParseAndRoundTrip()
        {
            var rule = uniprotRule();
            // Parse returns the captured values keyed by field name.
            var fields = rule.Parse(">sp|P12345|ALBU_HUMAN Serum albumin");
            Assert.Equal("P12345", fields["id"]);
            Assert.Equal("Serum albumin", fields["desc"]);
            // A rule must survive a round trip through its parsable string and through its byte
            // form, and still parse headers afterwards.
            Assert.Equal(rule.getParsableString(), ParsingRule.ParseString(rule.getParsableString()).getParsableString());
            Assert.Equal(rule.getParsableString(), ParsingRule.ParseBytes(rule.ToByte()).getParsableString());
            Assert.Equal("P12345", ParsingRule.ParseString(rule.getParsableString()).Parse(">sp|P12345|ALBU_HUMAN Serum albumin")["id"]);

            // The second argument names the field used as the inference group: "entry" yields
            // ALBU_HUMAN.
            var fasta = new FASTAParsingRule(rule, "entry");
            Assert.Equal("ALBU_HUMAN", fasta.getInferenceGroup(fields));
            Assert.Equal(fasta, FASTAParsingRule.ParseBytes(fasta.ToByte()));
            Assert.Equal(fasta, FASTAParsingRule.ParseString(fasta.getParsableString()));
            // Naming a field the rule does not define throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new FASTAParsingRule(rule, "gene"));
            var header = new ParsedHeader(fields);
            // A missing field yields an empty string rather than an exception.
            Assert.Equal("", header.getValueOrNothing("gene"));
        }

        [Fact]
        public void ProteinEntriesReadTheirHeaderAndMakeDecoys()
        {
            var file = new ManagedFASTAFile(new FASTAParsingRule(uniprotRule(), "entry"));
            // The sequence is upper-cased and the trailing '*' is dropped. Header fields come from
            // the file's parsing rule.
            var entry = new FASTAFileProteinEntry(">sp|P12345|ALBU_HUMAN Serum albumin", new System.Text.StringBuilder("mkwvtfisllfl*"), 3, file);
            Assert.Equal("MKWVTFISLLFL", entry.Sequence);
            Assert.Equal("ALBU_HUMAN", entry.InferenceId);
            Assert.Equal("P12345", entry.Meta["id"]);
            // The decoy header gains the prefix "INV_", but the inference ID stays the same as the
            // target's.
            var decoy = entry.createDecoy(new DecoyGenerator(), 4);
            Assert.True(decoy.IsDecoy);
            Assert.StartsWith("INV_", decoy.Header);
            Assert.Equal("ALBU_HUMAN", decoy.InferenceId);
            IProtein copy = entry.copy();
            Assert.Equal(entry.Sequence, copy.Sequence);
            // With no file, and so no rule, the inference ID falls back to the number passed in,
            // here "3".
            Assert.Equal("3", new FASTAFileProteinEntry("x", "AK", 3, null).InferenceId);
        }

        [Fact]
        public void DigestPeptidesRoundTripAndHash()
        {
            var peptide = new DigestPeptide(7, 2, 5, 123456789L);
            // The byte-array constructor must restore a peptide equal to the one serialized.
            var back = new DigestPeptide(peptide.ToByte());
            Assert.Equal(peptide, back);
            var protein = new DigestProtein(0, "MKPEPTIDEK", ">p1", "/tmp/x.fasta");
            var fasta = new BasicFasta(new IProtein[] { protein });
            // The second and third arguments act as offset and length: offset 2, length 5 in
            // MKPEPTIDEK gives PEPTI. Protein index 1 does not exist in this one-protein source,
            // so the lookup returns null.
            Assert.Equal("PEPTI", fasta.getPeptideSequence(peptide = new DigestPeptide(0, 2, 5, 0)).ToString());
            Assert.Null(fasta.getPeptideSequence(new DigestPeptide(1, 0, 1, 0)));
            // Every hash's (text, start, length) overload must equal the hash of the extracted
            // substring.
            foreach (IDigestHash hash in new IDigestHash[] { new DefaultHash(), new ProteinHash(), new FNV1(), new DJB2(), new RollingHash(), new SDBM() })
                Assert.Equal(hash.computeHash("PEPTI"), hash.computeHash("MKPEPTIDEK", 2, 5));
            // These checks only confirm that the two given pairs hash differently. They do not
            // show that collisions never occur.
            Assert.NotEqual(new FNV1().computeHash("PEPTI"), new FNV1().computeHash("PEPTD"));
            Assert.NotEqual(new RollingHash().computeHash("PEPTIDEK"), new RollingHash().computeHash("AAAAAAAK"));
        }

        [Fact]
        public void DecoysReverseTheInnerPart()
        {
            // The first M and the last K stay in place, and the inner PEPTIDE is reversed to
            // EDITPEP.
            Assert.Equal("MEDITPEPK", new DecoyGenerator().GenerateDecoyProtein("MPEPTIDEK"));
            // With K and R given as special residues, only the residue composition is checked.
            string special = new DecoyGenerator(new[] { 'K', 'R' }).GenerateDecoyProtein("MPEPKTIDER");
            Assert.Equal("MPEPKTIDER".OrderBy(c => c), special.OrderBy(c => c));
        }

        [Fact]
        public void GoTermGraph()
        {
            var root = new GOTerm("GO:1");
            var middle = new GOTerm("GO:2");
            var leaf = new GOTerm("GO:3");
            // Each relation is added on both the parent side and the child side explicitly.
            middle.addParent(new Relation(root, "is_a"));
            root.addChild(new Relation(middle, "is_a"));
            leaf.addParent(new Relation(middle, "is_a"));
            middle.addChild(new Relation(leaf, "is_a"));
            leaf.addParent(new Relation(root, "part_of"));
            leaf.addSynonym(new Synonym("leafy", GOSynonymScope.EXACT));
            Assert.Same(middle, leaf.getParents_IsA().Single().getTerm());
            Assert.Single(leaf.getParents_PartOf());
            // Distance 0 counts no neighbours, so the sum is 1. At distance 1, middle reaches root
            // and leaf.
            Assert.Equal(1, middle.countNeighboursUpToDistanceK_IsA(0) + 1);
            Assert.Equal(2, middle.countNeighboursUpToDistanceK_IsA(1));
            // The is_a neighbours within distance 2 of leaf are middle and root, a count of 2.
            Assert.Equal(2, leaf.countNeighboursUpToDistanceK_IsA(2));
            Assert.Equal(GOSynonymScope.EXACT, leaf.getSynonyms().Single().Scope);
        }

        [Fact]
        public void GeneAnnotationsImportSaveAndLoad()
        {
            // GAF rows are tab-separated. Column 5 is the GO ID, column 7 the evidence code and
            // column 9 the aspect (C, F or P). Lines starting with '!' are header comments.
            string gaf = Path.Combine(dir, "tiny.gaf");
            File.WriteAllLines(gaf, new[]
            {
                "!gaf-version: 2.2",
                "UniProtKB\tP12345\tALB\t\tGO:0005576\tPMID:1\tIDA\t\tC\tSerum albumin\t\tprotein\ttaxon:9606\t20200101\tUniProt",
                "UniProtKB\tP12345\tALB\t\tGO:0005504\tPMID:1\tIEA\t\tF\tSerum albumin\t\tprotein\ttaxon:9606\t20200101\tUniProt",
                "UniProtKB\tQ99999\tXYZ\t\tGO:0008150\tPMID:2\tXXX\t\tP\tOther\t\tprotein\ttaxon:9606\t20200101\tUniProt",
            });
            var annotations = ManagedGeneAnnotationFile.CreateFromGAF(gaf);
            Assert.Equal(new[] { "GO:0005504", "GO:0005576" }, annotations.getAllGOIDs("P12345").OrderBy(x => x));
            Assert.Equal(GONamespace.Component, annotations.getAnnotation("P12345", new HashSet<GONamespace> { GONamespace.Component }).Single().Namespace);
            // The evidence code XXX is not recognized and maps to GOEvidence.Unknown.
            Assert.Equal(GOEvidence.Unknown, annotations.GetAllEntries()["Q99999"].Single().Evidence);
            Assert.Empty(annotations.getAnnotation("NOPE"));
            // After FlushEntries, the IDs for P12345 are still returned.
            annotations.FlushEntries();
            Assert.Equal(2, annotations.getAllGOIDs("P12345").Count);

            string saved = Path.Combine(dir, "tiny.goannotation");
            annotations.saveAs(saved);
            // With false as the second argument, the saved file is read back with its evidence
            // codes.
            var loaded = new ManagedGeneAnnotationFile(saved, false);
            Assert.Equal(new[] { "GO:0005504", "GO:0005576" }, loaded.getAllGOIDs("P12345").OrderBy(x => x));
            Assert.Equal(GOEvidence.IDA, loaded.GetAllEntries()["P12345"].First(e => e.OntologyID == "GO:0005576").Evidence);
            string copy = Path.Combine(dir, "copy.goannotation");
            new ManagedGeneAnnotationFile(saved).saveAs(copy);
            var headerOnly = new ManagedGeneAnnotationFile(copy);
            Assert.Equal(2, new ManagedGeneAnnotationFile(copy, false).getAllGOIDs("P12345").Count);
            File.Delete(copy);
            // An instance made with the one-argument constructor returns nothing for P12345 once
            // its file is deleted. Meanwhile an instance read with false before the deletion saw
            // both IDs.
            Assert.Empty(headerOnly.getAnnotation("P12345"));
            Assert.Equal(GONamespace.Function, ManagedGeneAnnotationFile.parseNamespace("molecular_function"));
        }

        [Fact]
        public void ModificationsKnowTheirFormulaSitesAndLosses()
        {
            var phospho = new ModificationObject("Phospho (STY)", "+H+O3+P", "", ModificationPositionType.anywhere, ModificationType.Variable);
            // The total formula HPO3 gives 79.96633.
            Assert.Equal(79.96633, phospho.TotalChemicalFormula.getMonoisotopicMass().Value, 4);
            phospho.addSite("S", new List<ModificationNeutralLossType> { new ModificationNeutralLossType("H3PO4", "+H3+O4+P", "") });
            phospho.addSite("Y", new List<ModificationNeutralLossType>());
            phospho.addSynonym("Phosphorylation");
            Assert.Contains("Phosphorylation", phospho.Synonyms);
            Assert.Single(phospho.getSiteSpecificLossType("S"));
            // T was never added as a site, so it has no losses and the modification is not active
            // there. Y was added with an empty loss list.
            Assert.Empty(phospho.getSiteSpecificLossType("T"));
            Assert.True(phospho.isActive("S", false, false));
            Assert.False(phospho.isActive("T", false, false));
            var nterm = new ModificationObject("Acetyl (Protein N-term)", "+C2+H2+O", "", ModificationPositionType.proteinnterm, ModificationType.Variable);
            // A proteinnterm position type is active at the protein N-terminus and not anywhere.
            Assert.True(nterm.isActiveProteinNterm());
            Assert.False(nterm.isAnywhere());
        }
    }
}
