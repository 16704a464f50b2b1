/*
 * Abstract base for fragment ions. Subclasses supply the ion type, position, loss, charge and
 * theoretical m/z. This base stores the measured m/z and the intensity, and derives how far apart
 * the two m/z values are. Ordering through CompareTo looks at intensity only.
 */
using System;
using FragLib;
using OwnedListLib;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;

namespace ProteomicsTools.TransferObjects.BasicObjects
{
	/// <summary> A basic fragment ion class. </summary>
	public abstract class AFragmentIon:AOwnedItem, IComparable<AFragmentIon>, IFragmentIon
    {

        #region data

        protected float measuredMZ;
        protected float intensity;
        #endregion

        #region properties

        public abstract IonTypes Type { get; set; }
        public abstract ushort Position { get; set; }

        public abstract LossType LossType { get; }
        public abstract byte Charge { get; }

        public abstract double TheoreticalMZ { get; }

        public virtual float MeasuredMZ { get { return measuredMZ; } set { measuredMZ = value; } }
        /// <summary>
        /// Reads the field rather than MeasuredMZ, so an override of MeasuredMZ's getter does not
        /// change this value. For example, theoretical 500.25 against measured 500.20 gives about
        /// 0.05.
        /// </summary>
        public virtual double AbsDeltaMZ { get { return Math.Abs(TheoreticalMZ - measuredMZ); } }
        public virtual float Intensity { get { return intensity; } set { intensity = value; } }


        /// <summary> Compares two fragment ions by their intensity. </summary>
        /// <param name="other"> The other fragmention. </param>
        /// <returns></returns>
        public int CompareTo(AFragmentIon other)
        {

            // Ascending, so a sorted list starts with the weakest ion. A null argument throws.
            return intensity.CompareTo(other.intensity);

        }
        #endregion

    }
}
