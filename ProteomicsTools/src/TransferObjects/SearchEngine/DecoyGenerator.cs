using System;
using System.Linq;

namespace ProteomicsTools.TransferObjects.SearchEngine
{
    /// <summary>
    /// The decoy generator is responsible for generating decoys
    /// </summary>
    public class DecoyGenerator
    {
        private char[] specialAA;

        /// <summary>
        /// Instantiates the DecoyGenerator
        /// </summary>
        /// <param name="specialAA">special amino acids</param>
        public DecoyGenerator(char[] specialAA)
        {
            this.specialAA = specialAA;
        }

        /// <summary>
        /// Instantiates the DecoyGenerator
        /// </summary>
        public DecoyGenerator()
        {
            specialAA = null;
        }

        /// <summary>
        /// Generates a decoy for a given protein sequence
        /// </summary>
        /// <param name="originalSequence">the original protein sequence</param>
        /// <returns>the decoy protein sequence</returns>
        public string GenerateDecoyProtein(string originalSequence)
        {
            // With no special residues set, the decoy is a plain reversal.
            if (specialAA == null || specialAA.Length == 0)
                return GenerateSimpleDecoy(originalSequence);
            else
                return GenerateDecoyWithSpecialAA(originalSequence);

        }

        private string GenerateSimpleDecoy(string originalSequence)
        {
            return inverseSequence(originalSequence);
        }

        private string GenerateDecoyWithSpecialAA(string originalSequence)
        {
            string protein = inverseSequence(originalSequence);
            return exchangeSpecialAA(protein);
        }

        /// <summary>
        /// The first and last characters stay in place and only the inner part is reversed, for
        /// example "MABCK" becomes "MCBAK". The sequence needs at least 2 characters, or Substring
        /// throws.
        /// </summary>
        private string inverseSequence(string sequence)
        {
            // we leave STR and END intact
            char[] _seq = sequence.Substring(1, sequence.Length - 2).ToCharArray();
            Array.Reverse(_seq);
            return sequence[0].ToString() +
                new String(_seq) +
                sequence[sequence.Length - 1];
        }

        /// <summary>
        /// Special residues keep their positions. Each normal residue is output one slot later,
        /// carried past special ones, and the last carried one goes at the end. For example, with
        /// special "K", "ABKC" becomes "AKBC".
        /// </summary>
        private string exchangeSpecialAA(string sequence)
        {
            // states  : up one, sits at the same position, then up one and so on.
            // method : if symbol is normal, keep symbol and change state on next special symbol,
            string revS = "";
            char last = sequence[0];
            for (int i = 1; i < sequence.Length; i++)
            {
                if (specialAA.Contains(sequence[i]))
                    revS += sequence[i];// char stays
                else
                {
                    revS += last; last = sequence[i];// last and current char is switching
                }
            }
            revS += last;
            return revS;
        }
    }
}
