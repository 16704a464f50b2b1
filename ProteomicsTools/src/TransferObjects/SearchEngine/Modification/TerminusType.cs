/*
 * Which terminus something is tied to, if any: none, N or C.
 */
namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    public enum TerminusType
    {
        None,
        NTerminus,
        CTerminus
    }
}
