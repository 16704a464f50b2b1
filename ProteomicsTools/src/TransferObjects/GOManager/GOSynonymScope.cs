/*
 * Scope of a Gene Ontology synonym: exact, broader, narrower or related.
 */
namespace ProteomicsTools.TransferObjects.GOManager
{
    public enum GOSynonymScope
    {
        EXACT,
        BROAD,
        NARROW,
        RELATED
    }
}
