/*
 * Where on a peptide or protein a modification may sit, from anywhere to a specific terminus.
 */
namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    public enum ModificationPositionType
    {
        anywhere,
        anynterm,
        anycterm,
        notnterm,
        notcterm,
        notterm,
        anyterm,
        proteinnterm,
        proteincterm,
        closesttonterm,
        closesttocterm
    }
}
