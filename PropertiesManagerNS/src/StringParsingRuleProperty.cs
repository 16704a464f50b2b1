/*
 * String setting holding a rule string in which segments between '$' delimiters that look like
 * [Keyword] count as keywords, together with a set of offered keywords. getAllKeywords extracts
 * those segments. The serialized line follows StringChoiceProperty's layout with a CHOICES{...}
 * block, and doUpdate brings the keyword set in line with a newer definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EnvironmentVariables;

namespace PropertiesManagerNS
{
    public class StringParsingRuleProperty : AProperty<String>
    {

        public static readonly char DELIMITER = '$';
        /// <summary>
        /// Matches a whole segment that is only a bracketed list of word characters, commas and
        /// spaces, such as "[Date]" or "[Year, Month]". "[a-b]" and "x[Date]" do not match.
        /// </summary>
        internal static readonly Regex KEYWORDREGEX = new Regex(@"^\[[\w, ]*\]$", RegexOptions.Compiled);

        protected HashSet<string> choices = new HashSet<string>();
        private Object originalDefault = "";
        /// <summary>
        /// doUpdate reads this flag on the incoming definition; while it is true, the current rule
        /// is kept whatever keywords it uses.
        /// </summary>
        private bool allowCustomToken = true;

        public StringParsingRuleProperty(String v, String name, String description = null, String[] choices = null, SoftwareVersionType version = SoftwareVersionType.AllVersions, string sortingKey = null) : 
            base(v, name, description, version, sortingKey)
        {
            if (choices != null)
                this.choices.AddRange(choices);
        }

        public bool AllowCustomToken { get { return this.allowCustomToken; } }

        public HashSet<string> getChoices()
        {
            return choices;
        }

        public HashSet<string> getAllUsedKeywords()
        {
            return getAllKeywords(this.get(), DELIMITER);
        }

        /// <summary>
        /// Splits on the delimiter and tests each piece. For example, "File_$[Date]$_$[Index]$.txt"
        /// gives the pieces File_, [Date], _, [Index] and .txt, and the keywords {[Date], [Index]}.
        /// A rule with no delimiter is a single piece.
        /// </summary>
        public static HashSet<string> getAllKeywords(string ruleString, char delimiter)
        {
            HashSet<string> keywords = new HashSet<string>();
            foreach (string s in ruleString.Split(delimiter))
            {
                if (KEYWORDREGEX.IsMatch(s))
                    keywords.Add(s);
            }
            return keywords;
        }

        internal static StringParsingRuleProperty parse(String line)
        {
            try
            {
                // As in StringChoiceProperty, the result of findStart is not used, and fields 0 to
                // 3 come from splitting the whole line.
                ChoiceProperty.findStart(line);
                //value and prop
                String[] vp = line.Split('¦');
                String value = vp[0];
                SoftwareVersionType parsedVersion = parseVersion(vp[3]);

                //Choices
                String temp = line.Substring(line.LastIndexOf("CHOICES{"));
                // The block between the last CHOICES{ and the final '}' splits on '¦' into the
                // keyword choices.
                temp = temp.Substring(0, temp.LastIndexOf("}"));
                temp = temp.Replace("CHOICES{", "");
                String[] choices = temp.Split('¦');

                // Any failure returns null from after the catch. The sorting key is not
                // serialized.
                return new StringParsingRuleProperty(value, vp[1], (String.IsNullOrEmpty(vp[2])) ? null : vp[2], choices, parsedVersion);
            }
            catch { }
            return null;
        }

        public override String ToString()
        {
            String temp = value + "¦" + name + "¦" + description + "¦" + version + "¦" + "CHOICES{";
            string sep = "";
            // A choice equal to the whole rule string is skipped. The set's enumeration order
            // decides the written order.
            foreach (string v in choices)
            {
                if (!v.Equals(value))
                {
                    temp += sep + v;
                    sep = "¦";
                }
            }
            temp += "}";
            return temp;
        }

        /// <summary>
        /// Adopts the new item's choice set; the current rule survives if the editor would take
        /// it (any rule with custom tokens allowed, else one whose keywords all are among the new
        /// choices), otherwise the new default is taken.
        /// </summary>
        protected override void doUpdate(IProperty newProp)
        {
            if (newProp is StringParsingRuleProperty)
            {
                StringParsingRuleProperty strProp = (StringParsingRuleProperty)newProp;
                this.originalDefault = strProp.get();
                HashSet<string> newChoices = strProp.choices;
                // Removals are collected separately because a HashSet cannot be modified while it
                // is being enumerated.
                HashSet<string> removedChoices = new HashSet<string>();
                
                if (!strProp.AllowCustomToken && !getAllKeywords(value, DELIMITER).IsSubsetOf(newChoices))
                {
                    value = strProp.value;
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
                // After these loops the set holds exactly the new definition's keywords. It is
                // updated in place rather than replaced, so a reference obtained from getChoices
                // stays current.
                foreach (string s in newChoices)
                {
                    if (!this.choices.Contains(s))
                    {
                        this.choices.Add(s);
                    }
                }
            }
        }
    }
}
