/*
 * Holds a term's definition text and its references, keyed by string.
 */
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.GOManager
{
    public class Definition
    {
        public string Description { get; set; }
        public Dictionary<string, List<string>> References { get; set; }
        public override string ToString()
        {
            // The references are left out, and the result is null when no text was set.
            return Description;
        }
    }
}
