/*
 * The six ion types; IonTypeSide counts a, b and c as N-terminal.
 */
namespace FragLib.TransferObjects
{
    public enum IonTypes
    {
        a,
        b,
        c,
        x,
        y,
        z
    }
}
