/*
 * One Gene Ontology annotation: its text, ontology ID and namespace.
 */
namespace ProteomicsTools.TransferObjects.Interfaces
{
    public interface IGeneAnnotation
    {
        string Annotation { get; }
        string OntologyID { get; }
        GONamespace Namespace { get; }
    }
}
