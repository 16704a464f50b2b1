/*
 * Single-choice setting whose value is one entry of an editable choice list. It keeps the original
 * default to fall back on when the value drops out of the list. The serialized line holds the
 * value, name, description and version, then the other choices in a CHOICES{...} block. On
 * parsing, the constructor puts the value back in front of the list. doUpdate reconciles value and
 * choices with a newer definition, and updateChoices repairs the value and raises choicesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    public class StringChoiceProperty : AProperty<Object>
    {
        public event EventHandler choicesChanged;

        protected List<object> choices = new List<object>();
        /// <summary>
        /// The value that updateChoices restores when the current value is no longer among the
        /// choices. doUpdate replaces it with the new definition's value.
        /// </summary>
        private Object originalDefault = "";

        public StringChoiceProperty(String v, String name, String description = null, String[] choices = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) :
            base(v, name, description, version, sortingKey)
        {
            this.originalDefault = v;
            // The value's text goes first unless the given list already contains it. For example,
            // v "Low" with ["Med","High"] gives [Low, Med, High], while ["Low","High"] stays as
            // given.
            if (choices == null || !choices.Contains(v.ToString()))
                this.choices.Add(v.ToString());
            if (choices != null)
                this.choices.AddRange(choices);
        }

        public void updateChoices()
        {
            // The fallback writes the field directly, so no ValueChanging or ValueChanged event
            // fires. With an empty list, the value is kept and then added to the list below.
            if (!this.choices.Contains(this.get()) && this.choices.Count > 0) value = originalDefault;
            if (choices == null || !choices.Contains(value.ToString()))
                choices.Add(value.ToString());
            if (choicesChanged != null)
                choicesChanged(this, new EventArgs());
        }

        public override void clearEventHandler()
        {
            base.clearEventHandler();
            this.choicesChanged = null;
        }

        public List<object> getChoices()
        {
            return choices;
        }

        internal static StringChoiceProperty parse(String line)
        {
            try
            {
                // The result of findStart is not used. The fields come from splitting the whole
                // line, in which the CHOICES block only starts after field 3.
                ChoiceProperty.findStart(line);
                //value and prop
                String[] vp = line.Split('¦');
                String value = vp[0];
                SoftwareVersionType parsedVersion = parseVersion(vp[3]);

                //Choices
                String temp = line.Substring(line.LastIndexOf("CHOICES{"));
                // Takes the text between the last CHOICES{ and the final '}'. For example,
                // "Low¦Opt¦¦AllVersions¦CHOICES{Med¦High}" yields [Med, High], and the constructor
                // then puts Low in front.
                temp = temp.Substring(0, temp.LastIndexOf("}"));
                temp = temp.Replace("CHOICES{", "");
                String[] choices = temp.Split('¦');

                return new StringChoiceProperty(value, vp[1], (String.IsNullOrEmpty(vp[2])) ? null : vp[2], choices, parsedVersion);
            }
            catch { }
            // Any failure in the steps above gives null.
            return null;
        }

        public override String ToString()
        {
            String temp = value + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            string sep = "";
            foreach (Object o in choices)
            {
                string oString = o.ToString();
                // The value itself is left out of the block because the constructor adds it back
                // when parsing.
                if (!oString.Equals(value))
                {
                    temp += sep + oString;
                    sep = "¦";
                }
            }
            temp += "}";
            return temp;
        }

        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is StringChoiceProperty)
            {
                StringChoiceProperty strProp = (StringChoiceProperty)newProp;
                this.originalDefault = strProp.get();
                // The list is brought to the new set: entries missing from the new list are
                // removed, and new entries are appended after the kept ones in their given order.
                List<object> newChoices = strProp.choices;
                // Removals are collected first because a List cannot be modified while it is being
                // enumerated.
                List<String> removedChoices = new List<string>();

                // A value absent from the new list is replaced by the new default without raising
                // events. For example, old [A,B,C] with value B and new [C,D] with value C give
                // value C and the list [C,D].
                if (!newChoices.Contains(value))
                {
                    this.value = strProp.value;
                }
                foreach (string s in this.choices)
                {
                    if (!newChoices.Contains(s))
                    {
                        removedChoices.Add(s);
                    }
                }
                foreach (string s in removedChoices)
                {
                    this.choices.Remove(s);
                }
                foreach (object o in newChoices)
                {
                    if (!this.choices.Contains(o))
                    {
                        this.choices.Add(o);
                    }
                }
            }
        }
    }
}
