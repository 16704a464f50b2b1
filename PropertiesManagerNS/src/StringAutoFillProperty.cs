/*
 * Free-text string setting that carries a case-insensitive set of suggestions, a delimiter
 * character and text to show when empty. Only the StringProperty fields are serialized, so
 * suggestions and nullText are absent from a parsed instance.
 */
using System;
using System.Collections.Generic;
using EnvironmentVariables;


namespace PropertiesManagerNS
{
    public class StringAutoFillProperty : StringProperty
    {
        private static readonly char DELIMITER = '$';
        /// <summary>
        /// Comparison ignores case, so "Alpha" and "ALPHA" count as one suggestion.
        /// </summary>
        private HashSet<string> possibleChoices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private string nullText;
        
        public StringAutoFillProperty(string v, string name, string description = null, string nullText = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) : base(v, name, description, version, sortingKey)
        {
            this.nullText = nullText;
        }

        /// <summary>
        /// Replaces the contents of the set rather than the set itself, so a reference obtained
        /// from getPossibleChoices sees the new items.
        /// </summary>
        public void setPossibleChoices(IEnumerable<string> possibleChoices)
        {
            this.possibleChoices.Clear();
            this.possibleChoices.UnionWith(possibleChoices);
        }
        

        internal static StringAutoFillProperty parse(String line)
        {
            try
            {
                String[] p = line.Split('¦');

                SoftwareVersionType parsedVersion = parseVersion(p[3]);
                // nullText is not part of the line, so it is null on a parsed property. The line
                // uses the plain StringProperty layout.
                return new StringAutoFillProperty(p[0], p[1], (String.IsNullOrEmpty(p[2])) ? null : p[2], version: parsedVersion, nullText: null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public char getDelimiter()
        {
            return DELIMITER;
        }

        public HashSet<string> getPossibleChoices()
        {
            // Returns the live set, so changes made by a caller alter this property's suggestions.
            return this.possibleChoices;
        }
        
        public string NullText { get { return this.nullText;}}
        public bool HasChoices { get { return this.possibleChoices != null && this.possibleChoices.Count > 0;} }

        public override void update(IProperty newProp)
        {
            base.update(newProp);
            // nullText is copied after the base metadata, but the suggestion set is left as it
            // was.
            if (newProp is StringAutoFillProperty)
                this.nullText = ((StringAutoFillProperty)newProp).nullText;
        }
    }
}
