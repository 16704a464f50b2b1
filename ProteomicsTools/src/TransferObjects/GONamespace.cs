/*
 * The three Gene Ontology namespaces, with Unknown as the zero default.
 */
namespace ProteomicsTools.TransferObjects
{
    public enum GONamespace : byte
    {
        Unknown,
        Component,
        Process,
        Function
    }
}
