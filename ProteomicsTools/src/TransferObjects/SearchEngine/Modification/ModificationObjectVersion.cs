/*
 * Version tags for modification objects: V1 and V2.
 */
namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    public enum ModificationObjectVersion
    {
        V1,
        V2
    }
}
