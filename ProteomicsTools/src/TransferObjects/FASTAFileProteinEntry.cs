/*
 * Holds one protein from a FASTA file: its header, its upper-cased sequence, its index in the
 * parent file and a decoy flag. At construction, a parsing rule on the parent file turns the
 * header into Meta and an inference group id. When no group is set, InferenceId falls back to the
 * index. createDecoy turns the sequence into a decoy with a DecoyGenerator and gives the decoy the
 * same inference id as its target.
 */
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.SearchEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace ProteomicsTools.TransferObjects
{
    public class FASTAFileProteinEntry : ProteomicsTools.TransferObjects.Interfaces.IProtein,Interfaces.IInferenceGroupingObject
    {
        private readonly string proteinsequence;
        public readonly string Header;
        private int parentFastaIndex = 0;
        private ManagedFASTAFile parent = null;
        private bool isDecoy = false;
        private string inferenceId = null;


        public FASTAFileProteinEntry(string header, StringBuilder proteinsequence, int parentFastaIndex, ManagedFASTAFile parent, bool isDecoy = false)
        {
            this.Header = header;
            // Only this constructor strips a single trailing "*" after upper-casing, so "MKV*" is
            // stored as "MKV".
            this.proteinsequence = proteinsequence.ToString().ToUpper();
            if (this.proteinsequence.EndsWith("*"))
                this.proteinsequence = this.proteinsequence.Substring(0, this.proteinsequence.Length - 1);
            this.parentFastaIndex = parentFastaIndex;
            this.parent = parent;
            this.isDecoy = isDecoy;
            initMeta();
        }

        public FASTAFileProteinEntry(string header, string proteinsequence, int parentFastaIndex, ManagedFASTAFile parent, bool isDecoy = false)
        {
            this.Header = header;
            this.proteinsequence = proteinsequence.ToUpper();
            this.parentFastaIndex = parentFastaIndex;
            this.parent = parent;
            this.isDecoy = isDecoy;
            initMeta();
        }

        private void initMeta()
        {
            // A missing parent, parsing rule or header skips parsing, which leaves Meta null and
            // InferenceId falling back to Index.
            if (parent != null && parent.ParsingRule != null && FastaDescription != null)
            {
                FASTAParsingRule fr = parent.ParsingRule;
                this.Meta = fr.Parse(FastaDescription);
                // If the rule returns null here, the InferenceId getter still falls back to Index.
                this.InferenceId = fr.getInferenceGroup(Meta);
            }
        }
        
        #region Interfaces.IProtein members
        public string Sequence
        {
            get
            {
                return proteinsequence;
            }
        }

        /// <summary>
        /// this is the parent fasta file to which this entry belongs.
        /// </summary>
        public ManagedFASTAFile FASTAFile
        {
            get
            {
                return parent;
            }
        }

        public int Index
        {
            get
            {
                return parentFastaIndex;
            }
            set
            {
                this.parentFastaIndex = value;
            }
        }
        public string FastaDescription
        {
            get { return Header; }
        }

        public Dictionary<string,string> Meta { get; set; }

        public FASTAParsingRule ParsingRule
        {
            get
            {
                return parent.ParsingRule;
            }
        }


        #endregion

        internal ManagedFASTAFile FASTA
        {
            get { return parent; }
            set { parent = value; }
        }

        #region Interfaces.IInferenceGroupingObject members
        public string InferenceId
        {
            get
            {
                // The fallback is computed on each read, so changing Index later also changes this
                // id; for example, Index 42 gives "42".
                if (inferenceId == null)
                    return Index.ToString();
                else
                    return inferenceId;
            }
            set
            {
                inferenceId = value;
            }
        }
        #endregion


        public bool IsDecoy
        {
            get { return isDecoy; }
        }

        public FASTAFileProteinEntry createDecoy(DecoyGenerator decoyGenerator, int index)
        {
            string decoy = decoyGenerator.GenerateDecoyProtein(this.proteinsequence);
            // The decoy stays in the same parent file, takes the given index and gets "INV_" in
            // front of its header, which the constructor parses like any other header.
            var e = new FASTAFileProteinEntry(
                "INV_" + Header,
                decoy, index, FASTA, true);
            // This overwrites the group parsed from the "INV_" header, so the decoy is grouped
            // with its target.
            e.InferenceId = InferenceId;
            return e;
        }

        public Interfaces.IProtein copy()
        {
            // Meta and InferenceId are worked out again from the header rather than copied over,
            // so an InferenceId set by hand is not kept.
            FASTAFileProteinEntry e = new FASTAFileProteinEntry(Header, proteinsequence, parentFastaIndex, parent, IsDecoy);
            return e;
        }
    }
}
