using CachingFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProteomicsTools.TransferObjects.Digest
{
    /// <summary>
    /// Efficent wrapper to save peptide sequences, which can be obtained
    /// from a sequence by merely knowing the index of a sequence, and the start and length.
    /// </summary>
    public class DigestPeptide
    {
        private int proteinIndex;
        /// <summary>
        /// Stored as ushort, so offset and length are limited to 65535; larger values must not be
        /// passed by callers.
        /// </summary>
        private ushort offset;
        private ushort length;
        private long sequenceHash;

        /// <summary>
        /// Initializes a new instance of <see cref="DigestPeptide"/> class.
        /// </summary>
        /// <param name="proteinIndex">Index of the protein that the peptide is from.</param>
        /// <param name="offset">The starting character offset of the peptide.</param>
        /// <param name="length">The length of the peptide.</param>
        /// <param name="sequenceHash"> Hash of the peptide sequence for fast comparison of unequal sequences.</param>
        public DigestPeptide(int proteinIndex, ushort offset, ushort length, long sequenceHash)
        {
            this.proteinIndex = proteinIndex;
            this.offset = offset;
            this.length = length;
            this.sequenceHash = sequenceHash;
        }

        public DigestPeptide(DigestPeptide digestPept)
        {
            this.proteinIndex = digestPept.proteinIndex;
            this.offset = digestPept.offset;
            this.length = digestPept.length;
            this.sequenceHash = digestPept.sequenceHash;
        }

        /// <summary>
        /// Gets the index of protein containing this sequence.
        /// </summary>
        /// <value>The index of the protein containing this sequence.</value>
        public int ProteinIndex { get { return proteinIndex; } }
        /// <summary>
        /// Gets the character offset of the beginning of this sequence in the protein.
        /// </summary>
        /// <value>The character offset of the beginning of this sequence in the protein.</value>
        public ushort Offset { get { return offset; } }
        /// <summary>
        /// Gets the length of the peptide.
        /// </summary>
        /// <value>The length of the peptide.</value>
        public ushort Length { get { return length; } }
        /// <summary>
        /// Gets the hash of the peptide for sequence comparison.
        /// </summary>
        /// <value>The hash of the peptide.</value>
        public long SequenceHash { get { return sequenceHash; } }

        public override int GetHashCode()
        {
            // Example: offset 2, length 5, protein 7 gives (46 + 5) * 31 + 7 = 1588.
            return (23 * offset + Length) * 31 + ProteinIndex;
        }

        public override bool Equals(object obj)
        {
            DigestPeptide other = obj as DigestPeptide;
            return other != null && (proteinIndex == other.proteinIndex) && (offset == other.offset) && (length == other.length);
        }

        /// <summary>
        /// Layout: an int index, two ushorts and then a long. The byte constructor reads in exactly
        /// this order.
        /// </summary>
        public byte[] ToByte()
        {
            MemoryStream stream = new MemoryStream();
            BinaryConverter.write(stream, BinaryConverter.toByte(proteinIndex));
            BinaryConverter.write(stream, BinaryConverter.toByte(offset));
            BinaryConverter.write(stream, BinaryConverter.toByte(length));
            BinaryConverter.write(stream, BinaryConverter.toByte(sequenceHash));
            byte[] result = stream.ToArray();
            stream.Close();
            return result;
        }

        
        public DigestPeptide(byte[] fromBytes)
        {
            var stream = new MemoryStream(fromBytes);

            int proteinIndex = BinaryConverter.readInt(stream);
            ushort offset = BinaryConverter.readUShort(stream);
            ushort length = BinaryConverter.readUShort(stream);
            long sequenceHash = BinaryConverter.readLong(stream);

            this.proteinIndex = proteinIndex;
            this.offset = offset;
            this.length = length;
            this.sequenceHash = sequenceHash;
        }

        public override string ToString()
        {
            return proteinIndex + "_" + offset + "_" + length;
        }
    }

    /// <summary>
    /// Class that implements IProtein
    /// </summary>
    public class DigestProtein : Interfaces.IInferenceGroupingObject, Interfaces.IProtein
    {
        private int index;
        private string sequence;
        private string fastaDescription;
        private string fastaPath;
        private bool isDecoy;


        private Dictionary<string, string> meta = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigestProtein"/> class.
        /// Protein with digest stuff.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="sequence">The sequence.</param>
        /// <param name="fastaDescription">The fasta description.</param>
        /// <param name="fastaPath">The fasta path.</param>
        /// <param name="isDecoy">Is this a decoy protein</param>
        public DigestProtein(int index, string sequence, string fastaDescription, string fastaPath, bool isDecoy = false)
        {
            this.index = index;
            this.sequence = sequence;
            this.fastaDescription = fastaDescription;
            FastaPath = fastaPath;
            // InferenceId starts out as the index in text form. Changing Index later does not
            // update it.
            InferenceId = index.ToString();
            this.isDecoy = isDecoy;
        }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get { return index; } set { index = value; } }
        /// <summary>
        /// Gets the sequence.
        /// </summary>
        /// <value>
        /// The sequence.
        /// </value>
        public string Sequence { get { return sequence; } }
        /// <summary>
        /// Gets the fasta description.
        /// </summary>
        /// <value>
        /// The fasta description.
        /// </value>
        public string FastaDescription { get { return fastaDescription; } }
        
        /// <summary>
        /// Gets or sets the meta.
        /// </summary>
        /// <value>
        /// The meta.
        /// </value>
        public Dictionary<string, string> Meta { get { return meta; } set { meta = value; } }
        /// <summary>
        /// Gets or sets the fasta path.
        /// </summary>
        /// <value>
        /// The fasta path.
        /// </value>
        public string FastaPath { get { return fastaPath; } set { fastaPath = string.Intern(value); } }
        /// <summary>
        /// Gets or sets the inference identifier.
        /// </summary>
        /// <value>
        /// The inference identifier.
        /// </value>
        public string InferenceId { get; set; }
        /// <summary>
        /// Gets if this is a decoy protein or not.
        /// </summary>
        public bool IsDecoy { get { return isDecoy; } }


        /// <summary>
        /// Creates a decoy copy of the protein.
        /// </summary>
        /// <param name="decoyGenerator">The decoy generator.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public DigestProtein createDecoy(SearchEngine.DecoyGenerator decoyGenerator, int index)
        {
            var decoySequence = decoyGenerator.GenerateDecoyProtein(sequence);
            // The decoy gets the "INV_" prefix, an empty path and the new index.
            var decoy = new DigestProtein(index, decoySequence, "INV_" + fastaDescription, "", true);
            return decoy;
        }


        /// <summary>
        /// Meta and InferenceId changes are not copied; the constructor re-derives the id from the
        /// index.
        /// </summary>
        public Interfaces.IProtein copy()
        {
            var protein = new DigestProtein(index, sequence, fastaDescription, fastaPath, this.IsDecoy);
            return protein;
        }

    }

    
}
