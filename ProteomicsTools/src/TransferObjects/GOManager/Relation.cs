/*
 * A directed edge of a named type. The owning term keeps it in its parent or child list, and it
 * points at the other term.
 */
namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Relation
    {
        GOTerm outTerm;
        string relType;

        public Relation(GOTerm term, string relType)
        {
            this.outTerm = term;
            this.relType = relType;
        }

        public GOTerm getTerm()
        {
            return outTerm;
        }

        public string getRelationType()
        {
            return relType;
        }
    }
}
