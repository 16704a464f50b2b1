using System;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    /// <summary>
    /// File path setting that adds a file filter string to the directory property. The filter is
    /// written as a fifth ¦-separated field after the StringProperty fields.
    /// </summary>
    public class FileProperty : DirectoryProperty
    {
        private string fileFilter = "";

        /// <summary>
        /// In this constructor the filter is the third parameter and comes before the description.
        /// </summary>
        public FileProperty(String v, String name, String fileFilter = null, String description = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) 
            : base(v, name, description, version, sortingKey)
        {
            this.fileFilter = fileFilter;
        }

        public string getFileFilter()
        {
            return this.fileFilter;
        }

        internal static FileProperty parse(String line)
        {
            try
            {
                String[] p = line.Split('¦');

                SoftwareVersionType parsedVersion = parseVersion(p[3]);
                // Field 4 is the filter and field 2 the description, and each becomes null when
                // empty, to match the constructor's order.
                return new FileProperty(p[0], p[1], (String.IsNullOrEmpty(p[4])) ? null : p[4], (String.IsNullOrEmpty(p[2])) ? null : p[2], parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            // A null or empty filter is written as an empty trailing field, which parse reads back
            // as null.
            return base.ToString() + "¦" + ((String.IsNullOrEmpty(this.fileFilter)) ? "" : this.fileFilter);
        }
    }
}
