using System;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Floating-point setting with optional lower and upper bounds, stored as
    /// value¦name¦description¦version¦min¦max.
    /// </summary>
    public class DoubleProperty : AProperty<double>
    {
        /// <summary>
        /// Null means no bound. doUpdate copies both bounds and ToString writes them out.
        /// </summary>
        public double? min;
        public double? max;

        public DoubleProperty(double v, string name, string description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, double? min = null, double? max = null, string sortingKey = null) :
            base(v, name, description, version, sortingKey)
        {
            this.min = min;
            this.max = max;
        }

        internal static DoubleProperty parse(string line)
        {
            try
            {
                string[] p = line.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(p[3]);

                // Empty min or max fields map to null. Fewer than six fields, or any failure while
                // parsing, makes parse return null.
                return new DoubleProperty(Util.SafeParse(p[0]), p[1], (string.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion, (string.IsNullOrEmpty(p[4]) ? (double?)null : Util.SafeParse(p[4])), (string.IsNullOrEmpty(p[5]) ? (double?)null : Util.SafeParse(p[5])));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            // A null bound concatenates as an empty string. For example, 1.5 with no bounds gives
            // "1.5¦Gain¦¦AllVersions¦¦", which parse reads back with null bounds.
            return value + "¦" + name + "¦" + description + "¦" + version + "¦" + min + "¦" + max;
        }

        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is DoubleProperty)
            {
                DoubleProperty num = (DoubleProperty)newProp;
                // Only the bounds come from the new definition; the value stays as it was.
                min = num.min;
                max = num.max;
            }
        }
    }
}
