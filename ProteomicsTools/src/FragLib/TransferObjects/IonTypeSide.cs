namespace FragLib.TransferObjects
{
    /// <summary>
    /// Which end of the peptide an ion type holds: a, b and c ions the N-terminus (left side),
    /// x, y and z ions the C-terminus.
    /// </summary>
    public class IonTypeSide
    {
        private static readonly IonTypeSide instance = new IonTypeSide();

        public static IonTypeSide getInstance()
        {
            return instance;
        }

        public bool fromLeftSide(IonTypes type)
        {
            return type == IonTypes.a || type == IonTypes.b || type == IonTypes.c;
        }
    }
}
