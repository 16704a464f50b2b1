/*
 * Multi-select settings whose value is an object array of selected items, with a choice list that
 * the constructor and updateChoices extend to include the selection. The object variant serializes
 * each selected item and each choice through ProfileSerializer inside VALUES{...} and CHOICES{...}
 * blocks, placed around the name, description and version fields. The string variant writes plain
 * text joined by the character U+001B. Both parsers call findStart, whose index marks the
 * separator after the values block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;
using PropertiesManagerNS.Serialization;

namespace PropertiesManagerNS
{
    public class ObjectMultiSelectProperty : ChoiceProperty
    {
        public ObjectMultiSelectProperty(Object[] selection, String name, String description = null, Object[] choices = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) :
            base(selection, name, description, null, version, sortingKey)
        {
            // A null selection is replaced through set by an empty array, so later casts of value
            // to Object[] do not meet null.
            if (selection == null) set(new object[0]);
            this.choices.Clear();
            // Selection and given choices are merged through a HashSet, so duplicates collapse by
            // Equals. The resulting order follows set enumeration rather than input order.
            HashSet<Object> allChoices = new HashSet<Object>();
            if (selection != null)
                foreach (Object o in selection) allChoices.Add(o);
            if (choices != null)
                foreach (Object o in choices) allChoices.Add(o);
            this.choices.AddRange(allChoices);
        }

        public override object getBaseObjectForSubPropertiesCollection()
        {
            //This is the equivalent to converting an object to a sub collection from its interface
            return get();
        }

        public override void updateChoices()
        {
            // Appends any selected item missing from the choice list, then notifies listeners
            // through OnChoicesChanged. Items are never removed here.
            Object[] vals = (Object[])this.value;
            if (choices == null)
                choices = new List<object>();
            for (int i = 0; i < vals.Length; i++)
            {
                if (!choices.Contains(vals[i]))
                    choices.Add(vals[i]);
            }
            OnChoicesChanged();
        }

        public virtual Object[] Selected
        {
            get
            {
                return (Object[])get();
            }
            set
            {
                set(value);
            }
        }

        internal static ObjectMultiSelectProperty parse(String line)
        {
            try
            {
                int index = findStart(line);
                // The text after the values block splits into name, description and version at
                // positions 0 to 2.
                String temp = line.Substring(index + 1);

                String[] vp = temp.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(vp[2]);
                // compileChoicesString reads from the last VALUES{ marker and from the last
                // CHOICES{ marker respectively.
                List<Object> vs = compileChoicesString(line.Substring(line.LastIndexOf("VALUES{")));
                List<Object> ch = compileChoicesString(line.Substring(line.LastIndexOf("CHOICES{")));

                // Name, description and version come from the split. The sorting key is not stored
                // in the line and stays null.
                return new ObjectMultiSelectProperty(vs.ToArray(), vp[0], (String.IsNullOrEmpty(vp[1])) ? null : vp[1], ch.ToArray(), parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            //Values
            String temp = "VALUES{";
            // Serialized items are concatenated with no separator between them.
            foreach (Object o in (Object[])value)
            {
                temp += ProfileSerializer.serialize(o, "");
            }

            //Choices
            temp += "}" + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            foreach (Object o in this.choices)
            {
                temp += ProfileSerializer.serialize(o, "");
            }
            temp += "}";
            return temp;
        }
    }

    public class StringMultiSelectProperty : ObjectMultiSelectProperty
    {
        /// <summary>
        /// The string arrays pass to the base through array covariance, so Selected and get still
        /// return Object[].
        /// </summary>
        public StringMultiSelectProperty(string[] selection, String name, String description = null, string[] choices = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) :
            base(selection, name, description, choices, version, sortingKey)
        {
        }


        /// <summary>
        /// Declared with new, so a caller using this type gets the plain-text reader instead of the
        /// base one.
        /// </summary>
        internal static new StringMultiSelectProperty parse(String line)
        {
            try
            {
                int index = ChoiceProperty.findStart(line);
                String temp = line.Substring(index + 1);
                // The values text runs from the start of the line through the separator at index.
                // It therefore still holds the VALUES{ prefix and the closing }¦, which the next
                // lines remove.
                String valuesBlock = line.Substring(0, index + 1);

                String[] vp = temp.Split('¦');
                SoftwareVersionType parsedVersion = parseVersion(vp[2]);
                valuesBlock = valuesBlock.Replace("VALUES{", "");
                valuesBlock = valuesBlock.Replace("}" + "¦", "");
                // An empty block yields no values rather than one empty string. Otherwise U+001B
                // separates the items, so a and b joined by it give two values. The choices block
                // below is read the same way.
                string[] vs = (!string.IsNullOrEmpty(valuesBlock)) ? valuesBlock.Split('\u001B') : new string[0];

                String temp2 = line.Substring(line.LastIndexOf("CHOICES{"));
                temp2 = temp2.Replace("CHOICES{", "");
                temp2 = temp2.Replace("}", "");
                var ch = (!string.IsNullOrEmpty(temp2)) ? temp2.Split('\u001B') : new string[0];
                return new StringMultiSelectProperty(vs, vp[0], (String.IsNullOrEmpty(vp[1])) ? null : vp[1], ch, parsedVersion);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override String ToString()
        {
            //Values
            String temp = "VALUES{";
            // Selected items are written through ToString, so this format keeps only their text.
            string[] vals = ((Object[])value).Select(x => x.ToString()).ToArray();
            string sep = "";
            for (int i = 0; i < vals.Length; i++)
            {
                temp += sep + vals[i];
                // The separator is set only after the first item, so it appears between items and
                // never before the first.
                sep = '\u001B'.ToString();
            }

            //Choices
            temp += "}" + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            sep = "";
            foreach (Object o in choices)
            {
                temp += sep + o.ToString();
                sep = '\u001B'.ToString();
            }
            temp += "}";
            return temp;
        }
    }
}
