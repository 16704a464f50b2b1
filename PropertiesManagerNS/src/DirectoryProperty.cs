using System;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    /// <summary>
    /// String setting for a directory path. It shares StringProperty's
    /// value¦name¦description¦version line format and differs only in its parse, which builds this
    /// type.
    /// </summary>
    public class DirectoryProperty : StringProperty
    {
        public DirectoryProperty(String v, String name, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) :
            base(v, name, description, version, sortingKey) { }


        internal static DirectoryProperty parse(String line)
        {
            try
            {
                String[] p = line.Split('¦');

                SoftwareVersionType parsedVersion = parseVersion(p[3]);
                // An empty description field becomes null. A line with fewer than four fields
                // throws inside the try, and null is returned.
                return new DirectoryProperty(p[0], p[1], (String.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
