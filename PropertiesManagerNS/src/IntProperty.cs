using System;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    /// <summary>
    /// Integer setting with optional bounds, serialized as value¦name¦description¦version¦min¦max.
    /// </summary>
    public class IntProperty : AProperty<int>
    {
        public int? min;
        public int? max;

        public IntProperty(int v, string name, string description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, int? min = null, int? max = null, string sortingKey = null)
            : base(v, name, description, version, sortingKey)
        {
            this.min = min;
            this.max = max;
        }

        internal static IntProperty parse(string line)
        {
            try
            {
                string[] p = line.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(p[3]);

                // int.Parse throws on non-numeric text or on values outside the Int32 range, and
                // the catch turns that into a null result. Empty bound fields become null.
                return new IntProperty(int.Parse(p[0]), p[1], (string.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion, (string.IsNullOrEmpty(p[4]) ? (int?)null : int.Parse(p[4])), (string.IsNullOrEmpty(p[5]) ? (int?)null : int.Parse(p[5])));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            // Null bounds print as empty fields; for example, 3 with max 10 gives
            // "3¦Retries¦¦AllVersions¦¦10".
            return value + "¦" + name + "¦" + description + "¦" + version + "¦" + min + "¦" + max;
        }
        protected override void doUpdate(IProperty newProp)
        {

            if (newProp is IntProperty)
            {
                IntProperty num = (IntProperty)newProp;
                // Only the bounds are taken from the new definition; base.update does not copy the
                // current value, so it is kept.
                min = num.min;
                max = num.max;
            }
        }
    }
}
