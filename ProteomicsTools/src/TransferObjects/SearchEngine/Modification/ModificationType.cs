/*
 * Whether a modification is fixed, variable or a label, or unknown.
 */
namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    public enum ModificationType
    {
        Unknown,
        Fixed,
        Variable,
        Label
    }
}
