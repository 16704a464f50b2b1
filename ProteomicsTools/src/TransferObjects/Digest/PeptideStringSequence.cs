using System;
using System.Linq;
using FragLib;
using FragLib.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;

namespace ProteomicsTools.TransferObjects.Digest
{
    /// <summary>
    /// PeptideSequence that acts on a string parent.
    /// </summary>
    public class PeptideStringSequence : IComparable<PeptideStringSequence>
    {
        private static DJB2 hashfunction = new DJB2();

        private IProtein parent;
        private ushort offset;
        private ushort length;

        public PeptideStringSequence(string seq)
        {
            // Wraps a plain string in a throwaway protein at index 0. A string longer than 65535
            // wraps the ushort length.
            parent = new DigestProtein(0, seq, "", "", false);
            offset = 0;
            length = (ushort)seq.Length;
            
        }

        public PeptideStringSequence(IProtein parent, ushort offset, ushort length)
        {
            this.parent = parent;
            this.offset = offset;
            this.length = length;
        }

        /// <summary> Gets the character at the given index. </summary>
        /// <param name="index"> The index. </param>
        /// <returns></returns>
        public char this[int index]
        {
            get
            {
                if (index >= 0 && index < length)
                {
                    return parent.Sequence[offset + index];
                }

                else
                    throw new IndexOutOfRangeException();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is PeptideStringSequence)
            {
                PeptideStringSequence other = (PeptideStringSequence)obj;
                bool result = Length == other.Length;
                // The non-short-circuit & is harmless here because result is a plain bool.
                for (int i = 0; i < this.Length & result; i++)
                {
                    result = this[i] == other[i];
                }
                return result;
            }
            else if (obj is string)
            {
                string other = (string)obj;
                bool result = Length == other.Length;
                for (int i = 0; i < this.Length & result; i++)
                {
                    result = this[i] == other[i];
                }
                return result;
            }
            else return false;
        }

        /// <summary> Substrings. </summary>
        /// <param name="startIndex"> Zero-based index of the start. </param>
        /// <returns></returns>
        public string Substring(int startIndex)
        {
            return SubPeptide(startIndex).ToString();
        }

        /// <summary> Substrings. </summary>
        /// <param name="startIndex"> Zero-based index of the start. </param>
        /// <param name="length"> Number of chars. </param>
        /// <returns></returns>
        public string Substring(int startIndex, int length)
        {
            return SubPeptide(startIndex, length).ToString();
        }

        /// <summary> Creates a new Peptide Sequence that is a subpeptide. </summary>
        /// <param name="startIndex"> Zero-based index of the start. </param>
        /// <returns></returns>
        public PeptideStringSequence SubPeptide(int startIndex)
        {
            if (startIndex >= 0 && startIndex < this.Length)
            {
                // Casts to ushort, so an offset plus startIndex above 65535 wraps.
                return new PeptideStringSequence(parent, (ushort)(offset + startIndex), (ushort)(length - startIndex));
            }
            else throw new IndexOutOfRangeException();
        }

        /// <summary> Creates a new peptide string sequence that is a subpeptide. </summary>
        /// <param name="startIndex"> Zero-based index of the start. </param>
        /// <param name="length"> Number of chars. </param>
        /// <returns></returns>
        public PeptideStringSequence SubPeptide(int startIndex, int length)
        {
            // A negative length is not rejected, and the ushort cast then wraps it.
            if (startIndex >= 0 && startIndex + length <= this.length)
            {
                return new PeptideStringSequence(parent, (ushort)(offset + startIndex), (ushort)length);
            }
            else throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Compares two PeptideSequence objects.
        /// </summary>
        /// <param name="b"> The other string. </param>
        /// <returns> 0 if equal, -1 if smaller, 1 if larger </returns>
        public int CompareTo(PeptideStringSequence b)
        {
            // Ordering is character by character; when one is a prefix of the other, the shorter
            // comes first.
            int baseComparison = Math.Min(Length, b.Length);
            int ret = 0;

            for (int i = 0; i < baseComparison && ret == 0; i++)
            {
                ret = this[i].CompareTo(b[i]);
            }

            if (ret == 0)
            {
                ret = Length.CompareTo(b.Length);
            }

            return ret;
        }
        
        /// <summary>
        /// Gets the length of the peptide sequence.
        /// </summary>
        /// <value>
        /// The length of the peptide sequence.
        /// </value>
        public int Length { get { return length; } }

        /// <summary>
        /// Returns the string representation of this peptide sequence.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return parent.Sequence.Substring(offset, length);
        }

        /// <summary>
        /// Gets the hash of this peptide sequence.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // DJB2 over the slice, truncated to int. Equal slices from different parents get the
            // same hash, which keeps it consistent with Equals.
            return (int)hashfunction.computeHash(parent.Sequence, offset, length);
        }


    }
}
