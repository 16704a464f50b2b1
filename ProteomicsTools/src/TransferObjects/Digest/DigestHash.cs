using System;
using System.Linq;

namespace ProteomicsTools.TransferObjects.Digest
{
    /// <summary>
    /// Default hash. Uses the string-based .NET Hashing method GetHashCode()
    /// </summary>
    public class DefaultHash : IDigestHash
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultHash"/> class.
        /// </summary>
        public DefaultHash()
        {
        }

        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns></returns>
        public long computeHash(string sequence)
        {
            // string.GetHashCode widened to long, so only 32 bits are used. It can differ between
            // processes and runtimes, so it must not be persisted.
            return sequence.GetHashCode();
        }

        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="proteinSequence">The protein sequence.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            return computeHash(proteinSequence.Substring(offset, length));
        }
    }

    /// <summary>
    /// ProteinHash.
    /// </summary>
    public class ProteinHash : IDigestHash
    {
        /// <summary>
        /// Subtracting 64 maps the letters 'A' to 'Z' to the values 1 to 26.
        /// </summary>
        private static readonly ulong charOffset = 64;
        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="proteinSequence">The protein sequence.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            long hash = long.MaxValue;

            for (int i = offset; i < offset + length; i++)
            {
                // Each character is XORed in and then the hash shifts left by 2, so old bits leave
                // at the top. For longer peptides only the last 32 or so characters still affect
                // the result.
                hash ^= (int)(proteinSequence[i] - charOffset);
                hash <<= 2;
            }
            return hash;
        }


        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="peptideSequence">The peptideSequence.</param>
        /// <returns></returns>
        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    /// <summary>
    /// FNV1 hash.
    /// </summary>
    public class FNV1 : IDigestHash
    {
        /// <summary>
        /// The standard 64-bit FNV-1a offset basis and prime. Since XOR comes before the multiply,
        /// this is the 1a variant; the wrap of unsigned overflow is intended.
        /// </summary>
        static readonly ulong fnv_basis = 14695981039346656037;

        static readonly ulong fnv_prime = 1099511628211;

        private static readonly ulong charOffset = 64;

        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="proteinSequence">The protein sequence.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            ulong hash = fnv_basis;
            for (int i = offset; i < offset + length; i++)
            {
                hash ^= (ulong)(proteinSequence[i] - charOffset);
                hash *= fnv_prime;
            }
            return (long)hash;
        }


        /// <summary>
        /// Computes the hash.
        /// </summary>
        /// <param name="peptideSequence">The peptideSequence.</param>
        /// <returns></returns>
        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    /// <summary>
    /// Hashfunction copied from the internet (DJB2) and adjusted it a bit.
    /// </summary>
    public class DJB2 : IDigestHash
    {
        private int shiftwidth = 5;
        private static readonly long charOffset = 64;

        /// <summary>
        /// Computes the hash for a protein sequence.
        /// </summary>
        /// <param name="proteinSequence">The protein sequence.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            long hash = 5381;
            for (int i = offset; i < offset + length; i++)
            {
                // A shift by 5 plus the hash itself equals multiplying by 33. Example: "A" gives
                // 5381 * 33 + 1 = 177574. Overflow wraps silently unless checked arithmetic is
                // enabled.
                hash = ((hash << shiftwidth) + hash) + ((int)proteinSequence[i] - charOffset); /* hash * 33 + c */
            }

            return hash;
        }


        /// <summary>
        /// Computes the hash for a peptide sequence.
        /// </summary>
        /// <param name="peptideSequence">The peptide sequence.</param>
        /// <returns></returns>
        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }

    /// <summary>
    /// Hash along the lines of Rabin-Karp.
    /// </summary>
    public class RollingHash : IDigestHash
    {
        private static readonly long charOffset;
        private static long[] rollingMasks;

        static RollingHash()
        {
            charOffset = 64;
            long mask = 0;
            // Entry i holds the low i+1 bits set; for example, entry 2 is 7, and entry 63 is all
            // 64 bits.
            rollingMasks = new long[64];

            for (int i = 0; i < rollingMasks.Length; i++)
            {
                mask = ((mask << 1) | 1);

                rollingMasks[i] = mask;
            }
        }

        /// <summary>
        /// The defaults, mask -1 and shift 1, apply to rollingHash only; computeHash derives its
        /// own mask and shift from the length.
        /// </summary>
        private long rollingMask = -1;
        private int shiftwidth = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="RollingHash"/> class.
        /// </summary>
        public RollingHash()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="RollingHash"/> class.
        /// </summary>
        /// <param name="rollingLength">Length of the rolling.</param>
        public RollingHash(int rollingLength)
        {
            shiftwidth = getShiftWidth(rollingLength);
            // The mask keeps the whole window: rollingLength characters of shiftwidth bits each.
            this.rollingMask = getRollingMask(rollingLength * shiftwidth);
        }

        public long getRollingMask(int length)
        {

            // The length is clamped to the range 1 to 64, so the mask keeps between 1 and 64 low
            // bits.
            length = Math.Min(rollingMasks.Length - 1, Math.Max(0, length - 1));
            return rollingMasks[length];
        }

        public int getShiftWidth(int length)
        {
            // Example: length 8 gives 64 / 8 = 8. Length 0 divides to infinity, and the cast to
            // int is then undefined.
            return Math.Max(1, (int)((double)rollingMasks.Length / (double)length));
        }



        /// <summary>
        /// Computes the full hash.
        /// </summary>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            long hash = 0;

            int shiftwidth = getShiftWidth(length);

            long rollingMask = getRollingMask(length * shiftwidth);

            for (int i = offset; i < offset + length; i++)
            {
                hash = doRollingHash(hash, proteinSequence[i], rollingMask, shiftwidth);
            }
            return hash;
        }

        /// <summary>
        /// Computes the rolling hash.
        /// </summary>
        /// <param name="lastHash">The last hash.</param>
        /// <param name="nextChar">The next character.</param>
        /// <returns></returns>
        public long rollingHash(long lastHash, char nextChar)
        {
            return doRollingHash(lastHash, nextChar, rollingMask, shiftwidth);
        }

        private static long doRollingHash(long lastHash, char nextChar, long mask, int shiftwidth)
        {
            long hash = lastHash;
            hash = (hash << shiftwidth) ^ (nextChar - charOffset);
            // The mask keeps just the low bits, which limits the hash to the mask width, so a
            // character drops out once it is shifted past the window.
            hash = hash & mask;

            return hash;
        }

        /// <summary>
        /// Computes the hash for a peptide sequence.
        /// </summary>
        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }

     
    }

    /// <summary>
    /// SDBM Hash.
    /// </summary>
    public class SDBM : IDigestHash
    {
        private static readonly ulong charOffset = 64;

        /// <summary>
        /// Computes the hash for a protein sequence.
        /// </summary>
        /// <param name="proteinSequence">The protein sequence.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public long computeHash(string proteinSequence, int offset, int length)
        {
            ulong hash = 0;
            for (int i = offset; i < offset + length; i++)
            {
                // Equivalent to hash * 65599 plus the character, with ulong wraparound.
                hash = (ulong)(proteinSequence[i] - charOffset) + (hash << 6) + (hash << 16) - hash;
            }
            return (long)hash;
        }

        /// <summary>
        /// Computes the hash for a peptide sequence.
        /// </summary>
        /// <param name="peptideSequence">The peptide sequence.</param>
        /// <returns></returns>
        public long computeHash(string peptideSequence)
        {
            return computeHash(peptideSequence, 0, peptideSequence.Length);
        }
    }
}
