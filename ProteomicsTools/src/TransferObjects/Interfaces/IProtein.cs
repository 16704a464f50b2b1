/*
 * A protein entry: sequence, FASTA description, meta fields, decoy flag, a settable index, and a
 * copy method.
 */
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    public interface IProtein
    {
        int Index { get; set; }
        string Sequence { get; }
        string FastaDescription { get; }
        Dictionary<string, string> Meta { get; set; }
        bool IsDecoy { get; }
        IProtein copy();
    }
}
