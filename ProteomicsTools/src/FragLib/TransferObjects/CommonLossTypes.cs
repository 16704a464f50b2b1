/*
 * Kinds of neutral loss; LossType.ToString prints the name, except for CUSTOM_OR_HYBRID_PTM.
 */
namespace FragLib.TransferObjects
{
    public enum CommonLossTypes
    {
        NONE,
        H2O,
        NH3,
        Phosphorylation,
        ReporterIonQuantInterference,
        TMT10,
        CUSTOM_OR_HYBRID_PTM
    }
}
