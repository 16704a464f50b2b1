/*
 * A pair of values of any two types, set in the constructor and changeable afterwards.
 */
namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Pair<A, B>
    {
        public Pair(A first, B second)
        {
            First = first;
            Second = second;
        }

        public A First { get; set; }

        public B Second { get; set; }
    }
}
