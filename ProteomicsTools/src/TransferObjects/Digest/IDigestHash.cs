/*
 * Hashes a sequence, whole or the slice given by offset and length, into a long.
 */
namespace ProteomicsTools.TransferObjects.Digest
{
    public interface IDigestHash
    {
        long computeHash(string sequence);

        long computeHash(string sequence, int offset, int length);
    }
}
