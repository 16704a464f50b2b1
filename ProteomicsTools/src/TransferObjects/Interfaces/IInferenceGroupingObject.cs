/*
 * Anything that carries a settable inference ID string.
 */
namespace ProteomicsTools.TransferObjects.Interfaces
{
    public interface IInferenceGroupingObject
    {
        string InferenceId { get; set; }
    }
}
