using ProteomicsTools.TransferObjects.Parsing;

namespace ProteomicsTools.TransferObjects
{
    /// <summary>
    /// A FASTA file's settings that its protein entries read: the rule that parses their headers.
    /// </summary>
    public class ManagedFASTAFile
    {
        /// <summary>
        /// The meta key under which a parsed header keeps the whole header line.
        /// </summary>
        public static readonly string FASTAHEADER_META_KEY = "FASTAHeader";

        public ManagedFASTAFile(FASTAParsingRule parsingRule)
        {
            ParsingRule = parsingRule;
        }

        public FASTAParsingRule ParsingRule { get; set; }
    }
}
