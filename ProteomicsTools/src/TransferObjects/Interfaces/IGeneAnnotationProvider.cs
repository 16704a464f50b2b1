/*
 * Gives a protein's gene annotations; the optional filter is a set of namespaces.
 */
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    public interface IGeneAnnotationProvider
    {
        List<IGeneAnnotation> getAnnotation(string proteinID, HashSet<GONamespace> filter = null);
    }
}
