using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    /// <summary>
    /// A basic container for proteins. Each protein is designated by a descriptive name and a long string of amino acids.
    /// </summary>
    /// <remarks>
    /// The FASTA format begins with a ">" character, followed by a descriptive name or title, followed by a new line.
    /// The next lines of text contain a series of amino acids, single letter encoding with the "newline" character inserted every 50 residues or so.
    /// </remarks>
    public class BasicFasta : IFasta
    {
        /// <summary>
        /// Constructs a protein database with the specified array of proteins.
        /// </summary>
        /// <param name="proteins"> The array of proteins. </param>
        public BasicFasta(IProtein[] proteins)
        {
            this.proteins = proteins;
        }
        public IProtein[] Proteins { get { return proteins; } }
        /// <summary>
        /// Gets the peptide sequence information given the digest information.
        /// </summary>
        /// <param name="peptide"> Digest information </param>
        /// <returns></returns>
        public PeptideStringSequence getPeptideSequence(DigestPeptide peptide)
        {
            // An out-of-range protein index gives null rather than throwing.
            if (peptide.ProteinIndex >= 0 && peptide.ProteinIndex < Proteins.Length)
            {
                return new PeptideStringSequence(Proteins[peptide.ProteinIndex], peptide.Offset, peptide.Length);
            }

            return null;
        }

        public bool isDecoy(DigestPeptide peptide)
        {
            return false;
        }
        public void ShuffleProteins()
        {
            return;
        }
        private IProtein[] proteins;
    }
}
