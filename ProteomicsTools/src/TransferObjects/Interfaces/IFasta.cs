/*
 * A FASTA database's proteins, plus sequence and decoy lookup for a digest peptide.
 */
using ProteomicsTools.TransferObjects.Digest;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    public interface IFasta
    {
        IProtein[] Proteins { get; }
        PeptideStringSequence getPeptideSequence(DigestPeptide peptide);
        bool isDecoy(DigestPeptide peptide);
    }
}
