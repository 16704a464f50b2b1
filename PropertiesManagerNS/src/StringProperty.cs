/*
 * Plain text setting serialized as value¦name¦description¦version. It is the base for the
 * directory, file and auto-fill string types, which reuse or extend this line format.
 */
using System;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    public class StringProperty : AProperty<string>
    {

        public StringProperty(String v, String name, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null)
            : base(v, name, description, version, sortingKey) { }

        internal static StringProperty parse(String line)
        {
            try
            {
                String[] p = line.Split('¦');

                SoftwareVersionType parsedVersion = parseVersion(p[3]);
                // An empty description field becomes null. Fewer than four fields raise an
                // exception, which is caught below, and null is returned.
                return new StringProperty(p[0], p[1], (String.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            // A null description is written as an empty field, which parse turns back into null.
            // The sorting key is not written.
            return value + "¦" + name + "¦" + description + "¦" + version;
        }

        /// <summary>
        /// This type has no state beyond the base metadata, so there is nothing more to merge.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {

        }
    }
}
