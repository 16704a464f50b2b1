namespace ProteomicsTools.TransferObjects
{
    /// <summary>
    /// Gene Ontology evidence codes, matched by name.
    /// </summary>
    public enum GOEvidence : byte
    {
        Unknown,
        EXP, IDA, IPI, IMP, IGI, IEP,
        HTP, HDA, HMP, HGI, HEP,
        IBA, IBD, IKR, IRD,
        ISS, ISO, ISA, ISM, IGC, RCA,
        TAS, NAS, IC, ND, IEA
    }
}
