/*
 * A fragment ion: its ion type and an unsigned 16-bit position.
 */
namespace FragLib.TransferObjects
{
    public interface IFragmentIon
    {
        IonTypes Type { get; set; }

        ushort Position { get; set; }
    }
}
