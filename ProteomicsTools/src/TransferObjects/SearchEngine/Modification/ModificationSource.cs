/*
 * Where a modification definition comes from: UniMod, PSI-MOD, custom or unknown.
 */
namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    public enum ModificationSource
    {
        Unknown,
        UniMod,
        PSIMod,
        Custom
    }
}
